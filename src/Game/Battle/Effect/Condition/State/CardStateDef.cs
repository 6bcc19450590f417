/*
 * Conditions on the card's State field. Most are fixed presets set through CheckCardState. The
 * last two instead search card objects for a break state, optionally keeping only cards whose
 * HostName equals an injected accessor's value.
 */
using Core.Data;

namespace Game.Battle.Effect.Condition.State
{
	public class IsSummoning : ConstantModule
	{
		public IsSummoning ()
		{
			this.CheckCardState("Summoning");
		}
	}
	
	public class IsChage : ConstantModule
	{
		public IsChage ()
		{
			this.CheckCardState("Chage");
		}
	}
	
	public class IsBattleAnima : ConstantModule
	{
		public IsBattleAnima ()
		{
			this.CheckCardState("BattleAnima");
		}
	}
	
	public class IsBattleBreakAnima : ConstantModule
	{
		public IsBattleBreakAnima ()
		{
			this.CheckCardState("BattleBreakAnima");
		}
	}
	
	public class IsBattleLoseAnima : ConstantModule
	{
		public IsBattleLoseAnima ()
		{
			this.CheckCardState("BattleLoseAnima");
		}
	}
	
	public class IsBreakAnima : ConstantModule
	{
		public IsBreakAnima ()
		{
			this.CheckCardState("BreakAnima");
		}
	}

	public class IsBreakGimmick : ConstantModule
	{
		public IsBreakGimmick ()
		{
			this.CheckCardState("BreakGimmick");
		}
	}

	public class IsOtherBreakAnima : Core.DependencyInjection.IObject,IModule
	{
		/// <summary>
		/// Stays null unless an instance named HostName is injected; while null, cards from any
		/// host are accepted.
		/// </summary>
		Core.Data.Value.Accessor.IAccessor HostName;
		
		public IsOtherBreakAnima ()
		{
		}
		
		/// <summary>
		/// A card matches when its State is BattleBreakAnima or BreakAnima and, if HostName was
		/// injected, its HostName equals that accessor's current value.
		/// </summary>
		bool isMatch(Core.Data.Object card){
			string state = card.GetValue("State").ValueToString();
			if(state!="BattleBreakAnima" && state != "BreakAnima"){
				return false;
			}
			if(HostName!=null){
				string hostName = card.GetValue("HostName").ValueToString();
				string llHostName = HostName.Value().ValueToString();
				if(hostName!=llHostName){
					return false;
				}
			}
			return true;
		}

		public bool Check ()
		{
			// Scans every child object under Game/Card and stops at the first match; with no
			// cards, or none matching, the result is false.
			Core.Data.Object gCard = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");
			foreach(Core.Data.Object card in gCard.GetObjects()){
				if(this.isMatch(card)){
					return true;
				}
			}
			return false;
		}

		public void InstanceInjection (string name, object instance)
		{
			switch (name) {
			// Only this name is used; instances under any other name are dropped.
			case "HostName":
				this.HostName = (Core.Data.Value.Accessor.IAccessor)instance;
				break;
			}
		}
		
		public void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
		}
	}
	
	public class IsOtherBattleBreakAnima : Core.DependencyInjection.IObject,IModule
	{
		Core.Data.Value.Accessor.IAccessor HostName;
		
		public IsOtherBattleBreakAnima ()
		{
		}
		
		/// <summary>
		/// Narrower than IsOtherBreakAnima: only BattleBreakAnima counts, with the same optional
		/// host filter.
		/// </summary>
		bool isMatch(Core.Data.Object card){
			string state = card.GetValue("State").ValueToString();
			if(state!="BattleBreakAnima"){
				return false;
			}
			if(HostName!=null){
				string hostName = card.GetValue("HostName").ValueToString();
				string llHostName = HostName.Value().ValueToString();
				if(hostName!=llHostName){
					return false;
				}
			}
			return true;
		}
		
		public bool Check ()
		{
			// Only the two battle participants under BattleTemp are checked, the attacker first,
			// rather than every card.
			Core.Data.Object gTemp = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("BattleTemp");
			Core.Data.Object attackAnima = gTemp.GetObject("AttackAnima");
			if(this.isMatch(attackAnima)){
				return true;
			}
			Core.Data.Object damageAnima = gTemp.GetObject("DamageAnima");
			if(this.isMatch(damageAnima)){
				return true;
			}
			return false;
		}
		
		public void InstanceInjection (string name, object instance)
		{
			switch (name) {
			case "HostName":
				this.HostName = (Core.Data.Value.Accessor.IAccessor)instance;
				break;
			}
		}
		
		public void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
		}
	}
}
