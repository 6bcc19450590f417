/*
 * Condition that passes only when every injected accessor currently yields a non-null value. With
 * no accessors injected it passes.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.Data.Value.Operator;
using Core.DependencyInjection;
using Core.Utility;
using System.Collections.Generic;

namespace Game.Battle.Effect.Condition
{
    public class ExistObject : IObject, IModule
    {
        private List<IAccessor> obj = new List<IAccessor>();

        public ExistObject()
        {

        }

        public bool Check()
        {
            bool result = true;
            // Every accessor is evaluated, even after one has already yielded null.
            obj.ForEach(o => { if (o.Value() == null) { result = false; }; });
            return result;
        }

        public void InstanceInjection(string name, System.Object instance)
        {
            obj.Add((IAccessor)instance);
        }

        public void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
        }
    }
}
