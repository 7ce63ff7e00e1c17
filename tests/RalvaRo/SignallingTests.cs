/*
 * Drives eChatMain against a loopback TcpListener and checks that server packets raise their
 * events in stream order, however they are split across writes. Peer.Connect must run first: it
 * starts the listener, points the client at its port, accepts the connection and waits for
 * OnConnected with result 0. Write then pushes raw bytes that Packet frames with
 * Pttpro.packet_encode. Handlers add to a BlockingCollection so the test thread can wait for each
 * event in turn with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ptt;
using RalvaRo;
using Xunit;

namespace Tests.RalvaRo
{
    /// <summary>
    /// eChatMain against a loopback peer standing for the dispatch server: what the peer sends
    /// comes back as its events, however the packets fall on the stream.
    /// </summary>
    public class SignallingTests
    {
        [Fact]
        public void PacketsSplitOrJoinedOnTheStreamEachRaiseTheirEvent()
        {
            using (Peer peer = new Peer())
            {
                eChatMain chat = peer.Connect();
                BlockingCollection<string> events = new BlockingCollection<string>();
                chat.PushGroupsChange += (s, e) => events.Add("groups");
                chat.PushUsersChanged += (s, e) => events.Add("users");
                chat.PushKickOut += (s, e) => events.Add("kickout " + e.remark);
                // These record which thread raises the query-members answer and which raises the
                // membership push, so the two can be compared at the end.
                int ackThread = 0, pushThread = 0;
                chat.OnQueryMembers += (s, e) => { ackThread = Thread.CurrentThread.ManagedThreadId; events.Add("members"); };
                chat.PushMembersChange += (s, e) => { pushThread = Thread.CurrentThread.ManagedThreadId; events.Add("changes"); };

                byte[] groups = Packet(ptt.push.GroupListChanged.Descriptor.FullName, new ptt.push.GroupListChanged.Builder()
                    .AddUpdateGroups(new ptt.Group.Builder().SetGid(11).SetName("巡逻").SetType(ptt.Group.Types.GroupType.TEMP).Build()).Build().ToByteArray());
                byte[] users = Packet(ptt.push.UsersChanged.Descriptor.FullName, new ptt.push.UsersChanged.Builder()
                    .AddUsers(new ptt.User.Builder().SetUid(8).SetName("张三").Build()).Build().ToByteArray());
                byte[] kickout = Packet(ptt.push.Kickout.Descriptor.FullName, new ptt.push.Kickout.Builder().SetReason("维护").Build().ToByteArray());
                byte[] members = Packet(ptt.rr.QueryMembersAck.Descriptor.FullName, new ptt.rr.QueryMembersAck.Builder().SetResult(0)
                    .AddMembers(new ptt.rr.QueryMembersAck.Types.GroupMembers.Builder().SetGid(11).AddMembers(new ptt.User.Builder().SetUid(8).SetName("张三").Build()).Build()).Build().ToByteArray());
                //从未查询过成员的群组 12 移除成员
                byte[] changes = Packet(ptt.push.MembersChanged.Descriptor.FullName, new ptt.push.MembersChanged.Builder()
                    .AddChanges(new ptt.push.MembersChanged.Types.MemberChanged.Builder().SetGid(12).AddRmMembers(8).Build()).Build().ToByteArray());

                //两个报文一次写出
                byte[] both = new byte[groups.Length + users.Length];
                groups.CopyTo(both, 0);
                users.CopyTo(both, groups.Length);
                // The receiver has to split the two packets itself; each must still raise its own
                // event, groups before users.
                peer.Write(both);
                //一个报文分两次写出
                peer.Write(Sub(kickout, 0, 5));
                // The pause makes it likely that the first five bytes arrive as a read of their
                // own, so the receiver has to hold the partial packet until the rest comes.
                Thread.Sleep(300);
                peer.Write(Sub(kickout, 5, kickout.Length - 5));
                //应答和推送一次写出：依次处理
                peer.Write(members.Concat(changes).ToArray());

                string ev;
                // Each event is awaited for up to five seconds, and the order must match the order
                // the packets were written.
                foreach (string expected in new[] { "groups", "users", "kickout 维护", "members", "changes" })
                {
                    Assert.True(events.TryTake(out ev, 5000));
                    Assert.Equal(expected, ev);
                }
                // Group 11 was sent with type TEMP, and the test expects the client's list to
                // store it as 2.
                Assert.Equal(2, chat.GroupList[11].type);
                // After the removal push for group 12, uid 8 must still be in MemberList with the
                // name it was sent with.
                Assert.Equal("张三", chat.MemberList[8].name);
                Assert.Equal(pushThread, ackThread);   //应答和推送一样在接收线程上处理，不在另一线程同时改动成员表
                chat.ConnectClose();
            }
        }

        /// <summary>
        /// Framing test packets through packet_encode gives them the same layout the client
        /// decodes.
        /// </summary>
        private static byte[] Packet(string type, byte[] body)
        {
            return Pttpro.packet_encode(type, body);
        }

        /// <summary>
        /// Returns a copy of count bytes from start; it is used to cut one packet into two writes.
        /// </summary>
        private static byte[] Sub(byte[] a, int start, int count)
        {
            byte[] r = new byte[count];
            Array.Copy(a, start, r, 0, count);
            return r;
        }

        /// <summary>
        /// The server end of one connection, on a loopback port of its own.
        /// </summary>
        private sealed class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, and Connect reads the chosen one back from
            /// LocalEndpoint after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private TcpClient client;
            private NetworkStream stream;

            public eChatMain Connect()
            {
                listener.Start();
                eChatMain chat = new eChatMain();
                chat.SERVER_IP = "127.0.0.1";
                chat.SERVER_PORT = ((IPEndPoint)listener.LocalEndpoint).Port;
                ManualResetEventSlim connected = new ManualResetEventSlim();
                // Only a result of 0 counts as connected; any other result leaves the wait to time
                // out and fail the test.
                chat.OnConnected += (s, e) => { if (e.result == 0) connected.Set(); };
                chat.Connect();
                // Blocks until the client's connection arrives; the accepted socket's stream is
                // the one Write later sends on.
                client = listener.AcceptTcpClient();
                stream = client.GetStream();
                Assert.True(connected.Wait(5000));
                return chat;
            }

            public void Write(byte[] data)
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }

            public void Dispose()
            {
                // client is still null if Connect was never called or failed before accepting.
                if (client != null)
                {
                    client.Close();
                }
                listener.Stop();
            }
        }
    }
}
