// Stands for the video server that DyPlay connects to and the vehicle terminal behind it:
// the project's own TcpServer with the frames of agreement 1 (ByteBase), laid out as DyPlay's
// tcpClient_TcpRevMsg and its dialogs read them. The terminal's SD card is a folder: /mnt/<path>
// on the card is <folder>/<path>.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using weldeTo.weldeTo.MySocket;

namespace VideoServer
{
    public class Terminal
    {
        public const int PicturePacket = 1000, DownloadPage = 4096;
        public const string HostVersion = "VS-HOST V1.0.3", ScreenVersion = "VS-LCD V2.1.0";

        private class Session
        {
            public bool LoggedIn;
            public readonly HashSet<byte> Channels = new HashSet<byte>();
            public bool Audio;
            public byte TimedMask;
            public int TimedSeconds;
            public DateTime NextTimed;
            public int Download;            // 每次下载或停止加一, 旧的下载线程据此退出
            public int UpdateLength = -1;
            public byte UpdateXor;
            public MemoryStream Update;
            public readonly object SendLock = new object();
        }

        private readonly TcpServer server;
        private readonly string sim, user, sdFolder;
        private readonly byte[] password;
        private readonly Dictionary<Socket, Session> sessions = new Dictionary<Socket, Session>();
        private volatile bool online = true, running;

        /// <summary>帧率, 在 0x01 的 [16] 中上报</summary>
        public int FrameRate = 25;
        /// <summary>终端应用的最后一次设置; 收到的对讲声音字节数</summary>
        public string Settings = "";
        public int IntercomBytes;
        public Action<string> Log = s => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s);

        public Terminal(string address, int port, string terminal, string user, string password, string sdFolder)
        {
            sim = terminal.PadRight(ByteBase.SimLength, '0').Substring(0, ByteBase.SimLength);
            this.user = user;
            this.password = ByteBase.MD5Encoder(password);
            this.sdFolder = Path.GetFullPath(sdFolder).TrimEnd('/');
            server = new TcpServer(address, port, 1, 0);
            server.TcpAccept += (s, e) => { lock (sessions) sessions[e.socket] = new Session(); Log(e.strMsg); };
            server.TcpClose += (s, e) => Drop(e);
            server.TcpExMsg += (s, e) => { Log(e.strMsg); if (e.socket != null) Drop(e); };
            server.TcpStart += (s, e) => Log(e.strMsg);
            server.TcpRevMsg += (s, e) => { try { Handle(e.socket, e.RevByte); } catch (Exception ex) { Logger.Trace(ex); } };
        }

        public void Start()
        {
            running = true;
            server.TcpStar();
            new Thread(Stream) { IsBackground = true, Name = "terminal stream" }.Start();
        }

        public void Stop()
        {
            running = false;
            server.TcpDispose();
        }

        /// <summary>终端上线(0x01)或下线(0x00), 告知每个已登录的客户端</summary>
        public void SetOnline(bool on)
        {
            online = on;
            foreach (var p in Logged())
            {
                if (!on) { p.Value.Channels.Clear(); p.Value.Audio = false; p.Value.TimedMask = 0; p.Value.Download++; }
                Send(p.Key, p.Value, on ? ByteBase.SnedByte(0x01, sim, new[] { (byte)FrameRate }) : ByteBase.SnedByte(0x00, sim));
            }
            Log(on ? "terminal online" : "terminal offline");
        }

        /// <summary>打开的通道数 (全部客户端)</summary>
        public int OpenChannels { get { lock (sessions) return sessions.Values.Sum(x => x.Channels.Count); } }

        private void Drop(RevMsg e)
        {
            Session s;
            lock (sessions) { if (sessions.TryGetValue(e.socket, out s)) sessions.Remove(e.socket); }
            if (s != null) { s.Download++; Log(e.strMsg); }
        }

        private List<KeyValuePair<Socket, Session>> Logged()
        {
            lock (sessions) return sessions.Where(p => p.Value.LoggedIn).ToList();
        }

        private void Send(Socket socket, Session s, byte[] frame)
        {
            // 客户端不告而别时 (发送失败后) 不再给它发
            if (!socket.Connected) { Drop(new RevMsg { socket = socket, strMsg = "client gone" }); return; }
            lock (s.SendLock) server.TcpSendTo(socket, frame);
        }

