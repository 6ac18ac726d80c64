/*
 * Unsigned byte item whose four integer conversions are plain casts; in the default unchecked
 * context they keep the low eight bits, so -1 becomes 255 and 300 becomes 44.
 */
using System;

namespace BelbeRa
{
    public class OBTERENItemUINT8 : OBTERENItem<byte>
    {
        public OBTERENItemUINT8(byte init, int count, byte min, byte max)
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
