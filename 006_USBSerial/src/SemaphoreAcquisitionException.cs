/*
 * Exception that a non-blocking RunIO call throws when another operation holds the IO semaphore.
 */
using System;

namespace USBSerial;

public class SemaphoreAcquisitionException : Exception
{
    public SemaphoreAcquisitionException(string message = "")
        : base(message)
    { }
}
