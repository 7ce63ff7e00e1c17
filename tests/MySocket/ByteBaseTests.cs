/*
 * Checks that SnedByte lays out a frame as command byte, little-endian length, 11-byte ASCII
 * number, payload and an XOR checksum.
 */
using weldeTo.weldeTo.MySocket;
using Xunit;

namespace Tests.MySocket
{
    public class ByteBaseTests
    {
        [Fact]
        public void FrameHoldsCommandLengthSimPayloadAndChecksum()
        {
            byte[] frame = ByteBase.SnedByte(0x72, "13800000001", new byte[] { 1, 0, 0 });
            // A 3-byte payload gives 16 + 3 + 2 = 21 bytes, and the length field leaves out the
            // first five bytes, so it holds 16.
            Assert.Equal(16 + 3 + 2, frame.Length);
            Assert.Equal(0x72, frame[2]);
            Assert.Equal(frame.Length - 5, frame[3] | (frame[4] << 8));
            Assert.Equal("13800000001", System.Text.Encoding.ASCII.GetString(frame, 5, 11));
            Assert.Equal(1, frame[16]);
            Assert.Equal(ByteBase.CheckXor(frame, frame.Length - 2), frame[frame.Length - 2]);
        }
    }
}
