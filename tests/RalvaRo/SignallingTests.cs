using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Entity;
using Entity.NewEntity;
using ptt;
using RalvaRo;
using RalvaRo.Common;
using Xunit;

namespace Tests.RalvaRo
{
    /// <summary>
    /// eChatMain against a loopback peer standing for the dispatch server: what it sends arrives
    /// as ptt messages in Pttpro packets, and what the peer sends comes back as its events.
    /// </summary>
    public class SignallingTests
    {
        [Fact]
        public void LoginSendsMd5PasswordAndLoginAckSetsSelfAndConfigure()
        {
            using (Peer peer = new Peer())
            {
                eChatMain chat = peer.Connect();
                BlockingCollection<LoginEventArgs> logins = new BlockingCollection<LoginEventArgs>();
                chat.OnLogin += (s, e) => logins.Add(e);

                ptt.rr.Login login = Sent<ptt.rr.Login, ptt.rr.Login.Builder>(peer, () => chat.Login(" ddy1 ", " pw "));
                Assert.Equal("ddy1", login.Name);
                Assert.Equal(MD5.md5("pw", 32), login.Password);

                peer.Write(Packet(ptt.rr.LoginAck.Descriptor.FullName, new ptt.rr.LoginAck.Builder().SetResult(Constants.E_SUCCESS)
                    .SetSelf(new ptt.User.Builder().SetUid(7).SetName("调度一").Build())
                    .SetConf(new ptt.Configure.Builder().SetDefaultGroup(3).Build()).Build().ToByteArray()));
                LoginEventArgs args;
                Assert.True(logins.TryTake(out args, 5000));
                Assert.Equal(7u, args.self.uid);
                Assert.Equal("调度一", chat.MyUser.name);
                Assert.Equal(3u, chat.MyConf.default_group);

                //登录后才能改密码（原密码与登录密码比对），两个密码都以 MD5 发出
                ptt.rr.ChangePassword cp = Sent<ptt.rr.ChangePassword, ptt.rr.ChangePassword.Builder>(peer, () => chat.ChangePassword("pw", "new"));
                Assert.Equal(MD5.md5("pw", 32), cp.OldPassword);
                Assert.Equal(MD5.md5("new", 32), cp.NewPassword);
                chat.ConnectClose();
            }
        }

        [Fact]
        public void EachRequestArrivesAsItsMessageWithTheValuesGiven()
        {
            using (Peer peer = new Peer())
            {
                eChatMain chat = peer.Connect();
                chat.MyUser = new MsgUser { uid = 7 };

                Assert.Equal(1u, Sent<ptt.rr.QueryDepartmentTree, ptt.rr.QueryDepartmentTree.Builder>(peer, () => chat.GetDepartments(1)).Did);
                Sent<ptt.rr.QueryGroup, ptt.rr.QueryGroup.Builder>(peer, () => chat.GetGroups());
                Assert.Equal(5u, Sent<ptt.rr.JoinGroup, ptt.rr.JoinGroup.Builder>(peer, () => chat.EnterGroup(5)).Gid);
                Assert.Equal(new uint[] { 1, 2 }, Sent<ptt.rr.QueryMembers, ptt.rr.QueryMembers.Builder>(peer, () => chat.QueryMembers("1,2")).GidsList);
                Assert.Equal(new uint[] { 9 }, Sent<ptt.rr.QueryMembers, ptt.rr.QueryMembers.Builder>(peer, () => chat.QueryMembers(9u)).GidsList);
                Assert.Equal(new uint[] { 2 }, Sent<ptt.rr.QueryDepartmentMembers, ptt.rr.QueryDepartmentMembers.Builder>(peer, () => chat.QueryDepartmentMembers(new uint[] { 2 })).DidsList);
                ptt.rr.QueryUsers qu = Sent<ptt.rr.QueryUsers, ptt.rr.QueryUsers.Builder>(peer, () => chat.QueryUsers(4, new uint[] { 8 }));
                Assert.True(qu.Gid == 4 && qu.UidsList[0] == 8);
                Assert.Equal(5u, Sent<ptt.rr.RequestMic, ptt.rr.RequestMic.Builder>(peer, () => chat.RequestMic(5)).Gid);
                //临时呼叫带上自己
                Assert.Equal(new uint[] { 8, 9, 7 }, Sent<ptt.rr.Call, ptt.rr.Call.Builder>(peer, () => chat.TempCall("8,9")).UidsList);
                ptt.rr.Dispatch d = Sent<ptt.rr.Dispatch, ptt.rr.Dispatch.Builder>(peer, () => chat.Dispatch(4, "8,9"));
                Assert.True(d.Gid == 4 && d.UidsList.Count == 2 && d.UidsList[1] == 9);
                Assert.Equal(8u, Sent<ptt.rr.TakeMic, ptt.rr.TakeMic.Builder>(peer, () => chat.TakebackMic(8)).Uid);
                //只带所设的一项
                ptt.rr.ConfigureUsers audio = Sent<ptt.rr.ConfigureUsers, ptt.rr.ConfigureUsers.Builder>(peer, () => chat.ConfigureUser("8", false));
                Assert.True(audio.HasAudioEnabled && !audio.AudioEnabled && !audio.HasLocationOn && audio.UidsList[0] == 8);
                ptt.rr.ConfigureUsers location = Sent<ptt.rr.ConfigureUsers, ptt.rr.ConfigureUsers.Builder>(peer, () => chat.ConfigureUserLocation("8", true));
                Assert.True(location.HasLocationOn && location.LocationOn && !location.HasAudioEnabled);
                ptt.rr.PostWorksheet w = Sent<ptt.rr.PostWorksheet, ptt.rr.PostWorksheet.Builder>(peer, () => chat.PostContentText("到3号门", "8"));
                Assert.True(w.Content == "到3号门" && w.Audio == null && w.UidsList[0] == 8);
                Assert.Equal(5u, Sent<ptt.rr.LeaveGroup, ptt.rr.LeaveGroup.Builder>(peer, () => chat.LeftGroup(5)).Gid);
                Sent<ptt.net.Ping, ptt.net.Ping.Builder>(peer, () => chat.HeartBeat());
                //服务器 Ping，客户端回 Pong
                peer.Write(Packet(ptt.net.Ping.Descriptor.FullName, new byte[0]));
                byte[] body;
                Assert.Equal(ptt.net.Pong.Descriptor.FullName, peer.Read(out body));
                Sent<ptt.rr.Logout, ptt.rr.Logout.Builder>(peer, () => chat.LoginOut());

                chat.ConnectClose();
                Assert.False(chat.GetGroups());
            }
        }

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

