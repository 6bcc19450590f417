/*
 * Tests a data object against one comparison configured by injection: Key names the value to read,
 * Value is the operand and Comp picks the operator. When accessors have been injected, both Key
 * and Value are treated as format strings filled from them before the lookup. Equal and NotEqual
 * compare string forms, while Less, More, Fewer and Over compare as floats meaning <, >, <= and
 * >=.
 */
using Core.DependencyInjection;
using System.Collections.Generic;
using UnityEngine;
using Core.Data.Value.Accessor;


namespace Core.Data
{
	public class Filter : IObject
	{
		public string Key;
		public string Value;
		public string Comp;

		public bool check(Object data)
		{
            var _key = Key;
            var _value = Value;
            // Placeholders {0}, {1} and so on are filled in injection order, so Key "Slot{0}" with
            // one accessor whose string form is 2 reads "Slot2".
            if (formatValues != null)
            {
                _key = string.Format(Key, formatValues.ToArray());
                _value = string.Format(Value, formatValues.ToArray());
            }

            var v = data.GetValue(_key);
            if (v != null)
            {
                switch (Comp)
                {
                    case "Equal": return v.ValueToString() == _value;
                    case "NotEqual": return v.ValueToString() != _value;
                    case "Less": return v.ValueToFloat() < System.Convert.ToSingle(_value);
                    case "More": return v.ValueToFloat() > System.Convert.ToSingle(_value);
                    case "Fewer": return v.ValueToFloat() <= System.Convert.ToSingle(_value);
                    case "Over": return v.ValueToFloat() >= System.Convert.ToSingle(_value);
                }
            }
            // A missing value, or a Comp outside the six names, gives false.
            return false;
		}

		public void ArgumentsInjection(Arguments args)
		{
			if (args != null)
			{
                var value = args.GetValue("Key");
                if (value != null)
                    Key = value.ValueToString();
                value = args.GetValue("Value");
                if (value != null)
                    Value = value.ValueToString();
                value = args.GetValue("Comp");
                if (value != null)
                    Comp = value.ValueToString();
			}
		}

        private List<IAccessor> formatValues;
        public void InstanceInjection(string name, object instance)
        {
            if (formatValues == null)
                formatValues = new List<IAccessor>();
                
            formatValues.Add((IAccessor)instance);
        }
	}
}
