/*
 * Evaluates a binary expression on demand: each Value call reads both operand accessors fresh and
 * passes their results to the calculator, so the result follows later changes in the data the
 * operands read. Operands and operator come from the constructor or from injection. Named
 * arguments become path references, and named child instances replace an operand or the
 * calculator.
 */
using UnityEngine;
using Core.Utility;
using Core.Data.Value.Accessor;
using Core.Data.Value.Operator;
using Core.DependencyInjection;

namespace Core.Data.Value.Accessor
{
    public class Calculation : IAccessor, IObject
    {
        private IAccessor left;
        private IAccessor right;
        private ICalculator ope;

        public Calculation()
        {
            
        }

        public Calculation(IAccessor left, IAccessor right, ICalculator ope)
        { 
            this.left = left;
            this.right = right;
            this.ope = ope;
        }

        public Object Value()
        {
            // Left is read before right; with an operand or the calculator never set, this throws
            // a NullReferenceException.
            return ope.Operation(left.Value(), right.Value());
        }

        public override string ToString()
        {
            return Value().ToString();
        }

        public void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Object tempArg = args.GetValue("Left");

                if (tempArg != null)
                {
                    // A Left or Right argument is taken as a path and wrapped in a Reference, so
                    // the operand is looked up in the Manager at evaluation time.
                    left = new Reference(tempArg.ValueToString());
                }

                tempArg = args.GetValue("Right");

                if (tempArg != null)
                {
                    right = new Reference(tempArg.ValueToString());
                }
            }
        }

        public void InstanceInjection(string name, object instance)
        {
            // Unknown names are ignored, and a child of the wrong type makes the cast throw
            // InvalidCastException.
            switch (name)
            {
                case "Left":
                    left = (IAccessor)instance;
                    break;
                case "Right":
                    right = (IAccessor)instance;
                    break;
                case "Comp":
                    ope = (ICalculator)instance;
                    break;
            }
        }
    }
}
