using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared;

namespace BelbeRa
{
    /// <summary>
    /// A link to one controller: its definition, chosen by the firmware version it reports, and
    /// item reads over Modbus ASCII.
    /// </summary>
    public class OBTERENConnection
    {
        /// <summary>
        /// The holding register with the firmware version, as the integer the definition files are
        /// named by (111 for d4adef111A).
        /// </summary>
        public const int FirmwareVersionRegister = 40001;

        private ModbusAscii modbus;

        public OBTERENItemDef ItemDef { get; private set; }

        public OBTERENConnection(ModbusAscii modbus)
        {
            this.modbus = modbus;
        }

        /// <summary>
        /// Reads the firmware version and takes its definition; GetItemDef throws for a version
        /// without one.
        /// </summary>
        public async Task InitializeAsync()
        {
            ItemDef = OBTERENItemDef.GetItemDef(await modbus.ReadRegister(FirmwareVersionRegister));
        }

        /// <summary>
        /// Reads each named item from its coils or registers into a copy of its definition. The
        /// caller runs this inside Serial.RunIO.
        /// </summary>
        public async IAsyncEnumerable<OBTERENItem> GetItems(IEnumerable<string> names, ProgressReporter progressReporter = null)
        {
            List<string> nameList = names.ToList();
            for (int n = 0; n < nameList.Count; n++)
            {
                OBTERENItem item = ItemDef.GetNewItem(nameList[n]);
                int words = item.WordsPerValue;
                List<int> addrs = Enumerable.Range(item.MBAddress, item.ValueCount * words).ToList();
                List<ushort> read = new List<ushort>();
                await foreach (var kv in modbus.PollReadAny(addrs))
                {
                    read.Add(kv.Value);
                }
                // Values come in address order.
                for (int i = 0; i < read.Count / words; i++)
                {
                    item.SetWords(i, read.GetRange(i * words, words).ToArray());
                }
                progressReporter?.Report("Reading " + item.Name, progressReporter.Total * (n + 1) / nameList.Count);
                yield return item;
            }
        }

        public void Close()
        {
            modbus.Close();
        }
    }
}
