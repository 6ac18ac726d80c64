using System.IO.Ports;
using System.Threading.Tasks;
using DeviceStandIn;
using DravaZa.Controllers;
using DravaZa.Controllers.Connections;
using Xunit;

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
    }
}
