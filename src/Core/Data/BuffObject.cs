/*
 * Extends the data object so that, once it holds at least one child object, the keys "Base",
 * "Buff" and "Value" read from its two integer fields, with "Value" their sum (10 and 3 give a new
 * Integer 13); other keys, or an object with no children, fall through to the base lookup.
 */
using System;

namespace Core.Data
{
    public class BuffObject : Object
    {
        Core.Data.Value.Integer BasePower;
        Core.Data.Value.Integer BuffPower;

        public override Core.Data.Value.Object GetValue(string key)
        {
            var ret = base.GetValue(key);

            if (GetObjectKeys().Length > 0)
            {
                if (key == "Base")
                {
                    return BasePower;
                }
                else if (key == "Buff")
                {
                    return BuffPower;
                }
                else if (key == "Value")
                {
                    return new Core.Data.Value.Integer((int)BasePower.value + (int)BuffPower.value);
                }
            }

            return ret;
        }
    }
}
