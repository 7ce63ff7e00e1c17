/*
 * Holds the fields of the 12-byte RTP fixed header and hands out consecutive audio headers for
 * each sender.
 */
using System;
using System.Collections.Generic;

namespace ptt
{
    /// <summary>
    /// RTP 包头（RFC 3550 固定部分，12 字节）。语音包的 SSRC 是发言者的 uid。
    /// </summary>
    public class RtpHeader
    {
        public const int Size = 12;

        public byte Version { get; set; }
        public bool Padding { get; set; }
        public bool Extension { get; set; }
        public byte CsrcCount { get; set; }
        public bool Marker { get; set; }
        public byte PayloadType { get; set; }
        public ushort SequenceNumber { get; set; }
        public uint Timestamp { get; set; }
        public uint Ssrc { get; set; }

        //每个发送者(SSRC)下一个包的序号和时间戳
        private static readonly Dictionary<uint, RtpHeader> lastHeaders = new Dictionary<uint, RtpHeader>();

        /// <summary>
        /// 取发送者 ssrc 的下一个语音包头：序号加 1，时间戳加 timestampStep（本包的采样数）。
        /// 每个发送者的第一个包序号和时间戳都是 0。
        /// </summary>
        public static RtpHeader NextAudioRtpHeader(uint ssrc, byte payloadType, uint timestampStep)
        {
            // The dictionary is static and shared, so the lookup and the store are made atomic
            // here; otherwise two packets for one ssrc could get the same sequence number.
            lock (lastHeaders)
            {
                RtpHeader last;
                RtpHeader next = new RtpHeader { Version = 2, PayloadType = payloadType, Ssrc = ssrc };
                if (lastHeaders.TryGetValue(ssrc, out last))
                {
                    // The ushort cast wraps 65535 to 0, and the uint timestamp addition wraps
                    // silently as well.
                    next.SequenceNumber = (ushort)(last.SequenceNumber + 1);
                    next.Timestamp = last.Timestamp + timestampStep;
                }
                // The returned object is the same instance stored here, so a caller that changes
                // its fields changes the base of that sender's next header. Entries are never
                // removed.
                lastHeaders[ssrc] = next;
                return next;
            }
        }
    }
}
