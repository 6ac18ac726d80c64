using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using DravaZa.Common;
using DravaZa.Controllers.Histories.Alarm;
using DravaZa.Controllers.Histories.Blowdown;
using DravaZa.Controllers.Histories.Consumption;
using DravaZa.Controllers.Histories.Consumption.Daily;
using DravaZa.Controllers.Histories.Delivery;
using DravaZa.Controllers.Histories.HDA2Test;
using PreferredCommunicationProtocol;
using Xunit;
using V2 = PreferredCommunicationProtocol.PrefComStructuresV2;
using V3 = PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Tests
{
    public class FileHandlerTests
    {
        static byte[] B(string text) => Encoding.ASCII.GetBytes(text + "\0");
        static V3.tsTimestamp T3() => new V3.tsTimestamp { Month = 3, Day = 4, Year = 24, Hour = 5 };
        static V2.tsTimestamp T2() => new V2.tsTimestamp { Month = 3, Day = 4, Year = 24, Hour = 5 };
        static readonly string Date = new DateTime(2024, 3, 4, 5, 0, 0).ToString();

        // Saves through write, reads row 'row' of the workbook's first sheet back, then deletes it.
        static string[] Export(Action<string> write, int row = 2)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            write(path);
            using (var workbook = new XLWorkbook(path))
            {
                File.Delete(path);
                return workbook.Worksheet(1).Row(row).Cells(1, 14).Select(cell => cell.GetFormattedString()).ToArray();
            }
        }

        [Fact]
        public void ExportToExcelWritesEachHistory()
        {
            var alarms = new List<AlarmHistory>
            {
                new(new V2.tsAlarmHistoryEntry { TimeStamp = new V2.tsAlarmTime { Month = 3, Day = 4, Year = 24, Hour = 5 }, UnitIDString = B("Unit 1"),
                    Message = B("High"), StateMessage = B("Set"), IsAlarm = 1, ValueExists = 1, Value = 1234.5f, ValueDP = 2, ValueUnitsString = B("gal") }),
                new(new V3.tsAlarmHistoryEntry { TimeStamp = new V3.tsAlarmTime { Month = 3, Day = 4, Year = 24, Hour = 5 }, UnitNameString = B("Unit 2"),
                    Message = B("Low"), StateMessage = B("Clear"), ValueUnitsString = B("gal") })
            };
            Assert.Equal(new[] { Date, "Unit 1", "Alarm", "Set", "High", "1,234.50 gal", "gal" }, Export(p => FileHandler.SaveAs(alarms, p))[1..8]);
            Assert.Equal(new[] { "Unit 2", "Info", "Clear", "Low", "" }, Export(p => FileHandler.SaveAs(alarms, p), 3)[2..7]);

            var blowdowns = new List<BlowdownHistory> { new(new V3.tsBlowdownHistoryEntry { BlowdownID = 3, BlowdownIDString = B("BD3"), TimeStamp = T3() }) };
            Assert.Equal(new[] { Date, "3", "BD3" }, Export(p => FileHandler.SaveAs(blowdowns, p))[..3]);

            var deliveries = new List<DeliveryHistory> { new(new V2.tsDeliveryHistoryEntry { TankID = 1, TankIDString = B("Tank A"), TimeStamp = T2(), Value = 500, TankUnitsString = B("gal") }) };
            Assert.Equal(new[] { "1", "Tank A", Date, "500", "gal" }, Export(p => FileHandler.SaveAs(deliveries, p))[..5]);

            var daily = new List<DailyConsumptionHistory> { new(new V3.tsDailyConsumptionHistoryEntry { TankID = 2, TankIDString = B("Tank B"), TimeStamp = T3(), Value = 40, TankUnitsString = B("L") }) };
            Assert.Equal(new[] { "2", "Tank B", Date, "40", "L" }, Export(p => FileHandler.SaveAs(daily, p))[..5]);

            var weekly = new List<WeeklyConsumptionHistory> { new(new V2.tsWeeklyConsumptionHistoryEntry { TankID = 1, TankIDString = B("Tank A"), StartTime = T2(), Value = 2.5f, TankUnitsString = B("gal") }) };
            Assert.Equal(new[] { "1", "Tank A", Date, "2.5", "gal" }, Export(p => FileHandler.SaveAs(weekly, p))[..5]);

            var entry = new V3.tsHDA2TestHistoryEntry { TimeStamp = T3() };
            for (byte i = 0; i < entry.ChannelData.Length; i++)
            {
                entry.ChannelData[i] = new V3.tsHDA2TestHistoryChannelEntry { ChannelID = i, ChannelNameString = B($"Ch{i}"), ChannelTankSelect = teChannelTankSel.eChannelTankSeT1, Result = teHDA2TestResults.eHDA2TestResultInProgress };
            }
            var tests = new List<HDA2TestHistory> { new(entry) };
            Assert.Equal(new[] { "TimeStamp", "Channel Data", "Ch0 Result" }, Export(p => FileHandler.SaveAs(tests, p), 1)[..3]);
            Assert.Equal(new[] { Date, "View Data", "In Progress" }, Export(p => FileHandler.SaveAs(tests, p))[..3]);
        }

        [Fact]
        public void PreferencesSaveAndLoadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.Copy(Path.Combine(ApplicationResources.ExecutablePath, ApplicationResources.PreferencesFile), path);
            var preferences = new Preferences();
            preferences.LoadPreferences(path);
            Assert.True(preferences.IsSuggestFirmwareUpdateEnabled);

            preferences.IsSuggestFirmwareUpdateEnabled = false;
            preferences.SavePreferences();
            var loaded = new Preferences();
            loaded.LoadPreferences(path);
            File.Delete(path);
            Assert.False(loaded.IsSuggestFirmwareUpdateEnabled);
        }
    }
}
