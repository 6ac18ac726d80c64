/*
 * Stores signed 16-bit values that are read and written as fixed-point text, with the decimal
 * position either a literal or element 0 of another item. SetStringValue only records the sign and
 * digit groups in a ValueThunk. ForceThunk computes the integer when the value is read or
 * ForceParse runs, using the decimal position at that moment. With the Multiplier flag on, listed
 * items are scaled by ten, and text that is not a number is tried as an enum name.
 */
using System;
using System.Collections.Generic;
using static BelbeRa.Common;

namespace BelbeRa
{
    public class OBTERENItemSINT16 : OBTERENItem<Int16>
    {
        /// <summary>
        /// Pending parse of one element. Forced starts true, so the thunk that SetRawValue stores
        /// marks the raw value as current.
        /// </summary>
        class ValueThunk : ICloneable
        {
            public bool Forced = true;
            public bool Negative;
            public int LeftOfDec;
            public int RightOfDec;
            /// <summary>
            /// Count of fraction digits as typed, so leading zeros count: "1.05" stores RightOfDec
            /// 5 with DecPos 2.
            /// </summary>
            public sbyte DecPos;
            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        public Common.eDecPtType DecPtType;
        public sbyte DecPtLiteral;
        public string DecPtItem;
        ValueThunk[] ValueThunks;

        public override object Clone()
        {
            var ret = (OBTERENItemSINT16)base.Clone();

            ret.ValueThunks = Helper.OneLevelDeepCopy(ValueThunks);

            return ret;
        }

        /// <summary>
        /// Reports the decimal-position item as the only dependency, since GetDecPtPos reads its
        /// element 0 whenever a thunk is forced.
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
        /// The integer part is scaled by 10^decpt and the fraction digits by 10^(decpt - DecPos).
        /// With decpt 2, "-1.5" gives -100 - 50 = -150, and "1.234" gives 123.4, which
        /// Convert.ToInt16 rounds to 123. Results beyond Int16 range throw OverflowException.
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

                try
                {
                    SetRawValue(idx, Convert.ToInt16(result));
                }
                catch
                {
                    SetRawValue(idx, Convert.ToInt16(result));
                }
                // Marked forced after storing, so a failed conversion stays pending.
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
        /// Converts every pending element now; any failure is rethrown as OBTERENItemException with
        /// the item's Description appended.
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
        /// The named item's element 0 is read as Int16 and narrowed to sbyte.
        /// </summary>
        sbyte GetDecPtPos()
        {
            if (DecPtType == Common.eDecPtType.eLiteral)
            {
                return DecPtLiteral;
            }
            else
            {
                return (sbyte)Environment.GetItem(DecPtItem).GetInt16Val(0);
            }
        }

        /// <summary>
        /// With Multiplier on and the name listed in MulDepItems, integer text is divided by ten
        /// with truncation: "125" becomes "12". Text with a decimal point makes Convert.ToInt32
        /// throw, and the swallowed exception leaves the text unchanged.
        /// </summary>
        internal static string multPreWriteHandling(OBTERENItem item, string newval)
        {
            string retVal = newval;
            try
            {
                if (GlobalVariables.Multiplier.Equals(true))
                {
                    OBTERENOperations.multListsetup();
                    List<string> multiplyitems = GlobalVariables.MulDepItems;
                    for (int list = 0; list < multiplyitems.Count; list++)
                    {
                        if (item.Name == multiplyitems[list])
                        {
                            retVal = (Convert.ToInt16((Convert.ToInt32(newval) / 10))).ToString();
                        }
                    }
                }
            }
            catch
            {}
            return retVal;
        }

        /// <summary>
        /// Multiplies a listed item's text by ten for display, so "12" shows as "120". Text
        /// containing a point, or a product beyond Int16, throws and is returned unscaled, so this
        /// only acts when the decimal position is 0.
        /// </summary>
        internal static string multPreDisplayHandling(OBTERENItem item, string prevalue)
        {
            string retVal = prevalue;
            try
            {
                if (GlobalVariables.Multiplier.Equals(true))
                {
                    OBTERENOperations.multListsetup();
                    List<string> multiplyitems = GlobalVariables.MulDepItems;
                    for (int list = 0; list < multiplyitems.Count; list++)
                    {
                        if (item.Name == multiplyitems[list])
                        {
                            retVal = (Convert.ToInt16((Convert.ToInt16(prevalue) * 10))).ToString();
                        }
                    }
                }
            }
            catch
            {}
            return retVal;
        }

