using System;
using System.Text;

namespace ptt
{
    /// <summary>
    /// TCP 流上的报文格式（字节序：大端）：
    ///   [0..3]       报文总长 N（含这 4 字节）
    ///   [4..5]       类型名长度 T
    ///   [6..6+T)     类型名，ASCII，消息全名，如 "ptt.rr.LoginAck"（X.Descriptor.FullName）
    ///   [6+T..N)     消息体：protobuf 编码的消息，可为 0 字节
    /// </summary>
    public static class Pttpro
    {
        /// <summary>
        /// 报文头长度：总长 4 字节 + 类型名长度 2 字节
        /// </summary>
        public const int HeadLength = 6;

        /// <summary>
        /// 编码一个报文
        /// </summary>
        /// <param name="type">消息全名</param>
        /// <param name="data">消息体</param>
        /// <returns>整个报文</returns>
        public static byte[] packet_encode(string type, byte[] data)
        {
            byte[] typebytes = Encoding.ASCII.GetBytes(type);
            int len = HeadLength + typebytes.Length + data.Length;
            byte[] packet = new byte[len];
            packet[0] = (byte)(len >> 24);
            packet[1] = (byte)(len >> 16);
            packet[2] = (byte)(len >> 8);
            packet[3] = (byte)len;
            packet[4] = (byte)(typebytes.Length >> 8);
            packet[5] = (byte)typebytes.Length;
            Array.Copy(typebytes, 0, packet, HeadLength, typebytes.Length);
            Array.Copy(data, 0, packet, HeadLength + typebytes.Length, data.Length);
            return packet;
        }

        /// <summary>
        /// 从接收缓冲区 buf 的 offset 处解出一个报文
        /// </summary>
        /// <param name="buf">接收缓冲区</param>
        /// <param name="buflen">缓冲区中有效字节数</param>
        /// <param name="outdata">存放消息体</param>
        /// <param name="outdatasize">outdata 可用长度</param>
        /// <param name="outdatalen">消息体长度</param>
        /// <param name="outtype">存放类型名</param>
        /// <param name="outtypesize">outtype 可用长度</param>
        /// <param name="outtypelen">类型名长度</param>
        /// <param name="offset">报文在 buf 中的起始位置</param>
        /// <returns>报文占用的字节数；0 表示还没有收全一个报文；小于 0 表示报文错误或输出缓冲区不够</returns>
        public static int packet_decode_to(byte[] buf, uint buflen, byte[] outdata, uint outdatasize, out uint outdatalen,
            byte[] outtype, uint outtypesize, out uint outtypelen, int offset)
        {
            outdatalen = 0;
            outtypelen = 0;
            long avail = (long)buflen - offset;
            if (avail < HeadLength)
            {
                return 0;
            }
            long len = ((long)buf[offset] << 24) | ((long)buf[offset + 1] << 16) | ((long)buf[offset + 2] << 8) | buf[offset + 3];
            int typelen = (buf[offset + 4] << 8) | buf[offset + 5];
            long datalen = len - HeadLength - typelen;
            if (datalen < 0)
            {
                return -1;
            }
            if (avail < len)
            {
                return 0;
            }
            if (typelen > outtypesize || datalen > outdatasize)
            {
                return -1;
            }
            Array.Copy(buf, offset + HeadLength, outtype, 0, typelen);
            Array.Copy(buf, offset + HeadLength + typelen, outdata, 0, datalen);
            outtypelen = (uint)typelen;
            outdatalen = (uint)datalen;
            return (int)len;
        }
    }
}
