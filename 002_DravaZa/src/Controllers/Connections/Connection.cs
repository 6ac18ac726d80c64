/*
 * Lists the serial ports, then sends an ID request on each port until one answers with an ID
 * response. It keeps that port together with the protocol version, model, item map version and
 * running binary type from the reply. All port work runs inside Serial.RunIO, and each exchange
 * through SendReceive allows 1000 ms. CreateAsync shows the required order: ports first, then
 * identification. ReconnectAsync can be called again later, with or without a specific port.
 */
using PreferredCommunicationProtocol;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using USBSerial;
using V2 = PreferredCommunicationProtocol.PrefComStructuresV2;
using V3 = PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Controllers.Connections
{
    /// <summary>
    /// The serial link to one controller: the port it answered on and what its ID packet reported.
    /// </summary>
    public class Connection
    {
        #region Properties

        public bool IsValid { get; private set; }
        public SerialPort Port { get; private set; }
        public byte ProtocolVersion { get; private set; }
        public ModelID FirmwareModelID { get; private set; }
        public int ItemMapVersion { get; private set; }
        public PacketBase DeviceIDPacket { get; private set; }
        public teBinaryTypes RunningBinaryType { get; private set; }

        #endregion Properties

        private List<SerialPort> _ports = new List<SerialPort>();

        #region Methods

        /// <summary>
        /// Finds the ports and identifies the controller; with none answering the connection is
        /// returned not valid.
        /// </summary>
        public static async Task<Connection> CreateAsync()
        {
            var connection = new Connection();
            await connection.ReconnectToPortsAsync();
            await connection.ReconnectAsync();
            return connection;
        }

        /// <summary>
        /// Replaces the cached port list. GetSerialPorts runs on a thread-pool thread through
        /// Task.Run.
        /// </summary>
        public async Task ReconnectToPortsAsync(bool isBlocking = false)
        {
            _ports = await Serial.RunIO(async () => await Task.Run(() => Serial.GetSerialPorts()), isBlocking);
        }

        /// <summary>
        /// Identifies the controller on the given port, else on each found port in turn.
        /// </summary>
        public async Task ReconnectAsync(SerialPort port = null, bool isBlocking = false)
        {
            await Serial.RunIO(async () =>
            {
                // Only IsValid and Port are cleared here. If no port answers, the ID properties
                // keep the values from the last successful identification.
                IsValid = false;
                Port = null;
                // A given port is tried alone, with no fallback to the cached list. Otherwise
                // every cached port is tried in order.
                foreach (var candidate in port != null ? new List<SerialPort> { port } : _ports)
                {
                    try
                    {
                        var request = new V3.tsPrefComPacket
                        {
                            PacketType = tePrefComPacketTypes.ePrefComIDRequestPacket,
                            ProtocolVersion = V3.PREFCOM_PROTOCOL_VERSION
                        };
                        // The CRC is taken over the first 62 serialized bytes while CRC still
                        // holds its default. ToByteArray then runs again in the send call, so the
                        // transmitted bytes carry the computed CRC.
                        request.CRC = CRC16.CRCrev16(request.ToByteArray().Take(62).ToArray());
                        var response = V3.tsPrefComPacket.CreateFromByteArray(await candidate.SendReceive(request.ToByteArray()));
                        // A reply of any other packet type counts as no controller, and the loop
                        // moves on to the next port.
                        if (response.PacketType != tePrefComPacketTypes.ePrefComIDResponsePacket)
                        {
                            continue;
                        }

                        // The reply's version byte says which ID packet layout follows.
                        tsPrefComIDPacketBaseV2thru_ idPacket;
                        if (response.ProtocolVersion == 2)
                        {
                            idPacket = V2.tsPrefComIDPacket.CreateFromByteArray(response.Data);
                        }
                        else if (response.ProtocolVersion == 3)
                        {
                            idPacket = V3.tsPrefComIDPacket.CreateFromByteArray(response.Data);
                        }
                        else
                        {
                            // Protocol versions other than 2 and 3 are treated like a port with no
                            // controller.
                            continue;
                        }

                        // Both ID layouts share the tsPrefComIDPacketBaseV2thru_ members copied
                        // below.
                        DeviceIDPacket = idPacket;
                        ProtocolVersion = response.ProtocolVersion;
                        FirmwareModelID = idPacket.AppModelID;
                        ItemMapVersion = idPacket.AppModelItemMapVersion;
                        RunningBinaryType = idPacket.RunningBinaryType;
                        Port = candidate;
                        IsValid = true;
                        // The first port that answers wins, and the ports after it are not tried.
                        break;
                    }
                    catch (Exception)
                    {
                        // No controller answered on this port.
                    }
                }
            }, isBlocking);
        }

        #endregion Methods
    }

    public static class ConnectionPortExtensions
    {
        /// <summary>
        /// Timeout in milliseconds for a single exchange, passed to Serial.SendReceive.
        /// </summary>
        private const int _millisecondsTimeout = 1000;

        /// <summary>
        /// One exchange with the controller; callers already hold the IO gate.
        /// </summary>
        public static async Task<byte[]> SendReceive(this SerialPort port, byte[] packetData)
        {
            return await Serial.SendReceive(port, packetData, _millisecondsTimeout);
        }
    }
}
