/*
 * Reads a value from the shared Manager by path. The path may be a composite format string whose
 * placeholders are filled from injected child accessors in injection order. Formatting happens
 * once, on the first Value call, after which the formatted path replaces the template and later
 * lookups reuse it.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Utility;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;

namespace Core.Data.Value.Accessor
{
    public class Reference : IAccessor, IObject
    {
        private List<IAccessor> formatValues;
        private string path;
        private bool init = false;

        public Reference()
        {
        }

        public Reference(string path)
        {
            this.path = path; 
        }

        public Object Value()
        {
            if (!init)
            {
                if(formatValues != null)
                {
                    // Each accessor is formatted through its ToString, which for the shown
                    // accessors returns its current value. Example: template Stat.{0} with a child
                    // valued 3 becomes Stat.3 and stays so afterwards.
                    path = string.Format(path, formatValues.ToArray());
                }

                init = true;
            }

            return Singleton<Manager>.Instance.GetValue(path);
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
            }
        }

        public void InstanceInjection(string name, object instance)
        {
            // Every child is taken as a format value whatever its name, in the order injected.
            if(formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }

            formatValues.Add((IAccessor)instance);
        }

        public override string ToString()
        {
            return Value().ToString();
        }
    }
}
