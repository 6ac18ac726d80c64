using System.IO.Ports;
using System.Management;
using LinqExtensions;
using Extensions;

namespace USBSerial;

/// <summary>
/// A simple library for communicating with instruments using serial protocol over USB
/// </summary>
public static class Serial
{
    private const string _descriptionToMatch = "Preferred Instruments COM Port";
    private const string _descriptionAltToMatch = "PI USB to Serial";
    private const string _OBTERENDescriptionToMatch = "USB Serial Port";
    private const int _baudRate = 9600;

    /// <summary>
    /// Shared gate for callers that coordinate at instrument level; it is separate from the IO
    /// semaphore used by RunIO.
    /// </summary>
    public static SerialMutex ConnectionMutex { get; private set; } = new SerialMutex();

    /// <summary>
    /// Capacity of one, so at most one RunIO action runs at a time across the whole process,
    /// including actions run from device events.
    /// </summary>
    private static readonly SemaphoreSlim _IOSemaphore = new(1, 1);
    /// <summary>
    /// Serializes device change events so a second kernel event waits until the handlers of the
    /// first have finished.
    /// </summary>
    private static readonly SemaphoreSlim _eventProcessingSemaphore = new(1, 1);

    /// <summary>
    /// <para>
    /// Asynchronously executes an async operation that requires with a non-null return value, ensuring that only one
    /// operation is executed at a time. This method is useful for scenarios where concurrent execution of IO
    /// operations must be restricted to a single execution context.
    /// </para>
    /// <para>
    /// Non-blocking calls will throw an <see cref="SemaphoreAcquisitionException"/> if another request is being processed at the time.
    /// <br>
    /// Blocking calls will stack (waiting until the semaphore becomes available, perform their request, then block the subsequent 
    /// request from processing for another round).
    /// </br>
    /// </para>
    /// </summary>
    /// <typeparam name="T">
    /// The type of the return value produced by the specified action.
    /// </typeparam>
    /// <param name="action">
    /// A function returning a Task<T> representing the asynchronous operation to be executed. 
    /// It must have a non-null awaited Return value. Valid methods include any methods in the USBSerial library or methods containing any USBSerial library methods.
    /// <br></br>
    /// Non-blocking calls can be used with non-serial methods in USBSerial to run functions like the BusyMessage methods.
    /// <br/> Only one serial read/write operation will be performed at a time. Serial read/writes include complex sequences on serial ports.
    /// <br/> All serial <i>actions</i> performed in a script, as a result of USB events, and even as part of complex sequences.
    /// </param>
    /// <param name="isBlocking">
    /// Indicates whether the execution of this method should block until the semaphore is available. 
    /// If set to false, the operation will not wait and an exception will be thrown if a request is processing.
    /// </param>
    /// <returns>
    /// A Task representing the result of the asynchronous operation, containing the outcome of the provided action.
    /// </returns>
    /// <exception cref="SemaphoreAcquisitionException">
    /// Thrown if the semaphore could not be acquired and the request is non-blocking.
    /// </exception>
    public static async Task<T> RunIO<T>(Func<Task<T>> action, bool isBlocking = false)
    { 

        if (isBlocking)
        {
            await _IOSemaphore.WaitAsync();
        }
        else
        {
            // Wait(0) returns at once, so a non-blocking caller fails immediately instead of
            // queuing behind the running exchange.
            if (!_IOSemaphore.Wait(0))
            {
                throw new SemaphoreAcquisitionException("Could not acquire semaphore");
            }
        }

        try
        {
            return await ExecuteActionsAsync(action);
        }
        finally
        {
            // Released in finally so a throwing action cannot leave the semaphore held and lock
            // out every later call.
            _IOSemaphore.Release();
        }


    }

