/*
 * Carries a group's push-to-talk voice over UDP to and from the MIC server and captures other
 * members' speech for local storage. SetRemoteIPEnd must be called before Listen. Listen binds an
 * ephemeral local port, sends a header-only packet, and starts a receive thread and a send thread
 * that run until Exit clears running. The receive thread plays every voice payload; between
 * MemberGotMic and MemberLostMic it also appends the current speaker's payloads to recordBuffer
 * under recordLock. MemberLostMic hands the captured bytes to AudioManager.WriteFileStream, while
 * the send thread drains AudioManager's shared send queue.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ptt;
using ShanliTech.Utils.Log;

namespace RalvaRo.BLL
{
    /// <summary>
    /// 与当前群组的 MIC 服务器之间的 UDP 语音。上下行都是 RTP 包（ptt.RtpCodec），SSRC 为发言者 uid，
    /// 负载为 EVRC 语音包。Listen 先发一个只有包头的 RTP 包，让服务器记下本客户端的地址，
    /// 之后收到的语音交给 AudioManager 播放；录音队列中的 RTP 包由发送线程发往服务器。
    /// </summary>
    public class NetChat
    {
        /// <summary>
        /// 本地语音存储开关：本人的发言（AudioManager）和其他成员的发言（MemberLostMic）都按它存入 SqliteHelp。
        /// </summary>
        public static bool RecordEnable = true;

        public uint UID { get; set; }

        /// <summary>
        /// 语音留言（PostAudioDataStartRecord）的录音计时器：到时间自动停止录音
        /// </summary>
        public System.Timers.Timer timer;

        private AudioManager audio;
        private IPEndPoint remote;
        private UdpClient udp;
        /// <summary>
        /// Marked volatile so both worker threads see the false set by Exit without locking; each
        /// thread checks it once per loop pass.
        /// </summary>
        private volatile bool running = false;

        //正在记录发言的成员
        private readonly object recordLock = new object();
        /// <summary>
        /// recordUid, recordBuffer and recordStart are only touched under recordLock. A null
        /// recordBuffer means no capture is in progress.
        /// </summary>
        private uint recordUid;
        private MemoryStream recordBuffer;
        private DateTime recordStart;

        /// <param name="maxPostRecordMilliseconds">语音留言最长录音时间（毫秒）</param>
        public NetChat(int maxPostRecordMilliseconds)
        {
            audio = AudioManager.GetInstance();
            //录音回调和发送线程同时使用发送队列
            if (!audio.qu_WavInBufferSend.IsSynchronized)
            {
                // Wrapped once so the recording callback and the send thread share one
                // synchronized queue; the IsSynchronized check stops a later NetChat from wrapping
                // it again.
                audio.qu_WavInBufferSend = Queue.Synchronized(audio.qu_WavInBufferSend);
            }
            timer = new System.Timers.Timer(maxPostRecordMilliseconds);
            // With AutoReset false the timer fires once per Start, stopping the recording after
            // maxPostRecordMilliseconds.
            timer.AutoReset = false;
            timer.Elapsed += delegate { audio.StopRecord(); };
        }

        /// <summary>
        /// 设置 MIC 服务器地址
        /// </summary>
        public void SetRemoteIPEnd(string ip, int port)
        {
            remote = new IPEndPoint(IPAddress.Parse(ip), port);
        }

        /// <summary>
        /// 向 MIC 服务器报到，开始接收和发送语音
        /// </summary>
        public void Listen()
        {
            try
            {
                // Port 0 lets the system pick a free local port; the hello packet sent below comes
                // from that port.
                udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                running = true;
                RtpHeader hello = RtpHeader.NextAudioRtpHeader(UID, 103, 0u);
                byte[] packet = RtpCodec.encode(hello, new byte[0], 0);
                // remote must already be set by SetRemoteIPEnd. Any failure in this block is only
                // logged, and the threads are then not started.
                udp.Send(packet, packet.Length, remote);

                Thread receiver = new Thread(Receive);
                receiver.IsBackground = true;
                receiver.Name = "NetChat.Receive";
                receiver.Start();
                Thread sender = new Thread(Send);
                sender.IsBackground = true;
                sender.Name = "NetChat.Send";
                sender.Start();
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("NetChat.Listen:" + ex.Message + ex.StackTrace);
            }
        }

        private void Receive()
        {
            // The socket is copied locally because Exit sets udp to null. Closing the socket ends
            // a blocked Receive with an exception, and the loop then stops because running is
            // already false.
            UdpClient client = udp;
            while (running)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] packet = client.Receive(ref from);
                    RtpHeader header;
                    byte[] payload;
                    // Packets that fail to decode are skipped, as are header-only packets such as
                    // the hello.
                    if (!RtpCodec.decode(packet, packet.Length, out header, out payload) || payload.Length == 0)
                        continue;
                    audio.EvrcDecode(payload);
                    lock (recordLock)
                    {
                        // Only packets whose SSRC is the member holding the mic are captured;
                        // everyone else's audio is played but not stored.
                        if (recordBuffer != null && header.Ssrc == recordUid)
                        {
                            //byte[数据流长度，数据]的格式
                            recordBuffer.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                            // Each frame is a 4-byte length in BitConverter's machine byte order
                            // followed by the payload, which is the layout startPalyRecord reads
                            // back.
                            recordBuffer.Write(payload, 0, payload.Length);
                        }
                    }
                }
                catch (SocketException)
                {
                    //对方端口不可达等，继续接收
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    AppLogger.Instance.Log.Error("NetChat.Receive:" + ex.Message + ex.StackTrace);
                }
            }
        }

        //把录音队列中的 RTP 包发往服务器
        private void Send()
        {
            UdpClient client = udp;
            while (running)
            {
                try
                {
                    Queue queue = audio.qu_WavInBufferSend;
                    // Polls every 20 ms while the queue is empty. Count and Dequeue are separate
                    // calls, so a Clear from StopRecordPlayOut between them throws
                    // InvalidOperationException, which is caught below.
                    if (queue.Count == 0)
                    {
                        Thread.Sleep(20);
                        continue;
                    }
                    byte[] packet = (byte[])queue.Dequeue();
                    // Queued items are already complete RTP packets and are sent unchanged.
                    client.Send(packet, packet.Length, remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    //队列已被清空
                }
                catch (Exception ex)
                {
                    AppLogger.Instance.Log.Error("NetChat.Send:" + ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// 开始讲话：录音编码后的 RTP 包进入发送队列
        /// </summary>
        /// <param name="gid">录音所属群组，记入语音文件名和记录</param>
        /// <param name="talkGid">讲话的群组（即 MIC 服务器所在的群组）</param>
        public void StartRecord(uint gid, uint talkGid)
        {
            // gid is handed to AudioManager before recording starts so the recording is tagged
            // with it.
            audio.gid = gid;
            audio.StartAudioRecord();
        }

        /// <summary>
        /// 停止讲话：发完余下的语音，存储本人的发言，然后释放麦克
        /// </summary>
        public void StopAudioRecord()
        {
            audio.StopAudioRecord();
        }

        /// <summary>
        /// 不能讲话时（申请麦克失败）：停止录音并清除发送语音缓冲区
        /// </summary>
        public void StopRecordPlayOut()
        {
            audio.StopRecord();
            // Drops packets not yet sent; the send thread may be between Count and Dequeue at this
            // moment.
            audio.qu_WavInBufferSend.Clear();
        }

        /// <summary>
        /// 播放一段语音记录，格式 byte[数据流长度，数据]...
        /// </summary>
        public void startPalyRecord(byte[] bFile)
        {
            int pos = 0;
            // Walks length-prefixed frames. For [3,0,0,0,a,b,c] on a little-endian machine, len is
            // 3, frame abc is decoded and pos moves to 7; fewer than 4 trailing bytes are ignored.
            while (pos + 4 <= bFile.Length)
            {
                int len = BitConverter.ToInt32(bFile, pos);
                byte[] data = new byte[len];
                Array.Copy(bFile, pos + 4, data, 0, len);
                pos += 4 + len;
                audio.EvrcDecode(data);
            }
        }

        /// <summary>
        /// 把一段语音记录导出为 WAV 文件
        /// </summary>
        public void OutRecord(byte[] bFile, string filePath)
        {
            audio.OutRecord(bFile, filePath);
        }

        /// <summary>
        /// 成员 uid 开始发言：记下此后收到的他的语音
        /// </summary>
        public void MemberGotMic(uint gid, uint uid)
        {
            lock (recordLock)
            {
                // A new capture replaces any unfinished one, and that unfinished audio is dropped
                // without being stored.
                recordUid = uid;
                recordStart = DateTime.Now;
                recordBuffer = new MemoryStream();
            }
        }

        /// <summary>
        /// 成员 uid 结束发言：开启本地存储时，把记下的语音存入 SqliteHelp，
        /// 文件名为开始发言的时间（精确到 1/10000 秒）、群组 id、用户 id，以下划线连接。
        /// </summary>
        public void MemberLostMic(uint gid, uint uid, string name)
        {
            byte[] data = null;
            string filename = null;
            lock (recordLock)
            {
                // A lost-mic notice for a uid other than the one being captured leaves the current
                // capture running.
                if (recordBuffer != null && recordUid == uid)
                {
                    if (recordBuffer.Length > 0)
                    {
                        data = recordBuffer.ToArray();
                        // Start time with four fractional-second digits, then gid and uid. For
                        // example, 18 digits followed by _5_42 for gid 5 and uid 42.
                        filename = recordStart.ToString("yyyyMMddHHmmssffff") + "_" + gid + "_" + uid;
                    }
                    recordBuffer = null;
                }
            }
            // Runs outside the lock so the storage write does not stall the receive thread.
            // WriteFileStream is called even when nothing was captured, with null filename and
            // data.
            if (RecordEnable)
            {
                audio.WriteFileStream(gid, uid, name, filename, data);
            }
        }

        /// <summary>
        /// 退出：关闭 UDP 连接和计时器
        /// </summary>
        public void Exit()
        {
            // running is cleared before the socket is closed, so both threads exit instead of
            // looping again.
            running = false;
            timer.Stop();
            if (udp != null)
            {
                udp.Close();
                udp = null;
            }
        }
    }
}
