/*
 * Defines the version-3 PrefCom structures that the application exchanges with the firmware. These
 * include fixed-size packets for identification, flash writes, item reads and writes and paged
 * history reads, plus bootloader headers, item definitions, alarm state, history records and the
 * byte enums they carry. Each class writes its fields into a byte list with ToByteArray, and
 * FromByteArray or the static CreateFromByteArray read them back in the same order. Decoding
 * threads one cursor through successive Common.Grab calls, each returning the next bytes and
 * handing back the remainder through its out argument. Nested records are decoded from a
 * fixed-length slice sized by a SIZE_OF constant, so those constants must equal what the nested
 * class writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqExtensions;

namespace PreferredCommunicationProtocol
{
    /// <summary>
    /// Static container for the protocol's constants, nested structure classes and byte-sized
    /// enums. Nothing here keeps state between calls, and each nested class owns only its own
    /// fields. Being static, the class cannot be instantiated, so callers name types as
    /// PrefComStructuresV3.tsPrefComPacket and so on.
    /// </summary>
    public static class PrefComStructuresV3
    {
        /* Version Number for the links version.  This version must match between the Firmware and the
           Windows Application for communication to work */
        public const byte PREFCOM_PROTOCOL_VERSION = 3;
        /// <summary>
        /// Length of tsPrefComIDPacket.ModelIDString. The decoders always cut exactly 16 bytes for
        /// it, while ToByteArray appends whatever array the field holds. An array of any other
        /// length therefore makes the encoded packet differ from the 33 bytes the decoder reads.
        /// </summary>
        public const byte MODEL_ID_STRING_LEN = 16;

        // Packet payload between the type/version bytes and the CRC
        public const int PREFCOM_PACKET_DATA_SIZE = 60;

        // Write Data Max Size, the amount of bytes we can toss at the device in one shot
        public const int FLASH_WRITE_DATA_MAX_SIZE = 48;    // Might be Changed Later - This is for Bootloader use only

        // PrefCom Message Response Message Size
        public const int WRITE_ITEM_RESPONSE_MESSAGE_SIZE = 59;  // This is a struct that is packed on top Bootload Request meaning the MSB will be in the 60th byte

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_ALARM_HISTORY_DATA_MAX_SIZE = 56;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_CAL_HISTORY_DATA_MAX_SIZE = 56;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_DELIVERY_HISTORY_DATA_MAX_SIZE = 38;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE = 38;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE = 45;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE = 56;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE = 56;

        // Read History Data Max Size, the amount of data bytes we can toss to the PC at any given time 
        public const int READ_CYCLE_HISTORY_DATA_MAX_SIZE = 56;

        // Number of error ldata, uint32 [4] array
        public const int FATAL_ERRORS_NUM_ERRORS = 4;

        // Bootloader header things
        /* Version Numbers - Used for decoding main application. */
        public const int BOOTLOADER_REQUEST_HEADER_VERSION = 1;     // Should be the same since packet is not being decoded in the boot
        public const int BOOTLOADER_DEF_HEADER_VERSION = 1;         // Should be the same since packet is not being decoded in the boot  
        public const int BOOTLOADER_INFO_HEADER_VERSION = 1;        // Should be the same since packet is not being decoded in the boot  
        public const int BOOTLOADER_APP_DEF_HEADER_VERSION = 1;     // Should be the same since packet is not being decoded in the boot  DF478
        public const int BOOTLOADER_APP_INFO_HEADER_VERSION = 1;    // Should be the same since packet is not being decoded in the boot  

        /* Retentive Map - For MRAM */
        public const int MRAM_MAP_VERSION = 1;                      // Change this to 2 if we are storing the devive name in the alam structure (don't clear param changed alarm)
        public const uint MRAM_RETENTIVE_ITEMS_ADDRESS = 0x00000000;

        /* Item defs */
        public const int ITEM_DESCRIPTION_SIZE = 32;
        /// <summary>
        /// Length of tsHMItemHandle.Message. Before the message, the handle decoder reads 1 type +
        /// 1 class + 2 ID + 2 offset + 1 flag + 4 + 4 value bytes = 15. The record is then 15 + 64
        /// = 79 bytes in all.
        /// </summary>
        public const int MAX_HANDLE_MESSAGE_SIZE = 64;
        /// <summary>
        /// Must equal what tsItemDefCommon writes: 2 ID + 2 DocumentNumber + 4 StartIndex + 2
        /// NumItems + 1 PWLevel + 2 MBAddress + 2 BacNetAddress + 2 ROFlags + 4 RuleFunc + 4
        /// WriteHookFunc + 32 Description = 57. The analog, discrete and string definitions cut
        /// exactly this many bytes before decoding their own fields. Adding a field to
        /// tsItemDefCommon without raising this value would shift every later field of those three.
        /// </summary>
        public const int SIZE_OF_tsItemDefCommon = 57;
        /// <summary>
        /// Length cut for tsItemDefString.Default, giving a string definition of 57 + 16 = 73
        /// bytes. A longer default cannot be carried without changing this value and the layout on
        /// both ends.
        /// </summary>
        public const int STRING_ITEM_DEFAULT_SIZE = 16;     // We are capping all string lengths at 16 for now

        // Alarm History Defines
        public const int MAX_NUM_ACTIVE_ALARMS = 20;
        public const byte ALARM_HISTORY_VERSION = 2;
        public const byte ALARM_HEADER_VERSION = 1;
        /// <summary>
        /// Shared by tsAlarmHistoryEntry.Message, tsAlarmData.CustomMessage and
        /// tsAlarmSetup.Message. Changing it resizes all three layouts at once, and
        /// SIZE_OF_tsAlarmHistoryEntry must move by the same amount.
        /// </summary>
        public const int ALARM_MESSAGE_SIZE = 64;
        /// <summary>
        /// Used for StateMessage in each alarm history entry and twice in tsAlarmSetup, for
        /// TriggerMessage and ClearMessage. One change here therefore alters the setup layout by
        /// twice the difference.
        /// </summary>
        public const int ALARM_STATE_MESSAGE_SIZE = 12;
        /// <summary>
        /// Length of the units text in both tsAlarmHistoryEntry.ValueUnitsString and
        /// tsAlarmData.ValueUnitsStringAtTrigger.
        /// </summary>
        public const int ALARM_UNITS_MESSAGE_SIZE = 12;
        /// <summary>
        /// Length of the UnitNameString field in both tsAlarmHistoryEntry and tsAlarmData.
        /// </summary>
        public const int ALARM_UNIT_NAME_SIZE = 32;
        /// <summary>
        /// The decoded tsAlarmHistoryEntry adds up to exactly this: 7-byte time, 32 unit name, 64
        /// message, 12 state message, 3 flag bytes, 4-byte float, 1 DP byte, 12 units and 2 CRC =
        /// 137. tsActiveAlarms cuts each entry with this value, so a mismatch would misalign every
        /// entry after the first.
        /// </summary>
        public const int SIZE_OF_tsAlarmHistoryEntry = 137; //Removed 3 bytes =  ALARM_MESSAGE_SIZE /*Message*/ + ALARM_STATE_MESSAGE_SIZE /*State Message*/ + ALARM_UNIT_NAME_SIZE /*Unit Name*/ + ALARM_UNITS_MESSAGE_SIZE /*Value Units*/ + 13 /* Time Stamp (7), Value (4), IsAlarm (1), ID (1), ValueExists (1), ValueDP (1) */;
        /// <summary>
        /// With 137-byte entries, 50 alarms occupy 6850 bytes. That is 122 full
        /// READ_ALARM_HISTORY_DATA_MAX_SIZE blocks of 56 plus a last block of 18.
        /// </summary>
        public const int ALARM_HISTORY_NUM_ALARMS = 50;

        // Cal History defines
        public const int CAL_HISTORY_NUM_ENTRIES = 50;
        public const int CAL_HISTORY_VERSION = 1;
        public const int CAL_HEADER_VERSION = 1;

        // Delivery History defines
        public const int DELIVERY_HISTORY_NUM_ENTRIES = 50;
        public const int DELIVERY_HISTORY_VERSION = 1;
        public const int DELIVERY_HEADER_VERSION = 1;

        // Daily Consumption History defines
        public const int DAILY_CONSUMPTION_HISTORY_NUM_ENTRIES = 70;
        public const int DAILY_CONSUMPTION_HISTORY_VERSION = 1;
        public const int DAILY_CONSUMPTION_HEADER_VERSION = 1;

        // Weekly Consumption History defines
        public const int WEEKLY_CONSUMPTION_HISTORY_NUM_ENTRIES = 52;
        public const int WEEKLY_CONSUMPTION_HISTORY_VERSION = 1;
        public const int WEEKLY_CONSUMPTION_HEADER_VERSION = 1;

        // Cal History defines
        public const int CAL_UNIT_ID_SIZE = 32;           //32 
        public const int CAL_MESSAGE_SIZE = 64;           //64
        /// <summary>
        /// The decoded tsCalHistoryEntry adds up to this value. The parts are 1 UnitID, 32
        /// UnitIDString, 7 time, 2 message codes, 4 + 4 opacity floats, 3 new-source bytes, 4 + 4
        /// stack floats, 4 fan-start count and 2 CRC, for 67. Fifty entries take 3350 bytes.
        /// </summary>
        public const int SIZE_OF_tsCalHistoryEntry = 67;  //Removed 9 bytes = CAL_UNIT_ID_SIZE /*Unit ID String*/ 58 + 39;//155// CAL_UNIT_ID_SIZE /*Unit ID String*/ + 7; /*Time Stamp*/ + 1 /*Auto Range Message*/ + 1 /*Cal Result Message*/ + 4/*Opacity Before*/ + 4/*Opacity After*/ + 1/*New Source Detected*/ + 1/*New Source Step*/ + 1/*New Source Gain*/ + 4/*Cal clear stack*/ + 4/*Cal Opaque stack*/;

        // Delivery History defines
        public const int DELIVERY_TANK_ID_STRING_SIZE = 12;
        public const int DELIVERY_TANK_UNITS_SIZE = 12;
        /// <summary>
        /// 1 TankID + 12 tank ID text + 7 time + 4 Value + 12 units + 2 CRC = 38. That equals
        /// READ_DELIVERY_HISTORY_DATA_MAX_SIZE, so one read block is exactly one entry long. Fifty
        /// entries take 1900 bytes.
        /// </summary>
        public const int SIZE_OF_tsDeliveryHistoryEntry = 38;  //Removed 8 bytes = DELIVERY_TANK_ID_STRING_SIZE /*Tank ID String*/ + 7; /*Time Stamp*/ + 4 /*value*/ + DELIVERY_TANK_UNITS_SIZE /*Value Units String*/;

        // Daily Consumption History defines
        public const int DAILY_CONSUMPTION_TANK_ID_STRING_SIZE = 12;
        public const int DAILY_CONSUMPTION_TANK_UNITS_SIZE = 12;
        /// <summary>
        /// Same 38-byte breakdown as a delivery entry, and equal to
        /// READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE. Seventy entries take 2660 bytes.
        /// </summary>
        public const int SIZE_OF_tsDailyConsumptionHistoryEntry = 38;  //Removed 8 bytes = DAILY_CONSUMPTION_TANK_ID_STRING_SIZE /*Tank ID String*/ + 7; /*Time Stamp*/ + 4 /*value*/ + DAILY_CONSUMPTION_TANK_UNITS_SIZE /*Value Units String*/;

        // Weekly Consumption History defines
        public const int WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE = 12;
        public const int WEEKLY_CONSUMPTION_TANK_UNITS_SIZE = 12;
        /// <summary>
        /// Adds a second 7-byte time to the delivery layout: 1 + 12 + 7 + 7 + 4 + 12 + 2 = 45. That
        /// equals READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, and 52 entries take 2340 bytes.
        /// </summary>
        public const int SIZE_OF_tsWeeklyConsumptionHistoryEntry = 45;  //Removed 7 bytes = WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE /*Tank ID String*/ + 14; /*start and end Time Stamp*/ + 4 /*value*/ + WEEKLY_CONSUMPTION_TANK_UNITS_SIZE /*Value Units String*/;

        // HDA2 Test History defines
        public const int HDA2_TEST_HISTORY_NUM_ENTRIES = 70;
        public const int HDA2_TEST_HISTORY_VERSION = 1;
        public const int HDA2_TEST_HEADER_VERSION = 1;
        /// <summary>
        /// Length of the channel name inside each tsHDA2TestHistoryChannelEntry; the channel record
        /// grows or shrinks byte for byte with it.
        /// </summary>
        public const int HDA2_TEST_CHANNEL_NAME_STRING_SIZE = 12;
        /// <summary>
        /// Number of channel records in every HDA2 test entry. Both decoders loop exactly this many
        /// times, and ChannelData is created with this length.
        /// </summary>
        public const int HDA2_TEST_HISTORY_NUM_CHANNELS = 8;
        /// <summary>
        /// 1 ChannelID + 12 name + 1 tank select + 1 result = 15 bytes, the slice length the HDA2
        /// entry decoders cut for each channel.
        /// </summary>
        public const int SIZE_OF_tsHDA2TestHistoryChannelEntry = 15 /*Struct Size + Packing*/;
        /// <summary>
        /// 7-byte time + 8 channels × 15 + 2 CRC = 129 bytes. Seventy entries take 9030 bytes, the
        /// largest history defined here.
        /// </summary>
        public const int SIZE_OF_tsHDA2TestHistoryEntry = 129 /*Struct Packing*/;

        // Blowdown History defines
        public const int BLOWDOWN_HISTORY_NUM_ENTRIES = 60;
        public const int BLOWDOWN_HISTORY_VERSION = 1;
        public const int BLOWDOWN_HEADER_VERSION = 1;
        /// <summary>
        /// Length of tsBlowdownHistoryEntry.BlowdownIDString, which makes up most of that 42-byte
        /// record.
        /// </summary>
        public const int BLOWDOWN_ID_STRING_SIZE = 32;
        /// <summary>
        /// 1 BlowdownID + 32 text + 7 time + 2 CRC = 42 bytes; 60 entries take 2520 bytes.
        /// </summary>
        public const int SIZE_OF_tsBlowdownHistoryEntry = 42 /*Struct Packing*/;

        // Cycle History defines
        public const int CYCLE_HISTORY_NUM_ENTRIES = 50;
        public const int CYCLE_HISTORY_VERSION = 1;
        public const int CYCLE_HEADER_VERSION = 1;
        /// <summary>
        /// 1 zone + 1 result code + 2 cycle number + 2 length + 7 time + 2 CRC = 15 bytes; 50
        /// entries take 750 bytes.
        /// </summary>
        public const int SIZE_OF_tsCycleHistoryEntry = 15 /*Struct Size + Packing*/;

        // PrefCom packet is base packet used for all uart communication
        public class tsPrefComPacket : tsPrefComPacketBaseV2thru_, PacketBase
        {
            /// <summary>
            /// Written first. The (byte) cast keeps only the low eight bits of the enum value.
            /// Decoding casts any byte back without checking that it names a defined member, so an
            /// unknown packet type arrives as an unnamed enum value, not an error.
            /// </summary>
            public tePrefComPacketTypes PacketType { get; set; }
            /// <summary>
            /// Second byte of the frame. It defaults to 0 and ToByteArray sends the stored value
            /// unchanged, so a sender sets it, for example from PREFCOM_PROTOCOL_VERSION. Decoding
            /// stores whatever byte arrived without comparing it to anything.
            /// </summary>
            public byte ProtocolVersion { get; set; }
            /// <summary>
            /// Starts as 60 zero bytes. ToByteArray appends the array as held while the decoders
            /// always cut 60, so keep it at PREFCOM_PACKET_DATA_SIZE for the CRC to land where the
            /// reader looks for it.
            /// </summary>
            public byte[] Data { get; set; } = new byte[PREFCOM_PACKET_DATA_SIZE];
            /// <summary>
            /// Carried after the payload. This class only stores and transfers the value; it never
            /// calculates or verifies it.
            /// </summary>
            public ushort CRC { get; set; }

            public tsPrefComPacket()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Produces type, version, payload and CRC in that order: 1 + 1 + 60 + 2 = 64 bytes
            /// with the default payload.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    (byte)PacketType,
                    ProtocolVersion
                };
                Common.Add(PacketData, Data);
                // The CRC goes last, so the decoder finds it in the two bytes right after the
                // 60-byte payload, at offsets 62 and 63.
                Common.Add(PacketData, CRC);

                return PacketData.ToArray();
            }

            /// <summary>
            /// The array overload only wraps its argument as a sequence and passes it on, so both
            /// decode paths share one field order. Every class in this file pairs its decoders the
            /// same way.
            /// </summary>
            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Each Grab call reassigns the local data parameter to the unread remainder, so fields
            /// come off strictly in write order. Because data is passed by value, the caller's own
            /// sequence reference does not move. Any bytes after the CRC are never read.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                PacketType = (tePrefComPacketTypes)Common.Grab(data, out data);
                ProtocolVersion = Common.Grab(data, out data);
                // The payload is read as a fixed PREFCOM_PACKET_DATA_SIZE (60) bytes, the default
                // Data length, so encode and decode agree on where the CRC starts.
                Data = Common.Grab(data, PREFCOM_PACKET_DATA_SIZE, out data);
                // BitConverter interprets the two bytes in the host's byte order, low byte first
                // on a little-endian host. Index 0 points at the start of the two-byte slice that
                // Grab returned.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            /// <summary>
            /// Static form of the same decode that returns a new packet instead of filling this
            /// one. Like the instance method, it delegates to the sequence overload.
            /// </summary>
            public static tsPrefComPacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComPacket CreateFromByteArray(IEnumerable<byte> data)
            {
                // Object initializer assignments run top to bottom, and each Grab moves the shared
                // data cursor, so the order of these lines is the wire order. Swapping two of them
                // would silently swap their bytes.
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
        /// Identification record of 17 single bytes followed by the 16-byte ModelIDString, 33 bytes
        /// as decoded. Its application fields follow the order of tsBootloaderAppInfoHeader after
        /// that header's HeaderVersion byte. Its bootloader fields match tsBootloaderInfoHeader the
        /// same way, though several are typed as enums here, not plain bytes.
        /// </summary>
        public class tsPrefComIDPacket : tsPrefComIDPacketBaseV2thru_, PacketBase
        {
            public teBinaryTypes RunningBinaryType { get; set; } //Used for internal use only, always set to Application
            public teHardwareIDs AppFirmwareHardwareID { get; set; }
            public teBinaryTypes AppFirmwareBinaryType { get; set; }
            public byte AppFirmwareMajorVer { get; set; }
            public byte AppFirmwareMinorVer { get; set; }
            public ModelID AppModelID { get; set; }
            public byte AppModelMajorVersion { get; set; }
            public byte AppModelMinorVersion { get; set; }
            public byte AppModelItemMapVersion { get; set; }
            public byte AppMRAMMapVersion { get; set; }
            public teHardwareIDs BootloaderHardwareID { get; set; }
            public teBinaryTypes BootloaderBinaryType { get; set; }
            public byte BootloaderFirmwareMajorVer { get; set; }
            public byte BootloaderFirmwareMinorVer { get; set; }
            public teBootloaderModelIDs BootloaderModelID { get; set; }
            public byte BootloaderModelMajorVer { get; set; }
            public byte BootloaderModelMinorVer { get; set; }
            /// <summary>
            /// Raw bytes. This class does no text encoding or trimming, so any conversion to a
            /// string is left to the caller.
            /// </summary>
            public byte[] ModelIDString { get; set; } = new byte[MODEL_ID_STRING_LEN];

            public tsPrefComIDPacket()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Writes the 17 single bytes in declaration order, then the model string. Each enum is
            /// narrowed with a (byte) cast, so only values that fit in eight bits round-trip
            /// unchanged.
            /// </summary>
            public byte[] ToByteArray()
            {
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
                // The model string is the only array in this packet and comes last, so its length
                // alone decides how far the total strays from 33 bytes.
                Common.Add(PacketData, ModelIDString);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads 17 bytes one at a time and then 16 for the model string, 33 in all. Anything
            /// after that is left unread.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                // Enum casts accept any byte. An unrecognised hardware ID, binary type or model ID
                // is therefore kept as an unnamed value, not rejected.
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
                ModelIDString = Common.Grab(data, MODEL_ID_STRING_LEN, out data);
            }

            public static tsPrefComIDPacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComIDPacket CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same 33-byte walk as FromByteArray, written as an initializer. The lines must
                // stay in wire order because each one advances data for the next.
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

        /// <summary>
        /// Flash-write chunk: 4-byte StartAddress, 1-byte Size and a fixed 48-byte Bytes block, 53
        /// bytes as decoded. It fits inside the 60-byte PrefCom payload with 7 bytes to spare.
        /// </summary>
        public class tsPrefComWriteFlashBufPacket : PacketBase
        {
            public uint StartAddress;
            /// <summary>
            /// One byte, so it can express up to 255, although Bytes holds only 48. The decoder
            /// cuts all 48 bytes whatever Size says: for a 20-byte chunk Size would be 20, while
            /// the other 28 bytes of the block still travel.
            /// </summary>
            public byte Size;
            /// <summary>
            /// Created at FLASH_WRITE_DATA_MAX_SIZE. ToByteArray appends it as held, so it must
            /// stay 48 long to produce the 53-byte layout the decoder expects.
            /// </summary>
            public byte[] Bytes = new byte[FLASH_WRITE_DATA_MAX_SIZE];
            public tsPrefComWriteFlashBufPacket()
            {
                //Nothing to do here
            }

            /// <summary>
            /// StartAddress first, then the Size byte, then the data block. Size is added directly
            /// because it is already a single byte.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, StartAddress);
                PacketData.Add(Size);
                Common.Add(PacketData, Bytes);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // The address comes from the first four bytes in host byte order, as with every
                // multi-byte field in this file.
                StartAddress = BitConverter.ToUInt32(Common.Grab(data, 4, out data),0);
                Size = Common.Grab(data, out data);
                // Always 48 bytes, cut after the address and Size, so the block occupies offsets 5
                // to 52.
                Bytes = Common.Grab(data, FLASH_WRITE_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComWriteFlashBufPacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComWriteFlashBufPacket CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComWriteFlashBufPacket output = new tsPrefComWriteFlashBufPacket
                {
                    StartAddress = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    Size = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, FLASH_WRITE_DATA_MAX_SIZE, out data),
                };
                return output;
            }
        }

        /// <summary>
        /// Verification reply made of a 16-byte tsBootloaderDefHeader followed by a 2-byte CalcCRC,
        /// 18 bytes in all.
        /// </summary>
        public class tsPrefComVerifyBootloaderResponsePacket : PacketBase
        {
            /// <summary>
            /// Null until assigned. ToByteArray calls its ToByteArray, so it must be set before
            /// encoding; both decoders create it from a 16-byte slice.
            /// </summary>
            public tsBootloaderDefHeader BootloaderDefHeader;
            /// <summary>
            /// Sent after the header. This class stores it and does not compare it with the
            /// header's BootloaderCRC or HeaderCRC.
            /// </summary>
            public ushort CalcCRC;
            public tsPrefComVerifyBootloaderResponsePacket()
            {
                //Nothing to do here
            }

            /// <summary>
            /// The header is flattened by its own ToByteArray and appended whole, then CalcCRC
            /// follows.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, BootloaderDefHeader.ToByteArray());
                Common.Add(PacketData, CalcCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // The definition header is read as 16 bytes. That
                // matches its layout: 4 single bytes + 4-byte address + 4-byte size + 2-byte CRC +
                // 2-byte header CRC. The 2-byte CalcCRC follows.
                BootloaderDefHeader = tsBootloaderDefHeader.CreateFromByteArray(Common.Grab(data, 16, out data));
                // The header slice was consumed on the line above, so this reads bytes 16 and 17
                // of the reply.
                CalcCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsPrefComVerifyBootloaderResponsePacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Builds the header from the first 16 bytes and CalcCRC from the next two, exactly as
            /// FromByteArray does.
            /// </summary>
            public static tsPrefComVerifyBootloaderResponsePacket CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComVerifyBootloaderResponsePacket output = new tsPrefComVerifyBootloaderResponsePacket
                {
                    BootloaderDefHeader = tsBootloaderDefHeader.CreateFromByteArray(Common.Grab(data, 16, out data)),
                    CalcCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }

        /// <summary>
        /// Acknowledgement reply holding a single 4-byte Ack value and nothing else.
        /// </summary>
        public class tsPrefComAckResponsePacket : PacketBase
        {
            /// <summary>
            /// A full uint, not a flag byte. This class attaches no meaning to particular values.
            /// </summary>
            public uint Ack;
            public tsPrefComAckResponsePacket()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Ack);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Only the first four bytes are read; any longer input is ignored.
                Ack = BitConverter.ToUInt32(Common.Grab(data, 4, out data),0);
            }

            public static tsPrefComAckResponsePacket CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComAckResponsePacket CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComAckResponsePacket output = new tsPrefComAckResponsePacket
                {
                    Ack = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)
                };
                return output;
            }
        }

        // Write Item Packet
        public class tsPrefComWriteItem : PacketBase
        {
            /// <summary>
            /// The hardware ID, model ID and item map version are followed by ItemClass. Together
            /// they form the 4-byte prefix this packet shares with tsPrefComReadItem and
            /// tsPrefComReadItemResponse.
            /// </summary>
            public teHardwareIDs AppFirmwareHardwareID;
            public ModelID AppModelID;
            public byte AppModelItemMapVersion;
            public teItemClass ItemClass;
            /// <summary>
            /// ItemID and Offset are two bytes each, so both range from 0 to 65535.
            /// </summary>
            public ushort ItemID;
            public ushort Offset;
            /// <summary>
            /// Raw 32-bit value. This class does no conversion by item type or class, so any
            /// packing into these 32 bits is up to the caller.
            /// </summary>
            public uint Value;
            /// <summary>
            /// Sent as a whole byte. Nothing here restricts SkipRuleCheck or SkipResponse to 0 or
            /// 1.
            /// </summary>
            public byte SkipRuleCheck;
            public byte SkipResponse;

            public tsPrefComWriteItem()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Produces 4 single bytes, a 2-byte ItemID, a 2-byte Offset, a 4-byte Value and two
            /// flag bytes, 14 in all. The first 12 have the same layout as
            /// tsPrefComReadItemResponse.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    (byte)AppFirmwareHardwareID,
                    (byte)AppModelID,
                    AppModelItemMapVersion,
                    (byte)ItemClass,
                };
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

            /// <summary>
            /// Reads the 14 bytes in the order ToByteArray writes them. Each multi-byte value uses
            /// index 0 of its own 2- or 4-byte slice.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                AppModelID = (ModelID)Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                ItemClass = (teItemClass)Common.Grab(data, out data);
                ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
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
            /// Flag byte placed first. The reply is 1 + 59 = 60 bytes, exactly
            /// PREFCOM_PACKET_DATA_SIZE, so it fills a PrefCom payload with nothing left over.
            /// </summary>
            public byte WriteFailed;
            /// <summary>
            /// 59 raw bytes. ToByteArray sends the array as held, so it must stay
            /// WRITE_ITEM_RESPONSE_MESSAGE_SIZE long to keep the reply at 60 bytes.
            /// </summary>
            public byte[] Message = new byte[WRITE_ITEM_RESPONSE_MESSAGE_SIZE];
            public tsPrefComWriteItemResponse()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    WriteFailed,
                };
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
                // Cuts exactly 59 bytes regardless of any terminator inside them; no text handling
                // is done here.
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
            /// Read request naming one item: hardware ID, model ID, item map version and item
            /// class, then ItemID and Offset.
            /// </summary>
            public teHardwareIDs AppFirmwareHardwareID;
            public ModelID AppModelID;
            public byte AppModelItemMapVersion;
            public teItemClass ItemClass;
            public ushort ItemID;
            /// <summary>
            /// Second of the two 2-byte fields. The map version, class, ID and offset are all sent
            /// as given, with no range check here.
            /// </summary>
            public ushort Offset;
            public tsPrefComReadItem()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Four single bytes plus 2 + 2, so 8 bytes. The same eight bytes open
            /// tsPrefComReadItemResponse and tsPrefComWriteItem.
            /// </summary>
            public byte[] ToByteArray()
            {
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

            /// <summary>
            /// Decodes the 8-byte request in write order; bytes after the eighth are left unread.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                AppModelID = (ModelID)Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                ItemClass = (teItemClass)Common.Grab(data, out data);
                ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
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

        //Read Item Response Packet
        public class tsPrefComReadItemResponse : PacketBase
        {
            /// <summary>
            /// Read reply with the same 8-byte prefix as tsPrefComReadItem plus a 4-byte Value, 12
            /// bytes in all.
            /// </summary>
            public teHardwareIDs AppFirmwareHardwareID;
            public ModelID AppModelID;
            public byte AppModelItemMapVersion;
            public teItemClass ItemClass;
            public ushort ItemID;
            public ushort Offset;
            /// <summary>
            /// Raw 32 bits, read with BitConverter.ToUInt32. No conversion by item type happens
            /// here.
            /// </summary>
            public uint Value;
            public tsPrefComReadItemResponse()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    (byte)AppFirmwareHardwareID,
                    (byte)AppModelID,
                    AppModelItemMapVersion,
                    (byte)ItemClass,
                };
                Common.Add(PacketData, ItemID);
                Common.Add(PacketData, Offset);
                Common.Add(PacketData, Value);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data);
                AppModelID = (ModelID)Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                ItemClass = (teItemClass)Common.Grab(data, out data);
                ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                // Value is the last field, so any bytes after the first 12 are ignored.
                Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data),0);
            }

            public static tsPrefComReadItemResponse CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadItemResponse CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadItemResponse output = new tsPrefComReadItemResponse
                {
                    AppFirmwareHardwareID = (teHardwareIDs)Common.Grab(data, out data),
                    AppModelID = (ModelID)Common.Grab(data, out data),
                    AppModelItemMapVersion = Common.Grab(data, out data),
                    ItemClass = (teItemClass)Common.Grab(data, out data),
                    ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)
                };
                return output;
            }
        }

        /// <summary>
        /// Alarm-history read block: 2-byte Offset, 1-byte NumBytes and a 56-byte Bytes block, 59
        /// bytes as decoded, one less than the 60-byte PrefCom payload. The other history read
        /// classes below share this exact shape and differ only in block size.
        /// </summary>
        public class tsPrefComReadAlarmHistory : PacketBase
        {
            /// <summary>
            /// Two bytes, so it ranges 0 to 65535. It is sent and read in host byte order like
            /// every other multi-byte field here.
            /// </summary>
            public ushort Offset;
            /// <summary>
            /// Sent as its own byte beside the fixed block. Decoding cuts all 56 bytes of Bytes
            /// whatever NumBytes says, so the block is never trimmed to NumBytes here.
            /// </summary>
            public byte NumBytes;
            /// <summary>
            /// Created at READ_ALARM_HISTORY_DATA_MAX_SIZE. ToByteArray appends it as held, so keep
            /// it 56 long to match the decoder.
            /// </summary>
            public byte[] Bytes = new byte[READ_ALARM_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadAlarmHistory()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Offset, NumBytes, then the block, the same order every history read class uses.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Offset);
                PacketData.Add(NumBytes);
                Common.Add(PacketData, Bytes);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads 2 + 1 + 56 = 59 bytes and ignores any remainder.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
                NumBytes = Common.Grab(data, out data);
                // A 137-byte alarm entry needs three such blocks: 56 + 56 + 25.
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
        /// Cal-history block with the same layout as the alarm one, 2 + 1 + 56 = 59 bytes. A
        /// 67-byte cal entry fills one block and spills 11 bytes into the next.
        /// </summary>
        public class tsPrefComReadCalHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// READ_CAL_HISTORY_DATA_MAX_SIZE long. Keep that length so ToByteArray matches the
            /// 56-byte slice the decoder cuts.
            /// </summary>
            public byte[] Bytes = new byte[READ_CAL_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadCalHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
                // The block is the last 56 of the 59 bytes read.
                Bytes = Common.Grab(data, READ_CAL_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadCalHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadCalHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadCalHistory output = new tsPrefComReadCalHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_CAL_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// Delivery-history block with a smaller data area: 2 + 1 + 38 = 41 bytes. The 38 matches
        /// SIZE_OF_tsDeliveryHistoryEntry, so a full block holds exactly one entry.
        /// </summary>
        public class tsPrefComReadDeliveryHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Kept at READ_DELIVERY_HISTORY_DATA_MAX_SIZE so the encoded and decoded lengths
            /// agree.
            /// </summary>
            public byte[] Bytes = new byte[READ_DELIVERY_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadDeliveryHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
                // Cuts 38 bytes, not 56, so this block is 18 bytes shorter than the alarm block.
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
        /// Daily-consumption block: 2 + 1 + 38 = 41 bytes. The 38 equals
        /// SIZE_OF_tsDailyConsumptionHistoryEntry, so a full block is one entry.
        /// </summary>
        public class tsPrefComReadDailyConsumptionHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Kept at READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE so ToByteArray and the decoders
            /// agree on 41 bytes.
            /// </summary>
            public byte[] Bytes = new byte[READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadDailyConsumptionHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
        /// Weekly-consumption block: 2 + 1 + 45 = 48 bytes, where 45 is the size of one
        /// tsWeeklyConsumptionHistoryEntry.
        /// </summary>
        public class tsPrefComReadWeeklyConsumptionHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Kept at 45 bytes to match the slice the decoders cut.
            /// </summary>
            public byte[] Bytes = new byte[READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadWeeklyConsumptionHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
        /// <summary>
        /// HDA2 test block of 2 + 1 + 56 = 59 bytes. A 129-byte test entry spans three blocks: 56 +
        /// 56 + 17.
        /// </summary>
        public class tsPrefComReadHDA2TestHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Kept at READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE so the 59-byte layout holds on both
            /// sides.
            /// </summary>
            public byte[] Bytes = new byte[READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadHDA2TestHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
                Bytes = Common.Grab(data, READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadHDA2TestHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadHDA2TestHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadHDA2TestHistory output = new tsPrefComReadHDA2TestHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// Blowdown block of 59 bytes. A 42-byte blowdown entry fits in one 56-byte block with 14
        /// bytes to spare.
        /// </summary>
        public class tsPrefComReadBlowdownHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Kept at READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE so the encoded length matches the
            /// decoder.
            /// </summary>
            public byte[] Bytes = new byte[READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadBlowdownHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
                Bytes = Common.Grab(data, READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadBlowdownHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadBlowdownHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadBlowdownHistory output = new tsPrefComReadBlowdownHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// Cycle block of 59 bytes. Its 56-byte area holds three 15-byte entries (45 bytes) with 11
        /// bytes over.
        /// </summary>
        public class tsPrefComReadCycleHistory : PacketBase
        {
            public ushort Offset;
            public byte NumBytes;
            /// <summary>
            /// Kept at READ_CYCLE_HISTORY_DATA_MAX_SIZE so encoding and decoding stay at 59 bytes.
            /// </summary>
            public byte[] Bytes = new byte[READ_CYCLE_HISTORY_DATA_MAX_SIZE];
            public tsPrefComReadCycleHistory()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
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
                Bytes = Common.Grab(data, READ_CYCLE_HISTORY_DATA_MAX_SIZE, out data);
            }

            public static tsPrefComReadCycleHistory CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsPrefComReadCycleHistory CreateFromByteArray(IEnumerable<byte> data)
            {
                tsPrefComReadCycleHistory output = new tsPrefComReadCycleHistory
                {
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumBytes = Common.Grab(data, out data),
                    Bytes = Common.Grab(data, READ_CYCLE_HISTORY_DATA_MAX_SIZE, out data)
                };
                return output;
            }
        }
        // System retentive items
        public class tsSystemRetentive : PacketBase
        {
            /// <summary>
            /// Three single bytes make up the whole record, written and read in field order with
            /// MRAMMapVersion first.
            /// </summary>
            public byte MRAMMapVersion;
            public byte Machine;
            public byte MachineItemVersion;
            public tsSystemRetentive()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Returns exactly three bytes; no CRC or padding is added.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    MRAMMapVersion,
                    Machine,
                    MachineItemVersion
                };
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads three bytes and ignores anything after them.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                MRAMMapVersion = Common.Grab(data, out data);
                Machine = Common.Grab(data, out data);
                MachineItemVersion = Common.Grab(data, out data);
            }

            public static tsSystemRetentive CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsSystemRetentive CreateFromByteArray(IEnumerable<byte> data)
            {
                tsSystemRetentive output = new tsSystemRetentive
                {
                    MRAMMapVersion = Common.Grab(data, out data),
                    Machine = Common.Grab(data, out data),
                    MachineItemVersion = Common.Grab(data, out data),
                };
                return output;
            }
        }

        /// <summary>
        /// Values count up from 0, so eNoError = 0, eBrownout = 1 and so on up to
        /// eRequestQueueOverflow = 13. The byte stored in tsFatalError.Error is this number.
        /// Inserting a member anywhere but the end would renumber all later members and misread
        /// stored records.
        /// </summary>
        public enum teFatalErrors : byte
        {
            /// <summary>
            /// The only member with an explicit value; the rest follow in source order.
            /// </summary>
            eNoError = 0,
            eBrownout,
            eBootloaderRequest,
            eRebootRequest,
            eAnalogParameterCorrupted,
            eDiscreteParameterCorrupted,
            eStringParameterCorrupted,
            eAlarmHistoryHeaderCorrupted,
            eAlarmHistoryCorrupted,
            eCalHistoryHeaderCorrupted,
            eCalHistoryCorrupted,
            eBreadcrumbFailure,
            eTaskTookTooLong,
            /// <summary>
            /// Last member, value 13.
            /// </summary>
            eRequestQueueOverflow
        }

        // Structure to be stored in MRAM and NVRAM
        public class tsFatalError : PacketBase
        {
            /// <summary>
            /// Stored as its byte value. Decoding casts any byte back, so codes above 13 become
            /// unnamed enum values, not errors.
            /// </summary>
            public teFatalErrors Error;
            public byte Month;
            public byte Day;
            /// <summary>
            /// Each date and time part is a single byte, and this class does no range checking on
            /// month, day, year or hour.
            /// </summary>
            public byte Year;
            public byte Hour;
            public byte Minute;
            public byte Second;
            public byte DayOfWeek;
            /// <summary>
            /// Four uints, FATAL_ERRORS_NUM_ERRORS of them. Decoding always produces a new
            /// four-element array.
            /// </summary>
            public uint[] Data = new uint[FATAL_ERRORS_NUM_ERRORS];
            public tsFatalError()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Writes 8 single bytes, then the four Data words; the decoder reads 8 + 4 × 4 = 24
            /// bytes.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                PacketData.Add((byte)this.Error);
                PacketData.Add(this.Month);
                PacketData.Add(this.Day);
                PacketData.Add(this.Year);
                PacketData.Add(this.Hour);
                PacketData.Add(this.Minute);
                PacketData.Add(this.Second);
                PacketData.Add(this.DayOfWeek);
                // Each, from LinqExtensions, applies Common.Add to every element of Data. An array
                // longer or shorter than four would change the encoded length.
                this.Data.Each(d => Common.Add(PacketData, d));
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// The first eight fields take one byte each, so the error code sits at byte 0 and
            /// DayOfWeek at byte 7.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                Error = (teFatalErrors)Common.Grab(data, out data);
                Month = Common.Grab(data, out data);
                Day = Common.Grab(data, out data);
                Year = Common.Grab(data, out data);
                Hour = Common.Grab(data, out data);
                Minute = Common.Grab(data, out data);
                Second = Common.Grab(data, out data);
                DayOfWeek = Common.Grab(data, out data);

                // The array of four zeros only sets how many times the lambda runs. Each call
                // grabs the next four bytes and advances the captured data. ToArray runs the calls
                // immediately and in index order, so Data[0] gets bytes 8 to 11.
                Data = new uint[FATAL_ERRORS_NUM_ERRORS].Select(x => BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)).ToArray();
            }

            public static tsFatalError CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsFatalError CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same 24-byte walk. The Data line must stay last, because its lambda keeps moving
                // the cursor the earlier lines already advanced.
                tsFatalError output = new tsFatalError
                {
                    Error = (teFatalErrors)Common.Grab(data, out data),
                    Month = Common.Grab(data, out data),
                    Day = Common.Grab(data, out data),
                    Year = Common.Grab(data, out data),
                    Hour = Common.Grab(data, out data),
                    Minute = Common.Grab(data, out data),
                    Second = Common.Grab(data, out data),
                    DayOfWeek = Common.Grab(data, out data),
                    Data = new uint[FATAL_ERRORS_NUM_ERRORS].Select(x => BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)).ToArray(),
                };
                return output;
            }
        }

        /* Bootloader */
        /* Bootloader structures */
        public class tsBootloaderRequestHeader : PacketBase
        {
            /// <summary>
            /// Four-byte header: HeaderVersion and BootloadRequest as single bytes, then a 2-byte
            /// HeaderCRC.
            /// </summary>
            public byte HeaderVersion;
            public byte BootloadRequest;
            /// <summary>
            /// Only stored and transferred; nothing in this class calculates it from the first two
            /// bytes.
            /// </summary>
            public ushort HeaderCRC;
            public tsBootloaderRequestHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Two single bytes from the list initializer, then the CRC appended with Common.Add.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    BootloadRequest
                };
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
                BootloadRequest = Common.Grab(data, out data);
                // Reads bytes 2 and 3 as the CRC.
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsBootloaderRequestHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBootloaderRequestHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBootloaderRequestHeader output = new tsBootloaderRequestHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    BootloadRequest = Common.Grab(data, out data),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Bootloader definition header of 16 bytes: version byte, three Future bytes, 4-byte flash
        /// address, 4-byte size, 2-byte BootloaderCRC and 2-byte HeaderCRC.
        /// tsPrefComVerifyBootloaderResponsePacket embeds it by cutting exactly 16 bytes, so its
        /// size must not change unless that cut changes too.
        /// </summary>
        public class tsBootloaderDefHeader : PacketBase
        {
            public byte HeaderVersion;
            /// <summary>
            /// Future1 to Future3 are carried through unchanged, and they place the 4-byte address
            /// at offset 4.
            /// </summary>
            public byte Future1;
            public byte Future2;
            public byte Future3;
            /// <summary>
            /// Read from bytes 4 to 7; BootloaderSize follows at bytes 8 to 11.
            /// </summary>
            public uint BootloaderFlashAddress;
            public uint BootloaderSize;
            /// <summary>
            /// Bytes 12 and 13; HeaderCRC follows at 14 and 15.
            /// </summary>
            public ushort BootloaderCRC;
            public ushort HeaderCRC;
            public tsBootloaderDefHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Appends the four single bytes, then the two uints and two ushorts with Common.Add,
            /// in the order the decoder expects.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    Future1,
                    Future2,
                    Future3
                };
                Common.Add(PacketData, BootloaderFlashAddress);
                Common.Add(PacketData, BootloaderSize);
                Common.Add(PacketData, BootloaderCRC);
                Common.Add(PacketData, HeaderCRC);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the 16 bytes in field order; bytes after the sixteenth are ignored.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                Future1 = Common.Grab(data, out data);
                Future2 = Common.Grab(data, out data);
                Future3 = Common.Grab(data, out data);
                BootloaderFlashAddress = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                BootloaderSize = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                BootloaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsBootloaderDefHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBootloaderDefHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBootloaderDefHeader output = new tsBootloaderDefHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    Future1 = Common.Grab(data, out data),
                    Future2 = Common.Grab(data, out data),
                    Future3 = Common.Grab(data, out data),
                    BootloaderFlashAddress = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    BootloaderSize = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    BootloaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }
        /// <summary>
        /// Bootloader information header of 10 bytes: HeaderVersion, seven ID and version bytes,
        /// then a 2-byte HeaderCRC. The seven middle bytes follow the order of the bootloader
        /// fields in tsPrefComIDPacket, but are plain bytes here, not enums.
        /// </summary>
        public class tsBootloaderInfoHeader : PacketBase
        {
            public byte HeaderVersion;
            public byte BootloaderHardwareID;
            public byte BootloaderBinaryType;
            public byte BootloaderFirmwareMajorVersion;
            public byte BootloaderFirmwareMinorVersion;
            public byte BootloaderModelID;
            public byte BootloaderModelMajorVersion;
            public byte BootloaderModelMinorVersion;
            public ushort HeaderCRC;
            public tsBootloaderInfoHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Eight single bytes in the initializer, then the CRC.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    BootloaderHardwareID,
                    BootloaderBinaryType,
                    BootloaderFirmwareMajorVersion,
                    BootloaderFirmwareMinorVersion,
                    BootloaderModelID,
                    BootloaderModelMajorVersion,
                    BootloaderModelMinorVersion
                };
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads eight bytes, then bytes 8 and 9 as HeaderCRC.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                BootloaderHardwareID = Common.Grab(data, out data);
                BootloaderBinaryType = Common.Grab(data, out data);
                BootloaderFirmwareMajorVersion = Common.Grab(data, out data);
                BootloaderFirmwareMinorVersion = Common.Grab(data, out data);
                BootloaderModelID = Common.Grab(data, out data);
                BootloaderModelMajorVersion = Common.Grab(data, out data);
                BootloaderModelMinorVersion = Common.Grab(data, out data);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsBootloaderInfoHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBootloaderInfoHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBootloaderInfoHeader output = new tsBootloaderInfoHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    BootloaderHardwareID = Common.Grab(data, out data),
                    BootloaderBinaryType = Common.Grab(data, out data),
                    BootloaderFirmwareMajorVersion = Common.Grab(data, out data),
                    BootloaderFirmwareMinorVersion = Common.Grab(data, out data),
                    BootloaderModelID = Common.Grab(data, out data),
                    BootloaderModelMajorVersion = Common.Grab(data, out data),
                    BootloaderModelMinorVersion = Common.Grab(data, out data),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Same 16-byte shape as tsBootloaderDefHeader, with address, size and CRC fields named for
        /// application firmware: version, three Future bytes, 4-byte address, 4-byte size, 2-byte
        /// CRC and 2-byte HeaderCRC.
        /// </summary>
        public class tsBootloaderAppDefHeader : PacketBase
        {
            public byte HeaderVersion;
            public byte Future1;
            public byte Future2;
            public byte Future3;
            /// <summary>
            /// Bytes 4 to 7; AppFirmwareSize occupies bytes 8 to 11.
            /// </summary>
            public uint AppFirmwareFlashAddress;
            public uint AppFirmwareSize;
            public ushort AppFirmwareCRC;
            public ushort HeaderCRC;
            public tsBootloaderAppDefHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Field order matches tsBootloaderDefHeader.ToByteArray exactly, so the two headers
            /// have the same byte layout.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    Future1,
                    Future2,
                    Future3
                };
                Common.Add(PacketData, AppFirmwareFlashAddress);
                Common.Add(PacketData, AppFirmwareSize);
                Common.Add(PacketData, AppFirmwareCRC);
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
                Future1 = Common.Grab(data, out data);
                Future2 = Common.Grab(data, out data);
                Future3 = Common.Grab(data, out data);
                AppFirmwareFlashAddress = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                AppFirmwareSize = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                AppFirmwareCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsBootloaderAppDefHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBootloaderAppDefHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBootloaderAppDefHeader output = new tsBootloaderAppDefHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    Future1 = Common.Grab(data, out data),
                    Future2 = Common.Grab(data, out data),
                    Future3 = Common.Grab(data, out data),
                    AppFirmwareFlashAddress = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    AppFirmwareSize = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    AppFirmwareCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }
        /// <summary>
        /// Application information header of 12 bytes: HeaderVersion, nine identification bytes and
        /// HeaderCRC. The nine bytes follow the order of the application fields in
        /// tsPrefComIDPacket.
        /// </summary>
        public class tsBootloaderAppInfoHeader : PacketBase
        {
            public byte HeaderVersion;
            /// <summary>
            /// Plain byte here, where tsPrefComIDPacket types the same field as teHardwareIDs.
            /// </summary>
            public byte AppFirmwareHardwareID;
            public byte AppFirmwareBinaryType;
            public byte AppFirmwareMajorVersion;
            public byte AppFirmwareMinorVersion;
            public byte AppModelID;
            public byte AppModelMajorVersion;
            public byte AppModelMinorVersion;
            public byte AppModelItemMapVersion;
            public byte AppMRAMMapVersion;
            public ushort HeaderCRC;
            public tsBootloaderAppInfoHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Ten single bytes, then the CRC at bytes 10 and 11.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    HeaderVersion,
                    AppFirmwareHardwareID,
                    AppFirmwareBinaryType,
                    AppFirmwareMajorVersion,
                    AppFirmwareMinorVersion,
                    AppModelID,
                    AppModelMajorVersion,
                    AppModelMinorVersion,
                    AppModelItemMapVersion,
                    AppMRAMMapVersion
                };
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the ten single bytes in declaration order before the CRC.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                AppFirmwareHardwareID = Common.Grab(data, out data);
                AppFirmwareBinaryType = Common.Grab(data, out data);
                AppFirmwareMajorVersion = Common.Grab(data, out data);
                AppFirmwareMinorVersion = Common.Grab(data, out data);
                AppModelID = Common.Grab(data, out data);
                AppModelMajorVersion = Common.Grab(data, out data);
                AppModelMinorVersion = Common.Grab(data, out data);
                AppModelItemMapVersion = Common.Grab(data, out data);
                AppMRAMMapVersion = Common.Grab(data, out data);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0); //it's 2 bytes, make it UInt16

            }

            public static tsBootloaderAppInfoHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBootloaderAppInfoHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBootloaderAppInfoHeader output = new tsBootloaderAppInfoHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    AppFirmwareHardwareID = Common.Grab(data, out data),
                    AppFirmwareBinaryType = Common.Grab(data, out data),
                    AppFirmwareMajorVersion = Common.Grab(data, out data),
                    AppFirmwareMinorVersion = Common.Grab(data, out data),
                    AppModelID = Common.Grab(data, out data),
                    AppModelMajorVersion = Common.Grab(data, out data),
                    AppModelMinorVersion = Common.Grab(data, out data),
                    AppModelItemMapVersion = Common.Grab(data, out data),
                    AppMRAMMapVersion = Common.Grab(data, out data),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }

        //Start Up items for the Hub
        /* Modbus Structures Needed */
        public class tsModbusWaypoint : PacketBase
        {
            /// <summary>
            /// Four 2-byte values, 8 bytes in all, written and read as StartIndex, EndIndex,
            /// StartAddress, EndAddress. The values are carried as given, without range checks.
            /// </summary>
            public ushort StartIndex;
            public ushort EndIndex;
            public ushort StartAddress;
            public ushort EndAddress;
            public tsModbusWaypoint()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Each ushort is appended with Common.Add; the decoder reads them back two bytes at a
            /// time.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, StartIndex);
                Common.Add(PacketData, EndIndex);
                Common.Add(PacketData, StartAddress);
                Common.Add(PacketData, EndAddress);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads bytes 0–1, 2–3, 4–5 and 6–7 in field order.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                StartIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                EndIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                StartAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                EndAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsModbusWaypoint CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsModbusWaypoint CreateFromByteArray(IEnumerable<byte> data)
            {
                tsModbusWaypoint output = new tsModbusWaypoint
                {
                    StartIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    EndIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    StartAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    EndAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                };
                return output;
            }
        }
        /// <summary>
        /// Item handle record: type, class, ID, offset, a high-word flag, two 4-byte values and a
        /// 64-byte message, 79 bytes as decoded.
        /// </summary>
        public class tsHMItemHandle : PacketBase
        {
            public teItemTypes Type;
            public teItemClass Class;
            public ushort ID;
            public ushort Offset;
            /// <summary>
            /// Single byte, sent as given.
            /// </summary>
            public byte UseHighWord;
            /// <summary>
            /// CurrentValue and NewValue start null. The decoders give each 4 bytes, but a new
            /// handle needs both set before ToByteArray, which appends them as held.
            /// </summary>
            public byte[] CurrentValue;
            public byte[] NewValue;
            /// <summary>
            /// Created at MAX_HANDLE_MESSAGE_SIZE, so a fresh handle already has a full-length
            /// message block.
            /// </summary>
            public byte[] Message = new byte[MAX_HANDLE_MESSAGE_SIZE];
            public tsHMItemHandle()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Type and class bytes, then ID and Offset, the flag, both values and the message.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    (byte)Type,
                    (byte)Class
                };
                Common.Add(PacketData, ID);
                Common.Add(PacketData, Offset);
                PacketData.Add(UseHighWord);
                Common.Add(PacketData, CurrentValue);
                Common.Add(PacketData, NewValue);
                Common.Add(PacketData, Message);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the 79 bytes in the order ToByteArray writes them.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                Type = (teItemTypes)Common.Grab(data, out data);
                Class = (teItemClass)Common.Grab(data, out data);
                ID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                UseHighWord = Common.Grab(data, out data);
                // Both value fields stay raw 4-byte arrays; no conversion according to Type is
                // done.
                CurrentValue = Common.Grab(data, 4, out data);
                NewValue = Common.Grab(data, 4, out data);
                Message = Common.Grab(data, MAX_HANDLE_MESSAGE_SIZE, out data);
            }

            public static tsHMItemHandle CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsHMItemHandle CreateFromByteArray(IEnumerable<byte> data)
            {
                tsHMItemHandle output = new tsHMItemHandle
                {
                    Type = (teItemTypes)Common.Grab(data, out data),
                    Class = (teItemClass)Common.Grab(data, out data),
                    ID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    Offset = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    UseHighWord = Common.Grab(data, out data),
                    CurrentValue = Common.Grab(data, 4, out data),
                    NewValue = Common.Grab(data, 4, out data),
                    Message = Common.Grab(data, MAX_HANDLE_MESSAGE_SIZE, out data),
                };
                return output;
            }
        }
        /* Item definitions */
        public class tsItemDefCommon : PacketBase
        {
            /// <summary>
            /// ID leads the 57-byte common definition. Every multi-byte field is read with
            /// BitConverter in host byte order, and there is no padding between fields.
            /// </summary>
            public ushort ID;
            public ushort DocumentNumber;
            /// <summary>
            /// The first 4-byte field, at bytes 4 to 7.
            /// </summary>
            public uint StartIndex;
            public ushort NumItems;
            /// <summary>
            /// Single byte at offset 10, which puts MBAddress at the odd offset 11; the layout is
            /// packed.
            /// </summary>
            public byte PWLevel;
            public ushort MBAddress;
            public ushort BacNetAddress;
            /// <summary>
            /// Bytes 15 and 16.
            /// </summary>
            public ushort ROFlags;
            /// <summary>
            /// RuleFunc and WriteHookFunc are plain 4-byte values at offsets 17 and 21; this class
            /// only carries them.
            /// </summary>
            public uint RuleFunc;
            public uint WriteHookFunc;
            /// <summary>
            /// 32 bytes at offsets 25 to 56, which closes the 57-byte layout.
            /// </summary>
            public byte[] Description = new byte[ITEM_DESCRIPTION_SIZE];
            public tsItemDefCommon()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Appends each field with no padding. The result must come to SIZE_OF_tsItemDefCommon
            /// for the analog, discrete and string definitions to decode.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, ID);
                Common.Add(PacketData, DocumentNumber);
                Common.Add(PacketData, StartIndex);
                Common.Add(PacketData, NumItems);
                PacketData.Add(PWLevel);
                Common.Add(PacketData, MBAddress);
                Common.Add(PacketData, BacNetAddress);
                Common.Add(PacketData, ROFlags);
                Common.Add(PacketData, RuleFunc);
                Common.Add(PacketData, WriteHookFunc);
                Common.Add(PacketData, Description);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the packed layout field by field; Description is the last 32 bytes.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                ID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                DocumentNumber = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                StartIndex = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                NumItems = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                PWLevel = Common.Grab(data, out data);
                MBAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                BacNetAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                ROFlags = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                RuleFunc = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                WriteHookFunc = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                Description = Common.Grab(data, ITEM_DESCRIPTION_SIZE, out data); //32
            }

            public static tsItemDefCommon CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsItemDefCommon CreateFromByteArray(IEnumerable<byte> data)
            {
                tsItemDefCommon output = new tsItemDefCommon
                {
                    ID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    DocumentNumber = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    StartIndex = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    NumItems = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    PWLevel = Common.Grab(data, out data),
                    MBAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    BacNetAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    ROFlags = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    RuleFunc = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    WriteHookFunc = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    Description = Common.Grab(data, ITEM_DESCRIPTION_SIZE, out data) //32
                };
                return output;
            }
        }
        /// <summary>
        /// Analog item definition: the 57-byte common part, then type, three 4-byte values, three
        /// decimal-point bytes and a 2-byte ID. That is 57 + 1 + 12 + 3 + 2 = 75 bytes as decoded.
        /// </summary>
        public class tsItemDefAnalog : PacketBase
        {
            /// <summary>
            /// Null until set or decoded. ToByteArray calls Base.ToByteArray, so it must be
            /// assigned before encoding.
            /// </summary>
            public tsItemDefCommon Base;
            public teItemTypes Type;
            /// <summary>
            /// Min, Max and Default start null and are raw 4-byte arrays after decoding; they are
            /// not converted according to Type here.
            /// </summary>
            public byte[] Min;
            public byte[] Max;
            public byte[] Default;
            /// <summary>
            /// DecPtIndirectFlag, DecPtVal and DecPtParamOrVar are single bytes at offsets 70, 71
            /// and 72.
            /// </summary>
            public byte DecPtIndirectFlag;
            /// <summary>
            /// One of the five teDecPt values 0 to 4 when valid; the cast accepts any byte.
            /// </summary>
            public teDecPt DecPtVal;
            public byte DecPtParamOrVar;
            /// <summary>
            /// Last two bytes of the 75-byte layout, offsets 73 and 74.
            /// </summary>
            public ushort DecPtParamOrVarID;
            public tsItemDefAnalog()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Base first, then the type byte, the three value arrays as held, the three
            /// decimal-point bytes and the ID.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Base.ToByteArray());
                PacketData.Add((byte)Type);
                Common.Add(PacketData, Min);
                Common.Add(PacketData, Max);
                Common.Add(PacketData, Default);
                PacketData.Add(DecPtIndirectFlag);
                PacketData.Add((byte)DecPtVal);
                PacketData.Add(DecPtParamOrVar);
                Common.Add(PacketData, DecPtParamOrVarID);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads Base from a 57-byte slice, then the analog-only fields starting at byte 57.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                // Cuts exactly 57 bytes and decodes the common part from that slice alone. The
                // outer cursor therefore moves by 57 whatever tsItemDefCommon actually reads.
                Base = tsItemDefCommon.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsItemDefCommon, out data));
                Type = (teItemTypes)Common.Grab(data, out data);
                Min = Common.Grab(data, 4, out data);
                Max = Common.Grab(data, 4, out data);
                Default = Common.Grab(data, 4, out data);
                DecPtIndirectFlag = Common.Grab(data, out data);
                DecPtVal = (teDecPt)Common.Grab(data, out data);
                DecPtParamOrVar = Common.Grab(data, out data);
                DecPtParamOrVarID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsItemDefAnalog CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsItemDefAnalog CreateFromByteArray(IEnumerable<byte> data)
            {
                tsItemDefAnalog output = new tsItemDefAnalog
                {
                    Base = tsItemDefCommon.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsItemDefCommon, out data)),
                    Type = (teItemTypes)Common.Grab(data, out data),
                    Min = Common.Grab(data, 4, out data),
                    Max = Common.Grab(data, 4, out data),
                    Default = Common.Grab(data, 4, out data),
                    DecPtIndirectFlag = Common.Grab(data, out data),
                    DecPtVal = (teDecPt)Common.Grab(data, out data),
                    DecPtParamOrVar = Common.Grab(data, out data),
                    DecPtParamOrVarID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Discrete definition: the 57-byte common part plus one Default byte, 58 bytes.
        /// </summary>
        public class tsItemDefDiscrete : PacketBase
        {
            public tsItemDefCommon Base;
            /// <summary>
            /// A single byte, unlike the 4-byte analog defaults and the 16-byte string default.
            /// </summary>
            public byte Default;
            public tsItemDefDiscrete()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Base must be set first, since its ToByteArray is called.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Base.ToByteArray());
                PacketData.Add(Default);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // The common part is cut as 57 bytes, so Default is read from byte 57.
                Base = tsItemDefCommon.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsItemDefCommon, out data));
                Default = Common.Grab(data, out data);
            }

            public static tsItemDefDiscrete CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsItemDefDiscrete CreateFromByteArray(IEnumerable<byte> data)
            {
                tsItemDefDiscrete output = new tsItemDefDiscrete
                {
                    Base = tsItemDefCommon.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsItemDefCommon, out data)),
                    Default = Common.Grab(data, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// String definition: the 57-byte common part plus a 16-byte default, 73 bytes.
        /// </summary>
        public class tsItemDefString : PacketBase
        {
            public tsItemDefCommon Base;
            /// <summary>
            /// STRING_ITEM_DEFAULT_SIZE bytes of raw text, with no encoding applied here.
            /// </summary>
            public byte[] Default = new byte[STRING_ITEM_DEFAULT_SIZE];
            public tsItemDefString()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Base must be set; its 57 bytes come first and Default is appended as held.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, Base.ToByteArray());
                Common.Add(PacketData, Default);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                // Default occupies bytes 57 to 72.
                Base = tsItemDefCommon.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsItemDefCommon, out data));
                Default = Common.Grab(data, STRING_ITEM_DEFAULT_SIZE, out data);
            }

            public static tsItemDefString CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsItemDefString CreateFromByteArray(IEnumerable<byte> data)
            {
                tsItemDefString output = new tsItemDefString
                {
                    Base = tsItemDefCommon.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsItemDefCommon, out data)),
                    Default = Common.Grab(data, STRING_ITEM_DEFAULT_SIZE, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// Modbus lookup entry: 2-byte StartAddress, 1-byte NumAddresses, class byte and 2-byte
        /// ItemID, 6 bytes.
        /// </summary>
        public class tsModbusItemLookup : PacketBase
        {
            public ushort StartAddress;
            /// <summary>
            /// One byte, so it ranges 0 to 255.
            /// </summary>
            public byte NumAddresses;
            /// <summary>
            /// Sent as its byte value; decoding accepts any byte.
            /// </summary>
            public teItemClass Class;
            public ushort ItemID;
            public tsModbusItemLookup()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Follows field order with no padding, so ItemID sits at bytes 4 and 5.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, StartAddress);
                PacketData.Add(NumAddresses);
                PacketData.Add((byte)Class);
                Common.Add(PacketData, ItemID);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the six bytes in write order.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                StartAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                NumAddresses = Common.Grab(data, out data);
                Class = (teItemClass)Common.Grab(data, out data);
                ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsModbusItemLookup CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsModbusItemLookup CreateFromByteArray(IEnumerable<byte> data)
            {
                tsModbusItemLookup output = new tsModbusItemLookup
                {
                    StartAddress = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    NumAddresses = Common.Grab(data, out data),
                    Class = (teItemClass)Common.Grab(data, out data),
                    ItemID = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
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
            /// AlarmIndex and AlarmCount are 2-byte values at offsets 10 and 12; this class carries
            /// them without interpreting them.
            /// </summary>
            public ushort AlarmIndex;
            public ushort AlarmCount;
            /// <summary>
            /// Bytes 14 and 15, the end of the 16-byte header. It is stored only, never checked
            /// here.
            /// </summary>
            public ushort HeaderCRC;
            public tsAlarmHistoryHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// 2 single bytes + 2 + 2 + 4 + 2 + 2 + 2 = 16 bytes. With this file's alarm constants,
            /// 50 entries of 137 bytes go with a HistoryTotalSizeBytes of 6850. This class neither
            /// fills nor checks those values.
            /// </summary>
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
                Common.Add(PacketData, AlarmIndex);
                Common.Add(PacketData, AlarmCount);
                Common.Add(PacketData, HeaderCRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the 16-byte layout; every history header in this file uses the same one.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                HistoryVersion = Common.Grab(data, out data);
                HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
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
        /// Seven single bytes: month, day, year, hour, minute, second and hundredths, the same
        /// layout as tsTimestamp.
        /// </summary>
        public class tsAlarmTime : PacketBase
        {
            public byte Month;
            public byte Day;
            public byte Year;
            public byte Hour;
            public byte Minute;
            public byte Second;
            /// <summary>
            /// Last of the seven bytes, offset 6.
            /// </summary>
            public byte Hundredths;
            public tsAlarmTime()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Returns exactly seven bytes in field order.
            /// </summary>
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

            /// <summary>
            /// Reads seven bytes and ignores anything after them.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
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
        /// One alarm history record of 137 bytes: timestamp, unit name, message, state message,
        /// three flag bytes, a float value with its decimal-point byte, units and a CRC.
        /// </summary>
        public class tsAlarmHistoryEntry : PacketBase
        {
            public tsAlarmTime TimeStamp; // the time each alarm was triggered
            public byte[] UnitNameString=new byte[ALARM_UNIT_NAME_SIZE]; // Pass the String Name of the Unit Raising the Alarm
            public byte[] Message= new byte[ALARM_MESSAGE_SIZE];
            public byte[] StateMessage = new byte[ALARM_STATE_MESSAGE_SIZE];
            public byte IsAlarm; // Flag that tells if this entry is a trigger or a clear
            /// <summary>
            /// ID and ValueExists follow IsAlarm as single bytes at offsets 116 and 117.
            /// </summary>
            public byte ID;
            /// <summary>
            /// Carried as a full byte; nothing here limits it to 0 or 1 or ties it to Value.
            /// </summary>
            public byte ValueExists;
            /// <summary>
            /// A 4-byte IEEE single at offsets 118 to 121, read with BitConverter.ToSingle in host
            /// byte order.
            /// </summary>
            public float Value;
            /// <summary>
            /// Decimal-point byte at offset 122, just before the 12 unit bytes.
            /// </summary>
            public byte ValueDP;
            public byte[] ValueUnitsString = new byte[ALARM_UNITS_MESSAGE_SIZE];
            /// <summary>
            /// Bytes 135 and 136; stored only, not verified here.
            /// </summary>
            public ushort CRC;
            public tsAlarmHistoryEntry()
            {
                //Nothing to do here
            }

            /// <summary>
            /// TimeStamp must be set, because its ToByteArray supplies the first seven bytes; the
            /// text arrays are appended as held.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, TimeStamp.ToByteArray());
                Common.Add(PacketData, UnitNameString);
                Common.Add(PacketData, Message);
                Common.Add(PacketData, StateMessage);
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

            /// <summary>
            /// Reads the 137 bytes in write order; any further bytes are left unread.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                // Cuts seven bytes and decodes the time from that slice, advancing the outer
                // cursor by seven.
                TimeStamp = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data));
                UnitNameString = Common.Grab(data, ALARM_UNIT_NAME_SIZE, out data);
                Message = Common.Grab(data, ALARM_MESSAGE_SIZE, out data);
                StateMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data);
                IsAlarm = Common.Grab(data, out data);
                ID = Common.Grab(data, out data);
                ValueExists = Common.Grab(data, out data);
                Value = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                ValueDP = Common.Grab(data, out data);
                ValueUnitsString = Common.Grab(data, ALARM_UNITS_MESSAGE_SIZE, out data);
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data),0);
            }

            public static tsAlarmHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsAlarmHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                // Same order as FromByteArray; the TimeStamp line must stay first because every
                // later field is read after its seven bytes.
                tsAlarmHistoryEntry output = new tsAlarmHistoryEntry
                {
                    TimeStamp = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    UnitNameString = Common.Grab(data, ALARM_UNIT_NAME_SIZE, out data),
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

        /* Alarm for active alarm array                                  */
        public class tsAlarmData
        {
            /// <summary>
            /// FirstRun, ID and the three RisingEdge bytes open the record as single bytes at
            /// offsets 0 to 4.
            /// </summary>
            public byte FirstRun;
            public byte ID;
            public byte RisingEdgeOfSilence;
            public byte RisingEdgeOfAck;
            public byte RisingEdgeOfReset;

            /// <summary>
            /// TriggerTime and ClearTime start null, and ToByteArray calls ToByteArray on both, so
            /// a new instance needs them set. They occupy offsets 5 to 11 and 12 to 18.
            /// </summary>
            public tsAlarmTime TriggerTime;
            public tsAlarmTime ClearTime;
            /// <summary>
            /// Timer1 and Timer2 follow at offsets 19 to 22 and 23 to 26.
            /// </summary>
            public uint Timer1;
            public uint Timer2;

            /// <summary>
            /// Five more flag bytes at offsets 27 to 31.
            /// </summary>
            public byte AlarmActive;
            public byte AckRequired;
            public byte AckRequested;
            public byte ResetRequired;
            public byte SilenceRequired;

            /// <summary>
            /// CustomMessage and UnitNameString take 64 + 32 bytes at offsets 32 to 127.
            /// </summary>
            public byte[] CustomMessage = new byte[ALARM_MESSAGE_SIZE];
            public byte[] UnitNameString = new byte[ALARM_UNIT_NAME_SIZE];
            /// <summary>
            /// Float at offsets 128 to 131, then the DP byte at 132 and 12 unit bytes ending at
            /// 144.
            /// </summary>
            public float ValueAtTrigger;
            public byte ValueDPAtTrigger;
            public byte[] ValueUnitsStringAtTrigger = new byte[ALARM_UNITS_MESSAGE_SIZE];

            /// <summary>
            /// The ten rows start null and get their length only from the rowLength passed to the
            /// decoders. A new instance must have its rows filled before ToByteArray.
            /// </summary>
            public uint[][] Data = new uint[10][];

            public tsAlarmData()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Writes the 145-byte fixed part, then passes the whole Data array to Common.Add. This
            /// method writes no row count or row length itself, and the decoders take rowLength as
            /// an argument.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    FirstRun,
                    ID,
                    RisingEdgeOfSilence,
                    RisingEdgeOfAck,
                    RisingEdgeOfReset
                };
                // Both time objects must be non-null here.
                Common.Add(PacketData, TriggerTime.ToByteArray());
                Common.Add(PacketData, ClearTime.ToByteArray());
                Common.Add(PacketData, Timer1);
                Common.Add(PacketData, Timer2);
                PacketData.Add(AlarmActive);
                PacketData.Add(AckRequired);
                PacketData.Add(AckRequested);
                PacketData.Add(ResetRequired);
                PacketData.Add(SilenceRequired);
                Common.Add(PacketData, CustomMessage);
                Common.Add(PacketData, UnitNameString);
                Common.Add(PacketData, ValueAtTrigger);
                PacketData.Add(ValueDPAtTrigger);
                Common.Add(PacketData, ValueUnitsStringAtTrigger);
                Common.Add(PacketData, Data);

                return PacketData.ToArray();
            }

            /// <summary>
            /// rowLength is passed through untouched. For rowLength 2 the decoder reads 145 + 10 ×
            /// 2 × 4 = 225 bytes.
            /// </summary>
            public void FromByteArray(byte[] data, int rowLength)
            {
                FromByteArray(data.AsEnumerable(), rowLength);
            }

            /// <summary>
            /// The fixed part before Data is 145 bytes: 5 flags, two 7-byte times, two 4-byte
            /// timers, 5 flags, 64 + 32 bytes of text, a 4-byte float, 1 DP byte and 12 bytes of
            /// units. rowLength sets how many uints each of the 10 Data rows holds, so the caller must
            /// pass the same value that was used when the bytes were produced.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data, int rowLength)
            {
                FirstRun = Common.Grab(data, out data);
                ID = Common.Grab(data, out data);
                RisingEdgeOfSilence = Common.Grab(data, out data);
                RisingEdgeOfAck = Common.Grab(data, out data);
                RisingEdgeOfReset = Common.Grab(data, out data);
                // The slices are cut before the times are decoded, so the outer cursor moves
                // exactly seven bytes each time.
                TriggerTime = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data));
                ClearTime = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data));
                Timer1 = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                Timer2 = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                AlarmActive = Common.Grab(data, out data);
                AckRequired = Common.Grab(data, out data);
                AckRequested = Common.Grab(data, out data);
                ResetRequired = Common.Grab(data, out data);
                SilenceRequired = Common.Grab(data, out data);
                CustomMessage = Common.Grab(data, ALARM_MESSAGE_SIZE, out data);
                UnitNameString = Common.Grab(data, ALARM_UNIT_NAME_SIZE, out data);
                ValueAtTrigger = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                ValueDPAtTrigger = Common.Grab(data, out data);
                ValueUnitsStringAtTrigger = Common.Grab(data, ALARM_UNITS_MESSAGE_SIZE, out data);
                // Data is read as 10 rows of rowLength uints, 40 × rowLength bytes in all. The Select
                // lambdas advance the captured data cursor as a side effect. The inner and outer
                // ToArray calls run them immediately and in order, so the cursor has moved past
                // them before any later read.
                Data = new uint[10][].Select(x => new uint[rowLength].Select(y => BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)).ToArray()).ToArray();
            }

            public static tsAlarmData CreateFromByteArray(byte[] data, int rowLength)
            {
                return CreateFromByteArray(data.AsEnumerable(), rowLength);
            }

            /// <summary>
            /// Same reading order as FromByteArray. For rowLength 0, each of the ten rows comes
            /// back as an empty array and the record is 145 bytes.
            /// </summary>
            public static tsAlarmData CreateFromByteArray(IEnumerable<byte> data, int rowLength)
            {
                tsAlarmData output = new tsAlarmData
                {
                    FirstRun = Common.Grab(data, out data),
                    ID = Common.Grab(data, out data),
                    RisingEdgeOfSilence = Common.Grab(data, out data),
                    RisingEdgeOfAck = Common.Grab(data, out data),
                    RisingEdgeOfReset = Common.Grab(data, out data),
                    TriggerTime = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    ClearTime = tsAlarmTime.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    Timer1 = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    Timer2 = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    AlarmActive = Common.Grab(data, out data),
                    AckRequired = Common.Grab(data, out data),
                    AckRequested = Common.Grab(data, out data),
                    ResetRequired = Common.Grab(data, out data),
                    SilenceRequired = Common.Grab(data, out data),
                    CustomMessage = Common.Grab(data, ALARM_MESSAGE_SIZE, out data),
                    UnitNameString = Common.Grab(data, ALARM_UNIT_NAME_SIZE, out data),
                    ValueAtTrigger = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    ValueDPAtTrigger = Common.Grab(data, out data),
                    ValueUnitsStringAtTrigger = Common.Grab(data, ALARM_UNITS_MESSAGE_SIZE, out data),
                    Data = new uint[10][].Select(x => new uint[rowLength].Select(y => BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)).ToArray()).ToArray(),
                };
                return output;
            }
        }

        /* Alarm Setup in Item Database in windows                                  */
        public class tsAlarmSetup : PacketBase
        {
            /// <summary>
            /// IsAlarm and CustomMessage are single-byte flags at offsets 0 and 1, ahead of the
            /// three text blocks.
            /// </summary>
            public byte IsAlarm;
            public byte CustomMessage;
            public byte[] Message = new byte[ALARM_MESSAGE_SIZE];
            /// <summary>
            /// TriggerMessage and ClearMessage are 12 bytes each, at offsets 66 to 77 and 78 to 89.
            /// </summary>
            public byte[] TriggerMessage = new byte[ALARM_STATE_MESSAGE_SIZE];
            public byte[] ClearMessage = new byte[ALARM_STATE_MESSAGE_SIZE];

            public uint OutVar; // We are not using - "xxx-1 = 0xFFFFFFFF      

            /// <summary>
            /// Four bytes at offsets 94 to 97, after OutVar at 90 to 93; ValueExists follows at 98.
            /// </summary>
            public uint UnitIDParam; // Set to 0-STR_ID (Where Unit ID comes from)
            public byte ValueExists;    // 0 if bit variable only, unsigned integers get converted to FLOAT - 0 if not used or if custom value it will be processed in sFP iPC_ProcessAlarms - We are not using 1
            /// <summary>
            /// Ten uints at offsets 99 to 138, the end of the 139-byte layout.
            /// </summary>
            public uint[] Parameters = new uint[10]; // We are not using - We are not using       

            public tsAlarmSetup()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Two flag bytes, three text blocks as held, OutVar, UnitIDParam, ValueExists and the
            /// ten parameters. That comes to 139 bytes while the arrays keep their created lengths.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    IsAlarm,
                    CustomMessage
                };
                Common.Add(PacketData, Message);
                Common.Add(PacketData, TriggerMessage);
                Common.Add(PacketData, ClearMessage);
                Common.Add(PacketData, OutVar);
                Common.Add(PacketData, UnitIDParam);
                PacketData.Add(ValueExists);
                Common.Add(PacketData, Parameters);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Reads the 139 bytes in the order ToByteArray writes them.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                IsAlarm = Common.Grab(data, out data);
                CustomMessage = Common.Grab(data, out data);
                Message = Common.Grab(data, ALARM_MESSAGE_SIZE, out data);
                TriggerMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data);
                ClearMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data);
                OutVar = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                UnitIDParam = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                ValueExists = Common.Grab(data, out data);
                // The ten-zero array only fixes the count. Each lambda call grabs four bytes and
                // moves data forward, and ToArray makes the ten reads happen now and in order.
                Parameters = new uint[10].Select(x => BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)).ToArray();
            }

            public static tsAlarmSetup CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsAlarmSetup CreateFromByteArray(IEnumerable<byte> data)
            {
                // The initializer keeps the same sequence. Parameters stays last because it
                // consumes the final 40 bytes.
                tsAlarmSetup output = new tsAlarmSetup
                {
                    IsAlarm = Common.Grab(data, out data),
                    CustomMessage = Common.Grab(data, out data),
                    Message = Common.Grab(data, ALARM_MESSAGE_SIZE, out data),
                    TriggerMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data),
                    ClearMessage = Common.Grab(data, ALARM_STATE_MESSAGE_SIZE, out data),
                    OutVar = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    UnitIDParam = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    ValueExists = Common.Grab(data, out data),
                    Parameters = new uint[10].Select(x => BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0)).ToArray(),
                };
                return output;
            }
        }

        /* Active Alarm Summary                                  */
        public class tsActiveAlarms
        {
            /// <summary>
            /// Count, AckRequired, ResetRequired and LastCount are single bytes at offsets 0 to 3.
            /// </summary>
            public byte Count;
            public byte AckRequired;
            public byte ResetRequired;
            public byte LastCount;
            /// <summary>
            /// LastCRC at offsets 4 and 5, just before the alarm rows.
            /// </summary>
            public ushort LastCRC;
            /// <summary>
            /// Twenty rows that start null. Each row must be filled with entries before
            /// ToByteArray, because every entry's ToByteArray is called.
            /// </summary>
            public tsAlarmHistoryEntry[][] ActiveAlarms = new tsAlarmHistoryEntry[MAX_NUM_ACTIVE_ALARMS][];

            public tsActiveAlarms()
            {
                //Nothing to do
            }

            /// <summary>
            /// Writes the six header bytes, then every entry of every row in row order, with no row
            /// lengths. The decoder therefore needs the same rowLength. Count is written as stored,
            /// not derived from the rows.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    Count,
                    AckRequired,
                    ResetRequired,
                    LastCount
                };
                Common.Add(PacketData, LastCRC);
                // SelectMany flattens rows and then entries into one byte sequence before
                // Common.Add appends it.
                Common.Add(PacketData, ActiveAlarms.SelectMany(x => x.SelectMany(y => y.ToByteArray())).ToArray());
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data, int rowLength)
            {
                FromByteArray(data.AsEnumerable(), rowLength);
            }

            /// <summary>
            /// rowLength sets how many entries each of the 20 rows holds. A value of 0 gives twenty
            /// empty rows and a 6-byte read.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data, int rowLength)
            {
                Count = Common.Grab(data, out data);
                AckRequired = Common.Grab(data, out data);
                ResetRequired = Common.Grab(data, out data);
                LastCount = Common.Grab(data, out data);
                LastCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                // Rows are read in order: 20 rows of rowLength entries, each 137 bytes. The total is
                // 6 + 20 × rowLength × 137 bytes; for rowLength = 1 that is 2746. ToArray forces each
                // row to be read before the next, which keeps the shared cursor in step.
                ActiveAlarms = new tsAlarmHistoryEntry[MAX_NUM_ACTIVE_ALARMS][].Select(x => new tsAlarmHistoryEntry[rowLength].Select(y => tsAlarmHistoryEntry.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsAlarmHistoryEntry, out data))).ToArray()).ToArray();
            }

            public static tsActiveAlarms CreateFromByteArray(byte[] data, int rowLength)
            {
                return CreateFromByteArray(data.AsEnumerable(), rowLength);
            }

            /// <summary>
            /// Same order as FromByteArray, with the ActiveAlarms line last so the entries are read
            /// after LastCRC.
            /// </summary>
            public static tsActiveAlarms CreateFromByteArray(IEnumerable<byte> data, int rowLength)
            {
                tsActiveAlarms output = new tsActiveAlarms
                {
                    Count = Common.Grab(data, out data),
                    AckRequired = Common.Grab(data, out data),
                    ResetRequired = Common.Grab(data, out data),
                    LastCount = Common.Grab(data, out data),
                    LastCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    ActiveAlarms = new tsAlarmHistoryEntry[MAX_NUM_ACTIVE_ALARMS][].Select(x => new tsAlarmHistoryEntry[rowLength].Select(y => tsAlarmHistoryEntry.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsAlarmHistoryEntry, out data))).ToArray()).ToArray(),
                };
                return output;
            }
        }

        /* Cal History Types */
        public class tsCalHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// CalIndex and CalCount are 2-byte fields at offsets 10 and 12 of the same 16-byte
            /// header layout used for alarms.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;
            public tsCalHistoryHeader()
            {
                //Nothing to do
            }

            /// <summary>
            /// 16 bytes. With this file's cal constants, 50 entries of 67 bytes go with a
            /// HistoryTotalSizeBytes of 3350, though nothing here computes it.
            /// </summary>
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

            /// <summary>
            /// Reads the 16 bytes in write order; HeaderCRC is not checked.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                HeaderVersion = Common.Grab(data, out data);
                HistoryVersion = Common.Grab(data, out data);
                HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsCalHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsCalHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsCalHistoryHeader output = new tsCalHistoryHeader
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

        /* Delivery History Types */
        public class tsDeliveryHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// This header uses the names CalIndex and CalCount and the cal header's exact byte
            /// layout.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;
            public tsDeliveryHistoryHeader()
            {
                //Nothing to do
            }

            /// <summary>
            /// 16 bytes laid out like tsCalHistoryHeader.ToByteArray; 50 delivery entries of 38
            /// bytes come to 1900.
            /// </summary>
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
                CalIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                CalCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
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
            /// Same CalIndex and CalCount names and offsets as the delivery header.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;
            public tsDailyConsumptionHistoryHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// 16 bytes; 70 daily entries of 38 bytes come to 2660.
            /// </summary>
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
            /// Same field set and offsets as the daily header.
            /// </summary>
            public ushort CalIndex;
            public ushort CalCount;
            public ushort HeaderCRC;
            public tsWeeklyConsumptionHistoryHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// 16 bytes; 52 weekly entries of 45 bytes come to 2340.
            /// </summary>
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
            /// Month at offset 0 through Hundredths at offset 6, the same seven-byte layout as
            /// tsAlarmTime. The cal, delivery, consumption, HDA2, blowdown and cycle entries use
            /// it.
            /// </summary>
            public byte Month;
            public byte Day;
            public byte Year;
            public byte Hour;
            public byte Minute;
            public byte Second;
            /// <summary>
            /// Last byte, offset 6; no range check is applied.
            /// </summary>
            public byte Hundredths;
            public tsTimestamp()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Exactly seven bytes. Every entry decoder cuts 7 for a timestamp, so adding a field
            /// here would require changing all those cuts.
            /// </summary>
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
        /// Cal history record of 67 bytes. It holds a unit ID byte and 32-byte name, a timestamp,
        /// two result codes, two opacity floats, three new-source bytes, the CalClearStackmA and
        /// CalOpaqueStackmA floats, a fan-start count and a CRC.
        /// </summary>
        public class tsCalHistoryEntry : PacketBase
        {
            public byte UnitID; // We will be able to look this up later to show the user the history for that unit
            public byte[] UnitIDString = new byte[CAL_UNIT_ID_SIZE]; // Pass the String Name of the Unit that recieved the calibration
            public tsTimestamp TimeStamp; // the time of the start of the calibration
            public byte AutoRangeResultMessageCode; // Message for if the calibration passed / failed - Store a even if pass so they can see the value they passed with
            public byte CalResultMessageCode; // Message for if the calibration passed / failed - Store a even if pass so they can see the value they passed with
            public float OpacityBeforeCal; // Opacity at the start of the calibration
            public float OpacityAfterCal; // Opacity at the end of the calibration
            public byte NewSourceDetected; // if the new gain is different we want to decide if include or not
            public byte NewSourceStep; // if the new gain is different we want to decide if include or not
            public byte NewSourceGain; // if the new gain is different we want to decide if include or not
            /// <summary>
            /// CalClearStackmA and CalOpaqueStackmA are 4-byte floats at offsets 53 to 56 and 57 to
            /// 60.
            /// </summary>
            public float CalClearStackmA;
            public float CalOpaqueStackmA;
            /// <summary>
            /// Offsets 61 to 64, followed by the CRC at 65 and 66.
            /// </summary>
            public uint FanStartsSinceLastCal;
            public ushort CRC;
            public tsCalHistoryEntry()
            {
                //Nothing to do here
            }

            /// <summary>
            /// UnitID goes in the initializer and the rest is appended in declaration order.
            /// TimeStamp must be set, since its ToByteArray supplies bytes 33 to 39.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    UnitID
                };
                Common.Add(PacketData, UnitIDString);
                Common.Add(PacketData, TimeStamp.ToByteArray());
                PacketData.Add(AutoRangeResultMessageCode);
                PacketData.Add(CalResultMessageCode);
                Common.Add(PacketData, OpacityBeforeCal);
                Common.Add(PacketData, OpacityAfterCal);
                PacketData.Add(NewSourceDetected);
                PacketData.Add(NewSourceStep);
                PacketData.Add(NewSourceGain);
                Common.Add(PacketData, CalClearStackmA);
                Common.Add(PacketData, CalOpaqueStackmA);
                Common.Add(PacketData, FanStartsSinceLastCal);
                Common.Add(PacketData, CRC);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                UnitID = Common.Grab(data, out data);
                UnitIDString = Common.Grab(data, CAL_UNIT_ID_SIZE, out data);
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                AutoRangeResultMessageCode = Common.Grab(data, out data);
                CalResultMessageCode = Common.Grab(data, out data);
                // Floats are read with BitConverter.ToSingle in host byte order; OpacityBeforeCal
                // sits at offsets 42 to 45.
                OpacityBeforeCal = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                OpacityAfterCal = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                NewSourceDetected = Common.Grab(data, out data);
                NewSourceStep = Common.Grab(data, out data);
                NewSourceGain = Common.Grab(data, out data);
                CalClearStackmA = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                CalOpaqueStackmA = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                FanStartsSinceLastCal = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsCalHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsCalHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                tsCalHistoryEntry output = new tsCalHistoryEntry
                {
                    UnitID = Common.Grab(data, out data),
                    UnitIDString = Common.Grab(data, CAL_UNIT_ID_SIZE, out data),
                    TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    AutoRangeResultMessageCode = Common.Grab(data, out data),
                    CalResultMessageCode = Common.Grab(data, out data),
                    OpacityBeforeCal = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    OpacityAfterCal = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    NewSourceDetected = Common.Grab(data, out data),
                    NewSourceStep = Common.Grab(data, out data),
                    NewSourceGain = Common.Grab(data, out data),
                    CalClearStackmA = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    CalOpaqueStackmA = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0),
                    FanStartsSinceLastCal = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Delivery record of 38 bytes: TankID, 12-byte tank name, timestamp, 4-byte Value, 12-byte
        /// units and CRC.
        /// </summary>
        public class tsDeliveryHistoryEntry : PacketBase
        {
            public byte TankID; // We will be able to look this up later to show the user the history for that unit
            public byte[] TankIDString = new byte[DELIVERY_TANK_ID_STRING_SIZE]; // Pass the String Name of the Unit that recieved the calibration
            public tsTimestamp TimeStamp; // the time of the event
            /// <summary>
            /// Unsigned 32-bit here, while the weekly record's Value is a float.
            /// </summary>
            public uint Value; // Value of the event
            public byte[] TankUnitsString = new byte[DELIVERY_TANK_UNITS_SIZE]; // Pass the String Name of the Unit for displaying
            public ushort CRC;
            public tsDeliveryHistoryEntry()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Appends fields in declaration order; TimeStamp must be set first.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    TankID
                };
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
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                // Offsets 20 to 23, after the seven timestamp bytes at 13 to 19.
                Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                TankUnitsString = Common.Grab(data, DELIVERY_TANK_UNITS_SIZE, out data);
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsDeliveryHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsDeliveryHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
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
        /// Daily consumption record with the delivery record's exact 38-byte layout and field
        /// types.
        /// </summary>
        public class tsDailyConsumptionHistoryEntry : PacketBase
        {
            public byte TankID; // We will be able to look this up later to show the user the history for that unit
            public byte[] TankIDString = new byte[DAILY_CONSUMPTION_TANK_ID_STRING_SIZE]; // Pass the String Name of the Unit that recieved the calibration
            public tsTimestamp TimeStamp; // the time of the event
            /// <summary>
            /// Unsigned integer, as in the delivery record.
            /// </summary>
            public uint Value; // Value of the event
            public byte[] TankUnitsString = new byte[DAILY_CONSUMPTION_TANK_UNITS_SIZE]; // Pass the String Name of the Unit for displaying
            public ushort CRC;
            public tsDailyConsumptionHistoryEntry()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Same write order as tsDeliveryHistoryEntry.ToByteArray, so equal field values give
            /// equal bytes.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    TankID
                };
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

            /// <summary>
            /// Reads the 38 bytes in write order; the CRC at offsets 36 and 37 is not checked.
            /// </summary>
            public void FromByteArray(IEnumerable<byte> data)
            {
                TankID = Common.Grab(data, out data);
                TankIDString = Common.Grab(data, DAILY_CONSUMPTION_TANK_ID_STRING_SIZE, out data);
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                Value = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0);
                TankUnitsString = Common.Grab(data, DAILY_CONSUMPTION_TANK_UNITS_SIZE, out data);
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsDailyConsumptionHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsDailyConsumptionHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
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
        /// Weekly record of 45 bytes: TankID, 12-byte name, start and end timestamps, a float
        /// Value, 12-byte units and CRC.
        /// </summary>
        public class tsWeeklyConsumptionHistoryEntry : PacketBase
        {
            public byte TankID; // We will be able to look this up later to show the user the history for that unit
            public byte[] TankIDString = new byte[WEEKLY_CONSUMPTION_TANK_ID_STRING_SIZE]; // Pass the String Name of the Unit that recieved the calibration
            /// <summary>
            /// StartTime at offsets 13 to 19 and EndTime at 20 to 26; both must be set before
            /// ToByteArray.
            /// </summary>
            public tsTimestamp StartTime; // the start time of the event
            public tsTimestamp EndTime; // the end time of the event
            /// <summary>
            /// A 4-byte float at offsets 27 to 30, unlike the uint Value of the daily and delivery
            /// records.
            /// </summary>
            public float Value; // Value of the event
            public byte[] TankUnitsString = new byte[WEEKLY_CONSUMPTION_TANK_UNITS_SIZE]; // Pass the String Name of the Unit for displaying
            public ushort CRC;
            public tsWeeklyConsumptionHistoryEntry()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    TankID
                };
                Common.Add(PacketData, TankIDString);
                Common.Add(PacketData, StartTime.ToByteArray());
                Common.Add(PacketData, EndTime.ToByteArray());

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
                StartTime = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                EndTime = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                // Read with ToSingle, so the four bytes are taken as an IEEE single, not an
                // integer.
                Value = BitConverter.ToSingle(Common.Grab(data, 4, out data), 0);
                TankUnitsString = Common.Grab(data, WEEKLY_CONSUMPTION_TANK_UNITS_SIZE, out data);
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);

            }

            public static tsWeeklyConsumptionHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsWeeklyConsumptionHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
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

        /* HDA2 Test History Types */
        public class tsHDA2TestHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// HDA2TestHistoryIndex and HDA2TestHistoryCount sit at offsets 10 and 12 of the shared
            /// 16-byte header.
            /// </summary>
            public ushort HDA2TestHistoryIndex;
            public ushort HDA2TestHistoryCount;
            public ushort HeaderCRC;
            public tsHDA2TestHistoryHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// 16 bytes; 70 test entries of 129 bytes come to 9030.
            /// </summary>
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
                Common.Add(PacketData, HDA2TestHistoryIndex);
                Common.Add(PacketData, HDA2TestHistoryCount);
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
                HDA2TestHistoryIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HDA2TestHistoryCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsHDA2TestHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsHDA2TestHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsHDA2TestHistoryHeader output = new tsHDA2TestHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    HDA2TestHistoryIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HDA2TestHistoryCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Per-channel part of an HDA2 test record: ChannelID, 12-byte name, tank select byte and
        /// result byte, 15 bytes.
        /// </summary>
        public class tsHDA2TestHistoryChannelEntry : PacketBase
        {
            public byte ChannelID; // We are using this so we can find the channel name within the HDA2Test History and it's kind of a text to text
            public byte[] ChannelNameString = new byte[HDA2_TEST_CHANNEL_NAME_STRING_SIZE]; // Pass the String Name of the Channel that the test completed with 
            /// <summary>
            /// teChannelTankSel and teHDA2TestResults are each carried as one byte through a cast;
            /// decoding accepts any byte value.
            /// </summary>
            public teChannelTankSel ChannelTankSelect; // Pass the selection to the PC so they can watch what was tested even after a machine configuration change
            public teHDA2TestResults Result; // Result of the test                            

            public tsHDA2TestHistoryChannelEntry()
            {
                //Nothing to do here
            }

            /// <summary>
            /// One ID byte, 12 name bytes as held, then the two enum bytes.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    ChannelID
                };
                Common.Add(PacketData, ChannelNameString);
                PacketData.Add((byte)ChannelTankSelect);
                PacketData.Add((byte)Result);

                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                ChannelID = Common.Grab(data, out data);
                ChannelNameString = Common.Grab(data, HDA2_TEST_CHANNEL_NAME_STRING_SIZE, out data);
                ChannelTankSelect = (teChannelTankSel)Common.Grab(data, out data);
                Result = (teHDA2TestResults)Common.Grab(data, out data);
            }

            public static tsHDA2TestHistoryChannelEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsHDA2TestHistoryChannelEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                tsHDA2TestHistoryChannelEntry output = new tsHDA2TestHistoryChannelEntry
                {
                    ChannelID = Common.Grab(data, out data),
                    ChannelNameString = Common.Grab(data, HDA2_TEST_CHANNEL_NAME_STRING_SIZE, out data),
                    ChannelTankSelect = (teChannelTankSel)Common.Grab(data, out data),
                    Result = (teHDA2TestResults)Common.Grab(data, out data)
                };
                return output;
            }
        }
        /// <summary>
        /// HDA2 test record: a seven-byte timestamp, eight 15-byte channel records and a 2-byte
        /// CRC, 129 bytes.
        /// </summary>
        public class tsHDA2TestHistoryEntry : PacketBase
        {
            public tsTimestamp TimeStamp; // the time of the event
            /// <summary>
            /// Created with eight null slots. The instance decoder writes into this array in place,
            /// so it must keep at least eight slots. ToByteArray calls ToByteArray on every slot,
            /// so all eight must be filled before encoding.
            /// </summary>
            public tsHDA2TestHistoryChannelEntry[] ChannelData = new tsHDA2TestHistoryChannelEntry[HDA2_TEST_HISTORY_NUM_CHANNELS];
            public ushort CRC;

            public tsHDA2TestHistoryEntry()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>();
                Common.Add(PacketData, TimeStamp.ToByteArray());
                // Channels are written in index order, 0 to 7, with no count, matching the
                // decoder's fixed loop.
                Common.Add(PacketData, ChannelData.SelectMany(channel => channel.ToByteArray()).ToArray());
                Common.Add(PacketData, CRC);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                // Each pass cuts exactly 15 bytes, so channel i starts at offset 7 + 15 × i;
                // channel 7 runs from 112 to 126.
                for (int i = 0; i < HDA2_TEST_HISTORY_NUM_CHANNELS; i++)
                {
                    ChannelData[i] = tsHDA2TestHistoryChannelEntry.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsHDA2TestHistoryChannelEntry, out data));
                }
                // Called without an index, this binds to BitConverter's span overload and reads
                // the first two bytes, the same as index 0. The CRC sits at offsets 127 and 128.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data));
            }

            public static tsHDA2TestHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            /// <summary>
            /// Builds with a constructor and assignments, not an initializer, because the channel
            /// loop needs statements; the reading order is unchanged.
            /// </summary>
            public static tsHDA2TestHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                tsHDA2TestHistoryEntry output = new tsHDA2TestHistoryEntry();
                output.TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                for (int i = 0; i < HDA2_TEST_HISTORY_NUM_CHANNELS; i++)
                {
                    output.ChannelData[i] = tsHDA2TestHistoryChannelEntry.CreateFromByteArray(Common.Grab(data, SIZE_OF_tsHDA2TestHistoryChannelEntry, out data));
                }
                output.CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data));
                return output;
            }
        }

        /* Blowdown History Types */
        public class tsBlowdownHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            public ushort BlowdownIndex;                // We can add one more if we want - not using atm
            public ushort BlowdownCount;                // We can add one more if we want - not using atm
            public ushort HeaderCRC;
            public tsBlowdownHistoryHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// Same 16-byte header layout as the other histories; 60 blowdown entries of 42 bytes
            /// come to 2520.
            /// </summary>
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
                Common.Add(PacketData, BlowdownIndex);
                Common.Add(PacketData, BlowdownCount);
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
                BlowdownIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                BlowdownCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsBlowdownHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBlowdownHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBlowdownHistoryHeader output = new tsBlowdownHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    BlowdownIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    BlowdownCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Blowdown record of 42 bytes: BlowdownID, 32-byte name, timestamp and CRC.
        /// </summary>
        public class tsBlowdownHistoryEntry : PacketBase
        {
            public byte BlowdownID; // We are using this so we can find the channel name within the Blowdown History and it's kind of a text to text
            public byte[] BlowdownIDString = new byte[BLOWDOWN_ID_STRING_SIZE]; // Pass the String Name of the Channel that the test completed with 
            public tsTimestamp TimeStamp; // the time of the event
            public ushort CRC;
            public tsBlowdownHistoryEntry()
            {
                //Nothing to do here
            }

            /// <summary>
            /// TimeStamp must be set before calling this, since its ToByteArray fills offsets 33 to
            /// 39.
            /// </summary>
            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    BlowdownID
                };
                Common.Add(PacketData, BlowdownIDString);
                Common.Add(PacketData, TimeStamp.ToByteArray());
                Common.Add(PacketData, CRC);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                BlowdownID = Common.Grab(data, out data);
                BlowdownIDString = Common.Grab(data, BLOWDOWN_ID_STRING_SIZE, out data);
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                // The index-free ToUInt16 call uses the span overload on bytes 40 and 41.
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data));
            }

            public static tsBlowdownHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsBlowdownHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                tsBlowdownHistoryEntry output = new tsBlowdownHistoryEntry
                {
                    BlowdownID = Common.Grab(data, out data),
                    BlowdownIDString = Common.Grab(data, BLOWDOWN_ID_STRING_SIZE, out data),
                    TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data))
                };
                return output;
            }
        }

        /* Cycle History Types */
        public class tsCycleHistoryHeader : PacketBase
        {
            public byte HeaderVersion;                  // The version of the header - For clearing the history
            public byte HistoryVersion;                 // The version of the history - For Clearing the history 
            public ushort HistoryTotalNumEntries;       // The total number of entries in the history
            public ushort HistoryEntrySizeBytes;        // The size of each entry in the history (can derive total size by multiplying)
            public uint HistoryTotalSizeBytes;          // The total size of the entry in Bytes
            /// <summary>
            /// CycleIndex and CycleCount are 2-byte values at offsets 10 and 12 of the shared
            /// header layout.
            /// </summary>
            public ushort CycleIndex;                   
            public ushort CycleCount;                   
            public ushort HeaderCRC;
            public tsCycleHistoryHeader()
            {
                //Nothing to do here
            }

            /// <summary>
            /// 16 bytes; 50 cycle entries of 15 bytes come to 750.
            /// </summary>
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
                Common.Add(PacketData, CycleIndex);
                Common.Add(PacketData, CycleCount);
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
                CycleIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                CycleCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
                HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0);
            }

            public static tsCycleHistoryHeader CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsCycleHistoryHeader CreateFromByteArray(IEnumerable<byte> data)
            {
                tsCycleHistoryHeader output = new tsCycleHistoryHeader
                {
                    HeaderVersion = Common.Grab(data, out data),
                    HistoryVersion = Common.Grab(data, out data),
                    HistoryTotalNumEntries = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryEntrySizeBytes = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HistoryTotalSizeBytes = BitConverter.ToUInt32(Common.Grab(data, 4, out data), 0),
                    CycleIndex = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    CycleCount = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0),
                    HeaderCRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data), 0)
                };
                return output;
            }
        }
        /// <summary>
        /// Cycle record of 15 bytes. Unlike the other entries here, its timestamp comes after the
        /// counters, at offsets 6 to 12, with the CRC at 13 and 14.
        /// </summary>
        public class tsCycleHistoryEntry : PacketBase
        {
            public byte ZoneNumber; // We are using this as a number so we can display "zone 1 cycled " in text
            public byte CycleResultMessageCode; //stored as message code so we can decode as PC using entries of existing message items
            public ushort CycleNumber; // Total Count of Cycles
            public ushort CycleLengthSeconds; // Time in seconds
            public tsTimestamp TimeStamp; // the time of the event
            public ushort CRC;
            public tsCycleHistoryEntry()
            {
                //Nothing to do here
            }

            public byte[] ToByteArray()
            {
                List<byte> PacketData = new List<byte>()
                {
                    ZoneNumber,
                    CycleResultMessageCode
                };
                Common.Add(PacketData, CycleNumber);
                Common.Add(PacketData, CycleLengthSeconds);
                // TimeStamp must be non-null here; its seven bytes go between CycleLengthSeconds
                // and the CRC.
                Common.Add(PacketData, TimeStamp.ToByteArray());
                Common.Add(PacketData, CRC);
                return PacketData.ToArray();
            }

            public void FromByteArray(byte[] data)
            {
                FromByteArray(data.AsEnumerable());
            }

            public void FromByteArray(IEnumerable<byte> data)
            {
                ZoneNumber = Common.Grab(data, out data);
                CycleResultMessageCode = Common.Grab(data, out data);
                // CycleNumber and CycleLengthSeconds are read through the span overload of
                // ToUInt16, which takes the first two bytes of each slice, so both range 0 to
                // 65535.
                CycleNumber = BitConverter.ToUInt16(Common.Grab(data, 2, out data));
                CycleLengthSeconds = BitConverter.ToUInt16(Common.Grab(data, 2, out data));
                TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data));
                CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data));
            }

            public static tsCycleHistoryEntry CreateFromByteArray(byte[] data)
            {
                return CreateFromByteArray(data.AsEnumerable());
            }

            public static tsCycleHistoryEntry CreateFromByteArray(IEnumerable<byte> data)
            {
                tsCycleHistoryEntry output = new tsCycleHistoryEntry
                {
                    ZoneNumber = Common.Grab(data, out data),
                    CycleResultMessageCode = Common.Grab(data, out data),
                    CycleNumber = BitConverter.ToUInt16(Common.Grab(data, 2, out data)),
                    CycleLengthSeconds = BitConverter.ToUInt16(Common.Grab(data, 2, out data)),
                    TimeStamp = tsTimestamp.CreateFromByteArray(Common.Grab(data, 7, out data)),
                    CRC = BitConverter.ToUInt16(Common.Grab(data, 2, out data))
                };
                return output;
            }
        }

        /// <summary>
        /// Decimal-point setting stored as one byte, eDecPt0 = 0 through eDecPt4 = 4.
        /// </summary>
        public enum teDecPt : byte
        {
            eDecPt0 = 0,
            eDecPt1,
            eDecPt2,
            eDecPt3,
            eDecPt4
        }

        /// <summary>
        /// Item classes numbered 0 to 7. eItemClassNumClasses is 7, equal to the number of members
        /// before it with None included, and a member inserted before it would raise it by one.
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
            eItemClassNumClasses
        }

        /// <summary>
        /// Item data types 0 to 7, from eItemTypeBit = 0 to eItemTypeFLOAT = 7.
        /// tsItemDefAnalog.Type and tsHMItemHandle.Type carry this as one byte.
        /// </summary>
        public enum teItemTypes : byte
        {
            eItemTypeBit = 0,
            eItemTypeU8,
            eItemTypeU16,
            eItemTypeU32,
            eItemTypeS8,
            eItemTypeS16,
            eItemTypeS32,
            eItemTypeFLOAT
        }

        /// <summary>
        /// Interfaces numbered 0 to 4, eInterfacePC = 0 through eInterfaceEthernet = 4.
        /// </summary>
        public enum teWriteInterfaces : byte
        {
            eInterfacePC = 0,
            eInterfaceModbus,
            eInterfaceBacNet,
            eInterfaceTouchscreen,
            eInterfaceEthernet
        }
    }
}