        private void Handle(Socket socket, byte[] f)
        {
            Session s;
            lock (sessions) if (!sessions.TryGetValue(socket, out s)) return;
            byte cmd = f[2];
            byte[] data = new byte[f.Length - ByteBase.FrameOverhead];
            Buffer.BlockCopy(f, 16, data, 0, data.Length);
            if (cmd == 0xE0)
            {
                // [0] 0x01, 用户名, 密码的MD5(16字节)
                string name = Encoding.ASCII.GetString(data, 1, Math.Max(0, data.Length - 17));
                bool ok = data.Length >= 17 && name == user && data.Skip(data.Length - 16).SequenceEqual(password);
                s.LoggedIn = ok;
                Send(socket, s, ByteBase.SnedByte(0xE1, sim, new byte[] { 0x01, (byte)(ok ? 0x00 : 0x01) }));
                Log("login " + name + (ok ? " accepted" : " refused"));
                if (ok && online && Encoding.ASCII.GetString(f, 5, 11) == sim)
                    Send(socket, s, ByteBase.SnedByte(0x01, sim, new[] { (byte)FrameRate }));
                return;
            }
            if (!s.LoggedIn || cmd == 0xFE) return;
            if (!online || Encoding.ASCII.GetString(f, 5, 11) != sim)
            {
                Log(string.Format("0x{0:X2} for {1}: terminal not online", cmd, Encoding.ASCII.GetString(f, 5, 11)));
                return;
            }
            switch (cmd)
            {
                case 0x72: lock (sessions) s.Channels.Add(data[0]); Log("channel " + data[0] + " open"); break;
                case 0x74: lock (sessions) s.Channels.Remove(data[0]); Log("channel " + data[0] + " closed"); break;
                case 0x80: SendPicture(socket, s, 0x32, data[0]); Log("capture channel " + data[0]); break;
                case 0x10:
                    s.TimedSeconds = data[1]; s.NextTimed = DateTime.Now; s.TimedMask = data[0];
                    Log(string.Format("timed capture mask {0:X2} every {1} s", data[0], data[1]));
                    break;
                case 0x15: s.TimedMask = 0; Log("timed capture stopped"); break;
                case 0x36: s.Audio = true; Log("audio on"); break;
                case 0x37: s.Audio = false; Log("audio off"); break;
                case 0x30:
                case 0x31:
                case 0x3B:
                    Send(socket, s, ByteBase.SnedByte(0x53, sim, new byte[] { cmd, 0x00 }));
                    Log(cmd == 0x30 ? "intercom start" : cmd == 0x31 ? "intercom stop, " + IntercomBytes + " bytes of voice so far" : "re-upload data deleted");
                    break;
                case 0x23: Log(Ptz(data)); break;
                case 0x92: ListCards(socket, s); break;
                case 0x94: ListFiles(socket, s, Encoding.ASCII.GetString(data).TrimEnd('\0')); break;
                case 0x96:
                    {
                        int id = Interlocked.Increment(ref s.Download);
                        string path = Encoding.ASCII.GetString(data).TrimEnd('\0');
                        new Thread(() => Download(socket, s, path, id)) { IsBackground = true }.Start();
                    }
                    break;
                case 0x98: Interlocked.Increment(ref s.Download); Log("download stopped"); break;
                case 105: Send(socket, s, ByteBase.SnedByte(0x76, sim, Encoding.ASCII.GetBytes(HostVersion))); break;
                case 44:
                    if (data[0] == 0x02)
                        Send(socket, s, ByteBase.SnedByte(0x2D, sim, new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(ScreenVersion)).ToArray()));
                    break;
                case 11:
                    // [0..3] 文件长度(大端) [4] 文件异或 [5] 1主机 2屏幕
                    s.UpdateLength = (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
                    s.UpdateXor = data[4];
                    s.Update = new MemoryStream();
                    Log(string.Format("update {0}: {1} bytes, xor {2:X2}", data[5] == 1 ? "host" : "screen", s.UpdateLength, s.UpdateXor));
                    Send(socket, s, ByteBase.SnedByte(0x53, sim, new byte[] { 0x0B, 2 }));
                    break;
                case 145:
                    if (s.Update != null) UpdatePacket(socket, s, data);
                    break;
                case 0x05: Interlocked.Add(ref IntercomBytes, data.Length); break;
                case 0x02://frmConfig: [0] 帧率
                    FrameRate = Math.Max(1, (int)data[0]);
                    Settings = "frame rate " + FrameRate;
                    foreach (var p in Logged()) Send(p.Key, p.Value, ByteBase.SnedByte(0x01, sim, new[] { (byte)FrameRate }));
                    Log("applied " + Settings);
                    break;
                case 0x65://frmSendJx: ASCII 设置, 末尾一个0
                    Settings = Encoding.ASCII.GetString(data).TrimEnd('\0');
                    Log("applied " + Settings);
                    break;
                default: Log(string.Format("0x{0:X2} not handled", cmd)); break;
            }
        }

