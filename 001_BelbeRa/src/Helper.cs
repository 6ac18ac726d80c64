using System;
using System.Text;

namespace BelbeRa
{
    /// <summary>
    /// Byte and hex conversions for Modbus ASCII frames, and array copying for the items.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The two upper-case ASCII hex characters of a byte: 0x3A gives "3A".
        /// </summary>
        public static byte[] ByteToAsciiHex(byte b)
        {
            return Encoding.ASCII.GetBytes(b.ToString("X2"));
        }

        public static byte AsciiHexToByte(string hex)
        {
            return Convert.ToByte(hex, 16);
        }

        /// <summary>
        /// Modbus LRC: the two's complement of the byte sum, so a frame with its LRC sums to 0.
        /// </summary>
        public static byte CalcLRC(byte[] data)
        {
            byte sum = 0;
            foreach (byte b in data)
            {
                sum += b;
            }
            return (byte)-sum;
        }

        /// <summary>
        /// High byte first.
        /// </summary>
        public static byte[] CvtUInt16ToByte2(UInt16 val)
        {
            return new byte[] { (byte)(val >> 8), (byte)val };
        }

        /// <summary>
        /// High byte first.
        /// </summary>
        public static UInt16 CvtByte2ToUInt16(byte[] bytes)
        {
            return (UInt16)((bytes[0] << 8) | bytes[1]);
        }

        /// <summary>
        /// Unpacks coil bits, lowest bit of the first byte first, to one 0 or 1 value per coil.
        /// </summary>
        public static ushort[] ConvertCoils(byte[] packed, int count)
        {
            var coils = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                coils[i] = (ushort)((packed[i / 8] >> (i % 8)) & 1);
            }
            return coils;
        }

        /// <summary>
        /// A new array holding a clone of each element; null stays null.
        /// </summary>
        public static T[] OneLevelDeepCopy<T>(T[] array) where T : ICloneable
        {
            if (array == null)
            {
                return null;
            }
            var copy = new T[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                copy[i] = (T)array[i].Clone();
            }
            return copy;
        }
    }
}
