using System.IO.Ports;
using System.Threading.Tasks;
using DeviceStandIn;
using DravaZa.Controllers.Connections;
using PreferredCommunicationProtocol;
using Xunit;

namespace DravaZa.Tests
{
    public class ConnectionTests
    {
        [Theory]
        [InlineData(3)]
        [InlineData(2)]
        public async Task ReconnectIdentifiesTheController(byte protocolVersion)
        {
            using var standIn = new ControllerStandIn(protocolVersion)
            {
                ModelID = ModelID.eAppCodeModelIDJCD4B,
                ItemMapVersion = 2,
                RunningBinaryType = teBinaryTypes.eBinaryTypeBootloader
            };
            var connection = new Connection();

            await connection.ReconnectAsync(new SerialPort(standIn.PortName, 9600));

            Assert.True(connection.IsValid);
            Assert.Equal(ModelID.eAppCodeModelIDJCD4B, connection.FirmwareModelID);
            Assert.Equal(2, connection.ItemMapVersion);
            Assert.Equal(protocolVersion, connection.ProtocolVersion);
            Assert.Equal(teBinaryTypes.eBinaryTypeBootloader, connection.RunningBinaryType);
        }

        [Fact]
        public async Task ReconnectWithNothingAnsweringIsNotValid()
        {
            using var silent = new PseudoTerminal();
            var connection = new Connection();

            // Reconnecting with no reply returns normally and only leaves IsValid false.
            await connection.ReconnectAsync(new SerialPort(silent.SlavePath, 9600));

            Assert.False(connection.IsValid);
        }
    }
}
