/*
 * Base for condition groups. Every injected instance, whatever its name, becomes a child module in
 * injection order, and subclasses decide in Check how the children's results combine.
 */
using Core.DependencyInjection;
using System.Collections.Generic;

namespace Game.Battle.Effect.Condition
{
    public abstract class Container : IObject, IModule
    {
        protected Container()
        {

        }

        protected List<IModule> modules = new List<IModule>();

        public void InstanceInjection(string name, System.Object instance)
        {
            // A direct cast, so only a null instance is skipped here.
            var Module = (IModule)instance;
            if (Module != null)
            {
                this.modules.Add(Module);
            }
        }

        public void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
        }

        public abstract bool Check();
    }
}
