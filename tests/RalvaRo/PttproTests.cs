/*
 * Checks Pttpro's packet framing by laying two encoded packets end to end in one buffer.
 * packet_decode_to is expected to return 0 for a partial packet and exactly one packet's length
 * when more bytes follow. It must return a negative value when the type name does not fit the
 * given capacity.
 */
using System;
using System.Text;
using ptt;
using Xunit;

namespace Tests.RalvaRo
{
    public class PttproTests
    {
        [Fact]
        public void DecodeTakesWholePacketsOnlyOneAtATime()
        {
            byte[] body = new ptt.push.Kickout.Builder().SetReason("维护").Build().ToByteArray();
            byte[] a = Pttpro.packet_encode(ptt.push.Kickout.Descriptor.FullName, body);
            byte[] b = Pttpro.packet_encode(ptt.net.Ping.Descriptor.FullName, new byte[0]);
            byte[] stream = new byte[a.Length + b.Length];
            a.CopyTo(stream, 0);
            b.CopyTo(stream, a.Length);
            // data is as large as the whole stream, so any body fits; type takes up to 50 bytes of
            // type name, which is more than both names here need.
            byte[] data = new byte[stream.Length], type = new byte[50];
            uint datalen, typelen;

            //半个报文：还不能解
            Assert.Equal(0, Pttpro.packet_decode_to(stream, (uint)a.Length - 1, data, (uint)data.Length, out datalen, type, 50, out typelen, 0));
            //两个报文在一起：先解出第一个
            Assert.Equal(a.Length, Pttpro.packet_decode_to(stream, (uint)stream.Length, data, (uint)data.Length, out datalen, type, 50, out typelen, 0));
            Assert.Equal("ptt.push.Kickout", Encoding.ASCII.GetString(type, 0, (int)typelen));
            byte[] got = new byte[datalen];
            Array.Copy(data, got, got.Length);
            Assert.Equal("维护", new ptt.push.Kickout.Builder().MergeFrom(got).Build().Reason);
            //第二个：空消息体
            Assert.Equal(b.Length, Pttpro.packet_decode_to(stream, (uint)stream.Length, data, (uint)data.Length, out datalen, type, 50, out typelen, a.Length));
            Assert.Equal("ptt.net.Ping", Encoding.ASCII.GetString(type, 0, (int)typelen));
            Assert.Equal(0u, datalen);
            //类型名放不下
            Assert.True(Pttpro.packet_decode_to(stream, (uint)stream.Length, data, (uint)data.Length, out datalen, type, 5, out typelen, 0) < 0);
        }
    }
}
