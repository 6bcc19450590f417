/*
 * Two kinds of battle-effect actions. Calculator presets name the local IsActive or IsAvailable
 * flag with the constant 1 or 0, the values the Local conditions compare against. A behavior
 * appends a card id to a player's PlayedCards list, which IsUnusedCard later searches. Each
 * calculator is fixed entirely by the expression it parses in its constructor.
 */
using System.Collections.Generic;
using Core.Utility;
using Core.Data;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Action
{
	public class SetActive : Calculator{
		public SetActive(){
			this.Parse ("'R'Local/IsActive'O'='C'1'");
		}
	}

	public class SetDeactive : Calculator{
		public SetDeactive(){
			this.Parse ("'R'Local/IsActive'O'='C'0'");
		}
	}
	
	public class SetAvailable : Calculator{
		public SetAvailable(){
			this.Parse ("'R'Local/IsAvailable'O'='C'1'");
		}
	}

	public class SetUnavailable : Calculator{
		public SetUnavailable(){
			this.Parse ("'R'Local/IsAvailable'O'='C'0'");
		}
	}

	public class RegistUsedCard : Core.Process.Behavior
	{
		/// <summary>
		/// Filled by InstanceInjection in injection order, so the first injected accessor fills
		/// placeholder {0} in the Player and CardId templates, the second fills {1}, and so on.
		/// </summary>
		List<IAccessor> formatValues;
		/// <summary>
		/// Set after the first Processing call and never reset here, so the formatted player and
		/// card id are computed once and then reused.
		/// </summary>
		bool init = false;
		
		string _player;
		string _cardId;
		
		string player;
		string cardId;

		public RegistUsedCard ()
		{
		}
		
		protected internal override ProcessResult Processing (Core.Process.ProcessingParam param)
		{
			if (!init) {
				if(formatValues!=null){
					this.player = string.Format(_player,formatValues.ToArray());
					this.cardId = string.Format(_cardId,formatValues.ToArray());
				} else {
					this.player = _player;
					this.cardId = _cardId;
				}
				init = true;
			}
			Core.Data.Object playerObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(player + "/PlayedCards") ;
			// The new entry's key is the current count: with two entries already stored it is
			// added under "2", giving keys 0, 1, 2 in play order.
			playerObject.AddValue(playerObject.ValueCount.ToString(),new Core.Data.Value.String(cardId));
			return Core.Process.Behavior.ProcessResult.Running;
		}
		
		public override void InstanceInjection (string name, object instance)
		{			
			switch (name) {
			// Every name lands here, so names are ignored and only the order of injection matters.
			default:
				if(formatValues==null){
					formatValues = new List<IAccessor>();
				}
				formatValues.Add((IAccessor)instance);
				break;
			}
		}

		public override void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
			if(args!=null){
				Core.Data.Value.Object val;
				if ((val = args.GetValue ("Player")) != null) {
					this._player = val.ValueToString ();
				}
				
				if ((val = args.GetValue ("CardId")) != null) {
					this._cardId = val.ValueToString ();
				}
			}
		}
	}
}
