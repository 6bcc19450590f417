/*
 * Creates an instance of a class given by type name through its parameterless constructor,
 * returning null for an empty name, an unknown type, which is logged, or a type that is not T.
 */
using UnityEngine;
using Core.Utility;
using System;

namespace Core.DependencyInjection
{
    class InstanceInjector
    {
        public InstanceInjector()
        {
        }

        public static T Injection<T>(string name) where T : class, new()
        {
            T instance = null;

            if (string.IsNullOrEmpty(name) == false)
            {
                // Type.GetType needs an assembly-qualified name for types outside the calling
                // assembly and mscorlib.
                Type type = Type.GetType(name);

                if (type != null)
                {
                    instance = System.Activator.CreateInstance(type) as T;
                }
                else
                {
                    Debug.Log("ERROR:class " + name + " is Undefined");
                }
            }

            return instance;
        }
    }
}
