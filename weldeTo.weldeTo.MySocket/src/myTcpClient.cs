/*
 * Connects to a TCP server asynchronously and delivers received data to subscribers from a
 * thread-pool thread, alongside a lock-guarded table that groups sockets by command and key.
 * TcpConn creates the socket, optionally binds a local endpoint, and starts the connect.
 * ConnectCallback sets _TcpConYN, starts CheckDataQueue and posts the first receive;
 * ReceiveCallback then enqueues each chunk under QueueLock and posts the next receive.
 * CheckDataQueue polls every 10 ms while _TcpConYN is true and either raises TcpRevMsg directly
 * when iAgreements is 0 or passes chunks to GroupPackage, whose CompletePackage handler raises
 * TcpRevMsg. A zero-byte read or a socket error clears _TcpConYN, closes the socket and raises
 * TcpExMsg.
 */
namespace weldeTo.weldeTo.MySocket
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// 基于TCP客户端
    /// </summary>
    public class myTcpClient
    {
        private string strTcpIp;
        private string strTcpBindIp;//绑定本机IP
        private int TcpPort;
        private int bindPort;//绑定的本机端口
        private int bufferSize;//缓存区大小

        private Socket _sockTcp;
        private byte[] revData;
        /// <summary>
        /// Connection flag read by CheckDataQueue, whose loop runs only while it is true, and by
        /// both send methods, which send nothing while it is false.
        /// </summary>
        private bool _TcpConYN;
        /// <summary>
        /// Set only by the constructor taking a bind address; makes TcpConn bind strTcpBindIp and
        /// bindPort before connecting.
        /// </summary>
        private bool bindYN=false;
        /// <summary>
        /// 0 sends raw chunks straight to TcpRevMsg; any other value goes to
        /// GroupPackage.GroupBuffer together with each chunk.
        /// </summary>
        private int iAgreements;//协议类型
        /// <summary>
        /// Picks the message text: 0 gives Chinese, 1 gives English, and any other value leaves
        /// strMsg and strSys unset.
        /// </summary>
        private int iLanguageType;
        /// <summary>
        /// socket消息的队列
        /// </summary>
        private Queue<RevMsg> revQueue;

        /// <summary>
        /// 队列锁
        /// </summary>
        private object QueueLock = new object();

        /// <summary>
        /// 标识每个包的缓存区
        /// </summary>
        GroupPackage groupPackage;

        /// <summary>
        /// 初始化myTcpClient对象，并注册事件
        /// </summary>
        /// <param name="strIp">TCP客户端服务器地址</param>
        /// <param name="iPort">TCP客户端服务器端口</param>
        public myTcpClient(string strIp, int iPort)
        {
            strTcpIp = strIp;
            TcpPort = iPort;
            // Each receive returns at most this many bytes, so a 5000-byte server message arrives
            // as at least three chunks, since TCP keeps no message boundaries.
            bufferSize = 2048;
            // The default of 1 routes data through GroupPackage rather than straight to TcpRevMsg.
            iAgreements = 1;
            iLanguageType = 0;
            groupPackage = new GroupPackage();
            // Subscribed once per instance in every constructor, so repeated TcpConn calls do not
            // add handlers.
            groupPackage.CompletePackage += new EventHandler<RevMsg>(groupPackage_CompletePackage);
        }

        /// <summary>
        /// 初始化myTcpClient对象
        /// </summary>
        /// <param name="strIp">TCP客户端服务器地址</param>
        /// <param name="iPort">TCP客户端服务器端口</param>
        public myTcpClient(string strIp, int iPort, int _iAgreements, int _iLanguageType)
        {
            strTcpIp = strIp;
            TcpPort = iPort;
            bufferSize = 2048;
            iAgreements = _iAgreements;
            iLanguageType = _iLanguageType;
            groupPackage = new GroupPackage();
            groupPackage.CompletePackage += new EventHandler<RevMsg>(groupPackage_CompletePackage);
        }

        /// <summary>
        /// 初始化myTcpClient对象，并注册事件
        /// </summary>
        /// <param name="strIp">TCP客户端服务器地址</param>
        /// <param name="iPort">TCP客户端服务器端口</param>
        public myTcpClient(string strIp, int iPort,string strBindIp,int iBindPort)
        {
            strTcpIp = strIp;
            TcpPort = iPort;
            strTcpBindIp = strBindIp;
            bindPort = iBindPort;
            bindYN = true;
            bufferSize = 2048;
            iAgreements = 1;
            iLanguageType = 0;
            groupPackage = new GroupPackage();
            groupPackage.CompletePackage += new EventHandler<RevMsg>(groupPackage_CompletePackage);
        }

        public Socket sockTcp
        {
            get { return _sockTcp; }
            set { _sockTcp = value; }
        }

        /// <summary>
        /// Writable from outside; setting it false stops CheckDataQueue and makes the send methods
        /// skip sending, without closing the socket.
        /// </summary>
        public bool TcpConYN
        {
            get { return _TcpConYN; }
            set { _TcpConYN = value; }
        }

        #region 客户端连接、接收、发送数据等等

        /// <summary>
        ///  连接TCP服务器
        /// </summary>
        public void TcpConn()
        {
            try
            {
                // A new queue per connect attempt drops anything left from an earlier connection.
                revQueue = new Queue<RevMsg>();//消息队列

                _TcpConYN = false;
                IPAddress ip = IPAddress.Parse(strTcpIp);
                IPEndPoint point = new IPEndPoint(ip, TcpPort);
                _sockTcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);//TCP连接

                if (_sockTcp != null)
                {
                    if (bindYN)
                    {
                        // Bind must come before BeginConnect to fix the local endpoint; a port
                        // already in use throws SocketException and raises TcpExMsg, while a
                        // malformed strTcpBindIp throws FormatException and is only logged.
                        _sockTcp.Bind(new IPEndPoint(IPAddress.Parse(strTcpBindIp), bindPort));
                    }
                    // Returns at once; success or failure is reported later from ConnectCallback
                    // on a pool thread.
                    _sockTcp.BeginConnect(point, new AsyncCallback(ConnectCallback), _sockTcp);//异步连接
                }
                else
                {
                    _TcpConYN = false;
                    _sockTcp = null;
                    if (TcpClose != null)
                    {
                        RevMsg revMsg = new RevMsg();
                        switch (iLanguageType)
                        {
                            case 0: { revMsg.strMsg = "未连接服务器"; break; }
                            case 1: { revMsg.strMsg = "Not connected to server"; break; }
                        }
                        TcpClose(this, revMsg);
                    }
                }

            }
            catch (SocketException ex)
            {
                _TcpConYN = false;
                _sockTcp = null;
                if (TcpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    switch (iLanguageType)
                    {
                        case 0: { revMsg.strMsg = "未连接服务器"; break; }
                        case 1: { revMsg.strMsg = "Not connected to server"; break; }
                    }
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    TcpExMsg(this, revMsg);
                }
            }
            catch (Exception ex)
            {
                _TcpConYN = false;
                _sockTcp = null;
                // Failures other than SocketException, such as a malformed strTcpIp from
                // IPAddress.Parse, are only logged and raise no event.
                Logger.Trace(ex);
            }
        }

        /// <summary>
        /// TCP异步回调方法
        /// </summary>
        /// <param name="ar">异步信息</param>
        private void ConnectCallback(IAsyncResult ar)//异步回调函数
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;
                socket.EndConnect(ar);//连接失败时抛出异常

                // _TcpConYN must be true before CheckDataQueue starts, or its loop would end at
                // once.
                _TcpConYN = true;
                ThreadPool.QueueUserWorkItem(CheckDataQueue);//检测队列
                if (TcpStart != null)
                {
                    RevMsg revMsg = new RevMsg();
                    switch (iLanguageType)
                    {
                        case 0: { revMsg.strSys = "系统信息"; revMsg.strMsg = "已与服务器连接"; break; }
                        case 1: { revMsg.strSys = "system message"; revMsg.strMsg = "connected to server"; break; }
                    }
                    // TcpStart runs before the first receive is posted, so no data is queued while
                    // a TcpStart handler is still running.
                    TcpStart(this, revMsg);

                }
                revData = new byte[bufferSize];
                // Only the first receive is posted here; ReceiveCallback posts each following one.
                socket.BeginReceive(revData, 0, bufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), socket);//申请数据
            }
            catch (SocketException ex)
            {
                _TcpConYN = false;
                // On connect failure the socket is closed and SocketRevbufferRemove is called with
                // it before TcpExMsg is raised.
                _sockTcp.Close();
                groupPackage.SocketRevbufferRemove(_sockTcp);
                if (TcpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    switch (iLanguageType)
                    {
                        case 0: { revMsg.strSys = "系统信息"; revMsg.strMsg = "未连接服务器"; break; }
                        case 1: { revMsg.strSys = "system message"; revMsg.strMsg = "Not connected to server"; break; }
                    }
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    TcpExMsg(this, revMsg);
                }
            }
            catch (Exception ex)
            {
                _TcpConYN = false;
                _sockTcp.Close();
                groupPackage.SocketRevbufferRemove(_sockTcp);
                if (TcpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    switch (iLanguageType)
                    {
                        case 0: { revMsg.strSys = "系统信息"; revMsg.strMsg = "未连接服务器"; break; }
                        case 1: { revMsg.strSys = "system message"; revMsg.strMsg = "Not connected to server"; break; }
                    }
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    TcpExMsg(this, revMsg);
                }
                Logger.Trace(ex);
            }
        }

        /// <summary>
        /// 监听基于TCP端口的数据处理
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;
                // EndReceive returns 0 when the server has closed its side, which leads to the
                // disconnect branch below.
                int i = socket.EndReceive(ar);
                if (i > 0)
                {
                    RevMsg revMsg = new RevMsg();
                    // The whole buffer goes into the message, so RevByte is bufferSize long with
                    // only the first iRev bytes valid: 300 bytes read gives a 2048-byte RevByte
                    // with iRev 300. A new array is allocated before the repost so this one is not
                    // overwritten.
                    revMsg.RevByte = revData;
                    revMsg.iRev = i;
                    revMsg.socket = socket;

                    lock (QueueLock)
                    {
                        revQueue.Enqueue(revMsg);
                    }
                    revData = new byte[bufferSize];
                    socket.BeginReceive(revData, 0, bufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), socket);
                }
                else
                {
                    // Clearing the flag first stops CheckDataQueue after its current drain and
                    // makes later sends do nothing.
                    _TcpConYN = false;
                    if (_sockTcp.Connected)
                    {
                        _sockTcp.Shutdown(SocketShutdown.Both);
                    }
                    _sockTcp.Close();
                    groupPackage.SocketRevbufferRemove(_sockTcp);
                    if (TcpExMsg != null)
                    {
                        RevMsg revMsg = new RevMsg();
                        switch (iLanguageType)
                        {
                            case 0: { revMsg.strSys = "系统信息"; revMsg.strMsg = "与中心服务器断开"; revMsg.strEx = "与中心服务器断开"; break; }
                            case 1: { revMsg.strSys = "system message"; revMsg.strMsg = "Disconnected from the  server"; revMsg.strEx = "Disconnected from the  server"; break; }
                        }
                        TcpExMsg(this, revMsg);
                        return;
                    }
                }
            }
            catch (SocketException ex)
            {
                _TcpConYN = false;
                _sockTcp.Close();//TcpDispose 只关闭已连接的套接字
                if (TcpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    switch (iLanguageType)
                    {
                        case 0: { revMsg.strSys = "系统信息"; revMsg.strMsg = "与中心服务器断开"; break; }
                        case 1: { revMsg.strSys = "system message"; revMsg.strMsg = "Disconnected from the  server"; break; }
                    }
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    TcpExMsg(this, revMsg);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure clears the flag and is logged; no receive is posted again and
                // no event is raised.
                _TcpConYN = false;
                Logger.Trace(ex);
            }
        }

        /// <summary>
        /// Polls every 10 ms on a pool thread while _TcpConYN is true and drains the whole queue
        /// each pass, so TcpRevMsg handlers and GroupBuffer run on this thread one chunk at a time
        /// in receive order; an exception from either is logged and polling goes on.
        /// </summary>
        private void CheckDataQueue(object sender)//检测缓存队列
        {
            while (_TcpConYN)
            {
                Thread.Sleep(10);
                try
                {
                    while (revQueue.Count > 0)
                    {
                        RevMsg revMsg;

                        lock (QueueLock)
                        {
                            revMsg = revQueue.Dequeue();
                        }
                        // With iAgreements 0 each raw chunk is delivered as is, RevByte possibly
                        // longer than iRev; otherwise the chunk and iAgreements go to GroupBuffer,
                        // and TcpRevMsg is raised only from the CompletePackage handler below.
                        if (iAgreements == 0)
                        {
                            if (revMsg != null)
                            {
                                if (TcpRevMsg != null)
                                {
                                    TcpRevMsg(this, revMsg);
                                }
                            }
                        }
                        else
                        {
                            groupPackage.GroupBuffer(revMsg, iAgreements);//处理数据
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex);
                }
            }
        }

        /// <summary>
        /// Forwards each assembled package as TcpRevMsg with this client as sender and skips null
        /// packages.
        /// </summary>
        private void groupPackage_CompletePackage(object sender, RevMsg e)
        {//组包完成事件
            if (e != null)
            {
                if (TcpRevMsg != null)
                {
                    TcpRevMsg(this, e);
                }
            }
        }

        /// <summary>
        /// 同步发送数据
        /// </summary>
        /// <param name="SendData">传入的数据</param>
        public void TcpSendTo(byte[] SendData)
        {
            try
            {
                // While not connected the call does nothing and reports nothing.
                if (_sockTcp != null && _TcpConYN)
                {
                    // Send blocks the calling thread until the data is accepted by the socket; any
                    // error, including a null array, is only logged.
                    _sockTcp.Send(SendData);
                }
            }
            catch (SocketException ex)
            {
                Logger.Trace(ex);
            }
            catch (Exception ex)
            {
                Logger.Trace(ex);
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="SendData">传入的数据,任意的字符集编码</param>
        public void TcpSend(byte[] SendData)
        {
            try
            {
                if (_sockTcp != null && _TcpConYN)
                {
                    // BeginSend returns at once and completion is handled in SendCallback; a null
                    // array fails on Length and is only logged.
                    _sockTcp.BeginSend(SendData, 0, SendData.Length, SocketFlags.None, new AsyncCallback(SendCallback), _sockTcp);
                }
            }
            catch (SocketException ex)
            {
                Logger.Trace(ex);
            }
            catch (Exception ex)
            {
                Logger.Trace(ex);
            }
        }

        /// <summary>
        /// TCP异步回调方法
        /// </summary>
        /// <param name="ar">异步信息</param>
        private void SendCallback(IAsyncResult ar)//回调函数
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;
                // Send errors never raise TcpExMsg: socket and disposal errors are ignored and any
                // other error is only logged.
                socket.EndSend(ar);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Logger.Trace(ex);
            }
        }

        /// <summary>
        /// 断开与当前TCP服务器的连接
        /// </summary>
        public void TcpDispose()
        {
            // Closes only while _TcpConYN is true; if a callback has already cleared the flag and
            // closed the socket, this call just empties the queue.
            if (_sockTcp != null && _TcpConYN)
            {
                // Shutdown throws on a socket that is not connected, hence the Connected check.
                if (_sockTcp.Connected)
                {
                    _sockTcp.Shutdown(SocketShutdown.Both);//禁止接收和发送数据
                }
                _sockTcp.Close();//关闭socket连接
                _TcpConYN = false;//更改状态
            }
            if (revQueue != null)
            {
                lock (QueueLock)
                {
                    // Cleared under QueueLock because ReceiveCallback may still be enqueuing on a
                    // pool thread.
                    revQueue.Clear();
                }
            }
        }
        #endregion
        /// <summary>
        /// Raised from ConnectCallback on a pool thread after a successful connect.
        /// </summary>
        public event EventHandler<RevMsg> TcpStart;

        public event EventHandler<RevMsg> TcpClose;

        /// <summary>
        /// Raised on connect failure, on disconnect and on socket errors; strEx holds exception
        /// text, or a fixed disconnect notice after a zero-byte read.
        /// </summary>
        public event EventHandler<RevMsg> TcpExMsg;

        public event EventHandler<RevMsg> TcpRevMsg;
    }


    /// <summary>
    /// UDP 命令缓存区，同一用户会多次发送相同的请求即多次收到查询结果，使用缓存进行过滤
    /// Dictionary&lt;Pack_Cmd, Dictionary&lt;SIM+IP, List&lt;Socket&gt;&gt;&gt;
    /// </summary>
    public class UserSendCmd
    {
        /// <summary>
        /// Maps command byte to key string to the sockets that sent that command for that key;
        /// every access goes through objLock.
        /// </summary>
        Dictionary<byte, Dictionary<string, List<Socket>>> SendCmdList;
        private object objLock = new object();

        public UserSendCmd()
        {
            this.SendCmdList = new Dictionary<byte, Dictionary<string, List<Socket>>>();
        }

        /// <summary>
        /// Returns true only when the key is new for that command, and false whether a further
        /// socket is recorded or the socket is already listed; e.g. Add(5,"A",s1) gives true,
        /// Add(5,"A",s2) false, Add(5,"A",s1) false, Add(6,"A",s1) true.
        /// </summary>
        public bool Add(byte bytCmd, string strSim, Socket sock)
        {
            lock (objLock)
            {
                Dictionary<string, List<Socket>> simSockList;
                List<Socket> listSocket;

                if (this.SendCmdList.TryGetValue(bytCmd, out simSockList))
                {
                    if (simSockList.TryGetValue(strSim, out listSocket))
                    {
                        if (!listSocket.Contains(sock))
                        {
                            listSocket.Add(sock);
                            simSockList[strSim] = listSocket;
                            this.SendCmdList[bytCmd] = simSockList;
                            return false;
                        }
                        else
                        {//屏蔽用一个用户多次发送相同指令过滤
                            return false;
                        }
                    }
                    else
                    {
                        listSocket = new List<Socket>();
                        listSocket.Add(sock);
                        simSockList.Add(strSim, listSocket);
                        this.SendCmdList[bytCmd] = simSockList;
                        return true;
                    }
                }
                else
                {
                    listSocket = new List<Socket>();
                    listSocket.Add(sock);
                    simSockList = new Dictionary<string, List<Socket>>();
                    simSockList.Add(strSim, listSocket);
                    this.SendCmdList.Add(bytCmd, simSockList);
                    return true;
                }
            }
        }

        /// <summary>
        /// Removes one socket, and when the key's list becomes empty it drops the key so the next
        /// Add for it returns true again; the command entry stays even when empty, and an unknown
        /// command, key or socket is ignored.
        /// </summary>
        public void Remove(byte bytCmd, string strSim, Socket sock)
        {
            lock (objLock)
            {
                Dictionary<string, List<Socket>> simSockList;
                List<Socket> listSocket;

                if (this.SendCmdList.TryGetValue(bytCmd, out simSockList))
                {
                    if (simSockList.TryGetValue(strSim, out listSocket))
                    {
                        listSocket.Remove(sock);
                        if (listSocket.Count == 0)
                        {
                            simSockList.Remove(strSim);
                        }
                    }

                    this.SendCmdList[bytCmd] = simSockList;
                }
            }
        }
    }
}
