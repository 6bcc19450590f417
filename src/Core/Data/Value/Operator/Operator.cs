/*
 * Defines arithmetic and assignment calculators with a priority for ordering them. Each priority
 * is a base tier (-1 assign, 0 add and sub, 1 mul and div) plus twice a nesting level, taken from
 * the constructor or a Priority argument, so a higher level always outranks any tier. Operation
 * applies the Object operators to two values, except that Assign overwrites the left value in
 * place.
 */
using UnityEngine;
using Core.Utility;
using Core.DependencyInjection;

namespace Core.Data.Value.Operator
{
    public abstract class CalcBase : ICalculator, IObject
    {
        protected int priority;

        public CalcBase()
        {
        }

        public CalcBase(int basePriority, int calcPriority)
        {
            // Example: Mul at level 2 gives 1 + 4 = 5, above Add at level 2 (4) but below Add at
            // level 3 (6).
            this.priority = basePriority + calcPriority * 2;
        }

        public abstract Object Operation(Object left, Object right);

        public int Priority()
        {
            return priority;
        }

        public void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Object tempArg = args.GetValue("Priority");

                if (tempArg != null)
                {
                    // Adds to the priority already set, so a Priority argument stacks on the
                    // constructor's level rather than replacing it.
                    this.priority += tempArg.ValueToInteger() * 2;
                }
            }
        }

        public void InstanceInjection(string name, object instance)
        {

        }
    }

    public class Add : CalcBase
    {
        private const int BasePriority = 0;

        public Add() 
        {
            this.priority = (int)BasePriority;
        }

        public Add(int priority) : base((int)BasePriority, priority) { }

        public override Object Operation(Object left, Object right)
        {
            return left + right;
        }
    }

    public class Sub : CalcBase
    {
        private const int BasePriority = 0;

        public Sub() 
        {
            this.priority = (int)BasePriority;
        }

        public Sub(int priority) : base((int)BasePriority, priority) { }

        public override Object Operation(Object left, Object right)
        {
            return left - right;
        }
    }

    public class Mul : CalcBase
    {
        private const int BasePriority = 1;

        public Mul() 
        {
            this.priority = (int)BasePriority;
        }

        public Mul(int priority) : base((int)BasePriority, priority) { }

        public override Object Operation(Object left, Object right)
        {
            return left * right;
        }
    }

    public class Div : CalcBase
    {
        private const int BasePriority = 1;

        public Div() 
        {
            this.priority = (int)BasePriority;
        }

        public Div(int priority) : base((int)BasePriority, priority) { }

        public override Object Operation(Object left, Object right)
        {
            return left / right;
        }
    }

    public class Assign : CalcBase
    {
        private const int BasePriority = -1;

        public Assign() 
        {
            this.priority = (int)BasePriority;
        }

        /// <summary>
        /// The argument is not used; the priority starts at -1 either way.
        /// </summary>
        public Assign(int priority) : base((int)BasePriority, 0) { }

        public override Object Operation(Object left, Object right)
        {
            // Returns the same left instance after changing it, so whoever holds that value sees
            // the assignment.
            left.Overwrite(right);
            return left;
        }
    }
}
