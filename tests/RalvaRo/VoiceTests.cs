using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using ptt;
using RalvaRo;
using RalvaRo.BLL;
using Xunit;

namespace Tests.RalvaRo
{
    public class RtpTests
    {
        [Fact]
        public void NextHeaderKeepsEachSendersSequenceAndTimestamp()
        {
            RtpHeader a1 = RtpHeader.NextAudioRtpHeader(0xA0000001, 103, 1600);
            RtpHeader b1 = RtpHeader.NextAudioRtpHeader(0xB0000001, 103, 1600);
            RtpHeader a2 = RtpHeader.NextAudioRtpHeader(0xA0000001, 103, 1600);

            Assert.Equal(new[] { 0, 0 }, new[] { (int)a1.SequenceNumber, (int)a1.Timestamp });
            Assert.Equal(new[] { 0, 0 }, new[] { (int)b1.SequenceNumber, (int)b1.Timestamp });
            Assert.Equal(new[] { 1, 1600 }, new[] { (int)a2.SequenceNumber, (int)a2.Timestamp });
        }

        [Fact]
        public void EncodedPacketIsNetworkOrderAndDecodesBack()
        {
            RtpHeader h = new RtpHeader { Version = 2, PayloadType = 103, SequenceNumber = 0x0102, Timestamp = 0x03040506, Ssrc = 0x0708090A };
            byte[] packet = RtpCodec.encode(h, new byte[] { 9, 8, 7, 6 }, 3);

            Assert.Equal(new byte[] { 0x80, 103, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 9, 8, 7 }, packet);
            RtpHeader d;
            byte[] payload;
            Assert.True(RtpCodec.decode(packet, packet.Length, out d, out payload));
            Assert.Equal(new object[] { (byte)2, (byte)103, (ushort)0x0102, 0x03040506u, 0x0708090Au }, new object[] { d.Version, d.PayloadType, d.SequenceNumber, d.Timestamp, d.Ssrc });
            Assert.Equal(new byte[] { 9, 8, 7 }, payload);
            Assert.False(RtpCodec.decode(packet, 11, out d, out payload));           // shorter than a header
            packet[0] = 0x40;
            Assert.False(RtpCodec.decode(packet, packet.Length, out d, out payload)); // not version 2
        }
    }

    public class NetChatTests
    {
        // A MIC server on loopback that learns the client from its first packet and then sends it speech.
        private static void Talk(bool recordEnable, uint gid, Action<string> check)
        {
            using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                server.Client.ReceiveTimeout = 5000;
                NetChat chat = new NetChat(60000);
                chat.UID = 7001;
                chat.SetRemoteIPEnd("127.0.0.1", ((IPEndPoint)server.Client.LocalEndPoint).Port);
                chat.Listen();
                IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                byte[] hello = server.Receive(ref client);
                Assert.Equal(7001u, (uint)(hello[8] << 24 | hello[9] << 16 | hello[10] << 8 | hello[11]));

                chat.MemberGotMic(gid, 8002);
                foreach (var p in new[] { Tuple.Create(8002u, new byte[] { 1, 2, 3, 4 }), Tuple.Create(9003u, new byte[] { 5, 6 }), Tuple.Create(8002u, new byte[] { 7, 8 }) })
                {
                    byte[] packet = RtpCodec.encode(RtpHeader.NextAudioRtpHeader(p.Item1, 103, 1600), p.Item2, p.Item2.Length);
                    server.Send(packet, packet.Length, client);
                }
                Thread.Sleep(500);
                NetChat.RecordEnable = recordEnable;
                try
                {
                    chat.MemberLostMic(gid, 8002, "李四");
                }
                finally
                {
                    NetChat.RecordEnable = true;
                    chat.Exit();
                }
                check(SqliteHelp.GetLastRecord(gid));
            }
        }

        [Fact]
        public void MemberLostMicStoresTheMembersReceivedSpeech()
        {
            uint gid = (uint)new Random().Next(100000, 900000);
            Talk(true, gid, last =>
            {
                JObject o = JObject.Parse(last);
                string file = (string)o["f"];
                Assert.Equal("李四", (string)o["n"]);
                Assert.EndsWith("_" + gid + "_8002", file);
                List<byte[]> data = SqliteHelp.ReadFile(ref file);
                SqliteHelp.DeleteFileByName(new List<string> { file });
                Assert.Equal(new byte[] { 4, 0, 0, 0, 1, 2, 3, 4, 2, 0, 0, 0, 7, 8 }, Assert.Single(data));
            });
        }

