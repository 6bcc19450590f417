/*
 * Defines the typed values held by data objects: an abstract base that builds values from a type
 * name and text, and String and Integer implementations that store their content in anti-cheat
 * obscured types. Arithmetic and comparison operators on the base forward to protected virtual
 * hooks, which by default log a warning and return the left operand or false, so each subclass
 * supports only the operations it overrides. String supports concatenation and text equality,
 * while Integer supports all four arithmetic operations and every comparison, converting the right
 * operand with ValueToInteger.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core.Data.Value
{
        public abstract class Object
        {
                /// <summary>
                /// The four basic types accept both a capitalized and a lowercase spelling; the
                /// enum kinds and Buff accept only the spelling listed.
                /// </summary>
                public static Object Generate(string type, string value)
                {
                        Object obj = null;
                        switch (type)
                        {
                                // An unknown type name logs an error and falls through to the
                                // String case, so the caller gets a String holding the text
                                // instead of null.
                                default:
				UnityEngine.Debug.LogError("Core.Data.Value.*** Unknown Type => " + type);
				goto case "String";
                case "String":
                case "string":
                    obj = new String(value);
                    break;
                case "Integer":
                case "int":
                    obj = new Integer(value);
                    break;
                case "Float":
                case "float":
                    obj = new Floating(value);
                    break;
                case "Boolean":
                case "bool":
                    obj = new Boolean(value);
                    break;
                case "Buff":
                    obj = new Buff(value);
                    break;
                case "Enum.Element":
                    obj = new Core.Data.Value.Enum.Element(value);
                    break;
                case "Enum.Race":
                    obj = new Core.Data.Value.Enum.Race(value);
                    break;
            }
            return obj;
        }

				public abstract Object Clone();

        public abstract string ValueToString();
        public abstract int ValueToInteger();
        public abstract float ValueToFloat();
        public abstract bool ValueToBoolean();

        public abstract void Overwrite(Object value);

        protected virtual Object Add(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Add]");
            return this;
        }

        protected virtual Object Sub(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Sub]");
            return this;
        }

        protected virtual Object Mul(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Mul]");
            return this;
        }

        protected virtual Object Div(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Div]");
            return this;
        }

        /// <summary>
        /// By default equality is reference identity, so == on two distinct instances of a type
        /// without an override is false even when their contents match.
        /// </summary>
        protected virtual bool Equal(Object value)
        {
            return ReferenceEquals(this, value);
        }

        protected virtual bool Less(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Less]");
            return false;
        }

        protected virtual bool More(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [More]");
            return false;
        }

        protected virtual bool Fewer(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Fewer]");
            return false;
        }

        protected virtual bool Over(Object value)
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Over]");
            return false;
        }

        /// <summary>
        /// Equals and GetHashCode stay reference-based and do not consult Equal, so hashing and
        /// List.Contains treat two values with equal content as different even where == says they
        /// match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return ValueToString();
        }

        public virtual void Increment()
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Increment]");
        }

        public virtual void Decrement()
        {
            UnityEngine.Debug.LogWarning($"{GetType().ToString()} Non-Support Method [Decrement]");
        }

        /// <summary>
        /// Operators dispatch on the left operand's type, so order matters: Integer 2 + String "3"
        /// gives Integer 5, while String "3" + Integer 2 gives String "32".
        /// </summary>
        public static Object operator +(Object value1, Object value2)
        {
            return value1.Add(value2);
        }

        public static Object operator -(Object value1, Object value2)
        {
            return value1.Sub(value2);
        }

        public static Object operator *(Object value1, Object value2)
        {
            return value1.Mul(value2);
        }

        public static Object operator /(Object value1, Object value2)
        {
            return value1.Div(value2);
        }

        public static bool operator ==(Object value1, Object value2)
        {
            // Casting to object avoids recursing into this operator, so a comparison with null is
            // a plain reference check and v == null is true only when v is null.
            if ((object)value2 == null)
                return (object)value1 == null;
            return value1.Equal(value2);
        }

        public static bool operator !=(Object value1, Object value2)
        {
            if ((object)value2 == null)
                return (object)value1 != null;
            return !value1.Equal(value2);
        }

        public static bool operator <(Object value1, Object value2)
        {
            return value1.Less(value2);
        }

        public static bool operator >(Object value1, Object value2)
        {
            return value1.More(value2);
        }

        public static bool operator <=(Object value1, Object value2)
        {
            return value1.Fewer(value2);
        }

        public static bool operator >=(Object value1, Object value2)
        {
            return value1.Over(value2);
        }
    }

    public class String : Core.Data.Value.Object
    {
        public ObscuredString value;

        public String(string value)
        {
            this.value = value;
        }

		public override Core.Data.Value.Object Clone()
		{
            return new String((string)value);
		}

		public override string ValueToString()
        {
            return value;
        }

        /// <summary>
        /// Text that does not parse logs the text and the exception and yields 0 instead of
        /// throwing.
        /// </summary>
        public override int ValueToInteger()
        {
            int val = 0;
            try
            {
                val = int.Parse(value);
            }catch(System.Exception e)
            {
                UnityEngine.Debug.Log("Int Parse => " + value);
                UnityEngine.Debug.LogException(e);
            }
            return val;
        }

        /// <summary>
        /// Parsed with invariant culture, so "1.5" means one and a half in any locale; unlike
        /// ValueToInteger, a parse exception here reaches the caller.
        /// </summary>
        public override float ValueToFloat()
        {
            var val = 0.0f;
            val = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            return val;
        }

		/// <summary>
		/// bool.TryParse accepts only "true" and "false", in any letter case and with surrounding
		/// spaces, so "1" or "yes" give false.
		/// </summary>
		public override bool ValueToBoolean()
		{
			var ret = false;
			if (!bool.TryParse(value, out ret))
			{// bool 로 파싱할 수 없는 문자열 일 경우.
				return false;
			}
			return ret;
		}

		public override void Overwrite(Core.Data.Value.Object value)
        {
            // Takes the other value's string form, so overwriting with Integer 7 stores "7".
            this.value = value.ValueToString();
        }

        protected override Core.Data.Value.Object Add(Core.Data.Value.Object value)
        {
            string result = this.value + value.ValueToString();

            return new String(result);
        }

        protected override bool Equal(Core.Data.Value.Object value)
        {
            // Compares against the other value's text, so String "7" == Integer 7 is true.
            return this.value == value.ValueToString();
        }
    }

	public class Integer : Core.Data.Value.Object
	{
		public ObscuredInt value;

		public Integer()
		{

		}

		public Integer(int value)
		{
			this.value = value;
		}

		/// <summary>
		/// Text that does not parse is logged and value is left unassigned instead of throwing.
		/// </summary>
		public Integer(string value)
		{
            try
            {
                this.value = (int.Parse(value));
            }
            catch
            {
                UnityEngine.Debug.Log(value);
            }
		}

		public override Core.Data.Value.Object Clone()
		{
			return new Integer((int)value);
		}

		public override string ValueToString()
		{
			return value.ToString();
		}

		public override int ValueToInteger()
		{
			return value;
		}

		public override float ValueToFloat()
		{
			return value;
		}

		public override bool ValueToBoolean()
		{
			// Any nonzero value, negative ones included, is true.
			return value == 0 ? false : true;
		}

		public override void Overwrite(Core.Data.Value.Object value)
		{
			this.value = value.ValueToInteger();
		}

		protected override Core.Data.Value.Object Add(Core.Data.Value.Object value)
		{
            // Widening to long before adding lets CheckInt clamp instead of wrapping, so
            // int.MaxValue + 1 stays int.MaxValue.
            long result = (long)(int)this.value + value.ValueToInteger();
            result = CheckInt(result);

            return new Integer((int)result);
		}

		protected override Core.Data.Value.Object Sub(Core.Data.Value.Object value)
		{
            long result = (long)(int)this.value - value.ValueToInteger();
            result = CheckInt(result);

			return new Integer((int)result);
		}

		protected override Core.Data.Value.Object Mul(Core.Data.Value.Object value)
		{
            // The product of two ints always fits in a long, so clamping covers every case: 100000
            // * 100000 becomes int.MaxValue.
            long result = (long)(int)this.value * value.ValueToInteger();
            result = CheckInt(result);

			return new Integer((int)result);
		}

		protected override Core.Data.Value.Object Div(Core.Data.Value.Object value)
		{
			// Integer division truncates toward zero, so 7 / 2 is 3 and -7 / 2 is -3, and this
			// result is not clamped.
			var result = (int)this.value / value.ValueToInteger();

			return new Integer(result);
		}

		protected override bool Equal(Core.Data.Value.Object value)
		{
			// A non-integer right operand goes through ValueToInteger, so comparing with String
			// "abc" compares with 0 after a logged parse error.
			return (int)this.value == value.ValueToInteger();
		}

		protected override bool Less(Core.Data.Value.Object value)
		{
			return (int)this.value < value.ValueToInteger();
		}

		protected override bool More(Core.Data.Value.Object value)
		{
			return (int)this.value > value.ValueToInteger();
		}

		protected override bool Fewer(Core.Data.Value.Object value)
		{
			return (int)this.value <= value.ValueToInteger();
		}

		protected override bool Over(Core.Data.Value.Object value)
		{
			return (int)this.value >= value.ValueToInteger();
		}

        /// <summary>
        /// Clamps a long into int range first, so Convert.ToInt32 cannot throw.
        /// </summary>
        int CheckInt(long value)
        {
            long RetVal = value;
            if (RetVal > int.MaxValue)
                RetVal = int.MaxValue;
            if (RetVal < int.MinValue)
                RetVal = int.MinValue;

            return System.Convert.ToInt32(RetVal);
        }

        public override void Increment()
        {
            // Increment and Decrement change this instance in place, while the arithmetic
            // operators return new Integer objects.
            value = (int)value + 1;
        }

        public override void Decrement()
        {
            value = (int)value - 1;
        }
    }
}
