using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelbeRa
{
    /// <summary>
    /// One item of a definition: its description from the definition files and, in the typed
    /// subclasses, its values.
    /// </summary>
    public abstract class OBTERENItem : ICloneable
    {
        public string Name;
        public List<string> dependency = new List<string>();
        public bool NoWrite;
        public int MBAddress;
        public int SecurityLevel;
        public bool Persistent;
        public bool Switched;
        public int SwitchSetting;
        public string StatusItemName;
        public string Description;
        public bool SafeStart;
        public Rule Rule;
        public List<string> EnumGroupName = new List<string>();
        public List<OBTERENItemGroup> Groups = new List<OBTERENItemGroup>();
        public List<OBTERENItemGroup> hisGroups = new List<OBTERENItemGroup>();
        public List<string> DocNum = new List<string>();
        public int IndexOffset;
        public int enumId;
        /// <summary>
        /// The set the item belongs to; decimal points taken from another item and enum names
        /// are looked up through it.
        /// </summary>
        public OBTERENItemEnvironment Environment;
        public int ValueCount { get; protected set; }

        public abstract void ParseMin(string min);
        public abstract void ParseMax(string max);

        /// <summary>
        /// Same runtime type with the values copied; the lists are shared.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// A deep copy: a clone with its own lists.
        /// </summary>
        public OBTERENItem Copy()
        {
            var copy = (OBTERENItem)Clone();
            copy.dependency = new List<string>(dependency);
            copy.EnumGroupName = new List<string>(EnumGroupName);
            copy.Groups = new List<OBTERENItemGroup>(Groups);
            copy.hisGroups = new List<OBTERENItemGroup>(hisGroups);
            copy.DocNum = new List<string>(DocNum);
            return copy;
        }

        /// <summary>
        /// Names of the items that must be parsed before this one.
        /// </summary>
        public virtual IEnumerable<string> ParseDependencyList
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// Converts any text still pending into values.
        /// </summary>
        public virtual void ForceParse()
        {
        }

        public abstract string GetStringValue(int idx);
        public abstract void SetStringValue(int idx, string val);
        public abstract Int16 GetInt16Val(int idx);
        public abstract UInt32 GetUInt32Val(int idx);
        public abstract Int32 GetInt32Val(int idx);
        public abstract void SetInt16Val(int idx, Int16 val);

        /// <summary>
        /// Modbus registers (or coils) per value.
        /// </summary>
        internal virtual int WordsPerValue
        {
            get { return 1; }
        }

        /// <summary>
        /// Sets one value from the WordsPerValue words read for it.
        /// </summary>
        internal abstract void SetWords(int idx, ushort[] words);
    }

    /// <summary>
    /// An item holding ValueCount values of type T.
    /// </summary>
    public abstract class OBTERENItem<T> : OBTERENItem where T : struct, IConvertible
    {
        T[] values;
        T min;
        T max;

        /// <summary>
        /// Stores init in every slot through the virtual SetRawValue.
        /// </summary>
        public OBTERENItem(T init, int count, T min, T max)
        {
            ValueCount = count;
            values = new T[count];
            this.min = min;
            this.max = max;
            for (int i = 0; i < count; i++)
            {
                SetRawValue(i, init);
            }
        }

        public override object Clone()
        {
            var ret = (OBTERENItem<T>)base.Clone();
            ret.values = (T[])values.Clone();
            return ret;
        }

        public virtual T GetRawValue(int idx)
        {
            return values[idx];
        }

        public virtual void SetRawValue(int idx, T v)
        {
            values[idx] = v;
        }

        public override string GetStringValue(int idx)
        {
            return Convert.ToString(GetRawValue(idx), CultureInfo.InvariantCulture);
        }

        public override void SetStringValue(int idx, string val)
        {
            SetRawValue(idx, Parse(val));
        }

        public override void ParseMin(string min)
        {
            this.min = Parse(min);
        }

        public override void ParseMax(string max)
        {
            this.max = Parse(max);
        }

        static T Parse(string val)
        {
            return (T)Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
        }

        public abstract T FromInt16(Int16 val);
        public abstract T FromUInt16(UInt16 val);
        public abstract T FromInt32(Int32 val);
        public abstract T FromUInt32(UInt32 val);

        /// <summary>
        /// The value sent to a register.
        /// </summary>
        public virtual UInt16 ToUInt16(T val)
        {
            return Convert.ToUInt16(val);
        }

        public override Int16 GetInt16Val(int idx)
        {
            return Convert.ToInt16(GetRawValue(idx));
        }

        public override UInt32 GetUInt32Val(int idx)
        {
            return Convert.ToUInt32(GetRawValue(idx));
        }

        public override Int32 GetInt32Val(int idx)
        {
            return Convert.ToInt32(GetRawValue(idx));
        }

        public override void SetInt16Val(int idx, Int16 val)
        {
            SetRawValue(idx, FromInt16(val));
        }

        internal override void SetWords(int idx, ushort[] words)
        {
            SetRawValue(idx, FromUInt16(words[0]));
        }
    }
}
