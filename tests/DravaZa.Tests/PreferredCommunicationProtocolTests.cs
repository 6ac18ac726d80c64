/*
 * Round-trip tests for the preferred communication protocol structures. Each test fills a
 * structure, serializes it with ToByteArray and parses it back with CreateFromByteArray. It then
 * checks that the bytes match and that the length equals the expected wire size. The V2 types are
 * parsed at the V3 size constants, and the packet checksum routine is checked against the
 * CRC-16/ARC check value.
 */
using System;
using System.Linq;
using System.Text;
using LinqExtensions;
using PreferredCommunicationProtocol;
using Xunit;
using static PreferredCommunicationProtocol.PrefComStructuresV3;
using V2 = PreferredCommunicationProtocol.PrefComStructuresV2;

namespace DravaZa.Tests
{
    public class PreferredCommunicationProtocolTests
    {
        [Fact]
        public void ReadItemPacketRoundTripsAtSixtyFourBytes()
        {
            // The read-item payload is serialized, extended to 60 bytes for the packet's Data
            // field, and later parsed back out of that Data.
            var readItem = new tsPrefComReadItem
            {
                AppFirmwareHardwareID = (teHardwareIDs)2,
                AppModelID = ModelID.eAppCodeModelIDJCD4B,
                AppModelItemMapVersion = 7,
                ItemClass = teItemClass.eItemClassAnalogParam,
                ItemID = 0x1234,
                Offset = 3
            };
            var packet = new tsPrefComPacket
            {
                PacketType = tePrefComPacketTypes.ePrefComReadItem,
                ProtocolVersion = PREFCOM_PROTOCOL_VERSION,
                Data = readItem.ToByteArray().ExtendTo(60),
                CRC = 0xBEEF
            };

            // The whole packet must serialize to exactly MAX_HANDLE_MESSAGE_SIZE bytes, so the
            // header fields, the 60-byte Data and the CRC together fill one message.
            var bytes = packet.ToByteArray();
            Assert.Equal(MAX_HANDLE_MESSAGE_SIZE, bytes.Length);

            // Parsing and then re-serializing must reproduce every byte, including the arbitrary
            // CRC value 0xBEEF.
            var back = tsPrefComPacket.CreateFromByteArray(bytes);
            Assert.Equal(bytes, back.ToByteArray());
            Assert.Equal(tePrefComPacketTypes.ePrefComReadItem, back.PacketType);
            // Data still holds all 60 extended bytes, and the read item is parsed from its front;
            // the comparison with the unextended serialization shows the trailing bytes are
            // ignored.
            var backItem = tsPrefComReadItem.CreateFromByteArray(back.Data);
            Assert.Equal((ushort)0x1234, backItem.ItemID);
            Assert.Equal((ushort)3, backItem.Offset);
            Assert.Equal(readItem.ToByteArray(), backItem.ToByteArray());
        }

        [Fact]
        public void IdPacketAndHistoryRoundTripAtTheirSizes()
        {
            var id = new tsPrefComIDPacket
            {
                RunningBinaryType = teBinaryTypes.eBinaryTypeFirmwareAppCode,
                AppModelID = ModelID.eAppCodeModelIDJCD4B,
                AppModelItemMapVersion = 4,
                BootloaderModelMinorVer = 9,
                ModelIDString = "D4B".Select(c => (byte)c).ToArray().ExtendTo(MODEL_ID_STRING_LEN)
            };
            var idBytes = id.ToByteArray();
            // ModelIDString is extended to MODEL_ID_STRING_LEN, so the packet is 17 fixed bytes
            // followed by the full string field.
            Assert.Equal(17 + MODEL_ID_STRING_LEN, idBytes.Length);
            // Parsing from 60 bytes mirrors reading an ID packet out of a packet's Data field, and
            // the extra bytes past the ID packet must not appear in the result.
            var idBack = tsPrefComIDPacket.CreateFromByteArray(idBytes.ExtendTo(60));
            Assert.Equal(idBytes, idBack.ToByteArray());
            Assert.Equal(ModelID.eAppCodeModelIDJCD4B, idBack.AppModelID);

            var header = new tsAlarmHistoryHeader
            {
                HeaderVersion = ALARM_HEADER_VERSION,
                HistoryVersion = ALARM_HISTORY_VERSION,
                HistoryTotalNumEntries = ALARM_HISTORY_NUM_ALARMS,
                HistoryEntrySizeBytes = SIZE_OF_tsAlarmHistoryEntry,
                HistoryTotalSizeBytes = ALARM_HISTORY_NUM_ALARMS * SIZE_OF_tsAlarmHistoryEntry,
                AlarmIndex = 1,
                AlarmCount = 2,
                HeaderCRC = 0x55AA
            };
            var headerBytes = header.ToByteArray();
            // The alarm history header takes 16 bytes on the wire.
            Assert.Equal(16, headerBytes.Length);
            Assert.Equal(headerBytes, tsAlarmHistoryHeader.CreateFromByteArray(headerBytes).ToByteArray());

            var entry = new tsAlarmHistoryEntry
            {
                TimeStamp = new tsAlarmTime { Month = 12, Day = 13, Year = 26, Hour = 8 },
                IsAlarm = 1,
                ID = 5,
                ValueExists = 1,
                Value = 12.5f,
                ValueDP = 1,
                CRC = 0x0102
            };
            var entryBytes = entry.ToByteArray();
            // The entry must serialize to the size constant that the header's
            // HistoryEntrySizeBytes is set from above.
            Assert.Equal(SIZE_OF_tsAlarmHistoryEntry, entryBytes.Length);
            var entryBack = tsAlarmHistoryEntry.CreateFromByteArray(entryBytes);
            Assert.Equal(entryBytes, entryBack.ToByteArray());
            // 12.5 is exactly representable as a float, so exact equality is a valid check after
            // the round trip.
            Assert.Equal(12.5f, entryBack.Value);
        }

