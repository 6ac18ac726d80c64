/*
 * Checks that Controller's history reads turn the raw entries served by a ControllerStandIn into
 * history objects: alarms, calibrations, cycles, deliveries, daily and weekly consumption, HD-A2
 * tests and blowdowns. Each test stores serialized PrefCom entry structures in standIn.Histories
 * under that history's header packet type. It then connects a Controller through
 * ControllerTests.ConnectAsync and compares the fields read back. Every timestamp is built by At,
 * so dates compare against When. Protocol version 2 supports only some of the reads, and a
 * corrupted header CRC makes a read fail.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DeviceStandIn;
using DravaZa.Controllers.Histories.Alarm;
using PreferredCommunicationProtocol;
using Xunit;
using static PreferredCommunicationProtocol.PrefComStructuresV3;
using V2 = PreferredCommunicationProtocol.PrefComStructuresV2;

namespace DravaZa.Tests
{
    public class ControllerHistoryTests
    {
        // 14 March 2024 15:09:26.53, as every history timestamp carries it.
        private static readonly DateTime When = new DateTime(2024, 3, 14, 15, 9, 26, 530);

        /// <summary>
        /// Builds a timestamp packet of type T from seven bytes: month 3, day 14, year 24, hour 15,
        /// minute 9, second 26 and hundredths 53. The 53 hundredths are why When has 530
        /// milliseconds. The same bytes serve both the V3 and V2 timestamp types.
        /// </summary>
        private static T At<T>() where T : PacketBase, new()
        {
            var time = new T();
            time.FromByteArray(new byte[] { 3, 14, 24, 15, 9, 26, 53 });
            return time;
        }

        /// <summary>
        /// Pads text with NUL characters to a fixed field width before encoding, so Text("gal", 12)
        /// gives three letters and nine zero bytes.
        /// </summary>
        private static byte[] Text(string text, int size) => Encoding.ASCII.GetBytes(text.PadRight(size, '\0'));

        [Fact]
        public async Task ReadAlarmHistoryReturnsTheEntries()
        {
            using var standIn = new ControllerStandIn();
            // Two entries: the first is an alarm with a value of 1234.567 at two decimal places,
            // and the second has IsAlarm and ValueExists both zero. The tuple's first member sets
            // both flags at once.
            standIn.Histories[tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader] = new[] { (1, 1234.567f, (byte)2), (0, 0f, (byte)0) }
                .Select(e => new tsAlarmHistoryEntry
                {
                    TimeStamp = At<tsAlarmTime>(), UnitNameString = Text("Boiler 1", 32), Message = Text("High level", 64), StateMessage = Text("Active", 12),
                    IsAlarm = (byte)e.Item1, ValueExists = (byte)e.Item1, Value = e.Item2, ValueDP = e.Item3, ValueUnitsString = Text("gal", 12)
                }.ToByteArray()).ToList();
            var controller = await ControllerTests.ConnectAsync(standIn);

            var alarms = await controller.ReadAlarmHistory();

            Assert.Equal(2, alarms.Count);
            // The value text is rounded to the decimal places and grouped, so 1234.567 at two
            // places gives 1,234.57, with the units appended after a space; Units also holds the
            // unit on its own.
            Assert.Equal((When, "Boiler 1", AlarmType.Alarm, "Active", "High level", "1,234.57 gal", "gal"),
                (alarms[0].Date, alarms[0].UnitName, alarms[0].AlarmType, alarms[0].StateMessage, alarms[0].Message, alarms[0].Value, alarms[0].Units));
            // With IsAlarm zero the entry is Info, and with ValueExists zero the value text is
            // empty.
            Assert.Equal((AlarmType.Info, ""), (alarms[1].AlarmType, alarms[1].Value));
        }

        [Fact]
        public async Task ReadCalibrationHistoryReturnsTheEntriesWithTheirMessages()
        {
            // Calibration result codes become messages through the model's configuration, here
            // NorrotoD1 item map 1.
            var configuration = ControllerTests.Load(ModelID.NorrotoD1, 1);
            using var standIn = new ControllerStandIn();
            standIn.Histories[tePrefComPacketTypes.ePrefComReadCalHistoryHeader] = [new tsCalHistoryEntry
            {
                UnitID = 1, UnitIDString = Text("Stack 1", 32), TimeStamp = At<tsTimestamp>(), AutoRangeResultMessageCode = 1, CalResultMessageCode = 3, OpacityBeforeCal = 12.5f,
                OpacityAfterCal = 1.25f, NewSourceDetected = 1, NewSourceStep = 4, NewSourceGain = 7, CalClearStackmA = 4.5f, CalOpaqueStackmA = 19.75f, FanStartsSinceLastCal = 42
            }.ToByteArray()];
            var controller = await ControllerTests.ConnectAsync(standIn);

            var calibration = Assert.Single(await controller.ReadCalibrationHistory(configuration));

            // In that configuration, auto-range code 1 maps to Auto range signal too low and
            // calibration code 3 maps to Drift limit exceeded.
            Assert.Equal(("Stack 1", When, "Auto range signal too low", "Drift limit exceeded", 12.5f, 1.25f), (calibration.UnitName, calibration.Date, calibration.AutoRangeMessage, calibration.CalibrationMessage, calibration.OpacityBefore, calibration.OpacityAfter));
            // NewSourceDetected is a byte in the entry and a bool after reading, and 1 reads as
            // true.
            Assert.Equal((true, 4, 7, 4.5f, 19.75f, 42), (calibration.NewSourceDetected, calibration.NewSourceStep, calibration.NewSourceGain, calibration.ClearStackMilliamps, calibration.OpaqueStackMilliamps, calibration.FanStartsSinceLastCalibration));
        }

        [Fact]
        public async Task ReadCycleHistoryReturnsTheEntriesWithTheirMessages()
        {
            // Cycle result codes are looked up in the NorrotoB item map 1 configuration.
            var configuration = ControllerTests.Load(ModelID.NorrotoB, 1);
            using var standIn = new ControllerStandIn();
            standIn.Histories[tePrefComPacketTypes.ePrefComReadCycleHistoryHeader] = new[] { (1, 0), (3, 2) }
                .Select(e => new tsCycleHistoryEntry { ZoneNumber = (byte)e.Item1, CycleResultMessageCode = (byte)e.Item2, CycleNumber = 1201, CycleLengthSeconds = 300, TimeStamp = At<tsTimestamp>() }.ToByteArray()).ToList();
            var controller = await ControllerTests.ConnectAsync(standIn);

            var cycles = await controller.ReadCycleHistory(configuration);

            // Code 0 reads as Cycle complete and code 2 as Low pressure. The cast gives the
            // array's tuples a nullable date, matching Date on the cycle entries.
            Assert.Equal(new[] { (1, "Cycle complete", 1201, 300, (DateTime?)When), (3, "Low pressure", 1201, 300, When) },
                cycles.Select(c => (c.Zone, c.CycleResultMessage, c.CycleNumber, c.CycleSeconds, c.Date)));
        }

        [Fact]
        public async Task ReadDeliveryAndConsumptionHistoriesReturnTheEntries()
        {
            using var standIn = new ControllerStandIn();
            standIn.Histories[tePrefComPacketTypes.ePrefComReadDeliveryHistoryHeader] = [new tsDeliveryHistoryEntry { TankID = 1, TankIDString = Text("Tank A", 12), TimeStamp = At<tsTimestamp>(), Value = 5200, TankUnitsString = Text("gal", 12) }.ToByteArray()];
            standIn.Histories[tePrefComPacketTypes.ePrefComReadDailyConsumptionHistoryHeader] = [new tsDailyConsumptionHistoryEntry { TankID = 2, TankIDString = Text("Tank B", 12), TimeStamp = At<tsTimestamp>(), Value = 310, TankUnitsString = Text("L", 12) }.ToByteArray()];
            // The weekly entry carries start and end times, and both are set to the same moment,
            // so Date compares to When whichever one it comes from.
            standIn.Histories[tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistoryHeader] = [new tsWeeklyConsumptionHistoryEntry { TankID = 1, TankIDString = Text("Tank A", 12), StartTime = At<tsTimestamp>(), EndTime = At<tsTimestamp>(), Value = 2170.5f, TankUnitsString = Text("gal", 12) }.ToByteArray()];
            var controller = await ControllerTests.ConnectAsync(standIn);

            var delivery = Assert.Single(await controller.ReadDeliveryHistory());
            var daily = Assert.Single(await controller.ReadDailyConsumptionHistory());
            var weekly = Assert.Single(await controller.ReadWeeklyConsumptionHistory());

            Assert.Equal((1, "Tank A", When, 5200, "gal"), (delivery.TankID, delivery.TankName, delivery.Date, delivery.Value, delivery.Units));
            Assert.Equal((2, "Tank B", When, 310, "L"), (daily.TankID, daily.TankName, daily.Date, daily.Value, daily.Units));
            Assert.Equal((1, "Tank A", When, 2170.5f, "gal"), (weekly.TankID, weekly.TankName, weekly.Date, weekly.Value, weekly.Units));
        }

        [Fact]
        public async Task ReadHDA2TestAndBlowdownHistoriesReturnTheEntries()
        {
            using var standIn = new ControllerStandIn();
            standIn.Histories[tePrefComPacketTypes.ePrefComReadHDA2TestHistoryHeader] = [new tsHDA2TestHistoryEntry
            {
                // The entry carries HDA2_TEST_HISTORY_NUM_CHANNELS channels, each with its index
                // as ID and the name Probe followed by that index.
                TimeStamp = At<tsTimestamp>(),
                ChannelData = Enumerable.Range(0, HDA2_TEST_HISTORY_NUM_CHANNELS).Select(i => new tsHDA2TestHistoryChannelEntry
                    { ChannelID = (byte)i, ChannelNameString = Text($"Probe {i}", 12), ChannelTankSelect = teChannelTankSel.eChannelTankSel2, Result = teHDA2TestResults.eHDA2TestResultPassed }).ToArray()
            }.ToByteArray()];
            standIn.Histories[tePrefComPacketTypes.ePrefComReadBlowdownHistoryHeader] = [new tsBlowdownHistoryEntry { BlowdownID = 3, BlowdownIDString = Text("Stack blowdown", 32), TimeStamp = At<tsTimestamp>() }.ToByteArray()];
            var controller = await ControllerTests.ConnectAsync(standIn);

            var test = Assert.Single(await controller.ReadHDA2TestHistory());
            var blowdown = Assert.Single(await controller.ReadBlowdownHistory());

            Assert.Equal(When, test.Date);
            // The read keeps channel order and strips the NUL padding from the names. The check
            // expects exactly eight channels.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => (i, $"Probe {i}")), test.ChannelData.Select(c => (c.ChannelID, c.ChannelName)));
            Assert.All(test.ChannelData, c => Assert.Equal((teChannelTankSel.eChannelTankSel2, teHDA2TestResults.eHDA2TestResultPassed), (c.ChannelTankSelect, c.Result)));
            Assert.Equal((3, "Stack blowdown", When), (blowdown.ID, blowdown.BlowdownName, blowdown.Date));
        }

        [Fact]
        public async Task Version2ReadsAlarmDeliveryAndConsumptionAndRefusesTheRest()
        {
            using var standIn = new ControllerStandIn(2);
            standIn.Histories[tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader] = [new V2.tsAlarmHistoryEntry { TimeStamp = At<V2.tsAlarmTime>(), UnitIDString = Text("Boiler 2", 32), Message = Text("Low level", 64), IsAlarm = 1, ValueExists = 1, Value = 12.5f, ValueDP = 1, ValueUnitsString = Text("in", 12) }.ToByteArray()];
            standIn.Histories[tePrefComPacketTypes.ePrefComReadDeliveryHistoryHeader] = [new V2.tsDeliveryHistoryEntry { TankID = 1, TankIDString = Text("Tank A", 12), TimeStamp = At<V2.tsTimestamp>(), Value = 800, TankUnitsString = Text("gal", 12) }.ToByteArray()];
            standIn.Histories[tePrefComPacketTypes.ePrefComReadDailyConsumptionHistoryHeader] = [new V2.tsDailyConsumptionHistoryEntry { TankID = 2, TankIDString = Text("Tank B", 12), TimeStamp = At<V2.tsTimestamp>(), Value = 42, TankUnitsString = Text("L", 12) }.ToByteArray()];
            standIn.Histories[tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistoryHeader] = [new V2.tsWeeklyConsumptionHistoryEntry { TankID = 2, TankIDString = Text("Tank B", 12), StartTime = At<V2.tsTimestamp>(), EndTime = At<V2.tsTimestamp>(), Value = 294.25f, TankUnitsString = Text("L", 12) }.ToByteArray()];
            var controller = await ControllerTests.ConnectAsync(standIn);

            var alarm = Assert.Single(await controller.ReadAlarmHistory());
            var delivery = Assert.Single(await controller.ReadDeliveryHistory());
            var daily = Assert.Single(await controller.ReadDailyConsumptionHistory());
            var weekly = Assert.Single(await controller.ReadWeeklyConsumptionHistory());

            // 12.5 with one decimal place reads as 12.5 in.
            Assert.Equal((When, "Boiler 2", "Low level", "12.5 in"), (alarm.Date, alarm.UnitName, alarm.Message, alarm.Value));
            Assert.Equal((1, When, 800), (delivery.TankID, delivery.Date, delivery.Value));
            Assert.Equal((2, When, 42), (daily.TankID, daily.Date, daily.Value));
            Assert.Equal((2, When, 294.25f, "L"), (weekly.TankID, weekly.Date, weekly.Value, weekly.Units));
            // For version 2, the calibration, HD-A2 test, blowdown and cycle reads throw
            // NotImplementedException, so a null configuration is passed to the reads that take
            // one.
            await Assert.ThrowsAsync<NotImplementedException>(() => controller.ReadCalibrationHistory(null));
            await Assert.ThrowsAsync<NotImplementedException>(() => controller.ReadHDA2TestHistory());
            await Assert.ThrowsAsync<NotImplementedException>(() => controller.ReadBlowdownHistory());
            await Assert.ThrowsAsync<NotImplementedException>(() => controller.ReadCycleHistory(null));
        }

        [Fact]
        public async Task AHeaderWhoseCRCDoesNotMatchFails()
        {
            using var standIn = new ControllerStandIn { CorruptHeaderCRC = true };
            standIn.Histories[tePrefComPacketTypes.ePrefComReadDeliveryHistoryHeader] = [new tsDeliveryHistoryEntry { TimeStamp = At<tsTimestamp>() }.ToByteArray()];
            var controller = await ControllerTests.ConnectAsync(standIn);

            var error = await Assert.ThrowsAsync<Exception>(() => controller.ReadDeliveryHistory());

            Assert.Equal("Delivery history header CRC invalid", error.Message);
        }
    }
}
