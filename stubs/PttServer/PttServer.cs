// Stands for the PTT dispatch server's signalling side: one TCP connection per client, ptt
// messages in Pttpro framing (the definitions in RalvaRo/src/ptt, shared with the client).
// Every answer comes from the data file and from what the clients did; nothing is canned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ptt;
using ptt.rr;
using ptt.push;

namespace PttServer
{
    public partial class PttServer
    {
        //应答结果，0 = E_SUCCESS，其余为失败原因
        public const int E_SUCCESS = 0, E_NO_USER = 1, E_PASSWORD = 2, E_NO_GROUP = 3, E_NOT_IN_GROUP = 4,
            E_MIC_BUSY = 5, E_AUDIO_DISABLED = 6, E_NO_RIGHT = 7, E_NOT_HOLDER = 8, E_NOBODY = 9;

        private readonly PttData data;
        private readonly TcpListener listener;
        private readonly MicRelay relay;
        private readonly int pingMs;
        private readonly object sync = new object();
        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<string, Action<Session, byte[]>> handlers = new Dictionary<string, Action<Session, byte[]>>();
        private uint nextTempGid;

        public Action<string> Log = s => { };

        public PttServer(PttData data, IPAddress address, int tcpPort, int udpPort, int pingMs)
        {
            this.data = data;
            this.pingMs = pingMs;
            listener = new TcpListener(address, tcpPort);
            relay = new MicRelay(address, udpPort);
            relay.ListenersOf = ListenersOf;
            nextTempGid = Math.Max(1000, data.Groups.Select(g => g.Gid).DefaultIfEmpty(0u).Max() + 1);

            On<Login>(DoLogin);
            On<Logout>(DoLogout);
            On<ChangePassword>(DoChangePassword);
            On<QueryDepartmentTree>(DoQueryDepartmentTree);
            On<QueryGroup>(DoQueryGroup);
            On<QueryMembers>(DoQueryMembers);
            On<QueryDepartmentMembers>(DoQueryDepartmentMembers);
            On<QueryUsers>(DoQueryUsers);
            On<JoinGroup>(DoJoinGroup);
            On<LeaveGroup>(DoLeaveGroup);
            On<RequestMic>(DoRequestMic);
            On<ReleaseMic>(DoReleaseMic);
            On<Call>(DoCall);
            On<Dispatch>(DoDispatch);
            On<TakeMic>(DoTakeMic);
            On<ConfigureUsers>(DoConfigureUsers);
            On<PostWorksheet>(DoPostWorksheet);
            On<ptt.net.Ping>((s, m) => { });    //客户端心跳：收到即算活着
            On<ptt.net.Pong>((s, m) => { });
        }

        public int TcpPort { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
        public int UdpPort { get { return relay.Port; } }

        public void Start()
        {
            listener.Start();
            relay.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "PttServer.Accept" }.Start();
            new Thread(PingLoop) { IsBackground = true, Name = "PttServer.Ping" }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            relay.Stop();
            lock (sync)
            {
                foreach (Session s in sessions.ToArray()) s.Client.Close();
            }
        }

        //登记一种请求的处理：按类型名分发，消息体按其 protobuf 契约解码
        private void On<TMessage>(Action<Session, TMessage> handler) where TMessage : class
        {
            handlers[TypeName(typeof(TMessage))] = (s, body) =>
            {
                TMessage m;
                using (var ms = new System.IO.MemoryStream(body)) m = ProtoBuf.Serializer.Deserialize<TMessage>(ms);
                if (typeof(TMessage).Namespace != "ptt.net") Log(s.Name + " -> " + typeof(TMessage).FullName);
                handler(s, m);
            };
        }

        //X.Descriptor.FullName
        private static string TypeName(Type t)
        {
            var p = t.GetProperty("Descriptor", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
            return ((MessageDescriptor)p.GetValue(null, null)).FullName;
        }

        #region 连接
        private class Session
        {
            public TcpClient Client;
            public UserRec User;          //登录后的用户，未登录为 null
            public uint Gid;              //当前所在群组，0 = 不在群组
            public DateTime LastSeen = DateTime.Now;
            public string Name { get { return User == null ? Client.Client.RemoteEndPoint.ToString() : User.Name; } }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Session s = new Session { Client = client };
                lock (sync) sessions.Add(s);
                new Thread(() => ReadLoop(s)) { IsBackground = true, Name = "PttServer.Session" }.Start();
            }
        }

        private void ReadLoop(Session s)
        {
            byte[] buffer = new byte[4096];
            int used = 0;
            try
            {
                NetworkStream stream = s.Client.GetStream();
                while (true)
                {
                    if (used == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
                    int n = stream.Read(buffer, used, buffer.Length - used);
                    if (n <= 0) break;
                    used += n;
                    while (true)
                    {
                        byte[] body = new byte[used], type = new byte[256];
                        uint bodyLen, typeLen;
                        int packet = Pttpro.packet_decode_to(buffer, (uint)used, body, (uint)body.Length, out bodyLen, type, (uint)type.Length, out typeLen, 0);
                        if (packet < 0) throw new InvalidOperationException("bad packet");
                        if (packet == 0) break;
                        Array.Copy(buffer, packet, buffer, 0, used - packet);
                        used -= packet;
                        Array.Resize(ref body, (int)bodyLen);
                        Handle(s, System.Text.Encoding.ASCII.GetString(type, 0, (int)typeLen), body);
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is System.IO.IOException || e is ObjectDisposedException || e is SocketException))
                    Log("session " + s.Name + ": " + e.Message);
            }
            Drop(s);
        }

        private void Handle(Session s, string type, byte[] body)
        {
            lock (sync)
            {
                s.LastSeen = DateTime.Now;
                Action<Session, byte[]> handler;
                if (!handlers.TryGetValue(type, out handler))
                {
                    Log(s.Name + ": unknown " + type);
                }
                else if (s.User == null && type != Login.Descriptor.FullName && !type.StartsWith("ptt.net."))
                {
                    Log(s.Name + ": " + type + " before login, dropped");
                }
                else
                {
                    handler(s, body);
                }
            }
        }

        //连接断开：离开群组（其他成员收到 MembersChanged），麦克随之释放
        private void Drop(Session s)
        {
            lock (sync)
            {
                if (!sessions.Remove(s)) return;
                if (s.User != null)
                {
                    Log(s.Name + " disconnected");
                    SignOff(s);
                }
            }
            s.Client.Close();
        }

        private void PingLoop()
        {
            while (true)
            {
                Thread.Sleep(pingMs);
                List<Session> dead = new List<Session>();
                lock (sync)
                {
                    foreach (Session s in sessions)
                    {
                        if ((DateTime.Now - s.LastSeen).TotalMilliseconds > 3 * pingMs) dead.Add(s);
                        else Send(s, new ptt.net.Ping.Builder().Build());
                    }
                }
                foreach (Session s in dead)
                {
                    Log(s.Name + " silent, closed");
                    Drop(s);
                }
            }
        }

        private void Send(Session s, object m)
        {
            string type = TypeName(m.GetType());
            byte[] body;
            using (var ms = new System.IO.MemoryStream())
            {
                ProtoBuf.Serializer.NonGeneric.Serialize(ms, m);
                body = ms.ToArray();
            }
            byte[] packet = Pttpro.packet_encode(type, body);
            try
            {
                lock (s) s.Client.GetStream().Write(packet, 0, packet.Length);
                if (!(m is ptt.net.Ping)) Log(s.Name + " <- " + type);
            }
            catch (Exception e)
            {
                Log(s.Name + ": sending " + type + " failed, " + e.Message);
            }
        }
        #endregion
    }
}