        /// <summary>
        /// The write multiplier runs first, so with it on "120" is parsed as "12". Any exception in
        /// the numeric path, including empty text or non-digits, sends the original text to the
        /// enum lookup in the catch block.
        /// </summary>
        public override void SetStringValue(int idx, string val)
        {
            try
            {
                bool negative;
                string working_val = multPreWriteHandling(this, val);

                if (working_val[0] == '-')
                {
                    negative = true;
                    working_val = working_val.Substring(1);
                }
                else
                {
                    negative = false;
                }
                // Only the first '.' splits, so "1.2.3" leaves "2.3" as the fraction and int.Parse
                // rejects it.
                var parts = working_val.Split(new char[] { '.' }, 2);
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

                // Nothing is converted or range-checked until ForceThunk runs.
                ValueThunks[idx] = newthunk;
            }
            catch
            {
                // enumId ends as the index of the last group that lists the text, and keeps its
                // earlier value when no group does.
                for (int group = 0; group < EnumGroupName.Count; group++)
                {
                    for (int enums = 0; enums < Environment.ItemDef.GetEnumGroup(EnumGroupName[group]).Enums.Count; enums++)
                    {
                        if (val == Environment.ItemDef.GetEnumGroup(EnumGroupName[group])
                                                   .Enums[enums].Name)
                        {
                            enumId = group;
                        }
                    }
                }
                // With no enum groups, the element is left unchanged.
                if (EnumGroupName.Count != 0)
                {
                    // An unknown name makes GetEnum throw KeyNotFoundException, which is
                    // passed on, as non-number text throws in the 32-bit types.
                    SetInt16Val(idx, (Int16)Environment.ItemDef.GetEnum(EnumGroupName[enumId], val).Value);
                }
            }
        }
        public override Int16 GetRawValue(int idx)
        {
            ForceThunk(idx);
            return base.GetRawValue(idx);
        }
        /// <summary>
        /// The thunk array is allocated only here, sized to ValueCount. A raw write installs a
        /// thunk with Forced true, which replaces any pending text.
        /// </summary>
        public override void SetRawValue(int idx, Int16 v)
        {
            if (ValueThunks == null)
            {
                ValueThunks = new ValueThunk[ValueCount];
            }
            ValueThunks[idx] = new ValueThunk();
            base.SetRawValue(idx, v);
        }
        /// <summary>
        /// Inserts the point decpt digits from the right, so raw -150 with decpt 2 gives "-1.50".
        /// The sign is removed first so that padding goes after it.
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
                    // Keeps one digit before the point: raw 5 with decpt 2 becomes "005", then
                    // "0.05".
                    str = new String('0', (decpt - str.Length) + 1) + str;
                }
                str = str.Substring(0, str.Length - decpt) + "." + str.Substring(str.Length - decpt);
            }
            if (negative)
            {
                str = "-" + str;
            }

            return multPreDisplayHandling(this, str);
        }

        public OBTERENItemSINT16(Int16 init, int count, Int16 min, Int16 max, sbyte DecPt)
            : base(init, count, min, max)
        {
            this.DecPtType = eDecPtType.eLiteral;
            this.DecPtLiteral = DecPt;
            this.DecPtItem = "";
        }

        public OBTERENItemSINT16(Int16 init, int count, Int16 min, Int16 max, string DecPt)
            : base(init, count, min, max)
        {
            this.DecPtType = eDecPtType.eItem;
            this.DecPtItem = DecPt;
            this.DecPtLiteral = 0;
        }

        public override Int16 FromInt16(Int16 val)
        {
            return val;
        }

        /// <summary>
        /// This is a plain cast, so in the default unchecked context 40000 becomes -25536.
        /// FromUInt32 uses Convert instead and throws OverflowException above 32767.
        /// </summary>
        public override Int16 FromUInt16(UInt16 val)
        {
            return (Int16)val;
        }

        public override UInt16 ToUInt16(Int16 val)
        {
            return (UInt16)val;
        }

        public override Int16 FromInt32(Int32 val)
        {
            return (Int16)val;
        }

        public override Int16 FromUInt32(UInt32 val)
        {
            return Convert.ToInt16(val);
        }
    }
}
