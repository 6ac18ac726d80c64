/*
 * Describes one configuration parameter: its identity, access and protocol settings, limits,
 * default and current values. The methods translate between the parameter's value text and a
 * four-byte form chosen by ValueType. They also classify the parameter into a one-byte class from
 * its persistence and type. Clone copies the strings and copies nested objects through their own
 * Clone methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DravaZa.Controllers.Configurations.Items
{
    public class Item
    {
        public string ID { get; set; }
        public int arrayIndex { get; set; }
        public bool IsPersistent { get; set; }
        public string TagName { get; set; }
        public int ParameterNumber { get; set; }
        public int Compare { get; set; }
        public int Warn { get; set; }
        public string ValueType { get; set; }
        public int Count { get; set; }
        public string SecurityLevel { get; set; }
        public int ModbusAddress { get; set; }
        public string BACnet { get; set; }
        public SecurityFlags SecurityFlags { get; set; }
        public FirmwareRule FirmwareRule { get; set; }
        public string FirmwareWriteHookFunction { get; set; }
        public string EnumType { get; set; }
        public string Description { get; set; }
        public Limits Limits { get; set; }
        public string Default { get; set; }
        /// <summary>
        /// Holds one text per element. GroupsTree.Compare indexes it either by group Index or up to
        /// Count.
        /// </summary>
        public List<string> ActualValue { get; set; }

        public DecimalPoint DecimalPoint { get; set; }

        /// <summary>
        /// Every new item starts with this decimal point until a caller or Clone replaces it.
        /// </summary>
        public Item()
        {
            DecimalPoint = new DecimalPoint(DecimalPointType.Literal, 0);
        }

        /// <summary>
        /// Persistent items map to classes 0 to 3 and the others to 0, 4, 5 or 6, following the
        /// same type order. Any unlisted type, including empty or null, gives 0. Example: a
        /// non-persistent "FLOAT" item returns 4 and a persistent one returns 1.
        /// </summary>
        public byte GetItemClass()
        {
            string valueType = ValueType;
            if (IsPersistent)
                switch (valueType)
                {
                    default:
                    case "":
                        return 0;
                    case "UINT8":
                    case "SINT8":
                    case "UINT16":
                    case "SINT16":
                    case "UINT32":
                    case "SINT32":
                    case "FLOAT":
                        return 1;
                    case "Bit":
                        return 2;
                    case "STRING":
                        return 3;
                }
            switch (valueType)
            {
                default:
                case "":
                    return 0;
                case "UINT8":
                case "SINT8":
                case "UINT16":
                case "SINT16":
                case "UINT32":
                case "SINT32":
                case "FLOAT":
                    return 4;
                case "Bit":
                    return 5;
                case "STRING":
                    return 6;
            }
        }

        /// <summary>
        /// Reads from the start of bytes in machine byte order, so bytes must hold at least the
        /// width read. That is two bytes for the 8-bit, 16-bit and Bit types, which are all read as
        /// 16-bit values, and four bytes for the 32-bit and FLOAT types. An unknown ValueType
        /// returns an empty string.
        /// </summary>
        public string ConvertBytesToString(byte[] bytes)
        {
            string str = string.Empty;
            string valueType = ValueType;
            switch (valueType)
            {
                case "UINT8":
                    str = BitConverter.ToUInt16(bytes, 0).ToString();
                    break;
                case "SINT8":
                    str = BitConverter.ToInt16(bytes, 0).ToString();
                    break;
                case "UINT16":
                    str = BitConverter.ToUInt16(bytes, 0).ToString();
                    break;
                case "SINT16":
                    str = BitConverter.ToInt16(bytes, 0).ToString();
                    break;
                case "UINT32":
                    str = BitConverter.ToUInt32(bytes, 0).ToString();
                    break;
                case "SINT32":
                    str = BitConverter.ToInt32(bytes, 0).ToString();
                    break;
                case "FLOAT":
                    str = BitConverter.ToSingle(bytes, 0).ToString();
                    break;
                case "Bit":
                    str = BitConverter.ToUInt16(bytes, 0).ToString();
                    break;
                case "STRING":
                    // Decodes the whole array, so zero padding from ConvertStringToBytes stays in
                    // the text as null characters.
                    str = Encoding.Default.GetString(bytes);
                    break;
            }
            return str;
        }

        /// <summary>
        /// Always returns four bytes: the encoded value is copied to the front and the rest stays
        /// zero. A value that fails to parse leaves the encoding empty and gives four zero bytes.
        /// Example: "UINT16" with "300" gives 0x2C, 0x01, 0, 0 on a little-endian machine.
        /// </summary>
        public byte[] ConvertStringToBytes(string value)
        {
            byte[] bytes = Array.Empty<byte>();
            switch (ValueType)
            {
                case "UINT8":
                    if (ushort.TryParse(value, out var uint8))
                    {
                        bytes = BitConverter.GetBytes(uint8);
                        break;
                    }
                    break;
                case "SINT8":
                    if (short.TryParse(value, out var sint8))
                    {
                        bytes = BitConverter.GetBytes(sint8);
                        break;
                    }
                    break;
                case "UINT16":
                    if (ushort.TryParse(value, out var uint16))
                    {
                        bytes = BitConverter.GetBytes(uint16);
                        break;
                    }
                    break;
                case "SINT16":
                    if (short.TryParse(value, out var sint16))
                    {
                        bytes = BitConverter.GetBytes(sint16);
                        break;
                    }
                    break;
                case "UINT32":
                    if (uint.TryParse(value, out var uint32))
                    {
                        bytes = BitConverter.GetBytes(uint32);
                        break;
                    }
                    break;
                case "SINT32":
                    if (int.TryParse(value, out var sint32))
                    {
                        bytes = BitConverter.GetBytes(sint32);
                        break;
                    }
                    break;
                case "FLOAT":
                    if (float.TryParse(value, out var single))
                        bytes = BitConverter.GetBytes(single);
                    // Only FLOAT is reversed on a big-endian machine, which gives little-endian
                    // bytes; the integer types keep machine order.
                    if (!BitConverter.IsLittleEndian)
                    {
                        bytes = bytes.Reverse<byte>().ToArray<byte>();
                        break;
                    }
                    break;
                case "Bit":
                    if (ushort.TryParse(value, out var bit))
                    {
                        bytes = BitConverter.GetBytes(bit);
                        break;
                    }
                    break;
                case "STRING":
                    bytes = Encoding.Default.GetBytes(value);
                    break;
            }
            byte[] paddedBytes = new byte[4];
            // A STRING that encodes to more than four bytes makes Array.Copy throw.
            Array.Copy(bytes, paddedBytes, bytes.Length);
            return paddedBytes;
        }

        /// <summary>
        /// A null ActualValue becomes an empty list, and null nested objects stay null.
        /// </summary>
        public Item Clone()
        {
            return new Item()
            {
                ID = new string(this.ID),
                arrayIndex = this.arrayIndex,
                IsPersistent = this.IsPersistent,
                TagName = new string(this.TagName),
                ParameterNumber = this.ParameterNumber,
                Compare = this.Compare,
                Warn = this.Warn,
                ValueType = new string(this.ValueType),
                Count = this.Count,
                SecurityLevel = new string(this.SecurityLevel),
                ModbusAddress = this.ModbusAddress,
                BACnet = new string(this.BACnet),
                SecurityFlags = this.SecurityFlags?.Clone(),
                FirmwareRule = this.FirmwareRule?.Clone(),
                FirmwareWriteHookFunction = new string(this.FirmwareWriteHookFunction),
                EnumType = new string(this.EnumType),
                Description = new string(this.Description),
                Limits = this.Limits?.Clone(),
                Default = new string(this.Default),
                ActualValue = new List<string>(this.ActualValue?.Select(actualValue => new string(actualValue)) ?? Enumerable.Empty<string>()),
                DecimalPoint = this.DecimalPoint?.Clone()
            };
        }
    }
}
