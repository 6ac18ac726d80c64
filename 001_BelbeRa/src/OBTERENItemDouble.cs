using System;

namespace BelbeRa
{
    /// <summary>
    /// A 32-bit item: each value takes two 16-bit registers, the high word at the lower address.
    /// </summary>
    public abstract class OBTERENItemDouble<T> : OBTERENItem<T> where T : struct, IConvertible
    {
        public OBTERENItemDouble(T init, int count, T min, T max)
            : base(init, count, min, max)
        {
        }

        internal override int WordsPerValue
        {
            get { return 2; }
        }

        internal override void SetWords(int idx, ushort[] words)
        {
            UInt32 val = ((UInt32)words[0] << 16) | words[1];
            // A signed item takes the 32 bits as Int32, so negative values come through.
            SetRawValue(idx, typeof(T) == typeof(Int32) ? FromInt32(unchecked((Int32)val)) : FromUInt32(val));
        }
    }
}
