/*
 * Byte layouts for protocol version 2: the outer packet, the identification reply carried in a
 * packet's data, item read and write requests with the write reply, history chunk requests, and
 * the headers and entries of the alarm, delivery, daily and weekly consumption histories. Each
 * class writes its fields with ToByteArray and reads them with FromByteArray, which fills an
 * existing object, or CreateFromByteArray, which returns a new one. The two readers repeat the
 * same field order by hand, so a layout change must be made in all three methods. Enums travel as
 * one byte, and multi-byte numbers are read with BitConverter in the machine's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PreferredCommunicationProtocol
{
    /// <summary>
    /// Protocol version 2 packets. Same scheme as PrefComStructuresV3: ToByteArray writes the
    /// fields in declaration order and FromByteArray / CreateFromByteArray Grab them in that order.
    /// </summary>
    public static class PrefComStructuresV2
    {
        // Packet payload between the type/version bytes and the CRC
        public const int PREFCOM_PACKET_DATA_SIZE = 60;
        /// <summary>
        /// Length of the raw ModelIDString bytes at the end of tsPrefComIDPacket. Its 17 one-byte
        /// fields plus these 24 bytes make 41, well inside the 60 bytes of
        /// PREFCOM_PACKET_DATA_SIZE.
        /// </summary>
        public const byte MODEL_ID_STRING_LEN = 24;

        // PrefCom Message Response Message Size
        public const int WRITE_ITEM_RESPONSE_MESSAGE_SIZE = 59;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time
        public const int READ_ALARM_HISTORY_DATA_MAX_SIZE = 56;
        /// <summary>
        /// A tsDeliveryHistoryEntry takes 1 + 12 + 7 + 4 + 12 + 2 = 38 bytes (tank ID, name,
        /// timestamp, value, units, CRC), the same as this chunk size.
        /// </summary>
        public const int READ_DELIVERY_HISTORY_DATA_MAX_SIZE = 38;
        /// <summary>
        /// Also 38 bytes, because tsDailyConsumptionHistoryEntry has the delivery entry's layout
        /// field for field.
        /// </summary>
        public const int READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE = 38;
        /// <summary>
        /// Seven more than the daily size, because the weekly entry has a second 7-byte timestamp:
        /// 1 + 12 + 7 + 7 + 4 + 12 + 2 = 45.
        /// </summary>
        public const int READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE = 45;

        // Alarm History Defines
        public const int ALARM_MESSAGE_SIZE = 64;
        /// <summary>
        /// Width of StateMessage in tsAlarmHistoryEntry. Every string field in the history records
        /// is a fixed number of raw bytes, written and read at full length.
        /// </summary>
        public const int ALARM_STATE_MESSAGE_SIZE = 12;
        public const int ALARM_UNITS_MESSAGE_SIZE = 12;
        /// <summary>
        /// Width of UnitIDString, the field that follows the 7-byte timestamp in an alarm entry.
        /// </summary>
        public const int ALARM_UNIT_NAME_SIZE = 32;

        // Delivery and Consumption History defines
        public const int DELIVERY_TANK_ID_STRING_SIZE = 12;
        /// <summary>
        /// Delivery, daily and weekly entries all use 12 bytes for both the tank name and the units
        /// text. Their layouts differ only in the number of timestamps and the type of Value.
        /// </summary>
        public const int DELIVERY_TANK_UNITS_SIZE = 12;
        public const int DAILY_CONSUMPTION_TANK_ID_STRING_SIZE = 12;
        public const int DAILY_CONSUMPTION_TANK_UNITS_SIZE = 12;
        public const int WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE = 12;
        public const int WEEKLY_CONSUMPTION_TANK_UNITS_SIZE = 12;

        // PrefCom packet is base packet used for all uart communication
        public class tsPrefComPacket : tsPrefComPacketBaseV2thru_, PacketBase
        {
            /// <summary>
            /// Written first, as one byte. Reading just casts the byte, so an unknown value becomes
            /// an undefined tePrefComPacketTypes value rather than an error. The caller compares it
            /// with the type it expects, as Connection does for the ID response.
            /// </summary>
            public tePrefComPacketTypes PacketType { get; set; }
            /// <summary>
            /// Second byte. Connection uses it in a reply to pick the ID layout: 2 means this
            /// file's tsPrefComIDPacket, 3 the version 3 one, and anything else skips the port.
            /// </summary>
            public byte ProtocolVersion { get; set; }
            /// <summary>
            /// Both readers take exactly PREFCOM_PACKET_DATA_SIZE bytes here. The CRC after it is
            /// found at the right offset only while Data keeps its 60-byte length, giving a packet
            /// of 1 + 1 + 60 + 2 = 64 bytes.
            /// </summary>
            public byte[] Data { get; set; } = new byte[PREFCOM_PACKET_DATA_SIZE];
            /// <summary>
            /// Nothing in this class computes or compares it; the sender sets it before
            /// serializing. Connection does this by running CRC16.CRCrev16 over the 62 bytes that
            /// precede it.
            /// </summary>
            public ushort CRC { get; set; }

            /// <summary>
            /// Writes packet type, protocol version, the data array and finally the CRC, the order
            /// the readers consume them in.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    (byte)PacketType,
                    ProtocolVersion
                };
                Common.Add(PacketData, Data);
                Common.Add(PacketData, CRC);

                return PacketData.ToArray();
            }

            /// <summary>
            /// Overwrites every field of this object from the bytes. CreateFromByteArray below does
            /// the same into a new object.
            /// </summary>
            public void FromByteArray(byte[] data)
            {
                // The array overload only wraps the bytes as a sequence for the reader below. The
                // same pattern is repeated in every class of this file.
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Each Grab takes the next field from the front of data and hands the remainder
                // back through the same variable. The order of these statements is therefore the
                // wire order.
                PacketType = (tePrefComPacketTypes)Common.Grab(data, out data);
                ProtocolVersion = Common.Grab(data, out data);
                // Always 60 bytes, replacing the default array with the next slice of the input.
                Data = Common.Grab(data, PREFCOM_PACKET_DATA_SIZE, out data);
                // Two CRC bytes, converted by BitConverter in the machine's byte order, which is
                // little-endian on the usual Windows targets.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsPrefComPacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComPacket CreateFromByteArray(IEnumerable<byte> data)
            {
                // Object initializer assignments run in the order written, so the chained out data
                // advances exactly as in FromByteArray.
                tsPrefComPacket output = new tsPrefComPacket
                {
                    PacketType = (tePrefComPacketTypes)Common.Grab(data, out data),
                    ProtocolVersion = Common.Grab(data, out data),
                    Data = Common.Grab(data, PREFCOM_PACKET_DATA_SIZE, out data),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }

        /// <summary>
        /// Identification reply read from a response packet's data: seventeen one-byte fields, then
        /// the 24-byte model ID string. That is 41 bytes in all, so the last 19 of the 60 data
        /// bytes are not read.
        /// </summary>
        public class tsPrefComIDPacket : tsPrefComIDPacketBaseV2thru_, PacketBase
        {
            public teBinaryTypes RunningBinaryType { get; set; } //Used for internal use only, always set to Application
            public teHardwareIDs AppFirmwareHardwareID { get; set; }
            public teBinaryTypes AppFirmwareBinaryType { get; set; }
            /// <summary>
            /// AppFirmwareMajorVer and AppFirmwareMinorVer are separate bytes, at offsets 3 and 4.
            /// </summary>
            public byte AppFirmwareMajorVer { get; set; }
            public byte AppFirmwareMinorVer { get; set; }
            /// <summary>
            /// One byte at offset 5, cast to ModelID. Connection copies it into FirmwareModelID.
            /// </summary>
            public ModelID AppModelID { get; set; }
            public byte AppModelMajorVersion { get; set; }
            public byte AppModelMinorVersion { get; set; }
            /// <summary>
            /// Byte at offset 8. Connection copies it into its ItemMapVersion property, widening
            /// the byte to an int.
            /// </summary>
            public byte AppModelItemMapVersion { get; set; }
            public byte AppMRAMMapVersion { get; set; }
            /// <summary>
            /// The bootloader fields start at offset 10, after the ten application bytes, and end
            /// at offset 16.
            /// </summary>
            public teHardwareIDs BootloaderHardwareID { get; set; }
            public teBinaryTypes BootloaderBinaryType { get; set; }
            public byte BootloaderFirmwareMajorVer { get; set; }
            public byte BootloaderFirmwareMinorVer { get; set; }
            public teBootloaderModelIDs BootloaderModelID { get; set; }
            public byte BootloaderModelMajorVer { get; set; }
            public byte BootloaderModelMinorVer { get; set; }
            /// <summary>
            /// Offsets 17 to 40, kept as raw bytes. Neither the readers nor ToByteArray turn them
            /// into text or look for a terminator.
            /// </summary>
            public byte[] ModelIDString { get; set; } = new byte[MODEL_ID_STRING_LEN];

            public byte[] ToByteArray()
            {
                // The seventeen single bytes in declaration order. The casts narrow the enum
                // fields to their byte values.
                List<byte> PacketData = new List<byte>()
                {
                    (byte)RunningBinaryType,
                    (byte)AppFirmwareHardwareID,
                    (byte)AppFirmwareBinaryType,
                    AppFirmwareMajorVer,
                    AppFirmwareMinorVer,
                    (byte)AppModelID,
                    AppModelMajorVersion,
                    AppModelMinorVersion,
                    AppModelItemMapVersion,
                    AppMRAMMapVersion,
                    (byte)BootloaderHardwareID,
                    (byte)BootloaderBinaryType,
                    BootloaderFirmwareMajorVer,
                    BootloaderFirmwareMinorVer,
                    (byte)BootloaderModelID,
                    BootloaderModelMajorVer,
                    BootloaderModelMinorVer,
                };
                // The model ID bytes go last. A replacement array of another length would change
                // the size written, while both readers still take 24.
                Common.Add(PacketData, ModelIDString);

                return PacketData.ToArray();
            }

            /// <summary>
            /// Refills an existing ID packet in place, including a new ModelIDString array taken
            /// from the input.
            /// </summary>
            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the 41 bytes in the order ToByteArray writes them. Anything after them in the
            /// input, such as the unused tail of the packet data, is ignored.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                RunningBinaryType = (teBinaryTypes)Common.Grab(data, out data);
                AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                AppFirmwareBinaryType = (teBinaryTypes)Common.Grab(data, out data);
                AppFirmwareMajorVer = Common.Grab(data, out data);
                AppFirmwareMinorVer = Common.Grab(data, out data);
                AppModelID = (ModelID)Common.Grab(data, out data);
                AppModelMajorVersion = Common.Grab(data, out data);
                AppModelMinorVersion = Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                AppMRAMMapVersion = Common.Grab(data, out data);
                BootloaderHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                BootloaderBinaryType = (teBinaryTypes)Common.Grab(data, out data);
                BootloaderFirmwareMajorVer = Common.Grab(data, out data);
                BootloaderFirmwareMinorVer = Common.Grab(data, out data);
                BootloaderModelID = (teBootloaderModelIDs)Common.Grab(data, out data);
                BootloaderModelMajorVer = Common.Grab(data, out data);
                BootloaderModelMinorVer = Common.Grab(data, out data);
                // Replaces the default 24-byte array with the next 24 bytes from the input.
                ModelIDString = Common.Grab(data, MODEL_ID_STRING_LEN, out data);
            }

            public static tsPrefComIDPacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComIDPacket CreateFromByteArray(IEnumerable<byte> data)
            {
                // Must stay in step with FromByteArray above. A field added to one reader and not
                // the other would shift every later field.
                tsPrefComIDPacket output = new tsPrefComIDPacket
                {
                    RunningBinaryType = (teBinaryTypes)Common.Grab(data, out data),
                    AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data),
                    AppFirmwareBinaryType = (teBinaryTypes)Common.Grab(data, out data),
                    AppFirmwareMajorVer = Common.Grab(data, out data),
                    AppFirmwareMinorVer = Common.Grab(data, out data),
                    AppModelID = (ModelID)Common.Grab(data, out data),
                    AppModelMajorVersion = Common.Grab(data, out data),
                    AppModelMinorVersion = Common.Grab(data, out data),
                    AppModelItemMapVersion = Common.Grab(data, out data),
                    AppMRAMMapVersion = Common.Grab(data, out data),
                    BootloaderHardwareID = (teHardwareIDs)Common.Grab(data, out data),
                    BootloaderBinaryType = (teBinaryTypes)Common.Grab(data, out data),
                    BootloaderFirmwareMajorVer = Common.Grab(data, out data),
                    BootloaderFirmwareMinorVer = Common.Grab(data, out data),
                    BootloaderModelID = (teBootloaderModelIDs)Common.Grab(data, out data),
                    BootloaderModelMajorVer = Common.Grab(data, out data),
                    BootloaderModelMinorVer = Common.Grab(data, out data),
                    ModelIDString = Common.Grab(data, MODEL_ID_STRING_LEN, out data),
                };
                return output;
            }
        }

        // Write Item Packet
        public class tsPrefComWriteItem : PacketBase
        {
            /// <summary>
            /// Public fields rather than properties, unlike the two packet classes above. The first
            /// three match the hardware ID, model ID and item map version fields of
            /// tsPrefComIDPacket, one byte each.
            /// </summary>
            public teHardwareIDs AppFirmwareHardwareID;
            public ModelID AppModelID;
            public byte AppModelItemMapVersion;
            /// <summary>
            /// One byte from teItemClass; for example, eItemClassAnalogParam is sent as 1.
            /// </summary>
            public teItemClass ItemClass;
            public ushort ItemID;
            /// <summary>
            /// ItemID and Offset are two bytes each. Together with the four leading bytes, they put
            /// Value at offset 8.
            /// </summary>
            public ushort Offset;
            /// <summary>
            /// Always four bytes, read back as a UInt32 whatever kind of item the class names.
            /// </summary>
            public uint Value;
            public byte SkipRuleCheck;
            /// <summary>
            /// The two flag bytes end the packet: 4 + 2 + 2 + 4 + 1 + 1 = 14 bytes, well inside the
            /// 60-byte packet data.
            /// </summary>
            public byte SkipResponse;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    (byte)AppFirmwareHardwareID,
                    (byte)AppModelID,
                    AppModelItemMapVersion,
                    (byte)ItemClass,
                };
                // ItemID and Offset are added as 16-bit values, and the readers take two bytes for
                // each.
                Common.Add(PacketData, ItemID);
                Common.Add(PacketData, Offset);
                Common.Add(PacketData, Value);
                PacketData.Add(SkipRuleCheck);
                PacketData.Add(SkipResponse);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Reads the 14 bytes in the order ToByteArray writes them: the four one-byte
                // fields, two 16-bit fields, the 32-bit Value, then the two flags.
                AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                AppModelID = (ModelID)Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                ItemClass = (teItemClass)Common.Grab(data, out data);
                ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                // Value takes bytes 8 to 11 of the layout, converted by BitConverter in the
                // machine's byte order.
                Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data),0);
                SkipRuleCheck = Common.Grab(data, out data);
                SkipResponse = Common.Grab(data, out data);
            }

            public static tsPrefComWriteItem CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComWriteItem CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same field order as FromByteArray; the two readers must change together.
                tsPrefComWriteItem output = new tsPrefComWriteItem
                {
                    AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data),
                    AppModelID = (ModelID)Common.Grab(data, out data),
                    AppModelItemMapVersion = Common.Grab(data, out data),
                    ItemClass = (teItemClass)Common.Grab(data, out data),
                    ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    SkipRuleCheck = Common.Grab(data, out data),
                    SkipResponse = Common.Grab(data, out data)
                };
                return output;
            }
        }

        // Write Item Response Packet
        public class tsPrefComWriteItemResponse : PacketBase
        {
            /// <summary>
            /// First byte of the reply layout, stored exactly as received.
            /// </summary>
            public byte WriteFailed;
            /// <summary>
            /// 59 bytes, so that 1 + 59 fills the 60 bytes of packet data exactly. The message
            /// stays raw bytes; no text decoding happens here.
            /// </summary>
            public byte[] Message = new byte[WRITE_ITEM_RESPONSE_MESSAGE_SIZE];

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    WriteFailed,
                };
                // The message follows the flag byte, starting at offset 1.
                Common.Add(PacketData, Message);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                WriteFailed = Common.Grab(data, out data);
                // Always takes 59 bytes, whatever length Message had before.
                Message = Common.Grab(data, WRITE_ITEM_RESPONSE_MESSAGE_SIZE, out data);
            }

            public static tsPrefComWriteItemResponse CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComWriteItemResponse CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComWriteItemResponse output = new tsPrefComWriteItemResponse
                {
                    WriteFailed = Common.Grab(data, out data),
                    Message = Common.Grab(data, WRITE_ITEM_RESPONSE_MESSAGE_SIZE, out data)
                };
                return output;
            }
        }

        //Read Item Packet
        public class tsPrefComReadItem : PacketBase
        {
            /// <summary>
            /// The read request is the write layout cut short: the same four leading bytes, then
            /// ItemID and Offset, with no Value and no flag bytes. That makes 8 bytes in all.
            /// </summary>
            public teHardwareIDs AppFirmwareHardwareID;
            public ModelID AppModelID;
            public byte AppModelItemMapVersion;
            public teItemClass ItemClass;
            public ushort ItemID;
            public ushort Offset;

            public byte[] ToByteArray()
            {
                // The same four leading bytes as a write request, so both requests start
                // identically.
                List<byte> PacketData = new List<byte>()
                {
                    (byte)AppFirmwareHardwareID,
                    (byte)AppModelID,
                    AppModelItemMapVersion,
                    (byte)ItemClass,
                };
                Common.Add(PacketData, ItemID);
                Common.Add(PacketData, Offset);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Reads the 8 bytes in the order ToByteArray writes them.
                AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                AppModelID = (ModelID)Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                ItemClass = (teItemClass)Common.Grab(data, out data);
                ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                // Offset ends the 8-byte layout, and any further input is ignored.
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsPrefComReadItem CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadItem CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadItem output = new tsPrefComReadItem
                {
                    AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data),
                    AppModelID = (ModelID)Common.Grab(data, out data),
                    AppModelItemMapVersion = Common.Grab(data, out data),
                    ItemClass = (teItemClass)Common.Grab(data, out data),
                    ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }

        /// <summary>
        /// Alarm history chunk: a two-byte Offset, a one-byte NumBytes and a fixed Bytes buffer of
        /// READ_ALARM_HISTORY_DATA_MAX_SIZE. That is 2 + 1 + 56 = 59 bytes, just inside the 60-byte
        /// packet data.
        /// </summary>
        public class tsPrefComReadAlarmHistory : PacketBase
        {
            public ushort Offset;
            /// <summary>
            /// One byte, so at most 255. Nothing in this class ties it to the length of Bytes,
            /// which is always written and read in full.
            /// </summary>
            public byte NumBytes;
            public byte[] Bytes = new byte[READ_ALARM_HISTORY_DATA_MAX_SIZE];

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                // Offset goes first as a 16-bit value, then the count byte, then the buffer.
                Common.Add(PacketData, Offset);
                PacketData.Add(NumBytes);
                // Writes the whole buffer whatever NumBytes says, so the layout length stays
                // fixed.
                Common.Add(PacketData, Bytes);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Offset is read from the first two bytes, in the machine's byte order.
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                NumBytes = Common.Grab(data, out data);
                // Takes all 56 buffer bytes regardless of NumBytes; trimming to the used part is
                // left to the caller.
                Bytes = Common.Grab(data, READ_ALARM_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadAlarmHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadAlarmHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadAlarmHistory output = new tsPrefComReadAlarmHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_ALARM_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }

        /// <summary>
        /// Same shape as the alarm chunk, with a 38-byte buffer: 2 + 1 + 38 = 41 bytes.
        /// </summary>
        public class tsPrefComReadDeliveryHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Exactly the size of one tsDeliveryHistoryEntry, so a full buffer has the length that
            /// entry's readers consume.
            /// </summary>
            public byte[] Bytes = new byte[READ_DELIVERY_HISTORY_DATA_MAX_SIZE];

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                // Same order as the alarm chunk: Offset, NumBytes, then all 38 buffer bytes.
                Common.Add(PacketData, Offset);
                PacketData.Add(NumBytes);
                Common.Add(PacketData, Bytes);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                NumBytes = Common.Grab(data, out data);
                // Always 38 bytes, so NumBytes does not limit how much is read.
                Bytes = Common.Grab(data, READ_DELIVERY_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadDeliveryHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadDeliveryHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadDeliveryHistory output = new tsPrefComReadDeliveryHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_DELIVERY_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// Same layout as the delivery chunk, 41 bytes, differing only in the constant that sizes
        /// Bytes.
        /// </summary>
        public class tsPrefComReadDailyConsumptionHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            public byte[] Bytes = new byte[READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE];

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Offset);
                PacketData.Add(NumBytes);
                // Writes all 38 buffer bytes whatever NumBytes says.
                Common.Add(PacketData, Bytes);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                NumBytes = Common.Grab(data, out data);
                // 38 bytes, the size of one tsDailyConsumptionHistoryEntry.
                Bytes = Common.Grab(data, READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadDailyConsumptionHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadDailyConsumptionHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadDailyConsumptionHistory output = new tsPrefComReadDailyConsumptionHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// Weekly chunk: 2 + 1 + 45 = 48 bytes, with a buffer seven bytes longer than the daily
        /// one.
        /// </summary>
        public class tsPrefComReadWeeklyConsumptionHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            public byte[] Bytes = new byte[READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE];

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Offset);
                PacketData.Add(NumBytes);
                // Writes all 45 buffer bytes whatever NumBytes says.
                Common.Add(PacketData, Bytes);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                NumBytes = Common.Grab(data, out data);
                // 45 bytes, the size of one tsWeeklyConsumptionHistoryEntry.
                Bytes = Common.Grab(data, READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadWeeklyConsumptionHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadWeeklyConsumptionHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadWeeklyConsumptionHistory output = new tsPrefComReadWeeklyConsumptionHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }

        /* Alarm History Types */
        public class tsAlarmHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// AlarmIndex and AlarmCount follow the ten bytes of version and size fields. With
            /// HeaderCRC last, the header is 1 + 1 + 2 + 2 + 4 + 2 + 2 + 2 = 16 bytes.
            /// </summary>
            public ushort AlarmIndex;
            public ushort AlarmCount;
            /// <summary>
            /// Held as read and written back unchanged; this class does not compute it.
            /// </summary>
            public ushort HeaderCRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    HistoryVersion
                };
                // From here on, each field is a 16-bit or 32-bit value added in declaration order.
                Common.Add(PacketData, HistoryTotalNumEntries);
                Common.Add(PacketData, HistoryEntrySizeBytes);
                Common.Add(PacketData, HistoryTotalSizeBytes);
                Common.Add(PacketData, AlarmIndex);
                Common.Add(PacketData, AlarmCount);
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Reads the 16 header bytes in the order ToByteArray writes them.
                HeaderVersion = Common.Grab(data, out data);
                HistoryVersion = Common.Grab(data, out data);
                HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                // The header's only 4-byte field, starting at offset 6 after 1 + 1 + 2 + 2 bytes.
                HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                AlarmIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                AlarmCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsAlarmHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsAlarmHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                // Mirrors FromByteArray field for field.
                tsAlarmHistoryHeader output = new tsAlarmHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    AlarmIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    AlarmCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }
        /// <summary>
        /// Seven one-byte date and time fields. tsAlarmHistoryEntry reads its timestamp with a
        /// literal length of 7, so a field added here would also need that number changed.
        /// </summary>
        public class tsAlarmTime : PacketBase
        {
            public byte Month;
            public byte Day;
            /// <summary>
            /// Year is one byte like the others, so it ranges from 0 to 255. Nothing here turns the
            /// fields into a DateTime or checks their ranges.
            /// </summary>
            public byte Year;
            public byte Hour;
            public byte Minute;
            public byte Second;
            public byte Hundredths;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    Month,
                    Day,
                    Year,
                    Hour,
                    Minute,
                    Second,
                    Hundredths
                };

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Takes seven single bytes. The entry that owns this timestamp has already cut
                // those seven from its own input.
                Month = Common.Grab(data, out data);
                Day = Common.Grab(data, out data);
                Year = Common.Grab(data, out data);
                Hour = Common.Grab(data, out data);
                Minute = Common.Grab(data, out data);
                Second = Common.Grab(data, out data);
                Hundredths = Common.Grab(data, out data);
            }

            public static tsAlarmTime CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsAlarmTime CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same order as FromByteArray: month, day, year, hour, minute, second, hundredths.
                tsAlarmTime output = new tsAlarmTime
                {
                    Month = Common.Grab(data, out data),
                    Day = Common.Grab(data, out data),
                    Year = Common.Grab(data, out data),
                    Hour = Common.Grab(data, out data),
                    Minute = Common.Grab(data, out data),
                    Second = Common.Grab(data, out data),
                    Hundredths = Common.Grab(data, out data),
                };
                return output;
            }
        }
        /// <summary>
        /// One alarm record: 7 + 32 + 64 + 12 + 1 + 1 + 1 + 4 + 1 + 12 + 2 = 137 bytes, more than
        /// the 56 bytes a single tsPrefComReadAlarmHistory carries.
        /// </summary>
        public class tsAlarmHistoryEntry : PacketBase
        {
            /// <summary>
            /// Has no default object, so ToByteArray throws a NullReferenceException until
            /// TimeStamp is set. Both readers always create one.
            /// </summary>
            public tsAlarmTime TimeStamp; // the time each alarm was triggered
            public byte[] UnitIDString = new byte[ALARM_UNIT_NAME_SIZE]; // Pass the String Name of the Unit Raising the Alarm
            /// <summary>
            /// Message, StateMessage and ValueUnitsString are fixed-width raw bytes, sized by the
            /// ALARM_ constants and taken at exactly those lengths by the readers.
            /// </summary>
            public byte[] Message= new byte[ALARM_MESSAGE_SIZE];
            public byte[] StateMessage = new byte[ALARM_STATE_MESSAGE_SIZE];
            public byte IsAlarm; // Flag that tells if this entry is a trigger or a clear
            public byte ID;
            /// <summary>
            /// ValueExists is read and written like any other byte. Value still occupies its four
            /// bytes whatever this flag holds.
            /// </summary>
            public byte ValueExists;
            /// <summary>
            /// Four bytes at offset 118 (7 + 32 + 64 + 12 + 3), read with BitConverter.ToSingle as
            /// an IEEE 754 single.
            /// </summary>
            public float Value;
            /// <summary>
            /// One byte after Value. This class only stores it and does not apply it to Value.
            /// </summary>
            public byte ValueDP;
            public byte[] ValueUnitsString = new byte[ALARM_UNITS_MESSAGE_SIZE];
            public ushort CRC;

            /// <summary>
            /// Writes the fields in declaration order, with the timestamp's seven bytes at the
            /// front.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, TimeStamp.ToByteArray());
                Common.Add(PacketData, UnitIDString);
                Common.Add(PacketData, Message);
                Common.Add(PacketData, StateMessage);
                // IsAlarm, ID and ValueExists are single bytes between StateMessage and Value, at
                // offsets 115 to 117.
                PacketData.Add(IsAlarm);
                PacketData.Add(ID);
                PacketData.Add(ValueExists);
                Common.Add(PacketData, Value);
                PacketData.Add(ValueDP);
                Common.Add(PacketData, ValueUnitsString);
                Common.Add(PacketData, CRC);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Cuts exactly seven bytes for the timestamp and lets tsAlarmTime read its fields
                // from them, then continues with the rest of the input.
                TimeStamp = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data));
                UnitIDString = Common.Grab(data, ALARM_UNIT_NAME_SIZE, out data);
                Message = Common.Grab(data, ALARM_MESSAGE_SIZE, out data);
                StateMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data);
                IsAlarm = Common.Grab(data, out data);
                ID = Common.Grab(data, out data);
                ValueExists = Common.Grab(data, out data);
                Value = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                ValueDP = Common.Grab(data, out data);
                // Units text at offsets 123 to 134, after the one-byte ValueDP at 122.
                ValueUnitsString = Common.Grab(data, ALARM_UNITS_MESSAGE_SIZE, out data);
                // The last two of the 137 bytes, at offsets 135 and 136.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsAlarmHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsAlarmHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same order as FromByteArray; both must change together.
                tsAlarmHistoryEntry output = new tsAlarmHistoryEntry
                {
                    TimeStamp = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    UnitIDString = Common.Grab(data, ALARM_UNIT_NAME_SIZE, out data),
                    Message = Common.Grab(data, ALARM_MESSAGE_SIZE, out data),
                    StateMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data),
                    IsAlarm = Common.Grab(data, out data),
                    ID = Common.Grab(data, out data),
                    ValueExists = Common.Grab(data, out data),
                    Value = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    ValueDP = Common.Grab(data, out data),
                    ValueUnitsString = Common.Grab(data, ALARM_UNITS_MESSAGE_SIZE, out data),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }

        /* Delivery History Types */
        public class tsDeliveryHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// CalIndex and CalCount sit where AlarmIndex and AlarmCount sit in the alarm header,
            /// so this header has the same 16-byte layout.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    HistoryVersion
                };
                // Same write order as the alarm header.
                Common.Add(PacketData, HistoryTotalNumEntries);
                Common.Add(PacketData, HistoryEntrySizeBytes);
                // Written as four bytes and read back as a UInt32.
                Common.Add(PacketData, HistoryTotalSizeBytes);
                Common.Add(PacketData, CalIndex);
                Common.Add(PacketData, CalCount);
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                HistoryVersion = Common.Grab(data, out data);
                HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                // HeaderCRC closes the 16 bytes. It is stored, not checked.
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsDeliveryHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsDeliveryHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsDeliveryHistoryHeader output = new tsDeliveryHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }

        /* Daily Consumption History Types */
        public class tsDailyConsumptionHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// The daily header repeats the delivery header field for field, 16 bytes.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    HistoryVersion
                };
                Common.Add(PacketData, HistoryTotalNumEntries);
                Common.Add(PacketData, HistoryEntrySizeBytes);
                Common.Add(PacketData, HistoryTotalSizeBytes);
                Common.Add(PacketData, CalIndex);
                Common.Add(PacketData, CalCount);
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                HistoryVersion = Common.Grab(data, out data);
                HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                // CalIndex starts at offset 10, after the two version bytes, the two 16-bit fields
                // and the 32-bit total size.
                CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsDailyConsumptionHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsDailyConsumptionHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsDailyConsumptionHistoryHeader output = new tsDailyConsumptionHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }

        /* Weekly Consumption History Types */
        public class tsWeeklyConsumptionHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// Same 16-byte layout as the delivery and daily headers.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    HistoryVersion
                };
                // Same write order as the other three headers.
                Common.Add(PacketData, HistoryTotalNumEntries);
                Common.Add(PacketData, HistoryEntrySizeBytes);
                Common.Add(PacketData, HistoryTotalSizeBytes);
                Common.Add(PacketData, CalIndex);
                Common.Add(PacketData, CalCount);
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Reads the 16 bytes of the weekly header in the same order as the delivery and
                // daily headers.
                HeaderVersion = Common.Grab(data, out data);
                HistoryVersion = Common.Grab(data, out data);
                HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsWeeklyConsumptionHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsWeeklyConsumptionHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                // Mirrors FromByteArray field for field.
                tsWeeklyConsumptionHistoryHeader output = new tsWeeklyConsumptionHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }

        // All history timestamps are 7 bytes
        public class tsTimestamp : PacketBase
        {
            /// <summary>
            /// Same seven fields, in the same order, as tsAlarmTime. The delivery, daily and weekly
            /// entries read it with a literal length of 7.
            /// </summary>
            public byte Month;
            public byte Day;
            public byte Year;
            public byte Hour;
            public byte Minute;
            public byte Second;
            public byte Hundredths;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    Month,
                    Day,
                    Year,
                    Hour,
                    Minute,
                    Second,
                    Hundredths
                };

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Values are taken as read, with no range checks.
                Month = Common.Grab(data, out data);
                Day = Common.Grab(data, out data);
                Year = Common.Grab(data, out data);
                Hour = Common.Grab(data, out data);
                Minute = Common.Grab(data, out data);
                Second = Common.Grab(data, out data);
                Hundredths = Common.Grab(data, out data);
            }

            public static tsTimestamp CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsTimestamp CreateFromByteArray(IEnumerable<byte> data)
            {
                // Mirrors FromByteArray byte for byte.
                tsTimestamp output = new tsTimestamp
                {
                    Month = Common.Grab(data, out data),
                    Day = Common.Grab(data, out data),
                    Year = Common.Grab(data, out data),
                    Hour = Common.Grab(data, out data),
                    Minute = Common.Grab(data, out data),
                    Second = Common.Grab(data, out data),
                    Hundredths = Common.Grab(data, out data),
                };
                return output;
            }
        }

        /// <summary>
        /// One delivery record: 1 + 12 + 7 + 4 + 12 + 2 = 38 bytes, equal to
        /// READ_DELIVERY_HISTORY_DATA_MAX_SIZE.
        /// </summary>
        public class tsDeliveryHistoryEntry : PacketBase
        {
            public byte TankID; // We will be able to look this up later to show the user the history for that unit
            public byte[] TankIDString = new byte[DELIVERY_TANK_ID_STRING_SIZE]; // Pass the String Name of the Tank
            /// <summary>
            /// Has no default object, so ToByteArray needs it set first. The readers always create
            /// one.
            /// </summary>
            public tsTimestamp TimeStamp; // the time of the event
            /// <summary>
            /// Unsigned 32-bit, unlike the float Value of the weekly entry.
            /// </summary>
            public uint Value; // Value of the event
            public byte[] TankUnitsString = new byte[DELIVERY_TANK_UNITS_SIZE]; // Pass the String Name of the Unit for displaying
            public ushort CRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    TankID
                };
                // TankID is the first byte, and the 12-byte name follows at offset 1.
                Common.Add(PacketData, TankIDString);
                Common.Add(PacketData, TimeStamp.ToByteArray());
                Common.Add(PacketData, Value);
                Common.Add(PacketData, TankUnitsString);
                Common.Add(PacketData, CRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                TankID = Common.Grab(data, out data);
                TankIDString = Common.Grab(data, DELIVERY_TANK_ID_STRING_SIZE, out data);
                // The timestamp starts at offset 13, after the one-byte TankID and the 12-byte
                // name.
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                // Value takes offsets 20 to 23 (13 + 7), read in the machine's byte order.
                Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                TankUnitsString = Common.Grab(data, DELIVERY_TANK_UNITS_SIZE, out data);
                // The last two of the 38 bytes, at offsets 36 and 37.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsDeliveryHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsDeliveryHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same order as FromByteArray.
                tsDeliveryHistoryEntry output = new tsDeliveryHistoryEntry
                {
                    TankID = Common.Grab(data, out data),
                    TankIDString = Common.Grab(data, DELIVERY_TANK_ID_STRING_SIZE, out data),
                    TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    TankUnitsString = Common.Grab(data, DELIVERY_TANK_UNITS_SIZE, out data),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Daily record with the delivery entry's layout: 38 bytes, equal to
        /// READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE.
        /// </summary>
        public class tsDailyConsumptionHistoryEntry : PacketBase
        {
            public byte TankID; // We will be able to look this up later to show the user the history for that unit
            public byte[] TankIDString = new byte[DAILY_CONSUMPTION_TANK_ID_STRING_SIZE]; // Pass the String Name of the Tank
            /// <summary>
            /// Must be set before ToByteArray, which calls its ToByteArray.
            /// </summary>
            public tsTimestamp TimeStamp; // the time of the event
            public uint Value; // Value of the event
            public byte[] TankUnitsString = new byte[DAILY_CONSUMPTION_TANK_UNITS_SIZE]; // Pass the String Name of the Unit for displaying
            public ushort CRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    TankID
                };
                Common.Add(PacketData, TankIDString);
                // Writes the same sequence as the delivery entry.
                Common.Add(PacketData, TimeStamp.ToByteArray());
                Common.Add(PacketData, Value);
                Common.Add(PacketData, TankUnitsString);
                Common.Add(PacketData, CRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Reads the same sequence as the delivery entry: TankID, name, timestamp, Value,
                // units, CRC.
                TankID = Common.Grab(data, out data);
                TankIDString = Common.Grab(data, DAILY_CONSUMPTION_TANK_ID_STRING_SIZE, out data);
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                TankUnitsString = Common.Grab(data, DAILY_CONSUMPTION_TANK_UNITS_SIZE, out data);
                // The CRC is the last two of the 38 bytes, at offsets 36 and 37 (1 + 12 + 7 + 4 +
                // 12 = 36).
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsDailyConsumptionHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsDailyConsumptionHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                // Mirrors FromByteArray.
                tsDailyConsumptionHistoryEntry output = new tsDailyConsumptionHistoryEntry
                {
                    TankID = Common.Grab(data, out data),
                    TankIDString = Common.Grab(data, DAILY_CONSUMPTION_TANK_ID_STRING_SIZE, out data),
                    TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    TankUnitsString = Common.Grab(data, DAILY_CONSUMPTION_TANK_UNITS_SIZE, out data),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Weekly record with start and end timestamps: 1 + 12 + 7 + 7 + 4 + 12 + 2 = 45 bytes,
        /// equal to READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE.
        /// </summary>
        public class tsWeeklyConsumptionHistoryEntry : PacketBase
        {
            public byte TankID; // We will be able to look this up later to show the user the history for that unit
            public byte[] TankIDString = new byte[WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE]; // Pass the String Name of the Tank
            /// <summary>
            /// StartTime and EndTime have no default objects, so ToByteArray needs both set.
            /// </summary>
            public tsTimestamp StartTime; // the start time of the event
            public tsTimestamp EndTime; // the end time of the event
            /// <summary>
            /// A float here, where the delivery and daily entries carry a UInt32.
            /// </summary>
            public float Value; // Value of the event
            public byte[] TankUnitsString = new byte[WEEKLY_CONSUMPTION_TANK_UNITS_SIZE]; // Pass the String Name of the Unit for displaying
            public ushort CRC;

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    TankID
                };
                Common.Add(PacketData, TankIDString);
                // Start time before end time, seven bytes each.
                Common.Add(PacketData, StartTime.ToByteArray());
                Common.Add(PacketData, EndTime.ToByteArray());

                // Value follows both timestamps, at offset 27.
                Common.Add(PacketData, Value);
                Common.Add(PacketData, TankUnitsString);
                Common.Add(PacketData, CRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                TankID = Common.Grab(data, out data);
                TankIDString = Common.Grab(data, WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE, out data);
                // StartTime takes offsets 13 to 19 and EndTime 20 to 26, so Value starts at offset
                // 27.
                StartTime = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                EndTime = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                // Four bytes read with BitConverter.ToSingle, like the alarm entry's Value.
                Value = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                TankUnitsString = Common.Grab(data, WEEKLY_CONSUMPTION_TANK_UNITS_SIZE, out data);
                // The CRC sits at offsets 43 and 44, the end of the 45 bytes.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsWeeklyConsumptionHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsWeeklyConsumptionHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same order as FromByteArray.
                tsWeeklyConsumptionHistoryEntry output = new tsWeeklyConsumptionHistoryEntry
                {
                    TankID = Common.Grab(data, out data),
                    TankIDString = Common.Grab(data, WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE, out data),
                    StartTime = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    EndTime = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    Value = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    TankUnitsString = Common.Grab(data, WEEKLY_CONSUMPTION_TANK_UNITS_SIZE, out data),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }

        /// <summary>
        /// Sent as one byte in the item read and write packets. Values count up from eItemClassNone
        /// = 0, so eItemClassAnalogParam is 1 and eItemClassStringVar is 6.
        /// </summary>
        public enum teItemClass : byte
        {
            eItemClassNone = 0,
            eItemClassAnalogParam,
            eItemClassDiscreteParam,
            eItemClassStringParam,
            eItemClassAnalogVar,
            eItemClassDiscreteVar,
            eItemClassStringVar,
            /// <summary>
            /// Equals 7, the number of members before it, counting eItemClassNone.
            /// </summary>
            eItemClassNumClasses
        }
    }
}
