using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using PreferredCommunicationProtocol;
using USBSerial;
using Xunit;
using V3 = PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Tests
{
    public class USBSerialTests
    {
        [Fact]
        public async Task RunIOLetsOneExchangeRunAtATime()
        {
            var release = new TaskCompletionSource<bool>();
            var holding = Serial.RunIO(async () => await release.Task);

            // While the first exchange holds the lock, a non-blocking request throws at once
            // instead of waiting.
            await Assert.ThrowsAsync<SemaphoreAcquisitionException>(
                () => Serial.RunIO(async () => await Task.FromResult(1), isBlocking: false));

            var waiting = Serial.RunIO(async () => await Task.FromResult(42), isBlocking: true);
            // The blocking request stays pending until the holder's task is released.
            Assert.False(waiting.IsCompleted);

            release.SetResult(true);
            Assert.True(await holding);
            Assert.Equal(42, await waiting);
        }

        [Fact]
        public async Task RunIOPassesOnAPlainSendReceiveReplyAndError()
        {
            using var standIn = new ControllerStandIn();
            using var silent = new PseudoTerminal();
            var request = new V3.tsPrefComPacket { PacketType = tePrefComPacketTypes.ePrefComIDRequestPacket, ProtocolVersion = 3 };
            // The CRC is computed over the first 62 serialized bytes and then stored in the
            // request before it is sent.
            request.CRC = CRC16.CRCrev16(request.ToByteArray().Take(62).ToArray());

            // The default timeout waits for the reply.
            byte[] reply = await Serial.RunIO(() => Serial.SendReceive(new SerialPort(standIn.PortName, 9600), request.ToByteArray()));
            Assert.Equal((byte)tePrefComPacketTypes.ePrefComIDResponsePacket, reply[0]);

            // ThrowsAsync requires the exact type, so the timeout must surface as a plain
            // Exception rather than a subclass.
            var error = await Assert.ThrowsAsync<Exception>(
                () => Serial.RunIO(() => Serial.SendReceive(new SerialPort(silent.SlavePath, 9600), request.ToByteArray(), 100)));
            Assert.Equal("The operation timed out.", error.Message);
        }

        [Fact]
        public async Task SerialMutexWaitsOutACriticalRunAndLetsTheNextRun()
        {
            var mutex = new SerialMutex();
            var release = new TaskCompletionSource<bool>();
            var critical = mutex.RunCriticalCode(async () => await release.Task);

            var acquiring = mutex.TryAcquire();
            // TryAcquire waits while a critical run holds the mutex, instead of returning false.
            Assert.False(acquiring.IsCompleted);

            release.SetResult(true);
            await critical;
            Assert.True(await acquiring);
            // With the mutex now held by a plain acquisition, TryAcquire returns false instead of
            // waiting.
            Assert.False(await mutex.TryAcquire());
            mutex.Release();

            // This critical run completing shows that Release freed the mutex.
            await mutex.RunCriticalCode(() => Task.CompletedTask);
        }
    }
}
