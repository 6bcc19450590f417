/*
 * Condition that evaluates the two injected accessors on every check and returns whatever the
 * injected comparer decides about the pair.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.Data.Value.Operator;
using Core.DependencyInjection;
using Core.Utility;

namespace Game.Battle.Effect.Condition
{
    public class CompareModule : IObject, IModule
    {
        private IAccessor left;
        private IAccessor right;
        private IComparer comparer;

        public CompareModule()
        {

        }

        /// <summary>
        /// Left, Right and Comp must all have been injected before Check is called.
        /// </summary>
        public bool Check()
        {
            var first = this.left.Value();
            var second = this.right.Value();
            return this.comparer.Compare(first, second);
        }

        public void InstanceInjection(string name, System.Object instance)
        {
            // Other names are ignored; a later injection under the same name replaces the earlier
            // one.
            switch (name)
            {
                case "Left":
                    this.left = (IAccessor)instance;
                    break;

                case "Right":
                    this.right = (IAccessor)instance;
                    break;

                case "Comp":
                    this.comparer = (IComparer)instance;
                    break;
            }
        }

        public void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
        }
    }
}
