// Stands in for an OBTEREN controller (not the real thing): answers Modbus ASCII frames for
// device address 1 on a pseudo-terminal, from a register table and a coil table.
using System.Text;

namespace DeviceStandIn;

public sealed class OBTERENStandIn : IDisposable
{
    private const byte DeviceAddress = 1;
    private readonly PseudoTerminal _terminal = new();

    /// <summary>The port the project's code opens: <c>new SerialPort(PortName, 9600)</c>.</summary>
    public string PortName => _terminal.SlavePath;

    /// <summary>Holding registers by 0-based address: register 40001+n is key n.</summary>
    public Dictionary<ushort, ushort> Registers { get; } = new();

    /// <summary>Coils by 0-based address: coil c is key c-1.</summary>
    public Dictionary<ushort, bool> Coils { get; } = new();

    public OBTERENStandIn()
    {
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose() => _terminal.Dispose();

    // Collects one ':' ... CR LF frame at a time and writes each reply in one write.
    private void Serve()
    {
        var frame = new List<byte>();
        var buffer = new byte[256];
        try
        {
            int count;
            while ((count = _terminal.Master.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] == ':')
                        frame.Clear();
                    frame.Add(buffer[i]);
                    if (buffer[i] != '\n')
                        continue;
                    byte[]? reply = Answer(Encoding.ASCII.GetString(frame.ToArray()));
                    if (reply != null)
                        _terminal.Master.Write(reply, 0, reply.Length);
                    frame.Clear();
                }
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
            // The terminal was closed.
        }
    }

    // Returns the ASCII reply to one frame, or null for a frame not meant for this device.
    private byte[]? Answer(string text)
    {
        byte[] request;
        try
        {
            request = Convert.FromHexString(text.TrimEnd('\r', '\n')[1..]);
        }
        catch (FormatException)
        {
            return null;
        }
        // Address, function, two 16-bit words, LRC; a good LRC makes the byte sum 0.
        if (request.Length != 7 || request[0] != DeviceAddress || request.Sum(b => b) % 256 != 0)
            return null;

        byte function = request[1];
        ushort address = (ushort)(request[2] << 8 | request[3]);
        ushort word = (ushort)(request[4] << 8 | request[5]);
        byte[]? data = Data(function, address, word, request[2..6]);
        byte[] reply = data == null
            ? [DeviceAddress, (byte)(function | 0x80), (byte)(function is 0x01 or 0x03 or 0x05 or 0x06 ? 0x02 : 0x01)]
            : [DeviceAddress, function, .. data];
        byte lrc = (byte)-reply.Sum(b => b);
        return Encoding.ASCII.GetBytes(":" + Convert.ToHexString([.. reply, lrc]) + "\r\n");
    }

    // The reply's data from the tables (writes update them); null when an address is not held.
    private byte[]? Data(byte function, ushort address, ushort word, byte[] echo)
    {
        switch (function)
        {
            case 0x03:
                var registers = new List<byte> { (byte)(2 * word) };
                for (int a = address; a < address + word; a++)
                {
                    if (!Registers.TryGetValue((ushort)a, out ushort value))
                        return null;
                    registers.Add((byte)(value >> 8));
                    registers.Add((byte)value);
                }
                return registers.ToArray();
            case 0x01:
                var bits = new byte[1 + (word + 7) / 8];
                bits[0] = (byte)(bits.Length - 1);
                for (int i = 0; i < word; i++)
                {
                    if (!Coils.TryGetValue((ushort)(address + i), out bool on))
                        return null;
                    if (on)
                        bits[1 + i / 8] |= (byte)(1 << (i % 8));
                }
                return bits;
            case 0x06 when Registers.ContainsKey(address):
                Registers[address] = word;
                return echo;
            case 0x05 when Coils.ContainsKey(address):
                Coils[address] = word == 0xFF00;
                return echo;
            default:
                return null;
        }
    }
}
