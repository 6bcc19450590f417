/*
 * Counts the child objects of a managed object found by path, optionally keeping only children
 * that pass every injected filter. The path comes from the constructor or a Path argument, and
 * filters come from Filter child instances. The count is recomputed on every Value call and
 * returned as a new Integer.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Utility;
using Core.Data.Value.Accessor;
using System.Linq;
using Core.DependencyInjection;

namespace Core.Data.Value.Accessor
{
    public class ObjectCount : IAccessor, IObject
    {
        /// <summary>
        /// Stays null until the first Filter child arrives, so null means no filtering and a
        /// non-null list always holds at least one filter.
        /// </summary>
        protected List<Filter> Filters;
        private string path;

        public ObjectCount()
        {
        }

        public ObjectCount(string path)
        {
            this.path = path;
        }

        public Object Value()
        {
            var obj = Singleton<Manager>.Instance.GetObject(path);

            if(Filters == null)
            {
                // Without filters the object's own ObjectCount is used instead of enumerating its
                // children.
                return new Integer(obj.ObjectCount);
            }
            else
            {
                var query = obj.GetObjects().Where(x =>
                {
                    bool isMatch = true;
                    // The &= form still calls every filter for each object, even after one has
                    // failed; an object counts only if all of them return true.
                    Filters.ForEach(filter => isMatch &= filter.check(x));
                    return isMatch;
                });

                return new Integer(query.Count());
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
            }
        }

        public void InstanceInjection(string name, object instance)
        {
            switch(name)
            {
                case "Filter":
                    {
                        if (Filters == null)
                        {
                            Filters = new List<Filter>();
                        }

                        Filters.Add((Filter)instance);
                    }
                    break;
            }
        }

        public override string ToString()
        {
            return Value().ToString();
        }
    }
}
