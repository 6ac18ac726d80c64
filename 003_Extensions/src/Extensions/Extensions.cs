/*
 * Independent extension helpers for enums, byte buffers, dictionaries and serial ports, sharing no
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// A value that names no single enum member has no field, so it returns an empty string, as
        /// does a member without a DescriptionAttribute.
        /// </summary>
        public static string GetDescription<TEnum>(this TEnum value) where TEnum : Enum
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            var attribute = fieldInfo?.GetCustomAttribute(typeof(DescriptionAttribute), false);
            return ((DescriptionAttribute)attribute)?.Description ?? String.Empty;
        }

        public static String ToNullTerminatedString(this byte[] value)
        {
            // Decodes only the bytes before the first zero, or the whole array if none is zero;
            // for example {0x41, 0x42, 0x00, 0x43} decodes two bytes.
            var index = value.ToList().FindIndex(element => element == 0);
            return Encoding.ASCII.GetString(value, 0, (index == -1 ? value.Length : index));
        }

        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            // A missing key yields default(TValue) instead of throwing.
            return (dictionary.TryGetValue(key, out TValue result) ? result : default(TValue));
        }
        
        public static void OpenWhenReady(this SerialPort port)
        {
            var opened = false;
            // Retries Open until it succeeds, swallowing only access and not-found errors; any
            // other exception ends the loop.
            if (!port.IsOpen)
            {
                do
                {
                    try
                    {
                        port.Open();
                        opened = true;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Port has already been opened.
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        // Port does not exist.
                    }
                } while (!opened);
            }
        }

        public static List<IEnumerable<byte>> Segment(this byte[] bytes, Int32 size)
        {
            // Groups bytes by index / size, so 5 bytes with size 2 give segments of 2, 2 and 1
            // bytes.
            return bytes.Select((byteToSegment, index) => new
                {
                    byteToSegment,
                    index
                }).GroupBy(segmentGroup => segmentGroup.index / size)
                    .Select(segmentGroup => segmentGroup.Select(segmentedByte => segmentedByte.byteToSegment))
                    .ToList();
        }
    }
}
