/*
 * Builds protocol-1 frames. SnedByte lays out the head, version, command, little-endian length, an
 * 11-byte SIM field and the payload. It then appends an XOR checksum over everything before it,
 * followed by the tail byte. GroupPackage uses Head, the length field and FrameOverhead to cut
 * frames from a stream.
 */
using System;
using System.Text;

namespace weldeTo.weldeTo.MySocket
{
    /// <summary>
    /// 协议1的数据帧:
    /// [0]帧头 [1]版本 [2]命令 [3..4]长度(小端,整帧长度-5) [5..15]SIM号(11个ASCII字节) [16..]数据 [校验(异或)] [帧尾]
    /// </summary>
    public static class ByteBase
    {
        public const byte Head = 0x7E;
        public const byte Version = 0x01;
        public const byte Tail = 0x7F;
        public const int SimLength = 11;
        /// <summary>帧头、版本、命令、长度、SIM号与校验、帧尾的字节数</summary>
        public const int FrameOverhead = 16 + 2;

        public static byte[] SnedByte(byte cmd, string sim)
        {
            return SnedByte(cmd, sim, new byte[0]);
        }

        public static byte[] SnedByte(byte cmd, string sim, byte[] data)
        {
            if (data == null) data = new byte[0];
            // An empty payload gives an 18-byte frame.
            byte[] frame = new byte[FrameOverhead + data.Length];
            frame[0] = Head;
            frame[1] = Version;
            frame[2] = cmd;
            // The length field leaves out the first five bytes, so an 18-byte frame stores 13, low
            // byte first.
            int len = frame.Length - 5;
            frame[3] = (byte)(len & 0xFF);
            frame[4] = (byte)((len >> 8) & 0xFF);
            // A short or null SIM is padded with '0' to 11 characters; a longer one is cut to its
            // first 11 bytes by the copy below.
            byte[] bytSim = Encoding.ASCII.GetBytes((sim ?? string.Empty).PadRight(SimLength, '0'));
            Buffer.BlockCopy(bytSim, 0, frame, 5, SimLength);
            Buffer.BlockCopy(data, 0, frame, 16, data.Length);
            // The checksum covers the head through the payload, that is, every byte before its own
            // slot.
            frame[frame.Length - 2] = CheckXor(frame, frame.Length - 2);
            frame[frame.Length - 1] = Tail;
            return frame;
        }

        /// <summary>
        /// data 前 length 个字节的异或
        /// </summary>
        public static byte CheckXor(byte[] data, int length)
        {
            byte xor = 0;
            for (int i = 0; i < length; i++)
            {
                xor ^= data[i];
            }
            return xor;
        }

        /// <summary>
        /// Returns the 16-byte MD5 hash of the text's UTF-8 bytes.
        /// </summary>
        public static byte[] MD5Encoder(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }
    }
}
