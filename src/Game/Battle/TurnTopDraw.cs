/*
 * Turn draw whose card count depends on the hand: a player with an empty hand draws 2 cards,
 * otherwise 1; player and count belong to CardDraw.
 */
using Core.Data;

namespace Game.Battle
{
	public class TurnTopDraw : CardDraw
	{
		public TurnTopDraw ()
		{
		}

		protected internal override void Setup(){
			Core.Data.Object playerObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(this.player);
			Core.Data.Object hand = playerObject.GetObject("Hand");
			
			if (hand.ObjectCount == 0) {
				this.count = 2;
			}else{
				this.count = 1;
			}
		}
	}
}
