using System;

namespace BelbeRa
{
    /// <summary>
    /// A Modbus exception reply; the message carries the exception code the device sent.
    /// </summary>
    public class ModBusException : Exception
    {
        public ModBusException(byte code)
            : base("ModBus exception code " + code)
        {
        }
    }
}
