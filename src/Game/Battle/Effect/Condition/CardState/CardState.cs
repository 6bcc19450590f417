/*
 * Card-state conditions whose comparison value comes from arguments rather than a constructor:
 * IsEqual passes when Local/Card/CardState matches the argument, and IsNotEqual passes when it
 * differs.
 */
using System.Linq;
using Core.Data;
using Core.Data.Value.Operator;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Condition.CardState
{
	public class IsEqual : ConstantModule
	{
		public IsEqual ()
		{
		}

		public override void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
			var argList = args.GetArguments().Values.ToList();
			// Each argument calls the setter again and replaces the previous comparer, so with
			// several arguments only the last one is checked.
			argList.ForEach(value =>{
				this.SetEqualComparer(new Reference("Local/Card/CardState"),new Constant("string",value.ValueToString()));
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
				this.SetNotEqualComparer(new Reference("Local/Card/CardState"),new Constant("string",value.ToString()));
			});
		}
	}
}
