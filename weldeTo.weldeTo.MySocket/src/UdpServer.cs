/*
 * Receives UDP datagrams on one bound IPv4 address and port and hands them to subscribers on a
 * thread-pool thread. UdpListen binds the socket and posts the first asynchronous receive.
 * OnDataReceived copies each datagram into a RevMsg, enqueues it under QueueLock and posts the
 * next receive. CheckDataQueue, started by UdpListen, polls the queue every 100 ms and raises
 * UdpRevMsg for each message. UdpSend sends from the same bound socket, so UdpListen must have run
 * first, and UdpClose clears bListen, closes the socket and empties the queue. Errors in
 * listening, receiving and sending are caught and passed to UdpExMsg when it has subscribers.
 */
namespace weldeTo.weldeTo.MySocket
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// 基于异步UDP数据包接收端口(端口号和地址都能更改)
    /// </summary>
    public class UdpServer
    {
        #region UDP socket初始化、UDP数据接收处理、队列处理和数据发送

        /// <summary>
        /// One delegate for OnDataReceived, created in UdpListen and reused for every
        /// BeginReceiveFrom, including each repost.
        /// </summary>
        private AsyncCallback receiveCallback;
        /// <summary>
        /// Passed by reference to BeginReceiveFrom and EndReceiveFrom; after each EndReceiveFrom it
        /// holds the sender of the datagram just read, and it starts as any address, port 0.
        /// </summary>
        private EndPoint senderIP;
        private string strUdpIp;
        private Socket _sockUdp;
        private int UdpPort;
        private int bufferSize = 1024;//缓存区大小
        private byte[] revData;//数据缓存区
        Queue<RevMsg> revQueue;
        private object QueueLock = new object();//保护队列
        private bool bListen;//UdpClose 后队列线程退出

        /// <summary>
        /// 初始化UdpServer对象，并注册事件
        /// </summary>
        /// <param name="strIp">初始化IP</param>
        /// <param name="iPort">初始化端口</param>
        public UdpServer(string strIp, int iPort)
        {
            strUdpIp = strIp;
            UdpPort = iPort;
        }

        /// <summary>
        /// 初始化UdpServer对象，并注册事件
        /// </summary>
        /// <param name="strIp">初始化IP</param>
        /// <param name="iPort">初始化端口</param>
        /// <param name="bufferSize">缓存区的大小（默认1024）</param>
        public UdpServer(string strIp, int iPort, int bufferSize)
        {
            strUdpIp = strIp;
            UdpPort = iPort;
            this.bufferSize = bufferSize;
        }

        /// <summary>
        /// 侦听指定的IP和端口
        /// </summary>
        public void UdpListen()
        {
            try
            {
                // Created here rather than in the constructor, so OnDataReceived and
                // CheckDataQueue have a queue and buffer only once UdpListen has run; a second
                // call starts with an empty queue.
                revQueue = new Queue<RevMsg>();//消息队列
                revData = new byte[bufferSize];//缓存区
                receiveCallback = new AsyncCallback(OnDataReceived);//异步回调
                senderIP = new IPEndPoint(IPAddress.Any, 0);
                // A malformed address from Parse and a Bind failure both end in the catch below,
                // which reports either with the same message.
                IPAddress ip = IPAddress.Parse(strUdpIp);
                IPEndPoint point = new IPEndPoint(ip, UdpPort);
                // InterNetwork limits the socket to IPv4, so strUdpIp must be an IPv4 address for
                // Bind to succeed.
                _sockUdp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                _sockUdp.Bind(point);

                //解决UDP监听时，远程主机强迫关闭了一个现有的连接导致接收中断的问题
                uint SIO_UDP_CONNRESET = 0x80000000 | 0x18000000 | 12;
                // With this option off, an ICMP port-unreachable caused by an earlier SendTo no
                // longer surfaces as an error on the next receive.
                // SIO_UDP_CONNRESET is a Windows option; other systems have no such control.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    _sockUdp.IOControl(unchecked((int)SIO_UDP_CONNRESET), new byte[] { Convert.ToByte(false) }, null);
                }

                // UdpStart runs synchronously on the caller's thread, before polling starts and
                // before the first receive is posted.
                if (UdpStart != null)
                {
                    RevMsg revMsg = new RevMsg();
                    revMsg.strSys = "系统信息";
                    revMsg.strMsg = "监听成功,正在监听UDP端口" + UdpPort.ToString();
                    revMsg.strPort = UdpPort.ToString();
                    UdpStart(this, revMsg);
                }
                // bListen must be true before CheckDataQueue starts, or its loop would exit at
                // once.
                bListen = true;
                ThreadPool.QueueUserWorkItem(CheckDataQueue);
                // Only the first receive is posted here; OnDataReceived posts each following one,
                // which keeps one receive outstanding at a time.
                _sockUdp.BeginReceiveFrom(revData, 0, this.bufferSize, SocketFlags.None, ref senderIP, receiveCallback, _sockUdp);
            }
            catch (Exception ex)
            {
                if (UdpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    revMsg.strSys = "系统信息";
                    revMsg.strMsg = "监听失败,UDP端口" + UdpPort.ToString() + "被占用";
                    revMsg.strPort = UdpPort.ToString();
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    UdpExMsg(this, revMsg);
                }
            }
        }

        /// <summary>
        /// 接受来自客户端UDP协议数据包的回掉处理
        /// </summary>
        /// <param name="ar">回调参数</param>
        private void OnDataReceived(IAsyncResult ar)
        {
            try
            {
                Socket ListenSocket = ar.AsyncState as Socket;
                // EndReceiveFrom writes the datagram's source into senderIP and returns the number
                // of bytes read.
                int bufCount = ListenSocket.EndReceiveFrom(ar, ref senderIP);
                RevMsg revMsg = new RevMsg();
                IPEndPoint clientEP = (IPEndPoint)senderIP;

                //解决缓存区中含有残留数据的问题
                byte[] tempbytes = new byte[bufCount];
                // Copies only the received bytes, so a 20-byte datagram in a 1024-byte buffer
                // becomes a 20-byte RevByte and consumers need not trim by iRev.
                for (int i = 0; i < bufCount; i++)
                {
                    tempbytes[i] = revData[i];
                }

                revMsg.strIP = clientEP.Address.ToString();
                revMsg.strPort = clientEP.Port.ToString();
                revMsg.RevByte = tempbytes;
                revMsg.iRev = bufCount;
                // The lock pairs with the Dequeue in CheckDataQueue, which runs on another thread.
                lock (QueueLock)
                {
                    revQueue.Enqueue(revMsg);
                }

                // A new receive is posted after every datagram, an empty one too.
                revData = new byte[bufferSize];
                _sockUdp.BeginReceiveFrom(revData, 0, this.bufferSize, SocketFlags.None, ref senderIP, receiveCallback, _sockUdp);
            }
            catch (Exception ex)
            {
                if (UdpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    revMsg.strSys = "系统信息";
                    revMsg.strMsg = "UDP接收数据错误";
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    UdpExMsg(this, revMsg);
                }
                // Retries until a receive is posted, raising UdpExMsg on each failed attempt; stops
                // once UdpClose has closed the socket.
                while (true)
                {
                    try
                    {
                        revData = new byte[bufferSize];
                        _sockUdp.BeginReceiveFrom(revData, 0, this.bufferSize, SocketFlags.None, ref senderIP, receiveCallback, _sockUdp);
                        break;
                    }
                    catch (ObjectDisposedException)
                    {
                        break;//UdpClose 已关闭套接字,不再接收
                    }
                    catch (Exception ey)
                    {
                        if (UdpExMsg != null)
                        {
                            RevMsg revMsg = new RevMsg();
                            revMsg.strSys = "系统信息";
                            revMsg.strMsg = "UDP接收数据错误";
                            revMsg.strEx = ey.Message + ey.StackTrace;
                            UdpExMsg(this, revMsg);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Runs on a pool thread, sleeping 100 ms and then draining everything queued, so UdpRevMsg
        /// handlers run on this thread one message at a time in arrival order; bListen is checked
        /// only between drains.
        /// </summary>
        private void CheckDataQueue(object sender)//检测缓存队列
        {
            while (bListen)
            {
                Thread.Sleep(100);
                while (revQueue.Count > 0)
                {
                    RevMsg revMsg;
                    lock (QueueLock)
                    {
                        revMsg = revQueue.Dequeue();
                    }

                    if (revMsg != null)
                    {
                        if (UdpRevMsg != null)
                        {
                            UdpRevMsg(this, revMsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 发送数据数据
        /// </summary>
        /// <param name="SendData">发送数据报</param>
        /// <param name="endPoint">发往的目标地址和端口</param>
        public void UdpSend(byte[] SendData, EndPoint endPoint)
        {
            try
            {
                if (SendData != null)
                {
                    // Sends the whole array as one datagram to endPoint; a null SendData is
                    // skipped without raising UdpExMsg.
                    _sockUdp.SendTo(SendData, SendData.Length, SocketFlags.None, endPoint);
                }
            }
            catch (Exception ex)
            {
                if (UdpExMsg != null)
                {
                    RevMsg revMsg = new RevMsg();
                    revMsg.strSys = "系统信息";
                    revMsg.strMsg = "UDP发送数据错误";
                    revMsg.strEx = ex.Message + ex.StackTrace;
                    UdpExMsg(this, revMsg);
                }
            }
        }

        /// <summary>
        /// A pending receive completes when the socket closes, so OnDataReceived may still raise
        /// UdpExMsg once before its retry loop stops on the ObjectDisposedException.
        /// </summary>
        public void UdpClose()
        {
            bListen = false;
            if (_sockUdp != null)
            {
                _sockUdp.Close();
            }
            if (revQueue != null)
            {
                // Messages still queued are discarded, not delivered.
                revQueue.Clear();
            }
        }


        /// <summary>
        /// Setting this swaps the socket that UdpSend, UdpClose and each receive repost use.
        /// </summary>
        public Socket sockUdp
        {
            get { return _sockUdp; }
            set { _sockUdp = value; }
        }
        #endregion

        /// <summary>
        /// Raised once per successful UdpListen, with the port in strPort.
        /// </summary>
        public event EventHandler<RevMsg> UdpStart;
        public event EventHandler<RevMsg> UdpExMsg;
        /// <summary>
        /// Raised from the CheckDataQueue thread for each datagram, with the sender's address and
        /// port as strings in strIP and strPort.
        /// </summary>
        public event EventHandler<RevMsg> UdpRevMsg;
    }
}
