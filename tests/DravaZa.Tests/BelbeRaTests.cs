/*
 * Exercises the BelbeRa layer: the shipped OBTEREN item definition, decimal-point conversion in
 * signed and unsigned items, Modbus ASCII reads and writes, reading a controller's persistent
 * environment, and loading a settings CSV. The device tests seed an OBTERENStandIn's Registers and
 * Coils and then talk to it through a SerialPort opened on its PortName. Each expected value can
 * therefore be traced from a register index through ModbusAscii and OBTERENConnection to a raw
 * number or text. Temporary files hold the CSV text and are deleted once read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using BelbeRa;
using DeviceStandIn;
using Xunit;

namespace DravaZa.Tests
{
    public class BelbeRaTests
    {
        [Fact]
        public void ShippedDefinitionLoads()
        {
            // Version 111 is one of the available definitions, and its release name writes the
            // version in dotted form, so 111 becomes 1.11.
            Assert.Contains(OBTERENItemDef.AvailableDefs, d => d.Version == 111);
            var def = OBTERENItemDef.GetItemDef(111);
            Assert.Equal("1.11", def.ReleaseName);
            Assert.IsType<OBTERENItemUINT32>(def.GetItem("eVdTANK1VolumeAtFullDepth"));
            Assert.False(def.GetItem("eVvdTANK1Level").Persistent);

            // An unknown name fails with ItemNotFoundException, which carries the dictionary's
            // KeyNotFoundException as its inner exception.
            var missing = Assert.Throws<ItemNotFoundException>(() => def.GetNewItem("eVsNone"));
            Assert.IsType<KeyNotFoundException>(missing.InnerException);
            // There is no definition for 120, and the plain Exception names the missing version in
            // the same dotted form.
            Assert.Contains("version 1.20", Assert.Throws<Exception>(() => OBTERENItemDef.GetItemDef(120)).Message);
        }

        [Fact]
        public void SINT16DecimalPointConvertsTextAndRaw()
        {
            // Two decimal places: text is scaled by 100 into the raw value, and raw values are
            // divided by 100 when shown.
            var item = new OBTERENItemSINT16(0, 3, short.MinValue, short.MaxValue, (sbyte)2);
            // 1.5 scaled by 100 is stored as raw 150 in slot 0.
            item.SetStringValue(0, "1.5");
            Assert.Equal(150, item.GetRawValue(0));
            // Raw 5 shown with two places is 0.05.
            item.SetRawValue(1, 5);
            Assert.Equal("0.05", item.GetStringValue(1));
            // -12.3 becomes raw -1230, and reading it back pads the text to the full two places,
            // -12.30.
            item.SetStringValue(2, "-12.3");
            Assert.Equal(-1230, item.GetRawValue(2));
            Assert.Equal("-12.30", item.GetStringValue(2));
        }

        [Fact]
        public void UINT32NegativeTextFailsOnEveryRead()
        {
            // An unsigned item with one decimal place and a range of 0 to uint.MaxValue.
            var item = new OBTERENItemUINT32(5, 1, 0, uint.MaxValue, (sbyte)1);
            // Setting the text does not check it, so the negative value only fails once it is
            // parsed.
            item.SetStringValue(0, "-1");
            // ForceParse reports the failure as OBTERENItemException, while GetStringValue throws
            // OverflowException, so the bad text fails on each read rather than once.
            Assert.Throws<OBTERENItemException>(item.ForceParse);
            Assert.Throws<OverflowException>(() => item.GetStringValue(0));
        }

        [Fact]
        public async Task ModbusAsciiReadsAndWritesTheStandIn()
        {
            using var standIn = new OBTERENStandIn();
            standIn.Registers[4] = 1234;
            standIn.Coils[2] = true;
            var modbus = new ModbusAscii(new SerialPort(standIn.PortName, 9600));

            // Holding registers use 4xxxx numbering from 40001, so 40005 reads Registers[4].
            Assert.Equal(1234, await modbus.ReadRegister(40005));
            // Coils are numbered from 1, so coil 3 is Coils[2], and a set coil reads back as 1.
            Assert.Equal(new ushort[] { 1 }, await modbus.ReadCoils(3, 1));
            // SetRegister returns 1 here, and the new value lands in Registers[4].
            Assert.Equal(1, await modbus.SetRegister(40005, 4321));
            Assert.Equal(4321, standIn.Registers[4]);
            // Register 41100 is index 1099. It starts at zero so that the 77 afterwards proves the
            // write reached it.
            standIn.Registers[1099] = 0;
            Assert.Equal(1, await modbus.SetRegister(41100, 77));
            Assert.Equal(77, standIn.Registers[1099]);
            // A read of coil 20 surfaces as ModBusException instead of a value.
            await Assert.ThrowsAsync<ModBusException>(() => modbus.ReadCoils(20, 1));

            // Registers 19 to 26 hold 100 to 107, and a block read of eight from 40020 returns
            // them in order.
            for (int i = 0; i < 8; i++) standIn.Registers[(ushort)(19 + i)] = (ushort)(100 + i);
            Assert.Equal(new ushort[] { 100, 101, 102, 103, 104, 105, 106, 107 }, await modbus.ReadRegisters(40020, 8));
        }

        [Fact]
        public async Task ReadPersistentEnvironmentReadsTheController()
        {
            using var standIn = new OBTERENStandIn();
            // InitializeAsync takes the definition version from Registers[0], and 111 selects the
            // shipped definition; setting 120 further down makes it fail.
            standIn.Registers[0] = 111;
            // As the checks below pair them, Coils[0] is the print alarm and Registers[1] the
            // first analog input function. Registers[2] is the diameter, Registers[3] and [4]
            // together the full-depth volume, and Registers[5] the tank type.
            standIn.Coils[0] = true;
            standIn.Registers[1] = 7;
            // unchecked stores -1250 as its 16-bit two's complement, which the signed item reads
            // back as -1250 and shows with two places as -12.50.
            standIn.Registers[2] = unchecked((ushort)-1250);
            // The two registers make one 32-bit value with Registers[3] as the high word: 0x0001
            // and 0x86A1 give 0x000186A1, which is 100001, shown with one decimal place as
            // 10000.1.
            standIn.Registers[3] = 0x0001;
            standIn.Registers[4] = 0x86A1;
            standIn.Registers[5] = 1;
            var conn = new OBTERENConnection(new ModbusAscii(new SerialPort(standIn.PortName, 9600)));
            await conn.InitializeAsync();

            var env = await OBTERENOperations.ReadPersistentEnvironmentFromOBTEREN(conn, null);
            Assert.Equal("1", env.GetItem("eVsTANKPrintAlarm").GetStringValue(0));
            Assert.Equal(7, env.GetItem("eVsTANKAin1Func").GetInt16Val(0));
            Assert.Equal("-12.50", env.GetItem("eVdTANK1Diameter").GetStringValue(0));
            Assert.Equal("10000.1", env.GetItem("eVdTANK1VolumeAtFullDepth").GetStringValue(0));
            Assert.Equal(1, env.GetItem("eVsTANK1Type").GetInt16Val(0));
            // The read fills a separate item set, and the connection's own definition keeps its
            // diameter at 0.
            Assert.Equal(0, conn.ItemDef.GetItem("eVdTANK1Diameter").GetInt16Val(0));

            // With Registers[0] changed to 120, a new connection's InitializeAsync fails with the
            // version in its message, as GetItemDef(120) does.
            standIn.Registers[0] = 120;
            var unsupported = new OBTERENConnection(new ModbusAscii(new SerialPort(standIn.PortName, 9600)));
            Assert.Contains("version 1.20", (await Assert.ThrowsAsync<Exception>(unsupported.InitializeAsync)).Message);
        }

        [Fact]
        public void ReadCsvReadsASettingsFile()
        {
            var path = Path.GetTempFileName();
            // The first two lines carry the definition version and a description, and the rest are
            // name,value pairs written as display text.
            File.WriteAllLines(path, new[] { "Version,111", "Description,Site 4", "eVdTANK1Diameter,-1.5",
                "eVdTANK1VolumeAtFullDepth,250.5", "eVsTANK1Type,Rectangular" });

            var env = OBTERENCsv.ReadCsv(path, out int version, out string description);
            // The file is deleted before the checks, so a failing check does not leave it behind.
            File.Delete(path);
            Assert.Equal(111, version);
            Assert.Equal("Site 4", description);
            // -1.5 with two decimal places is raw -150, and 250.5 with one decimal place is 2505.
            Assert.Equal(-150, env.GetItem("eVdTANK1Diameter").GetInt16Val(0));
            Assert.Equal(2505u, env.GetItem("eVdTANK1VolumeAtFullDepth").GetUInt32Val(0));
            // A named value is turned into its number, so Rectangular becomes 2.
            Assert.Equal(2, env.GetItem("eVsTANK1Type").GetInt16Val(0));
            // An item the file does not mention stays at 0.
            Assert.Equal(0, env.GetItem("eVsTANKAin1Func").GetInt16Val(0));
        }
    }
}
