/*
 * Tests NetChat's local recording of received speech and SqliteHelp's record store. Talk starts a
 * UDP server on loopback and waits for the client's first packet to learn its address. It grants
 * the mic to one uid and sends three RTP packets from two senders. It then releases the mic so
 * NetChat stores or skips the recording, and the check reads the result back through
 * SqliteHelp.GetLastRecord. A random group id keeps each run's records apart, and inserted rows
 * are deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using ptt;
using RalvaRo.BLL;
using Xunit;

namespace Tests.RalvaRo
{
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
                // Bytes 8 to 11 of the first packet are read big-endian and must carry the
                // client's UID, 7001.
                Assert.Equal(7001u, (uint)(hello[8] << 24 | hello[9] << 16 | hello[10] << 8 | hello[11]));

                chat.MemberGotMic(gid, 8002);
                // Two packets from holder 8002 bracket one from 9003, who never holds the mic.
                foreach (var p in new[] { Tuple.Create(8002u, new byte[] { 1, 2, 3, 4 }), Tuple.Create(9003u, new byte[] { 5, 6 }), Tuple.Create(8002u, new byte[] { 7, 8 }) })
                {
                    byte[] packet = RtpCodec.encode(RtpHeader.NextAudioRtpHeader(p.Item1, 103, 1600), p.Item2, p.Item2.Length);
                    server.Send(packet, packet.Length, client);
                }
                // This gives the client time to receive all three packets before the mic is
                // released.
                Thread.Sleep(500);
                // RecordEnable is static, so it is changed only around MemberLostMic and restored
                // in finally, leaving other tests unaffected.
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
        public void OnlyTheHoldersPacketsAreStored()
        {
            uint gid = (uint)new Random().Next(100000, 900000);
            Talk(true, gid, last =>
            {
                string file = (string)JObject.Parse(last)["f"];
                List<byte[]> data = SqliteHelp.ReadFile(ref file);
                SqliteHelp.DeleteFileByName(new List<string> { file });
                // The single stored file holds each chunk as a 4-byte little-endian length and its
                // bytes: 4 then 1,2,3,4, and 2 then 7,8, with 9003's 5,6 absent.
                Assert.Equal(new byte[] { 4, 0, 0, 0, 1, 2, 3, 4, 2, 0, 0, 0, 7, 8 }, Assert.Single(data));   //not 9003's
            });
        }

        [Fact]
        public void NothingIsStoredWhenLocalRecordIsOff()
        {
            uint gid = (uint)new Random().Next(100000, 900000);
            // With recording off, GetLastRecord for a fresh group id yields an empty JSON object.
            Talk(false, gid, last => Assert.Equal("{}", last));
        }
    }

    public class SqliteHelpTests
    {
        [Fact]
        public void RecordsArePagedFilteredReadAndDeleted()
        {
            uint gid = (uint)new Random().Next(100000, 900000);
            // Names embed gid so this run's rows do not clash with other runs.
            List<string> names = Enumerable.Range(0, 12).Select(i => "t" + gid + "_" + i).ToList();
            for (int i = 0; i < 12; i++)
                Assert.True(SqliteHelp.InsertFile(names[i], new byte[] { (byte)i }, 30u + (uint)(i / 11), gid, i < 11 ? "张三" : "王五"));
            try
            {
                int pages;
                JObject page0 = JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.MinValue, "", 0, out pages));
                // 12 rows at 10 per page give 2 pages, and page 1 holds the remaining 2.
                Assert.Equal(2, pages);
                Assert.Equal(10, page0["f"].Count());
                Assert.Equal(names[11], (string)page0["f"][0]["id"]);            // newest first
                Assert.Equal(new[] { "王五", "31" }, new[] { (string)page0["f"][0]["n"], (string)page0["f"][0]["u"] });
                Assert.NotNull(page0["o"]["min"]);
                Assert.Equal(2, JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.MinValue, "", 1, out pages))["f"].Count());
                // Filtering from today with that name fragment matches only the last row's sender,
                // leaving one row on one page.
                Assert.Single(JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.Today, "王", 0, out pages))["f"]);
                Assert.Equal(1, pages);
                // Starting from tomorrow excludes every row inserted today, giving no rows and 0
                // pages.
                Assert.Empty(JObject.Parse(SqliteHelp.QuerySpeakRecord(gid, DateTime.Today.AddDays(1), "", 0, out pages))["f"]);
                Assert.Equal(0, pages);

                JObject last = JObject.Parse(SqliteHelp.GetLastRecord(gid));
                Assert.Equal(new[] { names[11], "王五" }, new[] { (string)last["f"], (string)last["n"] });
                Assert.NotNull(last["t"]);

                // ReadFile rewrites the comma-separated list in place to the names it found,
                // keeping their order and dropping the missing one.
                string wanted = names[3] + ",missing," + names[5];
                List<byte[]> data = SqliteHelp.ReadFile(ref wanted);
                Assert.Equal(names[3] + "," + names[5], wanted);
                Assert.Equal(new[] { 3, 5 }, data.Select(d => (int)d[0]));

                Assert.True(SqliteHelp.DeleteFileByName(new List<string> { names[3] }));
                // A second delete of the same name returns false because nothing is left to
                // remove.
                Assert.False(SqliteHelp.DeleteFileByName(new List<string> { names[3] }));
                wanted = names[3];
                Assert.Empty(SqliteHelp.ReadFile(ref wanted));
            }
            finally
            {
                // Cleanup covers every name, including ones the test already deleted.
                SqliteHelp.DeleteFileByName(names);
            }
        }
    }
}
