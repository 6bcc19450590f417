/*
 * Holds a fixed value object and hands back that same instance from every Value call; it is built
 * from an int, a float, a type and text pair, or a Const argument.
 */
using UnityEngine;
using Core.Utility;
using Core.DependencyInjection;

namespace Core.Data.Value.Accessor
{
    public class Constant : IAccessor, IObject
    {
        private Object constValue;

        public Constant()
        {
        }

        public Constant(int value)
        {
            constValue = new Integer(value);
        }

        public Constant(float value)
        {
            constValue = new Floating(value);
        }

        public Constant(string type, string value)
        {
            constValue = Object.Generate(type, value);
        }

        public Object Value()
        {
            return constValue;
        }

        public void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var tempArg = args.GetValue("Const");

                if (tempArg != null)
                {
                    // Cloned, as each shown Clone returns a new object, so overwriting the value
                    // that Value hands out cannot change the stored mapping argument.
                    constValue = tempArg.Clone();
                }
            }
        }

        public void InstanceInjection(string name, object instance)
        {

        }

        public override string ToString()
        {
            // Throws when no value was set, since the parameterless constructor leaves the field
            // null.
            return constValue.ToString();
        }
    }
}
