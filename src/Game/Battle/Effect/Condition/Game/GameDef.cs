/*
 * Fixed conditions on the game as a whole. Most compare Game/BattleGameStatus with one phase name
 * through CheckGameState, so for a status equal to one of these names only that one condition
 * passes. The last two compare the turn player with the local host name or the enemy name.
 */
using Core.Data;
using Core.Data.Value.Operator;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Condition.Game
{
	public class IsTurnStart : ConstantModule
	{
		public IsTurnStart ()
		{
			this.CheckGameState("TurnStart");
		}
	}
	
	public class IsMainProcess : ConstantModule
	{
		public IsMainProcess ()
		{
			this.CheckGameState("MainProcess");
		}
	}
	
	public class IsChage : ConstantModule
	{
		public IsChage ()
		{
			this.CheckGameState("Chage");
		}
	}
	
	public class IsTurnEnd : ConstantModule
	{
		public IsTurnEnd ()
		{
			this.CheckGameState("TurnEnd");
		}
	}

	public class IsBreakAnima : ConstantModule
	{
		public IsBreakAnima ()
		{
			this.CheckGameState("BreakAnima");
		}
	}
	
	public class IsSetAttackAnima : ConstantModule
	{
		public IsSetAttackAnima ()
		{
			this.CheckGameState("SetAttackAnima");
		}
	}

	public class IsBattleAttackAnima : ConstantModule
	{
		public IsBattleAttackAnima ()
		{
			this.CheckGameState("BattleAttackAnima");
		}
	}

	public class IsStartAttackAnima : ConstantModule
	{
		public IsStartAttackAnima ()
		{
			this.CheckGameState("StartAttackAnima");
		}
	}

	public class IsMoveAttackAnima : ConstantModule
	{
		public IsMoveAttackAnima ()
		{
			this.CheckGameState("MoveAttackAnima");
		}
	}

	public class IsCardSummoning : ConstantModule
	{
		public IsCardSummoning ()
		{
			this.CheckGameState("CardSummoning");
		}
	}
	
	public class IsPlayerTurn : ConstantModule
	{
		public IsPlayerTurn ()
		{
			// Both sides are references, so the turn player and the host name are both looked up
			// again on each Check.
			this.SetEqualComparer(new Reference("Game/TurnPlayer"),new Reference("Local/HostName"));
		}
	}
	
	public class IsOpponentTurn : ConstantModule
	{
		public IsOpponentTurn ()
		{
			// Same comparison against the enemy name; if the turn player matches neither name,
			// both this and IsPlayerTurn fail.
			this.SetEqualComparer(new Reference("Game/TurnPlayer"),new Reference("Local/EnemyName"));
		}
	}
}
