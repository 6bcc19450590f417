/*
 * Builds object graphs from named templates. Each InstanceMap describes one node: a type name,
 * default arguments and named children. Injection looks a key up in the map, and on a miss calls
 * InjectionEmpty so a subclass can load the mapping, then tries once more. The base class never
 * fills the map, so only subclasses produce instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.Utility;
using Core.Data.Value.Accessor;
using Core.Data.Value;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core.DependencyInjection
{
    public class Injector
    {
        protected class InstanceMap
        {
            public string name;
            public string type;
            Arguments arguments;
            List<InstanceMap> childs;

            public InstanceMap()
            {
            }

            public void AddChild(InstanceMap map)
            {
                if (childs == null)
                {
                    childs = new List<InstanceMap>();
                }

                childs.Add(map);
            }

            public void AddArgment(string key, string type, string value)
            {
                if (arguments == null)
                {
                    arguments = new Arguments();
                }

                arguments.Add(key, type, value);
            }

            public object Instantiate(ArgumentsContainer args)
            {
                IObject instance = null;

                if (string.IsNullOrEmpty(type) == false)
                {
                    // Type.GetType needs an assembly-qualified name unless the type is in the
                    // calling assembly or mscorlib; the type must have a public parameterless
                    // constructor and implement IObject, or this node yields null.
                    Type instanceType = Type.GetType(type);

                    if (instanceType != null)
                    {
                        instance = System.Activator.CreateInstance(instanceType) as IObject;
                    }

                    if(instance != null)
                    { 
                        // Defaults go in first and the container's set for this node's name
                        // second, so container values can overwrite the defaults.
                        instance.ArgumentsInjection(arguments);

                        if(args != null && args.HasValue(name))
                        {
                            instance.ArgumentsInjection(args.Get(name));
                        }
                        
                        if (childs != null)
                        {
                            for (int i = 0 ; i < childs.Count ; ++i)
                            {
                                // Children are built depth-first in document order and handed over
                                // under their own names. The same container reaches every
                                // descendant, so any node with a matching name picks up its
                                // overrides, and a child that fails to build is passed as null.
                                instance.InstanceInjection(childs[i].name, childs[i].Instantiate(args));
                            }
                        }
                    }
                }

                return instance;
            }
        }

        protected Dictionary<string, InstanceMap> map;

        public Injector()
        {
           
        }

        public static Injector CreateXML()
        {
            return new InjectorXMLMapping();
        }

        public virtual bool LoadMapping(string key, bool clear)
        {
            bool isLoad = true;
            return isLoad;
        }

        public virtual void LoadMappingAll(string directory)
        {
            //none
        }

        public virtual void InjectionEmpty(string key)
        {
            Debug.Log("Injection Empty!!! / key => " + key);
        }

        public T Injection<T>(string key, ArgumentsContainer args = null) where T : class, IObject, new()
        {
            T instance = null;
            if (map != null && string.IsNullOrEmpty(key) == false)
            {
                if (map.ContainsKey(key))
                {
                    // The as cast yields null when the built type is not T.
                    instance = map[key].Instantiate(args) as T;
                }
                else
                {
                    // Gives a subclass the chance to load the missing entry; the key is checked
                    // again since the hook may not add it.
                    InjectionEmpty(key);
                    if (map.ContainsKey(key))
                    {
                        instance = map[key].Instantiate(args) as T;
                    }
                }
            }

            return instance;
        }

        public bool Contains(string key)
        {
            if (map != null && map.ContainsKey(key))
            {
                return true;
            }

            return false;
        }
    }
}
