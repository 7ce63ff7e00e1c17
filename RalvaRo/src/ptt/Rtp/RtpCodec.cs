/*
 * Converts between RtpHeader objects and RTP packet bytes. It packs the flag bits of the first two
 * bytes and writes the sequence number, timestamp and SSRC most significant byte first. encode and
 * decode are independent static calls that share only the two private big-endian helpers.
 */
using System;

namespace ptt
{
    /// <summary>
    /// RTP 包的打包和解包，包头各字段按网络字节序（大端）。
    /// </summary>
    public static class RtpCodec
    {
        /// <summary>包头加 payload 的前 length 个字节</summary>
        public static byte[] encode(RtpHeader header, byte[] payload, int length)
        {
            // length must not exceed payload.Length, or the Array.Copy below throws
            // ArgumentException.
            byte[] packet = new byte[RtpHeader.Size + length];
            // Version takes the top two bits, then P (0x20), X (0x10) and the CSRC count in the
            // low four bits. For example, version 2 with no flags and count 0 gives 0x80.
            packet[0] = (byte)((header.Version << 6) | (header.Padding ? 0x20 : 0) | (header.Extension ? 0x10 : 0) | (header.CsrcCount & 0x0F));
            // The payload type is masked to seven bits, so 0x85 is written as 0x05 with the marker
            // bit left to the Marker flag.
            packet[1] = (byte)((header.Marker ? 0x80 : 0) | (header.PayloadType & 0x7F));
            // Big-endian: sequence 0x1234 is written as bytes 0x12, 0x34.
            packet[2] = (byte)(header.SequenceNumber >> 8);
            packet[3] = (byte)header.SequenceNumber;
            WriteUInt32(packet, 4, header.Timestamp);
            WriteUInt32(packet, 8, header.Ssrc);
            Array.Copy(payload, 0, packet, RtpHeader.Size, length);
            return packet;
        }

        /// <summary>
        /// 解出前 length 个字节的包头和 payload（跳过 CSRC 列表）。不是第 2 版 RTP 或长度不够时返回 false。
        /// </summary>
        public static bool decode(byte[] packet, int length, out RtpHeader header, out byte[] payload)
        {
            // Both out values are set to null first, so every false return leaves them null.
            header = null;
            payload = null;
            // length is checked first, so packet[0] is never read for a too-short input. length
            // may be smaller than packet.Length when a receive buffer is reused.
            if (length < RtpHeader.Size || (packet[0] >> 6) != 2)
                return false;
            RtpHeader h = new RtpHeader();
            h.Version = (byte)(packet[0] >> 6);
            h.Padding = (packet[0] & 0x20) != 0;
            h.Extension = (packet[0] & 0x10) != 0;
            h.CsrcCount = (byte)(packet[0] & 0x0F);
            h.Marker = (packet[1] & 0x80) != 0;
            h.PayloadType = (byte)(packet[1] & 0x7F);
            h.SequenceNumber = (ushort)((packet[2] << 8) | packet[3]);
            h.Timestamp = ReadUInt32(packet, 4);
            h.Ssrc = ReadUInt32(packet, 8);
            // The payload starts after the CSRC list; with a count of 3, start is 12 + 12 = 24,
            // and a 20-byte packet is rejected below.
            int start = RtpHeader.Size + 4 * h.CsrcCount;
            if (length < start)
                return false;
            header = h;
            // The payload is copied out, so the caller may reuse the packet buffer at once.
            payload = new byte[length - start];
            Array.Copy(packet, start, payload, 0, payload.Length);
            return true;
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            // Shifting a byte of 0x80 or more by 24 yields a negative int, but the uint cast keeps
            // the bits: bytes FF 00 00 01 give 0xFF000001.
            return (uint)((buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3]);
        }
    }
}
