/*
 * Wraps a bool as a value object, converting to 1 or 0 for integer and float use and comparing
 * equality through the other value's boolean form.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core.Data.Value
{
    public class Boolean : Object
    {
        public ObscuredBool value;

        public Boolean(bool value)
        {
            this.value = value;
        }

        public Boolean(string value)
        {
            // bool.Parse accepts True or False in any letter case and throws FormatException on
            // other text.
            this.value = bool.Parse(value);
        }

        public override Object Clone()
        {
            return new Boolean(value);
        }

        public override string ValueToString()
        {
            return value.ToString();
        }

        public override int ValueToInteger()
        {
            return value ? 1 : 0;
        }

        public override float ValueToFloat()
        {
            return value ? 1 : 0;
        }

        public override bool ValueToBoolean()
        {
            return value;
        }

        public override void Overwrite(Object value)
        {
            // Overwrites in place, so every holder of this instance sees the new value.
            this.value = value.ValueToBoolean();
        }

        protected override bool Equal(Object value)
        {
            return this.value == value.ValueToBoolean();
        }
    }
}
