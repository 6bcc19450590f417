/*
 * Defines comparison operators as small objects that the injector can build by type name: each
 * takes two value objects and returns the result of the matching Object operator. Base supplies
 * empty injection methods, so these comparers take no arguments or children.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.DependencyInjection;

namespace Core.Data.Value.Operator
{
    public abstract class Base : IObject
    {
        protected Base()
        {
        }

        public void ArgumentsInjection(Arguments args)
        {
            //nothing
        }

        public void InstanceInjection(string name, object instance)
        {
            //nothing
        }
    }

    public class Equal : Base, IComparer
    {
        public Equal()
        {

        }

        public bool Compare(Object left, Object right)
        {
            // Both arguments are typed Object, so C# picks Object's own == operator if it declares
            // one, otherwise reference equality.
            return left == right;
        }
    }

    public class NotEqual : Base, IComparer
    {
        public NotEqual()
        {

        }

        public bool Compare(Object left, Object right)
        {
            return left != right;
        }
    }

    public class Less : Base, IComparer
    {
        public Less()
        {

        }

        public bool Compare(Object left, Object right)
        {
            return left < right;
        }
    }

    public class More : Base, IComparer
    {
        public More()
        {

        }

        public bool Compare(Object left, Object right)
        {
            return left > right;
        }
    }

    public class Fewer : Base, IComparer
    {
        public Fewer()
        {

        }

        public bool Compare(Object left, Object right)
        {
            // Fewer tests less than or equal, and Over below tests greater than or equal.
            return left <= right;
        }
    }

    public class Over : Base, IComparer
    {
        public Over()
        {

        }

        public bool Compare(Object left, Object right)
        {
            return left >= right;
        }
    }
}
