/*
 * Condition that passes while a card id is absent from a player's PlayedCards list, the list
 * RegistUsedCard appends to. Player and CardId arrive as format templates from arguments, and
 * injected accessors fill their placeholders in injection order.
 */
using Core.Data;
using System.Linq;
using System.Collections.Generic;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Condition
{
	public class IsUnusedCard : Core.DependencyInjection.IObject,IModule
	{
		List<IAccessor> formatValues;
		string _player;
		string _cardId;

		string player;
		string cardId;
		
		public IsUnusedCard ()
		{
		}
		
		public bool Check ()
		{
			// Templates are formatted again on every Check, so accessor values that changed since
			// the last call are picked up.
			if(formatValues!=null){
				this.player = string.Format(_player,formatValues.ToArray());
				this.cardId = string.Format(_cardId,formatValues.ToArray());
			}else{
				this.player = _player;
				this.cardId = _cardId;
			}

			var list = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(player.ToString() + "/PlayedCards").GetValues().Select(x=>x.ValueToString());
			// Any stored id equal to cardId fails the check; an empty list passes.
			foreach(var id in list){
				if(id == cardId){
					return false;
				}
			}
			return true;
		}

		public void InstanceInjection (string name, object instance)
		{
			switch (name) {
			default:
				if(formatValues==null){
					formatValues = new List<IAccessor>();
				}
				formatValues.Add((IAccessor)instance);
				break;
			}
		}
		
		public void ArgumentsInjection (Core.DependencyInjection.Arguments args)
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
