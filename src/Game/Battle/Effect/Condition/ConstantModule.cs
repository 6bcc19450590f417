/*
 * Base for single-comparison conditions. A subclass picks a left accessor, a right accessor and an
 * Equal or NotEqual comparer through one of the protected setters, usually in its constructor or
 * ArgumentsInjection. Check then reads both values afresh and compares them. The helpers fix the
 * left side to a path in shared data and the right side to a constant.
 */
using Core.Data;
using Core.Data.Value.Operator;
using Core.Data.Value.Accessor;
using Core.Utility;

namespace Game.Battle.Effect.Condition
{
	public class ConstantModule : Core.DependencyInjection.IObject,IModule
	{
		IAccessor left;
		IAccessor right;
		IComparer comparer;
		
		public ConstantModule ()
		{
		}
		
		/// <summary>
		/// Both values are read on every call, so the result follows the current data; a setter
		/// must have run first, or the fields are still null.
		/// </summary>
		public bool Check ()
		{
			Core.Data.Value.Object lValue = left.Value();
			Core.Data.Value.Object rValue = right.Value();
			bool result = comparer.Compare(lValue,rValue);
			
			return result;
		}
		
		/// <summary>
		/// Injected instances are ignored, so subclasses take their inputs only from arguments or
		/// constructors.
		/// </summary>
		public void InstanceInjection (string name, object instance)
		{

		}
		
		public virtual void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{
		}

		protected void SetEqualComparer(IAccessor _left,IAccessor _right){

			left = _left;
			right = _right;
			comparer = new Equal();
		}
		
		protected void SetNotEqualComparer(IAccessor _left,IAccessor _right){

			left = _left;
			right = _right;
			comparer = new NotEqual();
		}
	
		//実態カードの状態を参照する
		protected void CheckFieldCardState(string state){
			this.SetEqualComparer(new Reference("Local/Card/CardState"),new Constant("string",state));
		}

		///実体カードの状態を参照する Not Equal
		protected void CheckFieldCardStateNotEqual(string state){
			this.SetNotEqualComparer(new Reference("Local/Card/CardState"),new Constant("string",state));
		}
		
		//扱いカードの状態を参照する
		protected void CheckCardState(string state){
			this.SetEqualComparer(new Reference("Local/Card/State"),new Constant("string",state));
		}

		//ゲームを状態を参照する
		protected void CheckGameState(string state){
			this.SetEqualComparer(new Reference("Game/BattleGameStatus"),new Constant("string",state));
		}
		
		protected void CheckLocalFlag(string state, int value){
			// Unlike the other helpers, this builds an integer constant:
			// CheckLocalFlag("IsActive",1) compares Local/IsActive with 1.
			this.SetEqualComparer(new Reference("Local/"+ state),new Constant(value));
		}
	}
}
