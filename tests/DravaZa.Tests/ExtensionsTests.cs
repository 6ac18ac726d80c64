/*
 * Checks the byte and sequence helpers of Extensions and LinqExtensions at their edges, and that
 * GetDescription falls back to an empty string.
 */
using System.ComponentModel;
using System.Linq;
using Extensions;
using LinqExtensions;
using Xunit;

namespace DravaZa.Tests
{
    public class ExtensionsTests
    {
        private enum eSample
        {
            [Description("First one")]
            eFirst = 1,
            eSecond = 2
        }

        [Fact]
        public void ByteHelpersKeepTheirDocumentedBounds()
        {
            // Ten bytes in chunks of four give 4, 4 and 2, with the last chunk holding what is
            // left, 9 and 10.
            var segments = Enumerable.Range(1, 10).Select(i => (byte)i).ToArray().Segment(4);
            Assert.Equal(new[] { 4, 4, 2 }, segments.Select(s => s.Count()));
            Assert.Equal(new byte[] { 9, 10 }, segments[2]);

            // ExtendTo pads with the fill byte up to the length, and cuts a longer array down to
            // it.
            Assert.Equal(new byte[] { 1, 2, 0xFF, 0xFF }, new byte[] { 1, 2 }.ExtendTo(4, 0xFF));
            Assert.Equal(new byte[] { 1, 2 }, new byte[] { 1, 2, 3 }.ExtendTo(2));

            Assert.Equal(new[] { 3 }, new[] { 1, 2, 3 }.TakeAfter(2));
            // TakeAfter(2) on 1, 2, 3 leaves 3, and -1 returns the whole sequence.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2, 3 }.TakeAfter(-1));

            Assert.Equal("AB", new byte[] { 65, 66, 0, 67 }.ToNullTerminatedString());
            Assert.Equal("ABC", new byte[] { 65, 66, 67 }.ToNullTerminatedString());
            // Decoding stops at the first zero byte, takes the whole array when there is none, and
            // gives an empty string when the zero comes first.
            Assert.Equal("", new byte[] { 0, 65 }.ToNullTerminatedString());
        }

        [Fact]
        public void GetDescriptionIsEmptyWithoutAttributeOrMember()
        {
            Assert.Equal("First one", eSample.eFirst.GetDescription());
            Assert.Equal(string.Empty, eSample.eSecond.GetDescription());
            // 3 is not a member of eSample, and it gets an empty string like a member with no
            // Description.
            Assert.Equal(string.Empty, ((eSample)3).GetDescription());
        }
    }
}
