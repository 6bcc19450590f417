/*
 * Resolves a value through two lookups: the value at Path is read as text naming a managed object,
 * and that object's Param entry is returned. Any exception along the way, such as a missing
 * object, yields an empty String instead.
 */
using UnityEngine;
using Core.Utility;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;

namespace Core.Data.Value.Accessor
{
    public class ReferenceParam : IAccessor, IObject
    {
        private string path;
        private string param;

        public ReferenceParam()
        {
        }

        public Object Value()
        {
            try
            {
                // Example: if the value at Path reads X, the result is object X's value for Param.
                var val = Core.Utility.Singleton<Manager>.Instance.GetObject(Core.Utility.Singleton<Manager>.Instance.GetValue(path).ValueToString()).GetValue(param);

                return val;
            }
            catch
            {
                return new Core.Data.Value.String(string.Empty);
            }
        }

        public void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var tempArg = args.GetValue("Path");

                if (tempArg != null)
                {
                    path = tempArg.ValueToString();
                }
                tempArg = args.GetValue("Param");

                if (tempArg != null)
                {
                    param = tempArg.ValueToString();
                }
            }
        }

        public void InstanceInjection(string name, object instance)
        {

        }

        public override string ToString()
        {
            return Value().ToString();
        }
    }
}
