/*
 * Stores signed 32-bit values as fixed-point text with a literal or item-supplied decimal
 * position. SetStringValue records the sign and digit groups in a ValueThunk, and ForceThunk
 * computes the scaled integer when the raw value or text is read or ForceParse runs. No multiplier
 * scaling or enum lookup is applied here.
 */
using System;
using System.Collections.Generic;
using static BelbeRa.Common;

namespace BelbeRa
{
    public class OBTERENItemSINT32 : OBTERENItemDouble<Int32>
    {
        /// <summary>
        /// Pending parse of one element; Forced starts true, so thunks made by SetRawValue mark the
        /// raw value as current.
        /// </summary>
        class ValueThunk : ICloneable
        {
            public bool Forced = true;
            public bool Negative;
            public int LeftOfDec;
            public int RightOfDec;
            public sbyte DecPos;
            public object Clone()
            {
                return MemberwiseClone();
            }
        }
        public Common.eDecPtType DecPtType;
        public sbyte DecPtLiteral;
        public string DecPtItem;

        /// <summary>
        /// Allocated only by SetRawValue; SetStringValue indexes it directly, so a raw write must
        /// come first.
        /// </summary>
        ValueThunk[] ValueThunks;
        public override object Clone()
        {
            var ret = (OBTERENItemSINT32)base.Clone();

            ret.ValueThunks = Helper.OneLevelDeepCopy(ValueThunks);

            return ret;
        }
        /// <summary>
        /// Names the decimal-position item as the sole dependency, since its element 0 is read each
        /// time a thunk is forced.
        /// </summary>
        public override IEnumerable<string> ParseDependencyList
        {
            get
            {
                if (DecPtType == Common.eDecPtType.eItem)
                {
                    return new List<string>(new string[] { DecPtItem });
                }
                else
                {
                    return base.ParseDependencyList;
                }
            }
        }
        /// <summary>
        /// With decpt 3, "2.05" gives LeftOfDec 2 scaled to 2000 plus 5 × 10^(3-2) = 50, so 2050.
        /// Convert.ToInt32 rounds any leftover fraction and throws OverflowException outside Int32
        /// range.
        /// </summary>
        void ForceThunk(int idx)
        {
            if (ValueThunks[idx].Forced == false)
            {
                var decpt = GetDecPtPos();
                int mult = ValueThunks[idx].Negative ? -1 : 1;
                var intpart = mult * ValueThunks[idx].LeftOfDec * Math.Pow(10, decpt);
                var fracpart = mult * ValueThunks[idx].RightOfDec * Math.Pow(10, decpt - ValueThunks[idx].DecPos);
                var result = intpart + fracpart;

                SetRawValue(idx, Convert.ToInt32(result));
                ValueThunks[idx].Forced = true;
            }
        }
        void ForceAllThunks()
        {
            for (int i = 0; i < ValueCount; i++)
            {
                ForceThunk(i);
            }
        }
        /// <summary>
        /// Forces every element now; the first failure is rethrown as OBTERENItemException with
        /// Description appended.
        /// </summary>
        public override void ForceParse()
        {
            try
            {
                ForceAllThunks();
            }
            catch (Exception e)
            {
                throw new OBTERENItemException(e.Message + " - " + Description);
            }
        }
        /// <summary>
        /// An item-supplied position is element 0 of that item, narrowed to sbyte.
        /// </summary>
        sbyte GetDecPtPos()
        {
            if (DecPtType == Common.eDecPtType.eLiteral)
            {
                return DecPtLiteral;
            }
            else
            {
                return (sbyte)Environment.GetItem(DecPtItem).GetInt32Val(0);
            }
        }
        /// <summary>
        /// There is no try here, so empty text throws IndexOutOfRangeException and non-digits throw
        /// FormatException straight to the caller. Each digit group must fit int.Parse.
        /// </summary>
        public override void SetStringValue(int idx, string val)
        {
            bool negative;
            if (val[0] == '-')
            {
                negative = true;
                val = val.Substring(1);
            }
            else
            {
                negative = false;
            }
            // Only the first '.' splits; ".5" gives an integer part of 0, and "5." gives no
            // fraction.
            var parts = val.Split(new char[] { '.' }, 2);
            ValueThunk newthunk = new ValueThunk();
            newthunk.Forced = false;
            if (parts[0] == string.Empty)
            {
                newthunk.LeftOfDec = 0;
            }
            else
            {
                newthunk.LeftOfDec = int.Parse(parts[0]);
            }
            if (parts.Length == 1 || parts[1] == string.Empty)
            {
                newthunk.RightOfDec = 0;
                newthunk.DecPos = 0;
            }
            else
            {
                newthunk.RightOfDec = int.Parse(parts[1]);
                newthunk.DecPos = (sbyte)parts[1].Length;
            }
            if (negative)
            {
                newthunk.Negative = true;
            }

            // Conversion and range checks wait until ForceThunk runs.
            ValueThunks[idx] = newthunk;
        }
        /// <summary>
        /// Forces first, so pending text uses the current decimal position.
        /// </summary>
        public override Int32 GetRawValue(int idx)
        {
            ForceThunk(idx);
            return base.GetRawValue(idx);
        }
        /// <summary>
        /// Each raw write installs a thunk with Forced true, which replaces any pending text for
        /// that element.
        /// </summary>
        public override void SetRawValue(int idx, Int32 v)
        {
            if (ValueThunks == null)
            {
                ValueThunks = new ValueThunk[ValueCount];
            }
            ValueThunks[idx] = new ValueThunk();
            base.SetRawValue(idx, v);
        }
        /// <summary>
        /// Puts the point decpt digits from the right after stripping the sign: raw 2050 with decpt
        /// 3 gives "2.050", and raw -7 gives "-0.007".
        /// </summary>
        public override string GetStringValue(int idx)
        {
            ForceThunk(idx);
            var str = base.GetStringValue(idx);
            var decpt = GetDecPtPos();
            bool negative;
            if (str[0] == '-')
            {
                negative = true;
                str = str.Substring(1);
            }
            else
            {
                negative = false;
            }
            if (decpt != 0)
            {
                if (str.Length <= decpt)
                {
                    str = new String('0', (decpt - str.Length) + 1) + str;
                }
                str = str.Substring(0, str.Length - decpt) + "." + str.Substring(str.Length - decpt);
            }
            if (negative)
            {
                str = "-" + str;
            }

            return str;
        }
        public OBTERENItemSINT32(Int32 init, int count, Int32 min, Int32 max, sbyte DecPt)
            : base(init, count, min, max)
        {
            this.DecPtType = eDecPtType.eLiteral;
            this.DecPtLiteral = DecPt;
            this.DecPtItem = "";
        }

        /// <summary>
        /// Reads the decimal position from element 0 of the item named DecPt each time a value is
        /// forced or formatted.
        /// </summary>
        public OBTERENItemSINT32(Int32 init, int count, Int32 min, Int32 max, string DecPt)
            : base(init, count, min, max)
        {
            this.DecPtType = eDecPtType.eItem;
            this.DecPtItem = DecPt;
            this.DecPtLiteral = 0;
        }

        public override Int32 FromInt16(Int16 val)
        {
            return Convert.ToInt32(val);
        }

        public override Int32 FromUInt16(UInt16 val)
        {
            return Convert.ToInt32(val);
        }

        public override Int32 FromInt32(Int32 val)
        {
            return val;
        }

        /// <summary>
        /// Convert throws OverflowException for values above 2147483647.
        /// </summary>
        public override Int32 FromUInt32(UInt32 val)
        {
            return Convert.ToInt32(val);
        }
    }
}