        [Fact]
        public void EveryV2TypeRoundTripsAtItsV3Size()
        {
            // Bytes 1, 2, 3, ... so a field read from the wrong place shows in the bytes written back.
            var cases = new (int Size, Func<byte[], PacketBase> Create)[]
            {
                (MAX_HANDLE_MESSAGE_SIZE, V2.tsPrefComPacket.CreateFromByteArray),
                (17 + V2.MODEL_ID_STRING_LEN, V2.tsPrefComIDPacket.CreateFromByteArray),
                (8, V2.tsPrefComReadItem.CreateFromByteArray),
                (14, V2.tsPrefComWriteItem.CreateFromByteArray),
                (60, V2.tsPrefComWriteItemResponse.CreateFromByteArray),
                (7, V2.tsAlarmTime.CreateFromByteArray),
                (7, V2.tsTimestamp.CreateFromByteArray),
                (16, V2.tsAlarmHistoryHeader.CreateFromByteArray),
                (16, V2.tsDeliveryHistoryHeader.CreateFromByteArray),
                (16, V2.tsDailyConsumptionHistoryHeader.CreateFromByteArray),
                (16, V2.tsWeeklyConsumptionHistoryHeader.CreateFromByteArray),
                (3 + READ_ALARM_HISTORY_DATA_MAX_SIZE, V2.tsPrefComReadAlarmHistory.CreateFromByteArray),
                (3 + READ_DELIVERY_HISTORY_DATA_MAX_SIZE, V2.tsPrefComReadDeliveryHistory.CreateFromByteArray),
                (3 + READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, V2.tsPrefComReadDailyConsumptionHistory.CreateFromByteArray),
                (3 + READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE, V2.tsPrefComReadWeeklyConsumptionHistory.CreateFromByteArray),
                (SIZE_OF_tsAlarmHistoryEntry, V2.tsAlarmHistoryEntry.CreateFromByteArray),
                (SIZE_OF_tsDeliveryHistoryEntry, V2.tsDeliveryHistoryEntry.CreateFromByteArray),
                (SIZE_OF_tsDailyConsumptionHistoryEntry, V2.tsDailyConsumptionHistoryEntry.CreateFromByteArray),
                (SIZE_OF_tsWeeklyConsumptionHistoryEntry, V2.tsWeeklyConsumptionHistoryEntry.CreateFromByteArray),
            };
            // Each V2 parser gets exactly its V3 size, so a V2 layout that reads fewer, more or
            // misplaced bytes gives back different bytes.
            foreach (var (size, create) in cases)
            {
                var bytes = Enumerable.Range(1, size).Select(i => (byte)i).ToArray();
                Assert.Equal(bytes, create(bytes).ToByteArray());
            }
        }

        [Fact]
        public void PacketCrcIsCrc16Arc()
        {
            var data = Encoding.ASCII.GetBytes("123456789");
            // 0xBB3D is the standard CRC-16/ARC check value for the ASCII string 123456789, which
            // pins both the polynomial and the reflected bit order.
            Assert.Equal((ushort)0xBB3D, CRC16.CRCrev16(data));
            // Flipping one bit of the fifth byte must change the checksum, since a CRC detects
            // every single-bit error.
            data[4] ^= 1;
            Assert.NotEqual((ushort)0xBB3D, CRC16.CRCrev16(data));
        }
    }
}
