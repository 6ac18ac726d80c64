using System.Threading.Tasks;
using USBSerial;
using Xunit;

namespace DravaZa.Tests
{
    public class USBSerialTests
    {
        [Fact]
        public async Task RunIOLetsOneExchangeRunAtATime()
        {
            var release = new TaskCompletionSource<bool>();
            var holding = Serial.RunIO(async () => await release.Task);

            await Assert.ThrowsAsync<SemaphoreAcquisitionException>(
                () => Serial.RunIO(async () => await Task.FromResult(1), isBlocking: false));

            var waiting = Serial.RunIO(async () => await Task.FromResult(42), isBlocking: true);
            Assert.False(waiting.IsCompleted);

            release.SetResult(true);
            Assert.True(await holding);
            Assert.Equal(42, await waiting);
        }
    }
}
