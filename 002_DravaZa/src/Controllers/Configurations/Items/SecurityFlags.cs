/*
 * Holds five read-only flags, one per access channel, fixed at construction. It packs them into
 * the low five bits of a 32-bit word. Clone copies them through the private constructor.
 */
using System;

namespace DravaZa.Controllers.Configurations.Items
{
    public class SecurityFlags
    {
        public bool ReadOnlyPC { get; private set; }
        public bool ReadOnlyModbus { get; private set; }
        public bool ReadOnlyBACnet { get; private set; }
        public bool ReadOnlyTouchscreen { get; private set; }
        public bool ReadOnlyWeb { get; private set; }

        public SecurityFlags(bool readOnlyPC, bool readOnlyModbus, bool readOnlyBACnet, bool readOnlyTouchScreen, bool readOnlyWeb)
        {
            ReadOnlyPC = readOnlyPC;
            ReadOnlyModbus = readOnlyModbus;
            ReadOnlyBACnet = readOnlyBACnet;
            ReadOnlyTouchscreen = readOnlyTouchScreen;
            ReadOnlyWeb = readOnlyWeb;
        }

        private SecurityFlags() { }

        /// <summary>
        /// Bit 0 is PC, 1 Modbus, 2 BACnet, 3 touchscreen and 4 web, and the higher bits stay zero.
        /// Example: PC and web read-only give 1 + 16 = 17.
        /// </summary>
        public UInt32 PackSecurityFlags()
        {
            uint result = 0;
            if (ReadOnlyPC)
                result = SetBits(result, 1, 0, 1);
            if (ReadOnlyModbus)
                result = SetBits(result, 1, 1, 1);
            if (ReadOnlyBACnet)
                result = SetBits(result, 1, 2, 1);
            if (ReadOnlyTouchscreen)
                result = SetBits(result, 1, 3, 1);
            if (ReadOnlyWeb)
                result = SetBits(result, 1, 4, 1);
            return result;
        }

        /// <summary>
        /// Writes value into size bits starting at position, and the mask drops any bits of value
        /// beyond size. Example: position 3 with size 1 gives mask 8.
        /// </summary>
        private UInt32 SetBits(UInt32 word, UInt32 value, int position, int size)
        {
            var mask = ((1u << size) - 1) << position;
            // Zero it out
            word &= ~mask;
            // Set it
            word |= (value << position) & mask;
            return word;
        }
        public SecurityFlags Clone()
        {
            return new SecurityFlags()
            {
                ReadOnlyPC = this.ReadOnlyPC,
                ReadOnlyModbus = this.ReadOnlyModbus,
                ReadOnlyBACnet = this.ReadOnlyBACnet,
                ReadOnlyTouchscreen = this.ReadOnlyTouchscreen,
                ReadOnlyWeb = this.ReadOnlyWeb
            };
        }
    }
}
