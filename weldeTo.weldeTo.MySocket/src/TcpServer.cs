/*
 * Runs a TCP server that reports its activity through events. TcpStar binds and listens, then
 * starts a chain of asynchronous accepts and a pool-thread loop that drains a receive queue. Each
 * accepted socket is added to a shared list under objLock and gets a chain of asynchronous
 * receives. Each received chunk is queued under QueueLock. The loop then either raises TcpRevMsg
 * with the raw chunk (iAgreements 0) or hands the chunk to GroupPackage, whose CompletePackage
 * event raises TcpRevMsg. The socket list and the queue are created in TcpStar. TcpDispose stops
 * the loop and closes the listener and all listed clients.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace weldeTo.weldeTo.MySocket
{
    /// <summary>
    /// Status, error and data notices all travel as RevMsg. Text fields are filled in Chinese or
    /// English according to iLanguageType.
    /// </summary>
    public class TcpServer
    {
        /// <summary>
        /// An empty string binds to IPAddress.Any. Any other value is parsed as an IP literal in
        /// TcpStar.
        /// </summary>
        private string strTcpIp;
        private int TcpPort;//服务端监听连接/发送/接收数据的端口
        private int bufferSize;//发送/接收数据时的缓冲区字节数组的大小
        /// <summary>
        /// Used as the listen backlog and as the initial capacity of the socket list.
        /// </summary>
        private int MaxConn;
        /// <summary>
        /// Filled by ReadCallback on I/O threads and drained by CheckDataQueue on one pool thread.
        /// Enqueue and Dequeue happen under QueueLock.
        /// </summary>
        private Queue<RevMsg> revQueue;       //接收数据队列 

        /// <summary>
        /// Raised after Bind and Listen succeed, before the socket list exists and before the first
        /// accept is posted.
        /// </summary>
        public event EventHandler<RevMsg> TcpStart;
        public event EventHandler<RevMsg> TcpAccept;
        public event EventHandler<RevMsg> TcpClose;
        /// <summary>
        /// Carries the exception text in strEx. Receive errors on a client are reported here, not
        /// through TcpClose.
        /// </summary>
        public event EventHandler<RevMsg> TcpExMsg;             //异常信息
        /// <summary>
        /// Raised on the CheckDataQueue pool thread, either with a raw chunk or with a package
        /// assembled by GroupPackage.
        /// </summary>
        public event EventHandler<RevMsg> TcpRevMsg;//接收到TCP信息以后 通知后台转发信息

        /// <summary>
        /// Returns the same list that the accept, receive and close paths change under the private
        /// objLock, not a copy. It is null until TcpStar runs.
        /// </summary>
        public List<Socket> SocketList
        {
            get { return _SocketList; }
            set { _SocketList = value; }
        }
        /// <summary>
        /// 0 forwards each received chunk unchanged. Any other value is passed to
        /// GroupPackage.GroupBuffer as the framing mode.
        /// </summary>
        private int iAgreements;
        /// <summary>
        /// Only 0 and 1 are handled. Any other value leaves strSys and strMsg unset in every
        /// notice.
        /// </summary>
        private int iLanguageType;//语言
        //管理TCP连接的连接队列
        private List<Socket> _SocketList;
        /// <summary>
        /// Read by CheckDataQueue as its loop condition and by AcceptStar to decide whether to
        /// retry after a non-socket exception.
        /// </summary>
        private bool bListen = true;          //监听和数据处理线程是否继续, TcpDispose 清除
        private object objLock = new object();                   //保护通讯用SOCE连接列表
        private object QueueLock = new object();                 //保护DATA队列
        /// <summary>
        /// One instance serves all clients. Its per-socket buffers are dropped through
        /// SocketRevbufferRemove when a client goes away.
        /// </summary>
        GroupPackage groupPackage;//解析数据包
        private Socket sockTcp;//监听套接字, TcpDispose 关闭

       
        /// <summary>
        /// Defaults: 2048-byte receive buffers, a backlog of 100, framing mode 1 and Chinese text.
        /// </summary>
        public TcpServer(string strIp, int iPort)
        {
            strTcpIp = strIp;
            TcpPort = iPort;
            bufferSize = 2048;
            MaxConn = 100;
            iAgreements = 1;
            iLanguageType = 0;
            groupPackage = new GroupPackage();
            // Packages completed by GroupPackage are forwarded to subscribers as TcpRevMsg.
            groupPackage.CompletePackage += new EventHandler<RevMsg>(groupPackage_CompletePackage);
        }
        //iAgreements 0无协议标记 1类KT标记 2消防标记 Agreement 
        //0 中文 1英文 
        public TcpServer(string strIp, int iPort, int _iAgreements, int _iLanguageType)
        {
            // Same as the two-argument form, but with the caller's framing mode and language.
            strTcpIp = strIp;
            TcpPort = iPort;
            bufferSize = 2048;
            MaxConn = 100;
            iAgreements = _iAgreements;
            iLanguageType = _iLanguageType;
            groupPackage = new GroupPackage();
            groupPackage.CompletePackage += new EventHandler<RevMsg>(groupPackage_CompletePackage);
        }

        //iAgreements 0无协议标记 1类KT标记 2消防标记 Agreement 
        //0 中文 1英文 
        public TcpServer(string strIp, int iPort, int bufferSize, int _iAgreements, int _iLanguageType,int MaxConn)
        {
            // bufferSize sets the length of every receive buffer and so the largest chunk one
            // receive can return.
            strTcpIp = strIp;
            TcpPort = iPort;
            this.bufferSize = bufferSize;
            this.MaxConn = MaxConn;
            iAgreements = _iAgreements;
            iLanguageType = _iLanguageType;
            groupPackage = new GroupPackage();
            groupPackage.CompletePackage += new EventHandler<RevMsg>(groupPackage_CompletePackage);
        }
        /// <summary>
        /// 高级通信服务模式-后台线程
        /// </summary>
        public void TcpStar()
        {
            try
            {
                // A fresh queue is made on every start, so the worker loop and receive callbacks
                // started by this call share it.
                revQueue = new Queue<RevMsg>();
                IPAddress ip = IPAddress.Any;
                // Text that is not an IP literal makes IPAddress.Parse throw FormatException. That
                // lands in the general catch and is reported as a plain "listening failed", not as
                // the invalid-address message.
                if (strTcpIp != string.Empty)
                {
                    ip = IPAddress.Parse(strTcpIp);
                }
                IPEndPoint myTcpPoint = new IPEndPoint(ip, TcpPort);
                // An IPv4 stream socket, so only IPv4 addresses can be bound.
                sockTcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                sockTcp.Bind(myTcpPoint);//将套接字和IP地址与端口绑定
                sockTcp.Listen(MaxConn);//开始侦听，设置最大连接数

                //启用TCP保持连接机制
                sockTcp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                sockTcp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, true);

                // A TcpStart handler that reads SocketList sees the value from before this call,
                // null on a first start.
                if (TcpStart != null)
                {
                    RevMsg tempRevMsg = new RevMsg();
                  

                    switch (iLanguageType)
                    {
                        case 0:
                            tempRevMsg.strSys = "系统信息";
                            tempRevMsg.strMsg ="监听成功,正在监听TCP端口" + TcpPort.ToString();
                            break;
                        case 1:
                            tempRevMsg.strSys = "system message";
                            tempRevMsg.strMsg = "listening success,listening TCP port" + TcpPort.ToString();
                            break;
                    }
                    
                    TcpStart.Invoke(this, tempRevMsg);
                }
                //根据最大连接数初始化tcp通讯连接队列
                _SocketList = new List<Socket>(MaxConn);
                //启动一个工作线程 处理接收数据
                ThreadPool.QueueUserWorkItem(new WaitCallback(CheckDataQueue));
                // Posts the first accept and returns at once. Later accepts are posted from
                // AcceptCallback.
                AcceptStar(sockTcp);
            }
            catch (SocketException se)
            {
                // Bind or Listen failed, so no accept or worker has been started on this listener.
                if (sockTcp != null) sockTcp.Close();//绑定或监听失败, 释放监听套接字
                // AddressAlreadyInUse comes from Bind when another socket holds the port.
                // AddressNotAvailable comes when the IP is not one of this machine's addresses.
                switch (se.SocketErrorCode)
                {
                    case SocketError.AddressAlreadyInUse://监听端口被占用
                        if (TcpExMsg != null)
                        {
                            RevMsg tempRevMsg = new RevMsg();
                            
                            switch (iLanguageType)
                            {
                                case 0:
                                    tempRevMsg.strSys = "系统信息";
                                    tempRevMsg.strMsg = "监听失败,TCP端口" + TcpPort + "被占用";
                                    break;
                                case 1:
                                    tempRevMsg.strSys = "system message";
                                    tempRevMsg.strMsg = "listening failed,TCP port" + TcpPort.ToString() + " is occupied";
                                    break;
                            }
                            
                            // Message and stack trace are joined into one string for the handler.
                            tempRevMsg.strEx = se.Message + se.StackTrace;
                            TcpExMsg.Invoke(this, tempRevMsg);
                        }
                        break;
                    case SocketError.AddressNotAvailable://监听地址无效
                        
                        if (TcpExMsg != null)
                        {
                            RevMsg tempRevMsg = new RevMsg();
                            
                            switch (iLanguageType)
                            {
                                case 0:
                                    tempRevMsg.strSys = "系统信息";
                                    tempRevMsg.strMsg = "监听失败,IP地址" + strTcpIp + "无效";
                                    break;
                                case 1:
                                    tempRevMsg.strSys = "system message";
                                    tempRevMsg.strMsg = "listening failed,IP" + strTcpIp + " invalid";
                                    break;
                            }
                            
                            tempRevMsg.strEx = se.Message + se.StackTrace;
                            TcpExMsg.Invoke(this, tempRevMsg);
                        }
                        break;
                    default://端口监听异常
                        if (TcpExMsg != null)
                        {
                            RevMsg tempRevMsg = new RevMsg();
                            
                            switch (iLanguageType)
                            {
                                case 0:
                                    tempRevMsg.strSys = "系统信息";
                                    tempRevMsg.strMsg = "TCP监听失败";
                                    break;
                                case 1:
                                    tempRevMsg.strSys = "system message";
                                    tempRevMsg.strMsg = "TCP listening failed";
                                    break;
                            }
                            
                            tempRevMsg.strEx = se.Message + se.StackTrace;
                            TcpExMsg.Invoke(this, tempRevMsg);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                //监听异常
                if (TcpExMsg != null)
                {
                    RevMsg tempRevMsg = new RevMsg();

                    switch (iLanguageType)
                    {
                        case 0:
                            tempRevMsg.strSys = "系统信息";
                            tempRevMsg.strMsg = "监听失败";
                            break;
                        case 1:
                            tempRevMsg.strSys = "system message";
                            tempRevMsg.strMsg = "listening failed";
                            break;
                    }

                    tempRevMsg.strEx = e.Message + e.StackTrace;
                    TcpExMsg.Invoke(this, tempRevMsg);
                }
            }
        }
        /// <summary>
        /// Keeps exactly one accept pending on the listener. A SocketException is retried at once
        /// with no bListen check. Other exceptions are retried only while bListen is set. After
        /// TcpDispose closes the listener, BeginAccept throws ObjectDisposedException and bListen
        /// is false, so the chain ends.
        /// </summary>
        private void AcceptStar(Socket _sockTcp)
        {
            try
            {
                _sockTcp.BeginAccept(new AsyncCallback(AcceptCallback), _sockTcp);
            }
            catch (SocketException err)
            {
                AcceptStar(_sockTcp);
                Logger.Trace(err);
            }
            catch (Exception err)
            {
                if (bListen) AcceptStar(_sockTcp);
                Logger.Trace(err);
            }
        }

        /// <summary>
        /// 为一个连接的客户端保存客户端的数据信息
        /// </summary>
        public class StateObject
        {
            /// <summary>
            /// A new StateObject is made for each receive, so a buffer already queued is never
            /// written again by the next receive.
            /// </summary>
            public Byte[] buffer;    //数据缓存  
            public Socket workSocket; //客户端连接
            public string strRemote; //客户端地址, 接收失败后 RemoteEndPoint 已读不到

            /// <summary>
            /// 根据映射时设的预定义包大小设定缓存区
            /// </summary>
            /// <param name="bufferSize"></param>
            public StateObject(Int32 bufferSize)
            {
                // Sized by the server's bufferSize, passed in by AcceptCallback and ReadCallback.
                buffer = new Byte[bufferSize];
            }
        }
        #region TCP
        /// <summary>
        /// 处理客户端的连接请求,接受客户端的连接
        /// </summary>
        /// <param name="ar"></param>
        private void AcceptCallback(IAsyncResult ar)
        {
            // Posts the next accept before EndAccept, so a failure with this client does not stop
            // the server from accepting others.
            Socket sockListen = (Socket)ar.AsyncState;
            try
            {
                AcceptStar(sockListen);//重启开始监听

                StateObject state = new StateObject(bufferSize);//初始化一个回调的对象实例//也缓存初始化
                state.workSocket = sockListen.EndAccept(ar);
                string strRemote = state.strRemote = state.workSocket.RemoteEndPoint.ToString();
                lock (objLock)
                {
                    // Listed before TcpAccept is raised, so a handler can send to the new socket
                    // at once: TcpSend and TcpSendTo accept only listed sockets.
                    _SocketList.Add(state.workSocket);
                }
                //通信连接
                if (TcpAccept != null)
                {
                    RevMsg tempRevMsg = new RevMsg();//赋值一个接受数据事件
                    tempRevMsg.strIP = strRemote;
                    tempRevMsg.socket = state.workSocket;

                    switch (iLanguageType)
                    {
                        case 0:
                            tempRevMsg.strSys = "系统信息";
                            tempRevMsg.strMsg = strRemote + "已连接";
                            break;
                        case 1:
                            tempRevMsg.strSys = "system message";
                            tempRevMsg.strMsg = strRemote + "Connected";
                            break;
                    }
                    
                    TcpAccept.Invoke(this, tempRevMsg);//建立通知
                }

                // The first receive is posted only after the TcpAccept handlers return. Data sent
                // earlier waits in the socket's receive buffer.
                state.workSocket.BeginReceive(state.buffer, 0, bufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);//接受数据开始
            }
            catch (SocketException err)
            {
                Logger.Trace(err);
            }
            catch (Exception err)
            {
                Logger.Trace(err);
            }
        }

        /// <summary>
        /// 接收客户端发送过来的数据,接受回调
        /// </summary>
        /// <param name="ar"></param>
        private void ReadCallback(IAsyncResult ar)
        {
            // Each call handles one completed receive and, on success, posts the next one for the
            // same client.
            StateObject state; int iRevSize;
            try
            {
                state = (StateObject)ar.AsyncState;
                iRevSize = state.workSocket.EndReceive(ar); //结束该次接收，并且返回接收到的数据大小

                // A positive count means data. Zero means the peer closed its side in an orderly
                // way.
                if (iRevSize > 0)
                {
                    //package
                    RevMsg revPackage = new RevMsg();
                    // The whole buffer is passed on, so consumers must use iRev. For example, 10
                    // bytes into a 2048-byte buffer gives iRev 10, and bytes 10 to 2047 are zero.
                    revPackage.RevByte = state.buffer;
                    revPackage.iRev = iRevSize;
                    revPackage.socket = state.workSocket;
                    lock (QueueLock)
                    {
                        revQueue.Enqueue(revPackage);
                    }
                    //继续开始下一个接收
                    state = new StateObject(bufferSize) { strRemote = state.strRemote };
                    state.workSocket = revPackage.socket;
                    state.workSocket.BeginReceive(state.buffer, 0, bufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), state);
                }
                else//断开连接
                {
                    // The socket is still open here, so RemoteEndPoint can still be read.
                    string strRemoteIP = state.workSocket.RemoteEndPoint.ToString();
                    lock (objLock)
                    {
                        // Removed before shutdown and close, so later TcpSend calls for this
                        // socket find it unlisted and do nothing.
                        _SocketList.Remove(state.workSocket);
                    }
                    //删除端口
                    groupPackage.SocketRevbufferRemove(state.workSocket);
                    //关闭套接字
                    if (state.workSocket.Connected)
                    {
                        state.workSocket.Shutdown(SocketShutdown.Both);
                    }

                    //断开连接通知
                    if (TcpClose != null)
                    {
                        RevMsg tempRevMsg = new RevMsg();
                        tempRevMsg.strIP = strRemoteIP;
                        tempRevMsg.socket = state.workSocket;
                       
                        switch (iLanguageType)
                        {
                            case 0:
                                tempRevMsg.strSys = "系统信息";
                                tempRevMsg.strMsg = strRemoteIP + "断开连接";
                                break;
                            case 1:
                                tempRevMsg.strSys = "system message";
                                tempRevMsg.strMsg = strRemoteIP + "disconnect";
                                break;
                        }
                        // TcpClose is raised only on this zero-byte path, before Close, so
                        // handlers still get the socket object.
                        TcpClose.Invoke(this, tempRevMsg);
                    }
                    //关闭连接
                    state.workSocket.Close();
                }
            }
            catch (SocketException se)
            {
                try
                {
                    // Repeats the zero-byte cleanup but reports through TcpExMsg with the
                    // exception text. It uses the address saved in strRemote.
                    state = (StateObject)ar.AsyncState;
                    string strRemoteIP = state.strRemote;
                    lock (objLock)
                    {
                        _SocketList.Remove(state.workSocket);
                    }
                    //移除相关事件
                    groupPackage.SocketRevbufferRemove(state.workSocket);
                    //关闭套接字
                    if (state.workSocket.Connected)
                    {
                        state.workSocket.Shutdown(SocketShutdown.Both);
                    }
                    //断开连接
                    if (TcpExMsg != null)
                    {
                        RevMsg tempRevMsg = new RevMsg();
                        tempRevMsg.strIP = strRemoteIP;
                        tempRevMsg.socket = state.workSocket;
                        switch (iLanguageType)
                        {
                            case 0:
                                tempRevMsg.strSys = "系统信息";
                                tempRevMsg.strMsg = strRemoteIP + "断开连接";
                                break;
                            case 1:
                                tempRevMsg.strSys = "system message";
                                tempRevMsg.strMsg = strRemoteIP + "disconnect";
                                break;
                        }
                        tempRevMsg.strEx = se.Message + se.StackTrace;
                        TcpExMsg.Invoke(this, tempRevMsg);
                    }

                    //关闭连接
                    state.workSocket.Close();
                    // Returns after cleanup so nothing more is done for this socket. No new
                    // receive is posted.
                    return;
                }
                catch (ObjectDisposedException)
                {

                    // The socket was already closed, for example by TcpCloseClient or TcpDispose,
                    // so there is nothing left to clean up.
                    return;
                }
                catch (Exception err)
                {
                    Logger.Trace(err);
                }

            }
            catch (System.ObjectDisposedException)
            {
                //忽略System.ObjectDisposedException异常，因为当本地主动断开连接时会抛此异常
            }
            catch (Exception err)
            {
                // Anything else is only logged, and no further receive is posted for this client.
                Logger.Trace(err);
            }

        }
        /// <summary>
        /// 处理接收数据
        /// </summary>
        /// <param name="sender"></param>
        private void CheckDataQueue(object sender)
        {
            // Runs on a pool thread until TcpDispose clears bListen; the 10 ms sleep bounds both
            // latency and idle CPU use.
            while (bListen)
            {
                Thread.Sleep(10);
                try
                {
                    // The inner loop empties the queue fully before sleeping again. Each Dequeue
                    // takes QueueLock only briefly, so receive callbacks can keep enqueueing.
                    while (revQueue.Count > 0)
                    {
                        RevMsg rmTemp;
                        lock (QueueLock)
                        {
                            rmTemp = revQueue.Dequeue();
                        }
                        // The framing mode is fixed at construction, so every chunk on this server
                        // takes the same path.
                        if (iAgreements == 0)
                        {
                            if (rmTemp != null)
                            {
                                if (TcpRevMsg != null)
                                {
                                    // Handlers run on this single worker thread, so a slow handler
                                    // delays every later chunk from every client.
                                    TcpRevMsg(this, rmTemp);
                                }
                            }
                        }
                        else
                        {
                            //解析数据包
                            groupPackage.GroupBuffer(rmTemp, iAgreements);

                        }
                    }
                }
                catch (Exception err)
                {
                    // An exception from a handler or from GroupBuffer ends this pass. Items still
                    // queued are handled on the next pass after the sleep.
                    Logger.Trace(err);
                }
            }

        }

        /// <summary>
        /// Forwards each package that GroupPackage reports as complete. Null packages are dropped.
        /// </summary>
        private void groupPackage_CompletePackage(object sender, RevMsg e)
        {
            if (e != null)
            {
                if (TcpRevMsg != null) TcpRevMsg(this, e);
            }
        }
        /// <summary>
        /// 针对TCP连接模式的信息发送方法
        /// </summary>
        /// <param name="tcpSocket"></param>
        /// <param name="SendData"></param>
        public void TcpSendTo(Socket tcpSocket,Byte[] SendData)
        {
            // A synchronous send on the caller's thread. A socket not in the list is silently
            // ignored.
            try
            {
                // The list check is made under objLock through InList, but the socket can still be
                // closed between the check and Send. That case ends in the ObjectDisposedException
                // catch.
                if (tcpSocket != null && InList(tcpSocket))
                {
                    tcpSocket.Send(SendData);
                }
            }
            catch (SocketException se)
            {
                Logger.Trace(se);
            }
            catch (System.ObjectDisposedException)
            {
                //忽略System.ObjectDisposedException异常，因为当本地主动断开连接时会抛此异常
            }
            catch (Exception err)
            {
                Logger.Trace(err);
            }
        }
        /// <summary>
        /// Starts an asynchronous send and returns. Completion is handled in SendCallback.
        /// </summary>
        public void TcpSend(Socket tcpSocket, Byte[] SendData)
        {
            try
            {
                // A null SendData throws on SendData.Length only when the socket is listed, and is
                // logged by the general catch.
                if (tcpSocket != null && InList(tcpSocket))
                {
                    // The socket travels as AsyncState so SendCallback can call EndSend on it.
                    tcpSocket.BeginSend(SendData, 0, SendData.Length, SocketFlags.None, new AsyncCallback(SendCallback), tcpSocket);
                   
                }
            }
            catch (SocketException se)
            {
                Logger.Trace(se);
            }
            catch (Exception err)
            {
                Logger.Trace(err);
            }
        }
        /// <summary>
        /// Finishes an asynchronous send. Socket errors are dropped without logging, and
        /// disconnects are left to the receive path to detect.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;
                socket.EndSend(ar);
            }
            catch (SocketException)
            {
            }
            catch (System.ObjectDisposedException)
            {
                //忽略System.ObjectDisposedException异常，因为当本地主动断开连接时会抛此异常
            }
            catch (Exception err)
            {
                Logger.Trace(err);
            }
        }
        /// <summary>
        /// 连接是否仍在列表中 (在列表锁内读, 接受和断开回调会同时改列表)
        /// </summary>
        private bool InList(Socket sock)
        {
            // Same lock as every add, remove and clear on the list, so Contains never runs while
            // the list is being changed.
            lock (objLock)
            {
                return _SocketList.Contains(sock);
            }
        }
        //关闭单个连接
        public void TcpCloseClient(Socket TempSocket)
        {
            // Acts only on listed sockets, so a second call for the same socket, or a call after
            // the peer disconnected, does nothing.
            if (_SocketList != null && InList(TempSocket))
            {
                try
                {
                    if (TempSocket.Connected == true)
                    {
                        TempSocket.Shutdown(SocketShutdown.Both);
                    }
                    // Blocks the caller for 100 ms between shutdown and close.
                    System.Threading.Thread.Sleep(100);
                    // Closing ends the pending receive. ReadCallback may then report and remove
                    // the socket too. Removing a socket that is no longer in the list does
                    // nothing.
                    TempSocket.Close();
                    lock (objLock)
                    {
                        _SocketList.Remove(TempSocket);
                    }
                }
                catch (SocketException se)
                {
                    Logger.Trace(se);
                }
                catch (Exception err)
                {
                    Logger.Trace(err);
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops the worker loop, closes the listening socket and every client and empties the list
        /// and queue.
        /// </summary>
        public void TcpDispose()
        {
            // Cleared first, so that when the listener is closed, AcceptStar's non-socket retry
            // stops and CheckDataQueue leaves its loop on its next check.
            bListen = false;
            // Closing the listener completes the pending accept. AcceptCallback then fails in
            // EndAccept and only logs.
            if (sockTcp != null) sockTcp.Close();
            if (_SocketList != null)
            {
                List<Socket> listClose;
                lock (objLock) { listClose = new List<Socket>(_SocketList); }//创建列表快照
                foreach (Socket sock in listClose)
                {
                    //关闭所有sockets
                    try
                    {
                        // Shutdown only while connected, because Shutdown on an unconnected socket
                        // throws. Close runs either way.
                        if (sock.Connected)
                        {
                            sock.Shutdown(SocketShutdown.Both);
                        }
                        // Closing makes each client's pending receive end in ReadCallback. Those
                        // callbacks catch ObjectDisposedException and return silently.
                        sock.Close();
                    }
                    catch (SocketException se)
                    {
                        Logger.Trace(se);
                    }
                    catch (Exception err)
                    {
                        Logger.Trace(err);
                    }
                }
                //清空列表
                lock (objLock)
                {
                    // Cleared after all closes, so sends attempted during shutdown still pass
                    // InList and end in the ObjectDisposedException catch.
                    _SocketList.Clear();
                }
            }
            if (revQueue != null)
            {
                lock (QueueLock)
                {
                    // Chunks received but not yet handled are dropped, and no TcpRevMsg is raised
                    // for them.
                    revQueue.Clear();
                }
            }
        }
    }
}
