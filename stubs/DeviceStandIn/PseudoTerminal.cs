// Stands in for the USB serial link of a device (not the real thing): a pseudo-terminal pair
// made through libc, whose slave path a SerialPort opens and whose master a stand-in serves.
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace DeviceStandIn;

public sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 2, O_NOCTTY = 0x100, TCSANOW = 0;

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int action, byte[] termios);

    private readonly int _slave;

    /// <summary>Path of the slave side, e.g. /dev/pts/3; the project's code opens it as its port.</summary>
    public string SlavePath { get; }

    /// <summary>The master side: what the device reads and writes.</summary>
    public Stream Master { get; }

    public PseudoTerminal()
    {
        int master = posix_openpt(O_RDWR | O_NOCTTY);
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            throw new IOException($"posix_openpt failed (errno {Marshal.GetLastWin32Error()})");
        SlavePath = Marshal.PtrToStringAnsi(ptsname(master))!;

        // The slave stays open here, so the master reads no hang-up (EIO) while the project's
        // code closes its own port between exchanges.
        _slave = open(SlavePath, O_RDWR | O_NOCTTY);
        var termios = new byte[256];
        if (_slave < 0 || tcgetattr(_slave, termios) != 0)
            throw new IOException($"opening {SlavePath} failed (errno {Marshal.GetLastWin32Error()})");
        cfmakeraw(termios);
        tcsetattr(_slave, TCSANOW, termios);

        Master = new FileStream(new SafeFileHandle(master, true), FileAccess.ReadWrite, 0);
    }

    public void Dispose()
    {
        // Closing the last slave makes a pending master read end with an IOException.
        close(_slave);
        Master.Dispose();
    }
}
