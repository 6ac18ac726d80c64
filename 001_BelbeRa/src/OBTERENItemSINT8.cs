/*
 * Signed byte item on OBTERENItem<sbyte>; every conversion is a plain cast, which in the default
 * unchecked context keeps the low eight bits, so 300 becomes 44 and 200 becomes -56.
 */
using System;

namespace BelbeRa
{
    public class OBTERENItemSINT8 : OBTERENItem<sbyte>
    {
        public OBTERENItemSINT8(sbyte init, int count, sbyte min, sbyte max)
            : base(init, count, min, max)
        {
        }

        public override sbyte FromInt16(Int16 val)
        {
            return (sbyte)val;
        }

        public override sbyte FromUInt16(UInt16 val)
        {
            return (sbyte)val;
        }

        public override sbyte FromInt32(Int32 val)
        {
            return (sbyte)val;
        }

        public override sbyte FromUInt32(UInt32 val)
        {
            return (sbyte)val;
        }
    }
}