    /// <summary>
    /// <para>
    /// Asynchronously executes an async operation that requires no return value, ensuring that only one request is executed at a time. This method
    /// is useful for scenarios where concurrent execution of IO
    /// operations must be restricted to a single execution context.
    /// </para>
    /// <para>
    /// Non-blocking calls will throw an <see cref="SemaphoreAcquisitionException"/> if another request is being processed at the time.
    /// <br>
    /// Blocking calls will stack (waiting until the semaphore becomes available, perform their request, then block the subsequent 
    /// request from processing for another round).
    /// </br>
    /// </para>
    /// </summary>
    /// <param name="action">
    /// A function returning a Task representing the asynchronous operation to be executed. It will have no return value.
    /// It can be any task, including methods in the USBSerial and non-USBSerial libraries.
    /// <br/> Only one serial read/write operation will be performed at a time. Serial read/writes include complex sequences on serial ports.
    /// <br/> All serial <i>actions</i> performed in a script, as a result of USB events, and even as part of complex sequences.
    /// </param>
    /// <param name="isBlocking">
    /// Indicates whether the execution of this method should block until the semaphore is available. 
    /// If set to false, the operation will not wait and an exception will be thrown if a request is processing.
    /// </param>
    /// <returns>
    /// A Task representing the result of the asynchronous operation.
    /// </returns>
    /// <exception cref="SemaphoreAcquisitionException">
    /// Thrown if the semaphore could not be acquired and the request is non-blocking.
    /// </exception>
    public static async Task RunIO(Func<Task> action, bool isBlocking = false)
    { 

        if (isBlocking)
        {
            await _IOSemaphore.WaitAsync();
        }
        else
        {
            // Wait(0) returns at once, so a non-blocking caller fails immediately instead of
            // queuing behind the running exchange.
            if (!_IOSemaphore.Wait(0))
            {
                throw new SemaphoreAcquisitionException("Could not acquire semaphore");
            }
        }

        try
        {
            await ExecuteActionsAsync(action);

        }
        finally
        {
            // Released in finally so a throwing action cannot leave the semaphore held and lock
            // out every later call.
            _IOSemaphore.Release();
        }
    }


    private static async Task<T> ExecuteActionsAsync<T>(Func<Task<T>> action)
    {
        return await ExecuteInternalAsync(action);
    }

    private static async Task ExecuteActionsAsync(Func<Task> action)
    {
        // Wraps the void action in a dummy bool result so both overloads share one execution path.
        await ExecuteInternalAsync(async () =>
        {
            await action();
            return true;
        });
    }

    private static async Task<T> ExecuteInternalAsync<T>(Func<Task<T>> action)
    {
        // Every action is awaited, async lambda or not, so the calling thread is not blocked and
        // errors arrive unwrapped.
        return await action();
    }

    private static bool IsPortValid(SerialPort? port)
    {
        return port != null;
    }

    /// <summary>
    /// Find all serial ports with a given instrument USB driver description
    /// </summary>
    /// <returns>List of serial ports with a specific USB driver description</returns>
    public static List<SerialPort> GetSerialPorts()
    {
        var ports = new List<SerialPort>();

        // The scope points at the local machine's cimv2 namespace, where Win32_SerialPort and
        // Win32_PnPEntity live.
        var machineName = Environment.MachineName;
        // Query WMI using machine Name and CIM_V2 Namespace
        ManagementScope theScope = new ManagementScope("\\\\" + machineName + "\\root\\cimv2");
        // Specify the Win32_SerialPort class to query.
        ObjectQuery thequery = new ObjectQuery("Select * from Win32_SerialPort");
        // Initialize an object searcher with the query and the scope
        EnumerationOptions options = new EnumerationOptions
        {
            Timeout = new TimeSpan(0, 0, 1),
            ReturnImmediately = false,
        };

        using ManagementObjectSearcher theSearcher = new ManagementObjectSearcher(theScope, thequery, options);

        // Get the objects that match the query condition
        using ManagementObjectCollection theReturnCollection = theSearcher.Get();

        foreach (ManagementObject result in theReturnCollection)
        {
            try
            {
                // A missing Description becomes an empty string, so it matches neither constant
                // and the entry is skipped.
                string foundDescription = result["Description"]?.ToString() ?? string.Empty;

                // Either driver description counts as an instrument; both branches build the same
                // port, and neither opens it.
                if (foundDescription == _descriptionToMatch)
                {

                    string port = result["DeviceID"].ToString() ?? string.Empty;

                    // Only the name and baud rate are set; the port stays closed until a send
                    // method opens it.
                    SerialPort serial = new SerialPort(port, _baudRate);
                    ports.Add(serial);
                }
                else if (foundDescription == _descriptionAltToMatch)
                {
                    string port = result["DeviceID"].ToString() ?? string.Empty;

                    SerialPort serial = new SerialPort(port, _baudRate);
                    ports.Add(serial);
                }
            }
            catch (Exception)
            {
            }

        }

        return ports;
    }

