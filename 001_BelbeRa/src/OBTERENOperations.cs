/*
 * Static helpers that read a controller's persistent items over an OBTERENConnection, list serial
 * ports and fill GlobalVariables.MulDepItems. The I/O work runs inside Serial.RunIO, which
 * receives the async body and a blocking flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO.Ports;
using USBSerial;
using Shared;

namespace BelbeRa
{

	public class OBTERENOperations
	{

		#region Public Methods


		/// <summary>
		/// Reads every persistent item whose address is not switched; the environment made here
		/// only supplies the item list, and the returned one comes from ReadEnvironmentFromOBTEREN.
		/// </summary>
		public static async Task<OBTERENItemEnvironment> ReadPersistentEnvironmentFromOBTEREN(OBTERENConnection conn, ProgressReporter progressReporter = null) {
			return await Serial.RunIO(async () => {
				OBTERENItemEnvironment env = new OBTERENItemEnvironment(conn.ItemDef);
				List<string> names = new List<string>();
				foreach (OBTERENItem item in env.ItemDef.GetAllItems())
					if (item.Persistent && !item.Switched)
						names.Add(item.Name);

				return await ReadEnvironmentFromOBTEREN(names, conn, progressReporter);
			}, false);
		}
        /// <summary>
        /// Produces 58 names: eight tank setpoints plus eVsTANK1StickVol1 through
        /// eVsTANK1StickVol50; tank runs only while below 2, so only tank 1 is covered.
        /// </summary>
        public static void multListsetup()
        {
            List<String> altSetpoints = new List<String>();
            altSetpoints.Add("eVsTANK1VolHighHighSP");
            altSetpoints.Add("eVsTANK1VolHighSP");
            altSetpoints.Add("eVsTANK1VolLowSP");
            altSetpoints.Add("eVsTANK1VolLowLowSP");
            altSetpoints.Add("eVsTANK2VolHighHighSP");
            altSetpoints.Add("eVsTANK2VolHighSP");
            altSetpoints.Add("eVsTANK2VolLowSP");
            altSetpoints.Add("eVsTANK2VolLowLowSP");
            String item = "eVsTANK*StickVol.";

            for (int tank = 1; tank < 2; tank++)
            {
                for (int size = 1; size <= 50; size++)
                {
                    String newItem = item.Replace("*", tank.ToString());
                    newItem = newItem.Replace(".", size.ToString());
                    altSetpoints.Add(newItem);
                }
            }
            GlobalVariables.MulDepItems = altSetpoints;
        }
        #endregion
        #region private

        /// <summary>
        /// Adds items as GetItems streams them, so the result holds whatever the connection yields
        /// for the given names.
        /// </summary>
        private static async Task<OBTERENItemEnvironment> ReadEnvironmentFromOBTEREN(IEnumerable<string> names, OBTERENConnection conn, ProgressReporter progressReporter = null) {
			OBTERENItemEnvironment env = new OBTERENItemEnvironment(conn.ItemDef);
			await foreach(OBTERENItem item in conn.GetItems(names, progressReporter)) {
				env.PutItem(item);
			}
			return env;
		}

		/// <summary>
		/// The port enumeration runs on the thread pool inside Serial.RunIO.
		/// </summary>
		public static async Task<List<SerialPort>> GetSerialPortsAsync(bool isBlocking = false){
			return await Serial.RunIO(async () => { 
				return await Task.Run(() => Serial.GetOBTERENSerialPorts());
			}, isBlocking);
		}

		#endregion

		/// <summary>
		/// No-op callback for callers that must pass one.
		/// </summary>
		public static ProgressReportCallback NullProgressCallback = (int soFar, int Total) => { };

		public OBTERENOperations()
		{
		}
	}
}
