/*
 * Byte item whose conversions from signed and unsigned 16- and 32-bit integers are plain casts; in
 * the default unchecked context they keep the low eight bits, so 300 becomes 44.
 */
using System;

namespace BelbeRa
{
    public class OBTERENItemBit : OBTERENItem<byte>
    {
        public OBTERENItemBit(byte init, int count, byte min, byte max)
            : base(init, count, min, max)
        {
        }

        public override byte FromInt16(Int16 val)
        {
            return (byte)val;
        }

        public override byte FromUInt16(UInt16 val)
        {
            return (byte)val;
        }

        public override byte FromInt32(Int32 val)
        {
            return (byte)val;
        }

        public override byte FromUInt32(UInt32 val)
        {
            return (byte)val;
        }
    }
}