    /// <summary>
    /// Find all serial ports with a given instrument USB driver description
    /// </summary>
    /// <returns>List of serial ports with a specific USB driver description</returns>
    public static List<SerialPort> GetOBTERENSerialPorts()
    {
        var ports = new List<SerialPort>();

        var machineName = Environment.MachineName;
        // Query WMI using machine Name and CIM_V2 Namespace
        ManagementScope theScope = new ManagementScope("\\\\" + machineName + "\\root\\cimv2");
        // Specify the Win32_PnPEntity class to query.
        ObjectQuery thequery = new ObjectQuery("Select * from Win32_PnPEntity");
        // Initialize an object searcher with the query and the scope
        EnumerationOptions options = new EnumerationOptions
        {
            Timeout = new TimeSpan(0, 0, 1),
            ReturnImmediately = false,
        };

        using ManagementObjectSearcher theSearcher = new ManagementObjectSearcher(theScope, thequery, options);

        // Get the objects that match the query condition
        using ManagementObjectCollection theReturnCollection = theSearcher.Get();

        foreach (ManagementObject result in theReturnCollection)
        {
            try
            {
                string foundDescription = result["Description"]?.ToString() ?? string.Empty;

                // The description is a generic one, so any device reporting it is treated as a OBTEREN
                // port.
                if (foundDescription == _OBTERENDescriptionToMatch)
                {
                    // Takes the text inside the last parentheses of the caption, e.g. "USB Serial
                    // Port (COM5)" gives "COM5".
                    string strippedCOM = (result["Caption"].ToString() ?? string.Empty).Split("(").Last().Split(")").First();

                    SerialPort serial = new SerialPort(strippedCOM, _baudRate);
                    ports.Add(serial);
                }
            }
            catch (Exception)
            {
            }

        }

        return ports;
    }

    /// <summary>
    /// Send a command to a serial port
    /// </summary>
    /// <param name="port">Serial port on which to perform the write command</param>
    /// <param name="packetData">Data to write to serial port, packaged in a command format</param>
    /// <param name="millisecondsTimeout">How long to wait before timing out</param>
    /// <returns>Response packet from device</returns>
    public static async Task<byte[]> SendReceive(SerialPort port, byte[] packetData, int millisecondsTimeout = 1000)
    {
        // The reply is read until at least 64 bytes have arrived in total, so this path assumes a
        // fixed 64-byte reply.
        byte[] readBuffer = new byte[64];

        List<byte> completeBuffer = new();

        int totalBytesRead = 0;


        await Task.Run(() =>
        {
            try
            {
                if (!IsPortValid(port))
                {
                    throw new Exception("Port is invalid");
                }

                // A reply that has not come within the timeout (1000 ms by default) raises
                // TimeoutException.
                port.WriteTimeout = millisecondsTimeout;
                port.ReadTimeout = millisecondsTimeout;

                port.OpenWhenReady();

                port.Write(packetData, 0, packetData.Length);

                // Read may return fewer bytes than asked for, so reads repeat and append until the
                // total reaches the buffer size.
                do
                {
                    int bytesRead = port.Read(readBuffer, 0, readBuffer.Length);
                    totalBytesRead += bytesRead;

                    completeBuffer.AddRange(readBuffer.Take(bytesRead));
                } while (totalBytesRead < readBuffer.Length);
            }
            catch (TimeoutException)
            {
                // Timeouts are rethrown as a plain Exception, so callers cannot catch
                // TimeoutException from this method.
                throw new Exception("The operation timed out.");
            }
            finally
            {
                // The port is closed after every exchange, so each call opens it afresh and never
                // leaves it held open.
                if (port.IsOpen)
                {
                    port.Close();
                }
            }
        });

        return completeBuffer.ToArray();
    }

