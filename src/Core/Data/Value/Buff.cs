/*
 * Models an integer stat with three parts: a master value, a working base that starts equal to it,
 * and a buff offset. The effective value is base plus buff, floored at zero, and every conversion
 * and comparison uses it. Add and Sub change the buff on this instance and also return a copy,
 * while Mul and Div return a copy whose base is the master scaled by the operand. Overwriting with
 * a String switches the overwrite mode, and its end markers restore the base to the master.
 */
using UnityEngine;
using System;

namespace Core.Data.Value
{
    public class Buff : Core.Data.Value.Object
    {
        public enum BuffTypeEnum
        {
            None,
            Up,
            Down,
        }

        public enum OWTypeEnum
        {
            None,
            Limit,
            OverWrite,
            LimitEnd,
            OverWriteEnd,
        }

        public OWTypeEnum OverWiteType { get; set; }

        /// <summary>
        /// Compares the master with the effective value, buff included. Example: master 10, base
        /// 10, buff -3 gives value 7, so Down; with buff 0 it is None.
        /// </summary>
        public BuffTypeEnum BuffType
        {
            get
            {
                if (_master == value)
                {
                    return BuffTypeEnum.None;
                }
                else if (_master > value)
                {
                    return BuffTypeEnum.Down;
                }
                else
                {
                    return BuffTypeEnum.Up;
                }
            }
        }

        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _master;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _base;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _buff;

        public int value
        {
            get
            {
                // Example: base 5 and buff -8 sum to -3, which reads as 0.
                int val = _base + _buff;
                if(val < 0)
                {
                    val = 0;
                }
                return val;
            }
        }

        public int MasterValue
        {
            get
            {
                return _master;
            }

            set
            {
                // Setting the master also resets the base to it, dropping any earlier change to
                // the base.
                this._master = value;
                this._base = value;
            }
        }

        public int BaseValue
        {
            get
            {
                return this._base;
            }

            set
            {
                this._base = value;
            }
        }

        public int BuffValue
        {
            get
            {
                return this._buff;
            }

            set
            {
                this._buff = value;
            }
        }

        private OWTypeEnum _overwrite;

        public Buff(int value)
        {
            this.MasterValue = value;
            this.BuffValue = 0;
        }

        public Buff(string value)
        {
            this.MasterValue = int.Parse(value);
            this.BuffValue = 0;
        }

        public Buff(int master, int value, int buff, OWTypeEnum ow)
        {
            // MasterValue is set first because its setter overwrites the base; setting BaseValue
            // afterwards keeps the given base.
            this.MasterValue = master;
            this.BaseValue = value;
            this.BuffValue = buff;
            this.OverWiteType = ow;
        }

        public override Object Clone()
        {
            // Clones with OverWiteType, not with _overwrite, a field nothing shown ever sets.
            return new Buff((int)_master, (int)_base, (int)_buff, OverWiteType);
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
            return value == 0 ? false : true;
        }

        public override void Overwrite(Object value)
        {
            // A Buff operand supplies master and base but this instance keeps its own buff and
            // mode; the master goes first because its setter also resets the base.
            if (value.GetType() == typeof(Buff))
            {
                var temp = value as Buff;
                this.MasterValue = temp.MasterValue;
                this.BaseValue = temp.BaseValue;
            }
            else if(value.GetType() == typeof(Core.Data.Value.String))
            {
                try
                {
                    // Enum.Parse ignores case here and throws on text naming no member; that
                    // exception is caught below and logged.
                    var owType = (OWTypeEnum)System.Enum.Parse(typeof(OWTypeEnum), value.ValueToString(), true);
                    switch (owType)
                    {
                        case OWTypeEnum.Limit:
                            OverWiteType = OWTypeEnum.Limit;
                            break;
                        // LimitEnd clears only a Limit mode, while OverWriteEnd clears whatever
                        // mode is set; both restore the base to the master.
                        case OWTypeEnum.LimitEnd:
                            if (OverWiteType == OWTypeEnum.Limit)
                            {
                                OverWiteType = OWTypeEnum.None;
                                BaseValue = MasterValue;
                            }
                            break;
                        case OWTypeEnum.OverWrite:
                            OverWiteType = OWTypeEnum.OverWrite;
                            break;
                        case OWTypeEnum.OverWriteEnd:
                            OverWiteType = OWTypeEnum.None;
                            BaseValue = MasterValue;
                            break;
                        // None leaves the mode unchanged.
                        default:
                            break;
                    }
                }
                catch
                {
                    Debug.LogError("Unknown OWType => " + value.ValueToString());
                }
                
            }
            else
            {
                // Any other value type replaces the base, leaving master and buff as they are.
                this.BaseValue = value.ValueToInteger();
            }
        }

        protected override Core.Data.Value.Object Add(Object value)
        {
            // Mutates this buff and returns a separate copy. Example: buff 2 plus an operand of 3
            // leaves this buff at 5 and returns a copy with buff 5.
            this.BuffValue = this.BuffValue + value.ValueToInteger();

            return new Buff(MasterValue, BaseValue, BuffValue, OverWiteType);
        }

        protected override Core.Data.Value.Object Sub(Object value)
        {
            // Same as Add with the operand subtracted: buff 2 minus 3 leaves -1 here and in the
            // copy.
            this.BuffValue = this.BuffValue - value.ValueToInteger();

            return new Buff(MasterValue, BaseValue, BuffValue, OverWiteType);
        }

        protected override Core.Data.Value.Object Mul(Object value)
        {
            // Does not modify this instance; the copy's base is the master times the operand, not
            // the current base. Example: master 10 times 3 gives base 30.
            return new Buff(MasterValue, MasterValue * value.ValueToInteger(), BuffValue, OverWiteType);
        }

        protected override Core.Data.Value.Object Div(Object value)
        {
            // Integer division truncates toward zero, and an operand of zero throws
            // DivideByZeroException.
            return new Buff(MasterValue, MasterValue / value.ValueToInteger(), BuffValue, OverWiteType);
        }

        public void Reset()
        {
            // Only the buff is cleared; base and mode stay.
            BuffValue = 0;
        }

        protected override bool Equal(Object value)
        {
            return this.value == value.ValueToInteger();
        }

        protected override bool Less(Object value)
        {
            return this.value < value.ValueToInteger();
        }

        protected override bool More(Object value)
        {
            return this.value > value.ValueToInteger();
        }

        protected override bool Fewer(Object value)
        {
            // Fewer tests at most and Over at least, both on the floored effective value.
            return this.value <= value.ValueToInteger();
        }

        protected override bool Over(Object value)
        {
            return this.value >= value.ValueToInteger();
        }
    }
}
