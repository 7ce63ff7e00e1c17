/*
 * Runs TcpServer, myTcpClient and UdpServer over loopback. TCP data is sent in fragments and in
 * batches, and each side must still raise one receive event per whole frame, so the receivers must
 * buffer bytes and split them by the frame's length field. The test also checks how a close and a
 * reset are reported, that the port can be bound again after disposal, and that the UDP server
 * keeps receiving after an empty datagram and stops cleanly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using weldeTo.weldeTo.MySocket;
using Xunit;

namespace Tests.MySocket
{
    public class SocketJobTests
    {
        /// <summary>
        /// Waits at most five seconds, so a missing event fails the test instead of hanging it.
        /// </summary>
        static T Take<T>(BlockingCollection<T> queue)
        {
            T item;
            Assert.True(queue.TryTake(out item, 5000), "timed out");
            return item;
        }

        static byte[] Join(byte[] a, byte[] b)
        {
            return a.Concat(b).ToArray();
        }

        [Fact]
        public void TcpServerAndClientExchangeWholeFramesBothWays()
        {
            var atServer = new BlockingCollection<byte[]>();
            var atClient = new BlockingCollection<byte[]>();
            var accepted = new BlockingCollection<Socket>();
            var closed = new BlockingCollection<string>();
            var dropped = new BlockingCollection<RevMsg>();
            var started = new ManualResetEvent(false);

            TcpServer server = new TcpServer("127.0.0.1", 19001);
            server.TcpAccept += (s, e) => accepted.Add(e.socket);
            server.TcpClose += (s, e) => closed.Add(e.strIP);
            server.TcpRevMsg += (s, e) => atServer.Add(e.RevByte);
            server.TcpExMsg += (s, e) => dropped.Add(e);
            server.TcpStar();

            myTcpClient client = new myTcpClient("127.0.0.1", 19001);
            client.TcpRevMsg += (s, e) => atClient.Add(e.RevByte);
            client.TcpConn(); // 不处理 TcpStart 也要连上
            Socket peer = Take(accepted);
            // Polls for up to five seconds until the client reports itself connected.
            Assert.True(SpinWait.SpinUntil(() => client.TcpConYN, 5000));

            byte[] first = ByteBase.SnedByte(0x72, "13800000001", new byte[] { 1, 0, 0 });
            byte[] second = ByteBase.SnedByte(0xfe, "13800000001");
            // A 600-byte payload makes a 618-byte frame, which is later cut after 300 bytes.
            byte[] third = ByteBase.SnedByte(0x73, "13800000001", Enumerable.Range(0, 600).Select(i => (byte)i).ToArray());
            try
            {
                // 客户端 -> 服务端: 一帧分两次发, 再两帧一次发
                client.TcpSendTo(first.Take(7).ToArray());
                // The first write ended seven bytes in, past the length field, so the receiver
                // knows the size but must wait for the rest; the pause keeps the two halves in
                // separate reads.
                Thread.Sleep(200);
                client.TcpSendTo(first.Skip(7).ToArray());
                // Two frames in one write must still come out as two events.
                client.TcpSendTo(Join(second, third));
                Assert.Equal(first, Take(atServer));
                Assert.Equal(second, Take(atServer));
                Assert.Equal(third, Take(atServer));

                // 服务端 -> 客户端
                server.TcpSendTo(peer, third.Take(300).ToArray());
                Thread.Sleep(200);
                // The tail of the third frame and the whole first frame arrive together and must
                // be split at the frame boundary.
                server.TcpSendTo(peer, Join(third.Skip(300).ToArray(), first));
                Assert.Equal(third, Take(atClient));
                Assert.Equal(first, Take(atClient));
                Thread.Sleep(100);
                // No extra or duplicated frames were raised on either side.
                Assert.Equal(0, atServer.Count + atClient.Count);

                client.TcpDispose();
                Assert.NotNull(Take(closed));

                // 客户端复位连接: 服务端报告并移除它
                Socket reset = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                reset.Connect(IPAddress.Loopback, 19001);
                string from = reset.LocalEndPoint.ToString();
                Take(accepted);
                // A zero-second linger makes Close send a TCP reset instead of a normal shutdown.
                reset.LingerState = new LingerOption(true, 0);
                reset.Close();
                // The reset comes through TcpExMsg with the peer's address, and the socket is
                // dropped from SocketList.
                RevMsg drop = Take(dropped);
                Assert.Equal(from, drop.strIP);
                Assert.DoesNotContain(drop.socket, server.SocketList);

                // 停止后端口空出, 新服务端能再监听
                server.TcpDispose();
                server = new TcpServer("127.0.0.1", 19001);
                server.TcpStart += (s, e) => started.Set();
                server.TcpStar();
                // WaitOne(0) passes only if TcpStart was raised before TcpStar returned.
                Assert.True(started.WaitOne(0));
            }
            finally
            {
                client.TcpDispose();
                server.TcpDispose();
            }
        }

        [Fact]
        public void UdpServerReceivesADatagramAndAnswersIt()
        {
            UdpServer server = new UdpServer("127.0.0.1", 19002);
            // Echoes each datagram reversed, to the address and port the server reported for it.
            server.UdpRevMsg += (s, e) =>
                server.UdpSend(e.RevByte.Reverse().ToArray(), new IPEndPoint(IPAddress.Parse(e.strIP), int.Parse(e.strPort)));
            bool listening = false;
            int errors = 0;
            server.UdpStart += (s, e) => listening = true;
            server.UdpExMsg += (s, e) => Interlocked.Increment(ref errors);
            server.UdpListen();
            // UdpListen reports listening before it returns.
            Assert.True(listening);
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Receive throws after five seconds instead of blocking forever.
                client.Client.ReceiveTimeout = 5000;
                client.Send(new byte[0], 0, new IPEndPoint(IPAddress.Loopback, 19002));
                IPEndPoint from = null;
                Assert.Empty(client.Receive(ref from)); // 空数据报之后仍接收
                client.Send(new byte[] { 1, 2, 3 }, 3, new IPEndPoint(IPAddress.Loopback, 19002));
                Assert.Equal(new byte[] { 3, 2, 1 }, client.Receive(ref from));
                // The reply comes from the server's own port.
                Assert.Equal(19002, from.Port);
            }
            server.UdpClose();
            // Gives the receive loop time to meet the closed socket.
            Thread.Sleep(300);
            Assert.InRange(errors, 0, 1); // 关闭后不再对已关闭的套接字反复重试接收
        }
    }
}