        [Fact]
        public void NothingIsStoredWhenLocalRecordIsOff()
        {
            uint gid = (uint)new Random().Next(100000, 900000);
            Talk(false, gid, last => Assert.Equal("{}", last));
        }
    }

    public class SqliteHelpTests
    {
        [Fact]
        public void RecordsArePagedFilteredReadAndDeleted()
        {
            uint gid = (uint)new Random().Next(100000, 900000);
            List<string> names = Enumerable.Range(0, 12).Select(i => "t" + gid + "_" + i).ToList();
            for (int i = 0; i < 12; i++)
                Assert.True(SqliteHelp.InsertFile(names[i], new byte[] { (byte)i }, 30u + (uint)(i / 11), gid, i < 11 ? "张三" : "王五"));
            try
            {
                int pages;
                JObject page0 = JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.MinValue, "", 0, out pages));
                Assert.Equal(2, pages);
                Assert.Equal(10, page0["f"].Count());
                Assert.Equal(names[11], (string)page0["f"][0]["id"]);            // newest first
                Assert.Equal(new[] { "王五", "31" }, new[] { (string)page0["f"][0]["n"], (string)page0["f"][0]["u"] });
                Assert.NotNull(page0["o"]["min"]);
                Assert.Equal(2, JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.MinValue, "", 1, out pages))["f"].Count());
                Assert.Single(JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.Today, "王", 0, out pages))["f"]);
                Assert.Equal(1, pages);
                Assert.Empty(JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.Today.AddDays(1), "", 0, out pages))["f"]);
                Assert.Equal(0, pages);

                JObject last = JObject.Parse(SqliteHelp.GetLastRecord(gid));
                Assert.Equal(new[] { names[11], "王五" }, new[] { (string)last["f"], (string)last["n"] });
                Assert.NotNull(last["t"]);

                string wanted = names[3] + ",missing," + names[5];
                List<byte[]> data = SqliteHelp.ReadFile(ref wanted);
                Assert.Equal(names[3] + "," + names[5], wanted);
                Assert.Equal(new[] { 3, 5 }, data.Select(d => (int)d[0]));

                Assert.True(SqliteHelp.DeleteFileByName(new List<string> { names[3] }));
                Assert.False(SqliteHelp.DeleteFileByName(new List<string> { names[3] }));
                wanted = names[3];
                Assert.Empty(SqliteHelp.ReadFile(ref wanted));
            }
            finally
            {
                SqliteHelp.DeleteFileByName(names);
            }
        }
    }

    public class DeviceTests
    {
        [Fact]
        public void OutRecordWritesTheDecodedSpeechAsWav()
        {
            eChatMain chat = new eChatMain();
            chat.NewAudio();
            AudioManager audio = AudioManager.GetInstance();
            byte[] pcm = Enumerable.Range(0, 3200).Select(i => (byte)i).ToArray();
            audio.EvrcRecordBuffer = null;
            audio.EvrcEncode(pcm, pcm.Length);
            string path = Path.Combine(Path.GetTempPath(), "outrecord-" + Guid.NewGuid() + ".wav");

            chat.OutRecord(audio.EvrcRecordBuffer, path);

            byte[] wav = File.ReadAllBytes(path);
            File.Delete(path);
            Assert.Equal(44 + 3200, wav.Length);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
            Assert.Equal("WAVEfmt ", System.Text.Encoding.ASCII.GetString(wav, 8, 8));
            Assert.Equal(new[] { 3236, 16, 8000, 16000, 3200 }, new[] { BitConverter.ToInt32(wav, 4), BitConverter.ToInt32(wav, 16), BitConverter.ToInt32(wav, 24), BitConverter.ToInt32(wav, 28), BitConverter.ToInt32(wav, 40) });
            Assert.Equal(new short[] { 1, 1, 2, 16 }, new[] { BitConverter.ToInt16(wav, 20), BitConverter.ToInt16(wav, 22), BitConverter.ToInt16(wav, 32), BitConverter.ToInt16(wav, 34) });
            Assert.Equal(pcm, wav.Skip(44).ToArray());
        }

        [Fact]
        public void VolumesSetAreReadBackThroughTheMixer()
        {
            eChatMain chat = new eChatMain();
            Assert.Equal(1, chat.MicDevsNum);
            Assert.Equal(1, chat.PlayDevsNum);

            chat.SetPlayVolume(50);
            chat.SetMicVolume(30);

            Assert.Equal(50, chat.GetPlayVolume());
            Assert.Equal(30, chat.GetMicVolume());
        }
    }
}
