/*
 * Fixed card conditions: IsAnima and IsHand compare the card's CardState with a constant, and
 * IsAttackAnima compares its DataId with the attacking anima's, both read at Check time.
 */
using Core.Data;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Condition.CardState
{
	public class IsAnima : ConstantModule
	{
		public IsAnima ()
		{
			this.CheckFieldCardState("Anima");
		}
	}
	
	public class IsHand : ConstantModule
	{
		public IsHand ()
		{
			this.CheckFieldCardState("Hand");
		}
	}
	
	public class IsAttackAnima : ConstantModule
	{
		public IsAttackAnima ()
		{
			this.SetEqualComparer(new Reference("Local/Card/DataId"),new Reference("BattleTemp/AttackAnima/DataId"));//バトル相手アニマと比較する
		}
	}
}
