/*
 * Conditions on the local IsAvailable and IsActive flags, each comparing the flag with the integer
 * 1 or 0; the calculators in the Action namespace name these same flags.
 */
using Core.Data;
using Core.Data.Value.Operator;
using Core.Data.Value.Accessor;

namespace Game.Battle.Effect.Condition.Local
{
	public class IsAvailable : ConstantModule
	{
		public IsAvailable ()
		{
			this.CheckLocalFlag("IsAvailable",1);
		}
	}

	public class IsNotAvailable : ConstantModule
	{
		public IsNotAvailable ()
		{
			this.CheckLocalFlag("IsAvailable",0);
		}
	}
	
	public class IsActive : ConstantModule
	{
		public IsActive ()
		{
			this.CheckLocalFlag("IsActive",1);
		}
	}
	
	public class IsNotActive : ConstantModule
	{
		public IsNotActive ()
		{
			this.CheckLocalFlag("IsActive",0);
		}
	}
}
