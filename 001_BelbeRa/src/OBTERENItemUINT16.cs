/*
 * Unsigned 16-bit item: FromUInt16 returns its input, and the other conversions are plain casts
 * that keep the low sixteen bits when unchecked, so -1 becomes 65535 and 70000 becomes 4464.
 */
using System;

namespace BelbeRa
{
    public class OBTERENItemUINT16 : OBTERENItem<UInt16>
    {
        public OBTERENItemUINT16(UInt16 init, int count, UInt16 min, UInt16 max)
            : base(init, count, min, max)
        {
        }

        public override UInt16 FromInt16(Int16 val)
        {
            return (UInt16)val;
        }

        public override UInt16 FromUInt16(UInt16 val)
        {
            return val;
        }

        public override UInt16 FromInt32(Int32 val)
        {
            return (UInt16)val;
        }

        public override UInt16 FromUInt32(UInt32 val)
        {
            return (UInt16)val;
        }
    }
}
