/*
 * Wraps a float as a value object. Arithmetic returns a new Floating built from this value and the
 * operand's float form, leaving both unchanged, while Overwrite changes this instance in place.
 * Comparisons also read the operand as a float, so an integer operand is widened first.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core.Data.Value
{
    public class Floating : Object
    {
        public ObscuredFloat value;

        public Floating(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// Accepts only text that float.Parse reads, and throws FormatException otherwise.
        /// </summary>
        public Floating(string value)
        {
            // Parsed with the invariant culture, so "1.5" reads the same on every locale.
            this.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override Object Clone()
        {
            return new Floating(value);
        }

        public override string ValueToString()
        {
            return value.ToString();
        }

        public override int ValueToInteger()
        {
            // The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
            return (int)value;
        }

        public override float ValueToFloat()
        {
            return value;
        }

        public override bool ValueToBoolean()
        {
            // Any nonzero value, NaN included, is true.
            return value == 0.0f ? false : true;
        }

        public override void Overwrite(Object value)
        {
            this.value = value.ValueToFloat();
        }

        protected override Object Add(Object value)
        {
            var val = this.value + value.ValueToFloat();

            return new Floating(val);
        }

        protected override Object Sub(Object value)
        {
            var val = this.value - value.ValueToFloat();

            return new Floating(val);
        }

        protected override Object Mul(Object value)
        {
            var val = this.value * value.ValueToFloat();

            return new Floating(val);
        }

        protected override Object Div(Object value)
        {
            // Float division by zero does not throw: 1 / 0 gives positive infinity and 0 / 0 gives
            // NaN.
            var val = this.value / value.ValueToFloat();

            return new Floating(val);
        }

        protected override bool Equal(Object value)
        {
            // Exact comparison with no tolerance, so values that differ only by rounding error are
            // unequal.
            return this.value == value.ValueToFloat();
        }

        protected override bool Less(Object value)
        {
            return this.value < value.ValueToFloat();
        }

        protected override bool More(Object value)
        {
            return this.value > value.ValueToFloat();
        }

        protected override bool Fewer(Object value)
        {
            return this.value <= value.ValueToFloat();
        }

        protected override bool Over(Object value)
        {
            return this.value >= value.ValueToFloat();
        }
    }
}
