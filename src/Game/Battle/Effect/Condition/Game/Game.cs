/*
 * Game-state conditions configured by arguments: IsEqual passes when Game/BattleGameStatus equals
 * the argument value, and IsNotEqual passes when it differs.
 */
using System.Linq;
using Core.Data;
using Core.Data.Value.Operator;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Condition.Game
{
	public class IsEqual : ConstantModule
	{
		public IsEqual ()
		{
		}

		public override void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
			var argList = args.GetArguments().Values.ToList();
			// Each argument replaces the comparer set by the previous one, so only the last
			// argument counts.
			argList.ForEach(value =>{
				this.SetEqualComparer(new Reference("Game/BattleGameStatus"),new Constant("string",value.ValueToString()));
			});
		}
	}
	
	public class IsNotEqual : ConstantModule
	{
		public IsNotEqual ()
		{
		}
		
		public override void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
			var argList = args.GetArguments().Values.ToList();
			argList.ForEach(value =>{
				this.SetNotEqualComparer(new Reference("Game/BattleGameStatus"),new Constant("string",value.ToString()));
			});
		}
	}
}