                byte[] groups = Packet(ptt.push.GroupListChanged.Descriptor.FullName, new ptt.push.GroupListChanged.Builder()
                    .AddUpdateGroups(new ptt.Group.Builder().SetGid(11).SetName("巡逻").SetType(ptt.Group.Types.GroupType.TEMP).Build()).Build().ToByteArray());
                byte[] users = Packet(ptt.push.UsersChanged.Descriptor.FullName, new ptt.push.UsersChanged.Builder()
                    .AddUsers(new ptt.User.Builder().SetUid(8).SetName("张三").Build()).Build().ToByteArray());
                byte[] kickout = Packet(ptt.push.Kickout.Descriptor.FullName, new ptt.push.Kickout.Builder().SetReason("维护").Build().ToByteArray());

                //两个报文一次写出
                byte[] both = new byte[groups.Length + users.Length];
                groups.CopyTo(both, 0);
                users.CopyTo(both, groups.Length);
                peer.Write(both);
                //一个报文分两次写出
                peer.Write(Sub(kickout, 0, 5));
                Thread.Sleep(300);
                peer.Write(Sub(kickout, 5, kickout.Length - 5));

                string ev;
                foreach (string expected in new[] { "groups", "users", "kickout 维护" })
                {
                    Assert.True(events.TryTake(out ev, 5000));
                    Assert.Equal(expected, ev);
                }
                Assert.Equal(2, chat.GroupList[11].type);
                Assert.Equal("张三", chat.MemberList[8].name);
                chat.ConnectClose();
            }
        }

        private static T Sent<T, TB>(Peer peer, Func<bool> request)
            where T : GeneratedMessage<T, TB>, new()
            where TB : GeneratedBuilder<T, TB>, new()
        {
            Assert.True(request());
            byte[] body;
            Assert.Equal(GeneratedMessage<T, TB>.Descriptor.FullName, peer.Read(out body));
            return new TB().MergeFrom(body).Build();
        }

        private static byte[] Packet(string type, byte[] body)
        {
            return Pttpro.packet_encode(type, body);
        }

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
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private TcpClient client;
            private NetworkStream stream;
            private byte[] buffer = new byte[65536];
            private int length;

            public eChatMain Connect()
            {
                listener.Start();
                eChatMain chat = new eChatMain();
                chat.SERVER_IP = "127.0.0.1";
                chat.SERVER_PORT = ((IPEndPoint)listener.LocalEndpoint).Port;
                ManualResetEventSlim connected = new ManualResetEventSlim();
                chat.OnConnected += (s, e) => { if (e.result == 0) connected.Set(); };
                chat.Connect();
                client = listener.AcceptTcpClient();
                stream = client.GetStream();
                stream.ReadTimeout = 5000;
                Assert.True(connected.Wait(5000));
                return chat;
            }

            public string Read(out byte[] body)
            {
                while (true)
                {
                    byte[] data = new byte[length], type = new byte[50];
                    uint datalen, typelen;
                    int used = Pttpro.packet_decode_to(buffer, (uint)length, data, (uint)data.Length, out datalen, type, 50, out typelen, 0);
                    if (used > 0)
                    {
                        Array.Copy(buffer, used, buffer, 0, length - used);
                        length -= used;
                        body = Sub(data, 0, (int)datalen);
                        return Encoding.ASCII.GetString(type, 0, (int)typelen);
                    }
                    int n = stream.Read(buffer, length, buffer.Length - length);
                    Assert.True(n > 0);
                    length += n;
                }
            }

            public void Write(byte[] data)
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }

            public void Dispose()
            {
                if (client != null)
                {
                    client.Close();
                }
                listener.Stop();
            }
        }
    }
}