        /// <summary>云台帧: [0]0xff [1]通道 [2..5]命令与速度 [6]=[1..5]之和的低字节</summary>
        public static string Ptz(byte[] p)
        {
            if (p.Length != 7 || p[0] != 0xff || p[6] != (byte)(p[1] + p[2] + p[3] + p[4] + p[5]))
                return "PTZ checksum error: " + BitConverter.ToString(p);
            return string.Format("PTZ channel {0}: {1:X2} {2:X2} {3:X2} {4:X2}", p[1], p[2], p[3], p[4], p[5]);
        }

        private void UpdatePacket(Socket socket, Session s, byte[] data)
        {
            if (s.Update.Length >= s.UpdateLength) return;
            s.Update.Write(data, 0, data.Length);
            if (s.Update.Length < s.UpdateLength) return;
            byte[] file = s.Update.ToArray();
            bool ok = file.Length == s.UpdateLength && ByteBase.CheckXor(file, file.Length) == s.UpdateXor;
            Send(socket, s, ByteBase.SnedByte(0x53, sim, new byte[] { 0x0B, 4 }));
            Log("update received, " + (ok ? "verified" : "checksum error"));
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(300);//终端校验文件
                Send(socket, s, ByteBase.SnedByte(0x53, sim, new byte[] { 0x0B, (byte)(ok ? 6 : 5) }));
            });
        }

        /// <summary>卡上的 /mnt/... 路径对应的本地路径; 不在文件夹内时为 null</summary>
        public string Local(string card)
        {
            if (!card.StartsWith("/mnt/")) return null;
            string full = Path.GetFullPath(Path.Combine(sdFolder, card.Substring(5))).TrimEnd('/');
            return full.StartsWith(sdFolder + "/") ? full : null;
        }

        private void ListCards(Socket socket, Session s)
        {
            foreach (string card in Directory.GetDirectories(sdFolder).OrderBy(x => x))
            {
                string vdvr = Path.Combine(card, "vdvr");
                if (!Directory.Exists(vdvr)) continue;
                foreach (string dir in Directory.GetDirectories(vdvr).OrderBy(x => x))
                {
                    string path = "/mnt/" + Path.GetFileName(card) + "/vdvr/" + Path.GetFileName(dir);
                    Send(socket, s, ByteBase.SnedByte(0x93, sim, Encoding.ASCII.GetBytes(path)));
                    Log("SD " + path);
                }
            }
        }

        private void ListFiles(Socket socket, Session s, string card)
        {
            string dir = Local(card);
            if (dir == null || !Directory.Exists(dir)) { Log("no directory " + card); return; }
            foreach (string file in Directory.GetFiles(dir).OrderBy(x => x))
            {
                byte[] path = Encoding.ASCII.GetBytes(card.TrimEnd('/') + "/" + Path.GetFileName(file));
                byte[] data = BitConverter.GetBytes((int)new FileInfo(file).Length).Concat(path).ToArray();
                Send(socket, s, ByteBase.SnedByte(0x95, sim, data));
            }
            Log("listed " + card);
        }

        /// <summary>0x97: [0..2]总页数 [3..5]页号(从0起) [6]路径长度 [7..]路径, 然后本页数据</summary>
        private void Download(Socket socket, Session s, string card, int id)
        {
            string file = Local(card);
            if (file == null || !File.Exists(file) || card.Length > 255) { Log("no file " + card); return; }
            byte[] bytes = File.ReadAllBytes(file);
            int total = Math.Max(1, (bytes.Length + DownloadPage - 1) / DownloadPage);
            byte[] name = Encoding.ASCII.GetBytes(card);
            Log("download " + card + ", " + total + " pages");
            for (int i = 0; i < total && s.Download == id; i++)
            {
                int n = Math.Min(DownloadPage, bytes.Length - i * DownloadPage);
                byte[] data = new byte[7 + name.Length + n];
                Buffer.BlockCopy(BitConverter.GetBytes(total), 0, data, 0, 3);
                Buffer.BlockCopy(BitConverter.GetBytes(i), 0, data, 3, 3);
                data[6] = (byte)name.Length;
                Buffer.BlockCopy(name, 0, data, 7, name.Length);
                Buffer.BlockCopy(bytes, i * DownloadPage, data, 7 + name.Length, n);
                Send(socket, s, ByteBase.SnedByte(0x97, sim, data));
                Thread.Sleep(20);
            }
        }

        /// <summary>运行时生成的一张小 JPEG</summary>
        public byte[] Jpeg(byte channel)
        {
            using (var bmp = new Bitmap(176, 144))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb(40 + 50 * (channel & 3), 90, 160 - 30 * (channel & 3)));
                g.FillEllipse(Brushes.Orange, 8 + 10 * DateTime.Now.Second % 120, 60, 40, 40);
                g.DrawString("CH" + (channel + 1) + " " + DateTime.Now.ToString("HH:mm:ss"), SystemFonts.DefaultFont, Brushes.White, 6, 6);
                g.DrawString(sim, SystemFonts.DefaultFont, Brushes.White, 6, 120);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>图片分包: [0]通道 [1..2]总包数 [3..4]包号(从0起) [5..]图片数据; 至少两包</summary>
        public static List<byte[]> PicturePackets(byte channel, byte[] jpeg)
        {
            int count = Math.Max(2, (jpeg.Length + PicturePacket - 1) / PicturePacket);
            int size = (jpeg.Length + count - 1) / count;
            var list = new List<byte[]>();
            for (int i = 0; i < count; i++)
            {
                int n = Math.Max(0, Math.Min(size, jpeg.Length - i * size));
                byte[] data = new byte[5 + n];
                data[0] = channel;
                Buffer.BlockCopy(BitConverter.GetBytes(count), 0, data, 1, 2);
                Buffer.BlockCopy(BitConverter.GetBytes(i), 0, data, 3, 2);
                Buffer.BlockCopy(jpeg, i * size, data, 5, n);
                list.Add(data);
            }
            return list;
        }

        private void SendPicture(Socket socket, Session s, byte cmd, byte channel)
        {
            foreach (byte[] p in PicturePackets(channel, Jpeg(channel)))
                Send(socket, s, ByteBase.SnedByte(cmd, sim, p));
        }

        /// <summary>打开的通道发 0x73 视频帧, 打开声音时发 0x05 音频帧, 定时抓拍发 0x12 图片</summary>
        private void Stream()
        {
            DateTime nextAudio = DateTime.Now;
            long n = 0;
            while (running)
            {
                Thread.Sleep(1000 / Math.Max(1, FrameRate));
                if (!online) continue;
                n++;
                bool audio = DateTime.Now >= nextAudio;
                if (audio) nextAudio = DateTime.Now.AddMilliseconds(100);
                foreach (var p in Logged())
                {
                    Session s = p.Value;
                    byte[] channels;
                    lock (sessions) channels = s.Channels.ToArray();
                    foreach (byte c in channels)
                    {
                        byte[] frame = new byte[201];
                        frame[0] = c;
                        Buffer.BlockCopy(BitConverter.GetBytes(n), 0, frame, 1, 8);
                        Send(p.Key, s, ByteBase.SnedByte(0x73, sim, frame));
                    }
                    if (audio && s.Audio) Send(p.Key, s, ByteBase.SnedByte(0x05, sim, Tone()));
                    if (s.TimedMask != 0 && DateTime.Now >= s.NextTimed)
                    {
                        s.NextTimed = DateTime.Now.AddSeconds(Math.Max(1, s.TimedSeconds));
                        for (byte c = 0; c < 4; c++)
                            if ((s.TimedMask & (1 << c)) != 0) SendPicture(p.Key, s, 0x12, c);
                    }
                }
            }
        }

        /// <summary>100 ms 的 8kHz 16位 PCM 音</summary>
        private static byte[] Tone()
        {
            byte[] pcm = new byte[1600];
            for (int i = 0; i < 800; i++)
                Buffer.BlockCopy(BitConverter.GetBytes((short)(4000 * Math.Sin(2 * Math.PI * 440 * i / 8000))), 0, pcm, 2 * i, 2);
            return pcm;
        }
    }
}