    /// <summary>
    /// Send a command to a OBTEREN model serial port
    /// </summary>
    /// <param name="port">Serial port on which to perform the write command</param>
    /// <param name="packetData">Data to write to serial port, packaged in a command format</param>
    /// <param name="millisecondsTimeout">How long to wait before timing out</param>
    /// <returns>Response packet from device</returns>
    public static async Task<byte[]> OBTERENSendReceive(SerialPort port, byte[] packetData, int millisecondsTimeout = 1000)
    {
        // Only the read chunk size is set here; the reply length comes from the header, not from
        // this buffer.
        byte[] readBuffer = new byte[32];

        List<byte> completeBuffer = new();

        int totalBytesRead = 0;


        await Task.Run(() =>
        {
            try
            {
                if (!IsPortValid(port))
                {
                    throw new Exception("Port is invalid");
                }

                port.WriteTimeout = millisecondsTimeout;
                port.ReadTimeout = millisecondsTimeout;

                port.OpenWhenReady();

                port.Write(packetData, 0, packetData.Length);

                int expectedNumBytes = 0;
                // Keeps the loop reading until the seven-byte header is in, because until then the
                // expected length is unknown.
                bool firstRead = true;

                do
                {
                    int bytesRead = port.Read(readBuffer, 0, readBuffer.Length);
                    totalBytesRead += bytesRead;

                    completeBuffer.AddRange(readBuffer.Take(bytesRead));

                    //now we need to find out if we are at the expected number of bytes yet and if so, read no more
                    if (completeBuffer.Count >= 7)
                    {
                        //once the 7 byte header has been read, the expected length of the whole response is known
                        firstRead = false;
                        // Bytes 3 and 4 are the function code: an exception reply (code + 0x80) is 11
                        // bytes and a 05/06 write echo 17. Otherwise bytes 5 and 6 are the byte count as
                        // two hex digits; the body is two characters a byte, plus 7 header and 4
                        // trailing bytes, e.g. '0','2' gives 7+4+4=15.
                        int function = Convert.ToInt32($"{(char)completeBuffer.ElementAt(3)}{(char)completeBuffer.ElementAt(4)}", 16);
                        expectedNumBytes = function >= 0x80 ? 11 : function == 0x05 || function == 0x06 ? 17 : 7 + (Convert.ToInt32($"{(char)completeBuffer.ElementAt(5)}{(char)completeBuffer.ElementAt(6)}", 16) * 2) + 4;
                    }
                } while (totalBytesRead < expectedNumBytes || firstRead);
            }
            catch (TimeoutException)
            {
                throw new Exception("The operation timed out.");
            }
            finally
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
            }
        });

