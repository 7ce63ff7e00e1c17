// Stands for the PTT dispatch server's MIC server: one UDP port for every talk group. It learns
// each member's voice address from what the member's NetChat sends (the RTP SSRC is the uid:
// NetChat.Listen sends a header-only packet to be known) and
// hands the mic holder's RTP packets, unchanged, to the other members of the holder's group.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ptt;

namespace PttServer
{
    public class MicRelay
    {
        private readonly UdpClient udp;
        private readonly Dictionary<uint, IPEndPoint> voiceAddress = new Dictionary<uint, IPEndPoint>();
        private Thread thread;

        /// <summary>For a sender uid: the uids to relay its packet to, none if it does not hold a mic.</summary>
        public Func<uint, IEnumerable<uint>> ListenersOf;

        public MicRelay(IPAddress address, int port)
        {
            udp = new UdpClient(new IPEndPoint(address, port));
        }

        public int Port { get { return ((IPEndPoint)udp.Client.LocalEndPoint).Port; } }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "MicRelay" };
            thread.Start();
        }

        public void Stop()
        {
            udp.Close();
        }

        private void Run()
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet;
                try
                {
                    packet = udp.Receive(ref from);
                }
                catch (SocketException) { continue; }   // ICMP port unreachable of an earlier send
                catch (ObjectDisposedException) { return; }
                RtpHeader header;
                byte[] payload;
                if (!RtpCodec.decode(packet, packet.Length, out header, out payload) || header.Ssrc == 0) continue;
                lock (voiceAddress) voiceAddress[header.Ssrc] = from;
                if (payload.Length == 0) continue;   //Listen 的报到包
                List<IPEndPoint> targets = new List<IPEndPoint>();
                foreach (uint listener in ListenersOf(header.Ssrc))
                {
                    IPEndPoint to;
                    lock (voiceAddress)
                    {
                        if (voiceAddress.TryGetValue(listener, out to)) targets.Add(to);
                    }
                }
                foreach (IPEndPoint to in targets)
                {
                    try { udp.Send(packet, packet.Length, to); }
                    catch (SocketException) { }
                }
            }
        }

        /// <summary>Forgets a member's voice address (it logged out or left).</summary>
        public void Forget(uint uid)
        {
            lock (voiceAddress) voiceAddress.Remove(uid);
        }
    }
}
