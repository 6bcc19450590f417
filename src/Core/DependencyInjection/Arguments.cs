/*
 * Holds named value objects used to configure injected instances. Arguments keeps one dictionary,
 * created on the first Add, with each value made from a type name and text. ArgumentsContainer
 * groups Arguments by instance name so the injector can override a mapping's defaults. Lookups on
 * an empty store return null rather than throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.Data.Value;

namespace Core.DependencyInjection
{
    public class Arguments
    {
        Dictionary<string, Core.Data.Value.Object> arguments;


        public Arguments()
        {
            
        }

        public void Add(string key, string type, string value)
        {
            if (arguments == null)
            {
                arguments = new Dictionary<string, Core.Data.Value.Object>();
            }

            // Dictionary.Add throws ArgumentException if the key is already present.
            arguments.Add(key, Core.Data.Value.Object.Generate(type, value));
        }

        public bool Has
        {
            get
            {
                bool hasArgument = false;

                if (arguments != null)
                {
                    // True only when at least one argument was added.
                    hasArgument = arguments.Count > 0 ? true : false;
                }

                return hasArgument;
            }
        }

        public string[] GetKeys()
        {
            string[] keys = null;

            if (arguments != null)
            {
                keys = new string[arguments.Count];
                arguments.Keys.CopyTo(keys, 0);
            }

            // Null, not an empty array, when nothing was added.
            return keys;
        }

        public Core.Data.Value.Object GetValue(string key)
        {
            Core.Data.Value.Object arg = null;

            if (arguments != null && arguments.ContainsKey(key))
            {
                arg = arguments[key];
            }

            return arg;
        }

        public Dictionary<string, Core.Data.Value.Object> GetArguments()
        {
            // Returns the live dictionary, or null; changes made through it affect this store.
            return arguments;
        }

        public Dictionary<string, Core.Data.Value.Object> CloneArguments()
        {
            Dictionary<string, Core.Data.Value.Object> cloneArgument = null;

            if (arguments != null)
            {
                cloneArgument = new Dictionary<string, Core.Data.Value.Object>();
                var keys = GetKeys();
                for(var i = 0 ; i < keys.Length ; ++i)
                {
                    // Each value is cloned, so the copy can be changed without touching these
                    // arguments.
                    cloneArgument.Add(keys[i], arguments[keys[i]].Clone());
                }
            }

            return cloneArgument;
        }
    }

    public class ArgumentsContainer
    {
        Dictionary<string, Arguments> arguments;

        public ArgumentsContainer()
        {

        }


        public void Set(string key, Arguments args)
        {
            // Empty keys and null sets are ignored; a repeated key throws from Dictionary.Add.
            if(string.IsNullOrEmpty(key) || args == null)
            {
                return;
            }

            if (arguments == null)
            {
                arguments = new Dictionary<string, Arguments>();
            }

            arguments.Add(key, args);
        }

        public bool HasValue(string key)
        {
            bool hasValue = false;

            if (arguments != null)
            {
                hasValue = arguments.ContainsKey(key);
            }

            return hasValue;
        }

        public Arguments Get(string key)
        {
            Arguments args = null;
            if(arguments != null)
            {
                // Throws KeyNotFoundException for an unknown key once any set exists, so call
                // HasValue first, as the injector does.
                args = arguments[key];
            }

            return args;
        }
    }
}
