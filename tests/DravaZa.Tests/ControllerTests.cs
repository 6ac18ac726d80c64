using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using DravaZa.Common;
using DravaZa.Controllers;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Connections;
using PreferredCommunicationProtocol;
using Xunit;
using static PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Tests
{
    public class ControllerTests
    {
        // A Controller over a Connection identified on the stand-in, as the main window joins them.
        internal static async Task<Controller> ConnectAsync(ControllerStandIn standIn)
        {
            var connection = new Connection();
            await connection.ReconnectAsync(new SerialPort(standIn.PortName, 9600));
            return new Controller { Connection = connection };
        }

        // A fresh copy of a shipped configuration, as the main window takes one.
        internal static Configuration Load(ModelID modelID, int itemMapVersion)
        {
            // The shipped files are loaded only while ConfigurationsByModelID is empty, so later
            // calls reuse them.
            if (FileHandler.ConfigurationsByModelID.Count == 0) FileHandler.LoadRequiredFiles();
            return FileHandler.ConfigurationsByModelID[modelID].ConfigurationsByItemMapVersion[itemMapVersion].Clone();
        }

        private static ControllerStandIn D4B(byte protocolVersion = 3, byte itemMapVersion = 1) =>
            new ControllerStandIn(protocolVersion) { ModelID = ModelID.eAppCodeModelIDJCD4B, ItemMapVersion = itemMapVersion };

        // The stand-in's key of one slot of an item, as the configuration numbers it.
        private static (teItemClass, ushort, ushort) Key(Configuration configuration, string itemID, int offset = 0)
        {
            // Item class and ID come from the configuration, and the offset picks the slot within
            // a multi-slot item such as a string or a per-channel list.
            var item = configuration.ItemsByID[itemID];
            return ((teItemClass)item.GetItemClass(), (ushort)configuration.GenerateItemID(item), (ushort)offset);
        }

        private static void Put(ControllerStandIn standIn, Configuration configuration, string itemID, params uint[] values)
        {
            // Value i goes into slot i, so six values fill offsets 0 to 5.
            for (int i = 0; i < values.Length; i++) standIn.Items[Key(configuration, itemID, i)] = values[i];
        }

        /// <summary>
        /// One slot per character holds its code, so Chars("DEPOT") gives five slots.
        /// </summary>
        private static uint[] Chars(string text) => text.Select(c => (uint)c).ToArray();

        /// <summary>
        /// Floats are stored as their IEEE 754 bit pattern in a uint slot.
        /// </summary>
        private static uint Bits(float value) => BitConverter.SingleToUInt32Bits(value);

        [Fact]
        public async Task ReadConfigurationFillsTheControllersValues()
        {
            var configuration = Load(ModelID.eAppCodeModelIDJCD4B, 1);
            using var standIn = D4B();
            Put(standIn, configuration, "apD4B_TANK1DeliveryStartVol", 2500);
            Put(standIn, configuration, "apD4B_TANK1Type", 3);
            Put(standIn, configuration, "spD4B_LocationName", Chars("DEPOT"));
            // The four float slots read back without trailing zeros, for example 10 and 20.5.
            Put(standIn, configuration, "apD4B_TANK1StickVol", Bits(10), Bits(20.5f), Bits(30), Bits(40));
            Put(standIn, configuration, "apD4B_TANKAinFunc", 2, 0, 5, 0, 0, 9);
            var controller = await ConnectAsync(standIn);

            await controller.ReadConfiguration(configuration);

            // Each ActualValue is a list with one string per slot, except that a string item
            // collapses its character slots into one entry.
            Assert.Equal(["2500"], configuration.ItemsByID["apD4B_TANK1DeliveryStartVol"].ActualValue);
            Assert.Equal(["3"], configuration.ItemsByID["apD4B_TANK1Type"].ActualValue);
            Assert.Equal(["DEPOT"], configuration.ItemsByID["spD4B_LocationName"].ActualValue);
            Assert.Equal(["10", "20.5", "30", "40"], configuration.ItemsByID["apD4B_TANK1StickVol"].ActualValue);
            Assert.Equal(["2", "0", "5", "0", "0", "9"], configuration.ItemsByID["apD4B_TANKAinFunc"].ActualValue);
        }

        [Fact]
        public async Task WriteConfigurationWritesWhatIsWritableAndReportsRefusals()
        {
            var configuration = Load(ModelID.eAppCodeModelIDJCD4B, 1);
            configuration.ItemsByID["apD4B_TANK1Type"].ActualValue[0] = "1"; // FLATHORZ drops the obround height
            configuration.ItemsByID["apD4B_TANK1ObroundHeight"].ActualValue[0] = "12.5";
            configuration.ItemsByID["apD4B_SerialNumber"].ActualValue[0] = "777"; // ReadOnlyPC
            configuration.ItemsByID["apD4B_TANK1Diameter"].ActualValue[0] = "96.5";
            configuration.ItemsByID["spD4B_LocationName"].ActualValue[0] = "DEPOT";
            configuration.ItemsByID["apD4B_TANKAinFunc"].ActualValue[1] = "2"; // LVLWF7 on channel 2 drops its 4 mA and 20 mA points
            configuration.ItemsByID["apD4B_TANK1DeliveryStartVol"].ActualValue[0] = "100";
            using var standIn = D4B();
            var refused = Key(configuration, "apD4B_TANK1DeliveryStartVol");
            standIn.RefusedItems[(refused.Item1, refused.Item2)] = "Out of range";
            var controller = await ConnectAsync(standIn);

            var errors = await controller.WriteConfiguration(configuration);

            Assert.Equal(["Tank 1 delivery start volume: Out of range"], errors);
            Assert.Equal(Bits(96.5f), standIn.Items[Key(configuration, "apD4B_TANK1Diameter")]);
            Assert.Equal(1u, standIn.Items[Key(configuration, "apD4B_TANK1Type")]);
            // A five-letter string is written as six slots, the last one a zero terminator.
            Assert.Equal(Chars("DEPOT").Append(0u), Enumerable.Range(0, 6).Select(i => standIn.Items[Key(configuration, "spD4B_LocationName", i)]));
            Assert.Equal(2u, standIn.Items[Key(configuration, "apD4B_TANKAinFunc", 1)]);
            // Obround height is skipped because tank type 1 drops it, the serial number is skipped
            // because it is read-only from the PC, and the refused item is not stored.
            Assert.False(standIn.Items.ContainsKey(Key(configuration, "apD4B_TANK1ObroundHeight")));
            Assert.False(standIn.Items.ContainsKey(Key(configuration, "apD4B_SerialNumber")));
            Assert.False(standIn.Items.ContainsKey(refused));
            // Only slot 1 of the 4 mA points is missing, because channel 2 was set to LVLWF7,
            // which drops it; the other five channels are written.
            Assert.Equal([true, false, true, true, true, true], Enumerable.Range(0, 6).Select(i => standIn.Items.ContainsKey(Key(configuration, "apD4B_INPUTAt4ma", i))));
        }

        [Fact]
        public async Task WriteConfigurationConvertsToTheControllersItemMapVersion()
        {
            // A map 1 configuration goes to a controller reporting item map 2, and values land
            // under the item IDs they have in map 2.
            var configuration = Load(ModelID.eAppCodeModelIDJCD4B, 1);
            configuration.ItemsByID["apD4B_TANK1Diameter"].ActualValue[0] = "96.5";
            var version2 = Load(ModelID.eAppCodeModelIDJCD4B, 2);
            using var standIn = D4B(itemMapVersion: 2);
            var controller = await ConnectAsync(standIn);

            Assert.Empty(await controller.WriteConfiguration(configuration));

            Assert.Equal(Bits(96.5f), standIn.Items[Key(version2, "apD4B_TANK1Diameter")]);
            // The write also sets BacklightTimeoutSec under its map 2 ID to 60, though the test
            // never sets that item.
            Assert.Equal(60u, standIn.Items[Key(version2, "apD4B_BacklightTimeoutSec")]);
            Assert.DoesNotContain(standIn.Items.Keys, key => key.ItemID == ushort.MaxValue);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(2)]
        public async Task WritePartialConfigurationWritesOnlyTheGivenItems(byte protocolVersion)
        {
            var configuration = Load(ModelID.eAppCodeModelIDJCD4B, 1);
            configuration.ItemsByID["spD4B_TANK1AliasString"].ActualValue[0] = "NORTH";
            configuration.ItemsByID["apD4B_TANK2TheftRateSP"].ActualValue[0] = "45";
            configuration.ItemsByID["apD4B_TANK1Diameter"].ActualValue[0] = "96.5";
            // Builds the group-and-item pairs for every root of the groups tree and keeps only the
            // entries of the two wanted items. TANK1Diameter is changed too but left out.
            var items = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot([root.Name]))
                .Where(itemByGroup => itemByGroup.Value.ID is "spD4B_TANK1AliasString" or "apD4B_TANK2TheftRateSP").ToList();
            using var standIn = D4B(protocolVersion);
            var controller = await ConnectAsync(standIn);

            Assert.Empty(await controller.WritePartialConfiguration(items, configuration));

            // The alias is sixteen slots: NORTH followed by eleven zeros.
            Assert.Equal(Chars("NORTH").Concat(new uint[11]), Enumerable.Range(0, 16).Select(i => standIn.Items[Key(configuration, "spD4B_TANK1AliasString", i)]));
            Assert.Equal(45u, standIn.Items[Key(configuration, "apD4B_TANK2TheftRateSP")]);
            // Sixteen alias slots plus one theft rate slot make 17, so nothing else was written,
            // including the changed diameter.
            Assert.Equal(17, standIn.Items.Count);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(2)]
        public async Task ReadItemValueReturnsTheControllersValue(byte protocolVersion)
        {
            var configuration = Load(ModelID.eAppCodeModelIDJCD4B, 1);
            using var standIn = D4B(protocolVersion);
            Put(standIn, configuration, "spD4B_TANK1AliasString", Chars("NORTH"));
            Put(standIn, configuration, "apD4B_TANK1StickVol", Bits(10), Bits(20.5f), Bits(30), Bits(40));
            var controller = await ConnectAsync(standIn);

            // ReadItemValue returns the slot texts in the same form as ActualValue after a full
            // read.
            Assert.Equal(["NORTH"], await controller.ReadItemValue(configuration.ItemsByID["spD4B_TANK1AliasString"], configuration));
            Assert.Equal(["10", "20.5", "30", "40"], await controller.ReadItemValue(configuration.ItemsByID["apD4B_TANK1StickVol"], configuration));
        }
    }
}
