/*
 * Checks FileHandler's round trips through real files in the temp folder. These cover Excel export
 * of each history type, saving and reloading preferences, and opening, saving and comparing D4B
 * settings files. They also cover converting OBTEREN files and controllers to D4B, and generating
 * item source and data tag files. Helpers build NUL-terminated text, fixed timestamps and unique
 * temporary paths. Export reads one worksheet row back as formatted strings, so each check
 * compares cell text. Files are deleted once read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using BelbeRa;
using ClosedXML.Excel;
using DeviceStandIn;
using DravaZa.Common;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Histories.Alarm;
using DravaZa.Controllers.Histories.Blowdown;
using DravaZa.Controllers.Histories.Calibration;
using DravaZa.Controllers.Histories.Consumption;
using DravaZa.Controllers.Histories.Consumption.Daily;
using DravaZa.Controllers.Histories.Cycle;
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
        /// <summary>
        /// ASCII text ending in one NUL byte, so reading stops at the end of the text.
        /// </summary>
        static byte[] B(string text) => Encoding.ASCII.GetBytes(text + "\0");
        /// <summary>
        /// Year 24 is read as 2024, so both timestamps mean 4 March 2024 at 05:00 and print as
        /// Date.
        /// </summary>
        static V3.tsTimestamp T3() => new V3.tsTimestamp { Month = 3, Day = 4, Year = 24, Hour = 5 };
        static V2.tsTimestamp T2() => new V2.tsTimestamp { Month = 3, Day = 4, Year = 24, Hour = 5 };
        /// <summary>
        /// Formatted with the current culture, giving the same text the date cells are expected to
        /// show.
        /// </summary>
        static readonly string Date = new DateTime(2024, 3, 4, 5, 0, 0).ToString();
        /// <summary>
        /// A new GUID names each path, so no two calls share a file.
        /// </summary>
        static string Temp(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);

        // A D4B.2 configuration holding every item's default, as New Configuration fills it.
        static Configuration D4B()
        {
            var configuration = ControllerTests.Load(ModelID.eAppCodeModelIDJCD4B, 2);
            foreach (var item in configuration.ItemsByID.Values)
            {
                // Each slot is replaced by the default, so every item keeps its slot count as
                // loaded.
                item.ActualValue = item.ActualValue.Select(_ => item.Default).ToList();
            }
            return configuration;
        }

        // Writes lines to a temporary file, loads it as File > Open does, then deletes it.
        static Configuration Open(params string[] lines)
        {
            // The shipped files are loaded before the file is read, and the finally deletes the
            // file whether loading succeeds or throws.
            FileHandler.LoadRequiredFiles();
            string path = Temp(FileExtensions.JC_CONFIG);
            File.WriteAllLines(path, lines);
            try { return FileHandler.LoadJCD2File(path); } finally { File.Delete(path); }
        }

        // Saves through write, reads row 'row' of the workbook's first sheet back, then deletes it.
        static string[] Export(Action<string> write, int row = 2)
        {
            string path = Temp(FileExtensions.XLSX);
            write(path);
            string[] cells;
            using (var workbook = new XLWorkbook(path))
            {
                // Reads the first fourteen cells of the row as formatted text; row 1 holds the
                // column headers and row 2 the first entry.
                cells = workbook.Worksheet(1).Row(row).Cells(1, 14).Select(cell => cell.GetFormattedString()).ToArray();
            }
            File.Delete(path);
            return cells;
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
            // Skips the first cell and compares the next seven, where the value 1234.5 with two
            // decimal places becomes 1,234.50 gal.
            Assert.Equal(new[] { Date, "Unit 1", "Alarm", "Set", "High", "1,234.50 gal", "gal" }, Export(p => FileHandler.SaveAs(alarms, p))[1..8]);
            // The V3 alarm in row 3 has IsAlarm and ValueExists unset, so it exports as Info with
            // an empty value.
            Assert.Equal(new[] { "Unit 2", "Info", "Clear", "Low", "" }, Export(p => FileHandler.SaveAs(alarms, p), 3)[2..7]);

            var blowdowns = new List<BlowdownHistory> { new(new V3.tsBlowdownHistoryEntry { BlowdownID = 3, BlowdownIDString = B("BD3"), TimeStamp = T3() }) };
            Assert.Equal(new[] { Date, "3", "BD3" }, Export(p => FileHandler.SaveAs(blowdowns, p))[..3]);

            var deliveries = new List<DeliveryHistory> { new(new V2.tsDeliveryHistoryEntry { TankID = 1, TankIDString = B("Tank A"), TimeStamp = T2(), Value = 500, TankUnitsString = B("gal") }) };
            Assert.Equal(new[] { "1", "Tank A", Date, "500", "gal" }, Export(p => FileHandler.SaveAs(deliveries, p))[..5]);

            var daily = new List<DailyConsumptionHistory> { new(new V3.tsDailyConsumptionHistoryEntry { TankID = 2, TankIDString = B("Tank B"), TimeStamp = T3(), Value = 40, TankUnitsString = B("L") }) };
            Assert.Equal(new[] { "2", "Tank B", Date, "40", "L" }, Export(p => FileHandler.SaveAs(daily, p))[..5]);

            var weekly = new List<WeeklyConsumptionHistory> { new(new V2.tsWeeklyConsumptionHistoryEntry { TankID = 1, TankIDString = B("Tank A"), StartTime = T2(), Value = 2.5f, TankUnitsString = B("gal") }) };
            // Only StartTime is set, yet the date cell shows Date, so the weekly date column comes
            // from the start time.
            Assert.Equal(new[] { "1", "Tank A", Date, "2.5", "gal" }, Export(p => FileHandler.SaveAs(weekly, p))[..5]);

            var entry = new V3.tsHDA2TestHistoryEntry { TimeStamp = T3() };
            for (byte i = 0; i < entry.ChannelData.Length; i++)
            {
                entry.ChannelData[i] = new V3.tsHDA2TestHistoryChannelEntry { ChannelID = i, ChannelNameString = B($"Ch{i}"), ChannelTankSelect = teChannelTankSel.eChannelTankSel1, Result = teHDA2TestResults.eHDA2TestResultInProgress };
            }
            var tests = new List<HDA2TestHistory> { new(entry) };
            // Row 1 holds the headers, with one result column per channel starting at Ch0 Result.
            Assert.Equal(new[] { "TimeStamp", "Channel Data", "Ch0 Result" }, Export(p => FileHandler.SaveAs(tests, p), 1)[..3]);
            // The channel data cell holds View Data rather than the channels themselves, and the
            // first result shows as In Progress.
            Assert.Equal(new[] { Date, "View Data", "In Progress" }, Export(p => FileHandler.SaveAs(tests, p))[..3]);

            var calibrations = new List<CalibrationHistory> { new(ControllerTests.Load(ModelID.NorrotoD1, 1), new V3.tsCalHistoryEntry { UnitIDString = B("Stack 1"), TimeStamp = T3(),
                AutoRangeResultMessageCode = 1, CalResultMessageCode = 3, OpacityBeforeCal = 4.5f, FanStartsSinceLastCal = 9 }) };
            var calibration = Export(p => FileHandler.SaveAs(calibrations, p));
            Assert.Equal(new[] { "Stack 1", Date, "Auto range signal too low", "Drift limit exceeded", "4.5" }, calibration[1..6]);
            // Fan starts since the last calibration land in the fourteenth column, the last one
            // Export reads.
            Assert.Equal("9", calibration[13]);

            var cycles = new List<CycleHistory> { new(ControllerTests.Load(ModelID.NorrotoB, 1), new V3.tsCycleHistoryEntry { ZoneNumber = 2, CycleResultMessageCode = 1, CycleNumber = 17, CycleLengthSeconds = 90, TimeStamp = T3() }) };
            // Cycle code 1 reads as No flow in the NorrotoB configuration.
            Assert.Equal(new[] { Date, "2", "No flow", "17", "90" }, Export(p => FileHandler.SaveAs(cycles, p))[..5]);
        }

        [Fact]
        public void PreferencesSaveAndLoadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // The shipped preferences file is copied so that the save below does not change it.
            File.Copy(Path.Combine(ApplicationResources.ExecutablePath, ApplicationResources.PreferencesFile), path);
            var preferences = new Preferences();
            preferences.LoadPreferences(path);
            Assert.True(preferences.IsSuggestFirmwareUpdateEnabled);

            preferences.IsSuggestFirmwareUpdateEnabled = false;
            // SavePreferences takes no path and writes back to the file it was loaded from, which
            // the second Preferences then reads as false.
            preferences.SavePreferences();
            var loaded = new Preferences();
            loaded.LoadPreferences(path);
            File.Delete(path);
            Assert.False(loaded.IsSuggestFirmwareUpdateEnabled);
        }

        [Fact]
        public void OpenReadsASettingsFile()
        {
            // The header line gives the model and item map version, D4B.2. Each setting line is a
            // name followed by comma-separated values, with named choices written as text.
            var configuration = Open("##JCFileVersion:D4B.2", "#unit:", "apD4B_BacklightTimeoutSec, 120", "apD4B_TANK1Type, HOBROUND",
                "spD4B_LocationName, NORTH YARD", "apD4B_TANKAinFunc, LVLWF7, NONE, HEADHL7, NONE, NONE, LOWLS");

            Assert.Equal(2, configuration.ItemMapVersion);
            Assert.Equal(new[] { "120" }, configuration.ItemsByID["apD4B_BacklightTimeoutSec"].ActualValue);
            // Named values are stored as their numbers: HOBROUND is 3, and in the channel list
            // LVLWF7 is 2, NONE is 0, HEADHL7 is 7 and LOWLS is 14.
            Assert.Equal(new[] { "3" }, configuration.ItemsByID["apD4B_TANK1Type"].ActualValue);
            Assert.Equal(new[] { "NORTH YARD" }, configuration.ItemsByID["spD4B_LocationName"].ActualValue);
            Assert.Equal(new[] { "2", "0", "7", "0", "0", "14" }, configuration.ItemsByID["apD4B_TANKAinFunc"].ActualValue);
        }

        [Fact]
        public void OpenRejectsUnknownVersionsAndMarksUnknownKeys()
        {
            // An item map version or model with no shipped configuration makes loading throw.
            Assert.ThrowsAny<Exception>(() => Open("##JCFileVersion:D4B.9", "apD4B_BacklightTimeoutSec, 120"));
            Assert.ThrowsAny<Exception>(() => Open("##JCFileVersion:NoSuchProduct.2", "apD4B_BacklightTimeoutSec, 120"));
            // An unknown named value is kept as -1.
            Assert.Equal(new[] { "-1" }, Open("##JCFileVersion:D4B.2", "apD4B_TANK1Type, ROUNDISH").ItemsByID["apD4B_TANK1Type"].ActualValue);
        }

        [Fact]
        public void SaveAndSaveAsWriteWhatOpenReadsBack()
        {
            var configuration = D4B();
            configuration.ItemsByID["apD4B_TANK1Diameter"].ActualValue[0] = "120.5";
            configuration.ItemsByID["apD4B_TANKAinFunc"].ActualValue[4] = "9";
            configuration.ItemsByID["spD4B_TANK2AliasString"].ActualValue[0] = "DIESEL";
            string path = Temp(FileExtensions.JC_CONFIG);

            FileHandler.SaveAs(configuration, path);
            var loaded = FileHandler.LoadJCD2File(path);
            // Every item's values read back as saved, in the same item order.
            Assert.Equal(configuration.ItemsByID.Values.Select(item => item.ActualValue), loaded.ItemsByID.Values.Select(item => item.ActualValue));

            loaded.ItemsByID["apD4B_TANK1Type"].ActualValue[0] = "6";
            // Save writes over the existing file, and the reload shows the new tank type along
            // with the alias kept from before.
            FileHandler.Save(loaded, path);
            var saved = FileHandler.LoadJCD2File(path);
            File.Delete(path);
            Assert.Equal(new[] { "6" }, saved.ItemsByID["apD4B_TANK1Type"].ActualValue);
            Assert.Equal(new[] { "DIESEL" }, saved.ItemsByID["spD4B_TANK2AliasString"].ActualValue);
        }

        [Fact]
        public void CompareListsTheChangedItems()
        {
            var configuration = D4B();
            var changed = configuration.Clone();
            changed.ItemsByID["apD4B_TANK2Diameter"].ActualValue[0] = "48";
            changed.ItemsByID["apD4B_TANKAinFunc"].ActualValue[2] = "9";

            var differences = configuration.GroupsTree.Compare(changed.GroupsTree, configuration, changed);

            Assert.Equal(2, differences.Count);
            // Differences are listed in item order with the item's description as ID; here the old
            // default diameter of 96 is set against 48.
            Assert.Equal((configuration.ItemsByID["apD4B_TANK2Diameter"].Description, "96", "48"), (differences[0].ID, differences[0].Old.Single(), differences[0].New.Single()));
            // Per-channel values compare as their display names: 0 is None and 9 is Leak HD-A2
            // sensor.
            Assert.Equal(("None", "Leak HD-A2 sensor"), (differences[1].Old.Single(), differences[1].New.Single()));

            // A file of another model lacks each channel's slot of the per-channel items.
            var other = Open("##JCFileVersion:NorrotoD1.1", "spD1_UnitName, STACK", "apD1_CalIntervalHours, 24", "apD1_OpacityAlarmSP, 20");
            differences = configuration.GroupsTree.Compare(other.GroupsTree, configuration, other);
            // The channel function item yields six differences, one per channel slot, each with an
            // empty new value.
            Assert.Equal(6, differences.Count(difference => difference.ID == configuration.ItemsByID["apD4B_TANKAinFunc"].Description && difference.New.Single() == ""));
        }

        [Fact]
        public void OBTERENFileConvertsToD4B()
        {
            string path = Temp(FileExtensions.OBTEREN_CONFIG);
            // The first two lines are the version and description header, and the rest are OBTEREN
            // names and values.
            File.WriteAllLines(path, new[] { "Version,111", "Description,Site 4", "eVsTANKPrintAlarm,1", "eVsTANKAin1Func,7",
                "eVdTANK1Diameter,120.5", "eVdTANK1VolumeAtFullDepth,10000.1" });
            FileHandler.LoadRequiredFiles();
            var configuration = FileHandler.LoadAndConvertOBTERENFile(path);
            File.Delete(path);

            Assert.Equal(ModelID.eAppCodeModelIDJCD4B, (ModelID)configuration.ModelID);
            Assert.Equal("1", configuration.ItemsByID["apD4B_TANKPrintAlarm"].ActualValue[0]);
            // The first analog input function, 7, converts to D4B value 6, and the other channels
            // stay 0.
            Assert.Equal(new[] { "6", "0", "0", "0", "0", "0" }, configuration.ItemsByID["apD4B_TANKAinFunc"].ActualValue);
            // The diameter keeps two decimal places, so 120.5 becomes 120.50.
            Assert.Equal("120.50", configuration.ItemsByID["apD4B_TANK1Diameter"].ActualValue[0]);
            Assert.Equal("10000.1", configuration.ItemsByID["apD4B_TANK1VolumeAtFullDepth"].ActualValue[0]);
            // An item the file does not set reads 96, the same default diameter seen in the
            // comparison test.
            Assert.Equal("96", configuration.ItemsByID["apD4B_TANK2Diameter"].ActualValue[0]);
        }

        [Fact]
        public async Task OBTERENControllerMigratesToD4B()
        {
            using var standIn = new OBTERENStandIn();
            // Coil 0 and registers 0 to 5 hold the same settings as in the BelbeRa environment
            // test, here with the print alarm off, input function 0 and tank type 0.
            standIn.Coils[0] = false;
            standIn.Registers[0] = 111;
            standIn.Registers[1] = 0;
            standIn.Registers[2] = unchecked((ushort)-1250);
            standIn.Registers[3] = 0x0001;
            standIn.Registers[4] = 0x86A1;
            standIn.Registers[5] = 0;
            FileHandler.LoadRequiredFiles();
            var conn = new OBTERENConnection(new ModbusAscii(new SerialPort(standIn.PortName, 9600)));
            await conn.InitializeAsync();

            var configuration = FileHandler.LoadAndConvertOBTERENFile(await OBTERENOperations.ReadPersistentEnvironmentFromOBTEREN(conn, null));
            conn.Close();

            // With tank type 0, the diameter read from register 2, -12.50, is expected in the D4B
            // obround width, and the two-register volume 10000.1 in the full-depth volume.
            Assert.Equal("-12.50", configuration.ItemsByID["apD4B_TANK1ObroundWidth"].ActualValue[0]);
            Assert.Equal("10000.1", configuration.ItemsByID["apD4B_TANK1VolumeAtFullDepth"].ActualValue[0]);
        }

        [Fact]
        public void GeneratedFilesHoldEachItem()
        {
            var configuration = ControllerTests.Load(ModelID.eAppCodeModelIDJCD4B, 2);
            string directory = Temp("");
            var errors = new List<string>();

            // Errors are collected into the list rather than thrown, and the check below expects
            // none.
            FileHandler.WriteItemsCAndHFiles(configuration, directory, errors);
            FileHandler.WriteDataTagsFile(configuration, directory, errors);

            // Files go under one folder per model and item map version, D4B and then 2.
            string folder = Path.Combine(directory, "D4B", "2");
            string h = File.ReadAllText(Path.Combine(folder, "jcD4BItems.h")), c = File.ReadAllText(Path.Combine(folder, "jcD4BItems.c"));
            string tags = File.ReadAllText(Path.Combine(folder, "DataTags.csv"));
            Directory.Delete(directory, true);
            Assert.Empty(errors);
            // Each item must appear indented and followed by a comma in the header, by tag name in
            // the tags file, and in the C file after two opening braces. The interpolated string
            // doubles each brace, so the C check looks for two braces, then the ID and a comma.
            Assert.All(configuration.ItemsByID.Values, item => Assert.True(h.Contains($"    {item.ID},") && c.Contains($"{{{{{item.ID},") && tags.Contains($"{item.TagName},"), item.ID));

            // Each Multi-State row has as many fields as that section's header.
            string[] tagLines = tags.Split('\n');
            string multiStateHeader = tagLines.Single(line => line.Contains("Format List 1 / Data"));
            Assert.All(tagLines.Where(line => line.Contains(",Multi-State,")), row => Assert.Equal(multiStateHeader.Count(c => c == ','), row.Count(c => c == ',')));
        }
    }
}
