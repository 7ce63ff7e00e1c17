// Stands for ShanliTech.TCPFrameWork (outside code, not served): the TCP client eChatMain keeps to
// the dispatch server. Connect is asynchronous and reports ConnectedServer (ConnectedTestServer when
// asked) or ConnectedServerFailed; a receiving thread hands each chunk read to ReceivedDatagram
// (e.Client.DatagramByte, raw bytes: the caller reassembles packets); the server closing the
// connection raises DisConnectedServer, a socket error OnSocketError.
using System;
using System.Net.Sockets;
using System.Threading;

namespace ShanliTech.TCPFrameWork
{
    public delegate void NetEvent(object sender, NetEventArgs e);

    public delegate void NetEventConnectServerFail(object sender, Exception e);

    /// <summary>
    /// 一个连接会话：最近收到的数据
    /// </summary>
    public class Session
    {
        public byte[] DatagramByte { get; internal set; }
    }

    public class NetEventArgs : EventArgs
    {
        public NetEventArgs(Session client)
        {
            Client = client;
        }

        public Session Client { get; private set; }
    }

    public class TcpCli
    {
        private const int ReceiveBufferSize = 8192;

        private Socket socket;
        private Session session;
        private readonly object sendLock = new object();

        /// <summary>
        /// 报文解析器；为 null 时收到的字节原样交给 ReceivedDatagram
        /// </summary>
        public object Resovlver { get; set; }

        public event NetEvent ConnectedServer;
        public event NetEvent ConnectedTestServer;
        public event NetEventConnectServerFail ConnectedServerFailed;
        public event NetEvent DisConnectedServer;
        public event NetEvent ReceivedDatagram;
        public event NetEvent OnSocketError;

        public bool IsConnected
        {
            get
            {
                Socket s = socket;
                return s != null && s.Connected;
            }
        }

        public void Connect(string ip, int port)
        {
            Connect(ip, port, false);
        }

        /// <summary>
        /// 连接服务器（异步），结果由 ConnectedServer / ConnectedTestServer 或 ConnectedServerFailed 通知
        /// </summary>
        /// <param name="test">true 时连上后通知 ConnectedTestServer</param>
        public void Connect(string ip, int port, bool test)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            Session se = new Session();
            socket = s;
            session = se;
            s.BeginConnect(ip, port, ar =>
            {
                try
                {
                    s.EndConnect(ar);
                }
                catch (Exception e)
                {
                    s.Close();
                    if (socket == s)
                    {
                        socket = null;
                    }
                    if (ConnectedServerFailed != null)
                    {
                        ConnectedServerFailed(this, e);
                    }
                    return;
                }
                NetEvent connected = test ? ConnectedTestServer : ConnectedServer;
                if (connected != null)
                {
                    connected(this, new NetEventArgs(se));
                }
                Thread t = new Thread(() => ReceiveLoop(s, se));
                t.IsBackground = true;
                t.Start();
            }, null);
        }

        /// <summary>
        /// 发送数据，未连接或发送失败时抛出异常
        /// </summary>
        public void Send(byte[] datagram)
        {
            Socket s = socket;
            if (s == null)
            {
                throw new InvalidOperationException("未连接服务器");
            }
            lock (sendLock)
            {
                int sent = 0;
                while (sent < datagram.Length)
                {
                    sent += s.Send(datagram, sent, datagram.Length - sent, SocketFlags.None);
                }
            }
        }

        /// <summary>
        /// 关闭连接；连接着时通知 DisConnectedServer
        /// </summary>
        public void Close()
        {
            Socket s = socket;
            Session se = session;
            socket = null;
            if (s == null)
            {
                return;
            }
            bool wasConnected = s.Connected;
            try
            {
                if (wasConnected)
                {
                    s.Shutdown(SocketShutdown.Both);
                }
            }
            catch (SocketException)
            {
            }
            s.Close();
            if (wasConnected && DisConnectedServer != null)
            {
                DisConnectedServer(this, new NetEventArgs(se));
            }
        }

        private void ReceiveLoop(Socket s, Session se)
        {
            byte[] buffer = new byte[ReceiveBufferSize];
            while (true)
            {
                int n;
                try
                {
                    n = s.Receive(buffer);
                }
                catch (Exception)
                {
                    if (socket == s)
                    {
                        if (OnSocketError != null)
                        {
                            OnSocketError(this, new NetEventArgs(se));
                        }
                    }
                    return;
                }
                if (n == 0)
                {
                    //服务端关闭
                    if (socket == s)
                    {
                        socket = null;
                        s.Close();
                        if (DisConnectedServer != null)
                        {
                            DisConnectedServer(this, new NetEventArgs(se));
                        }
                    }
                    return;
                }
                byte[] datagram = new byte[n];
                Array.Copy(buffer, datagram, n);
                se.DatagramByte = datagram;
                if (ReceivedDatagram != null)
                {
                    ReceivedDatagram(this, new NetEventArgs(se));
                }
            }
        }
    }
}