        return completeBuffer.ToArray();
    }

    /// <summary>
    /// Send a command to a serial port
    /// </summary>
    /// <param name="port">Serial port on which to perform the write command</param>
    /// <param name="packetData">Data to write to serial port, packaged in a command format</param>
    /// <param name="millisecondsTimeout">How long to wait before timing out</param>
    public static async Task Send(SerialPort port, byte[] packetData, int millisecondsTimeout = 1000)
    {
        await Task.Run(() =>
        {
            try
            {
                if (!IsPortValid(port))
                {
                    throw new Exception("Port is invalid");
                }

                port.WriteTimeout = millisecondsTimeout;
                port.OpenWhenReady();

                port.Write(packetData, 0, packetData.Length);
            }
            catch (Exception)
            {
                // Every failure, including timeouts, is replaced by one generic message, and the
                // original exception is not kept.
                throw new Exception("An error occurred sending data");
            }
            finally
            {
                if (port.IsOpen)
                {
                    // A failure while closing is swallowed so it cannot hide the outcome of the
                    // write.
                    try
                    {
                        port.Close();
                    }
                    catch (Exception) { }
                }
            }
        });
    }

    /// <summary>
    /// For serial libraries expecting managed port usage i.e. library methods take ownership of the port's open, read, write{ and dispose}.<br></br>
    /// Not for end user use.
    /// </summary>
    /// <param name="port"></param>
    /// <param name="packetData"></param>
    /// <param name="millisecondsTimeout"></param>
    public static async Task<byte[]> SendReceiveUnmanaged(SerialPort port, byte[] packetData, int millisecondsTimeout = 1000)
    {
        byte[] readBuffer = new byte[64];

        List<byte> completeBuffer = new();

        int totalBytesRead = 0;


        await Task.Run(() =>
        {
            try
            {
                if (!IsPortValid(port))
                {
                    throw new Exception("Port is invalid");
                }

                port.WriteTimeout = millisecondsTimeout;
                port.ReadTimeout = millisecondsTimeout;

                // The caller owns the port: it is neither opened nor closed here, so it must
                // already be open.
                port.Write(packetData, 0, packetData.Length);

                // Like SendReceive, this reads until 64 bytes in total have arrived.
                do
                {
                    int bytesRead = port.Read(readBuffer, 0, readBuffer.Length);
                    totalBytesRead += bytesRead;

                    completeBuffer.AddRange(readBuffer.Take(bytesRead));
                } while (totalBytesRead < readBuffer.Length);
            }
            catch (TimeoutException)
            {
                throw new Exception("The operation timed out.");
            }
        });

        return completeBuffer.ToArray();
    }

    /// <summary>
    /// For serial libraries expecting managed port usage i.e. library methods take ownership of the port's open, read, write{ and dispose}.<br></br>
    /// Not for end user use.
    /// </summary>
    /// <param name="port"></param>
    /// <param name="packetData"></param>
    /// <param name="millisecondsTimeout"></param>
    public static async Task SendUnmanaged(SerialPort port, byte[] packetData, int millisecondsTimeout = 1000)
    {
        await Task.Run(() =>
        {
            try
            {
                if (!IsPortValid(port))
                {
                    throw new Exception("Port is invalid");
                }

                port.WriteTimeout = millisecondsTimeout;
                // The caller must have opened the port; this method leaves it in whatever state it
                // found it.
                port.Write(packetData, 0, packetData.Length);
            }
            catch (Exception)
            {
                throw new Exception("An error occurred sending data");
            }
        });

    }

    /// <summary>
    /// Register a serial event for when a device is plugged in or unplugged
    /// </summary>
    /// <param name="eventType">Choose whether you are associating this action to a connection or disconnection event</param>
    /// <param name="deviceEvent">Action to run when the event occurs.</param>
    public static Guid RegisterSerialEvent(SerialEventType eventType, Func<Task> deviceEvent)
    {
        //checking the nullity of usbEventWatcher also prevents creating and starting more than one watcher
        if (_usbEventWatcher == null)
        {
            _usbEventWatcher = new();
            _usbEventWatcher.Query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent");

            _disconnectedActionsByGuid = new();
            _connectedActionsByGuid = new();

            _usbEventWatcher.EventArrived += async (object sender, EventArrivedEventArgs e) =>
            {
                //dont process a second event concurrently; preventing secondary kernel events from running until the first is finished
                //after writing to COM a lot, it seems like filehandling of COM ports becomes extremely slow.
                //so slow that the kernel fires a SECOND event on receiveing a USB message
                // An event that comes while another is processed is such a repeat.
                bool isRepeat = _eventProcessingSemaphore.CurrentCount == 0;
                _eventProcessingSemaphore.Wait();
                try
                {
                    await Task.Run(async () =>
                    {
                        // EventType 2 and 3 are the values mapped to connect and disconnect in
                        // SerialEventType; other values are ignored.
                        int value = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);

                        if (Enum.IsDefined(typeof(SerialEventType), value))
                        {
                            var result = Enum.Parse<SerialEventType>(value.ToString());

                            if (result == SerialEventType.DeviceDisconnected)
                            {
                                // A repeat of the same event type that came during processing is
                                // dropped, so duplicate kernel events do not run the handlers twice.
                                if (!isRepeat || _lastProcessedEvent != SerialEventType.DeviceDisconnected)
                                {
                                    _lastProcessedEvent = SerialEventType.DeviceDisconnected;

                                    foreach (var act in _disconnectedActionsByGuid.Values.ToList())
                                    {
                                        // Handlers run one after another, not through RunIO, so they
                                        // do not wait on the IO semaphore unless they call RunIO
                                        // themselves.
                                        await ExecuteActionsAsync(act);
                                    }
                                }
                            }
                            else if (result == SerialEventType.DeviceConnected)
                            {
                                if (!isRepeat || _lastProcessedEvent != SerialEventType.DeviceConnected)
                                {
                                    _lastProcessedEvent = SerialEventType.DeviceConnected;

                                    foreach (var act in _connectedActionsByGuid.Values.ToList())
                                    {
                                        await ExecuteActionsAsync(act);
                                    }
                                }
                            }
                        }
                    });
                }
                finally
                {
                    // Released in finally, so a handler that throws does not block every later event.
                    _eventProcessingSemaphore.Release();
                }

            };

            _usbEventWatcher.Start();
        }

        // An event type other than connect or disconnect registers nothing and returns Guid.Empty.
        Guid guid = Guid.Empty;

        if (eventType == SerialEventType.DeviceDisconnected)
        {
            guid = Guid.NewGuid();
            _disconnectedActionsByGuid.Add(guid, deviceEvent);
        }
        else if (eventType == SerialEventType.DeviceConnected)
        {
            guid = Guid.NewGuid();
            _connectedActionsByGuid.Add(guid, deviceEvent);
        }

        return guid;
    }

    /// <summary>
    /// Deregister action from serial event using the guid
    /// </summary>
    /// <param name="guid">Guid of the action to remove from its respective dictionary on unregistering</param>
    public static void UnregisterSerialEvent(Guid guid)
    {
        lock (_connectedActionsByGuid)
        {
            _connectedActionsByGuid.Remove(guid);
        }

        lock (_disconnectedActionsByGuid)
        {
            _disconnectedActionsByGuid.Remove(guid);
        }

        // When the last action is removed, the watcher stops, is disposed and cleared, so the next
        // registration starts a fresh one.
        if (_connectedActionsByGuid.Count == 0 && _disconnectedActionsByGuid.Count == 0)
        {
            _usbEventWatcher?.Stop();
            _usbEventWatcher?.Dispose();
            _usbEventWatcher = null;
        }
    }

    /// <summary>
    /// Generate a string to be used as a busy message
    /// </summary>
    /// <returns>A randomly selected clever message which indicates to please wait before making another request</returns>
    public static string GenerateConnectionBusyError()
    {
        List<string> busyMessages = new List<string>
        {
            "Please be patient",
            "Patience is a virtue",
            "A Jedi knows: haste leads to the dark side.",
            "Do or do not... but only one at a time!",
            "Even the Death Star didn’t fire twice in a row.",
            "Efficiency is achieved when we focus on one task at a time.",
            "This is software, not a Fast & Furious sequel.",
            "Even the One Ring took three movies to destroy. Patience, dear hobbit.",
            "To ensure quality, we process requests in order and with attention to detail.",
            "Even Gandalf takes his time. You shall not pass… until it’s your turn.",
            "For the best experience, please allow us time to complete each request before submitting additional ones."
        };

        // A new Random on each call picks a message uniformly from the list.
        Random random = new Random();
        int randomIndex = random.Next(busyMessages.Count);

        return busyMessages.ElementAt(randomIndex);
    }



    private static ManagementEventWatcher? _usbEventWatcher;
    private static Dictionary<Guid, Func<Task>> _connectedActionsByGuid = new();
    private static Dictionary<Guid, Func<Task>> _disconnectedActionsByGuid = new();

    private static SerialEventType _lastProcessedEvent;

}

public enum SerialEventType
{
    DeviceConnected = 2,
    DeviceDisconnected = 3
}
