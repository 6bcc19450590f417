/*
 * Defines integer-backed values for two lookup tables held by the Enumerate singleton, Element and
 * Race. Text that parses as an integer is used as the key directly; other text is matched against
 * the table's names, and the first key with that name is taken. ValueToString maps the key back to
 * its name, so these values print and overwrite by name.
 */
using UnityEngine;
using Core.Utility;
using System;

namespace Core.Data.Value.Enum
{
    public class Element : Integer
    {
        public Element(string element)
        {
            var temp = 0;

            // A name with no match leaves value as it was before this loop.
            if(!int.TryParse(element, out temp))
            {
                foreach(var pair in Singleton<Core.Data.Enumerate>.Instance.Element)
                {
                    if(pair.Value == element)
                    {
                        this.value = pair.Key;
                        break;
                    }
                }
            }
            else
            {
                this.value = temp;
            }
        }

        public Element(int element) : base(element) { }

        public override Object Clone()
        {
            return new Element(this.value);
        }

        public override void Overwrite(Object v)
        {
            var temp = 0;

            // Overwriting from another Element works because its ValueToString gives a name, which
            // the loop maps back to the key; numeric text is taken as the key directly.
            if (!int.TryParse(v.ValueToString(), out temp))
            {
                foreach (var pair in Singleton<Core.Data.Enumerate>.Instance.Element)
                {
                    if (pair.Value == v.ValueToString())
                    {
                        this.value = pair.Key;
                        break;
                    }
                }
            }
            else
            {
                this.value = temp;
            }
        }

        public override string ValueToString()
        {
            // Needs value to be a key of the table; numeric input is stored without being checked
            // against it.
            return Singleton<Core.Data.Enumerate>.Instance.Element[this.value];
        }
    }

    public class Race : Integer
    {
        public Race(string race)
        {
            var temp = 0;

            if (!int.TryParse(race, out temp))
            {
                foreach (var pair in Singleton<Core.Data.Enumerate>.Instance.Race)
                {
                    if (pair.Value == race)
                    {
                        this.value = pair.Key;
                        break;
                    }
                }
            }
            else
            {
                this.value = temp;
            }
        }

        public Race(int race) : base(race) { }

        public override Object Clone()
        {
            return new Race(this.value);
        }

        /// <summary>
        /// Same lookup as Element.Overwrite, against the Race table.
        /// </summary>
        public override void Overwrite(Object v)
        {
            var temp = 0;

            if (!int.TryParse(v.ValueToString(), out temp))
            {
                foreach (var pair in Singleton<Core.Data.Enumerate>.Instance.Race)
                {
                    if (pair.Value == v.ValueToString())
                    {
                        this.value = pair.Key;
                        break;
                    }
                }
            }
            else
            {
                this.value = temp;
            }
        }

        public override string ValueToString()
        {
            return Singleton<Core.Data.Enumerate>.Instance.Race[this.value];
        }
    }
}
