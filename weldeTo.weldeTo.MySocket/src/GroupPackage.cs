/*
 * Reassembles protocol-1 frames from raw reads, keeping one List<byte> buffer per socket and
 * raising CompletePackage once per whole frame. GroupBuffer appends the valid bytes and drops
 * anything before a head byte. It then reads the length field and cuts a frame once enough bytes
 * are present. Frames are collected under the lock and raised after it is released.
 * SocketRevbufferRemove drops a socket's buffer; until it is called, the buffer stays in the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace weldeTo.weldeTo.MySocket
{
    /// <summary>
    /// 组包: 每个连接一个缓存, 凑齐一整帧(协议1, 见 ByteBase)就触发一次 CompletePackage
    /// </summary>
    public class GroupPackage
    {
        private Dictionary<Socket, List<byte>> revBuffer = new Dictionary<Socket, List<byte>>();
        private object objLock = new object();

        public event EventHandler<RevMsg> CompletePackage;

        public void GroupBuffer(RevMsg revMsg, int iAgreements)
        {
            // Only protocol 1 is handled; input for any other protocol number is ignored.
            if (revMsg == null || revMsg.RevByte == null || iAgreements != 1)
            {
                return;
            }
            List<RevMsg> complete = new List<RevMsg>();
            lock (objLock)
            {
                Socket key = revMsg.socket;
                List<byte> buffer;
                // A read without a socket gets a buffer that is not stored, so any bytes left over
                // from it are lost after this call.
                if (key == null || !revBuffer.TryGetValue(key, out buffer))
                {
                    buffer = new List<byte>();
                    if (key != null) revBuffer[key] = buffer;
                }
                for (int i = 0; i < revMsg.iRev; i++)
                {
                    buffer.Add(revMsg.RevByte[i]);
                }
                while (buffer.Count > 0)
                {
                    // 丢弃帧头之前的字节
                    int head = buffer.IndexOf(ByteBase.Head);
                    // head is -1 when no head byte is present, and then the whole buffer is
                    // discarded.
                    if (head != 0)
                    {
                        buffer.RemoveRange(0, head < 0 ? buffer.Count : head);
                        continue;
                    }
                    if (buffer.Count < 5)
                    {
                        break;
                    }
                    // For example, length bytes 0x0D,0x00 give 13 + 5 = 18, the smallest frame
                    // that passes the next check.
                    int frameLength = (buffer[3] | (buffer[4] << 8)) + 5;
                    // A length too short for any frame means this head byte did not start one;
                    // dropping that single byte lets the search resume at the next head.
                    if (frameLength < ByteBase.FrameOverhead)
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    // For a partial frame the bytes are kept until the next read adds the rest.
                    if (buffer.Count < frameLength)
                    {
                        break;
                    }
                    RevMsg package = new RevMsg();
                    package.RevByte = buffer.GetRange(0, frameLength).ToArray();
                    package.iRev = frameLength;
                    package.socket = revMsg.socket;
                    package.strIP = revMsg.strIP;
                    package.strPort = revMsg.strPort;
                    buffer.RemoveRange(0, frameLength);
                    complete.Add(package);
                }
            }
            // Handlers run outside the lock, so a slow handler does not hold up reads from other
            // sockets.
            foreach (RevMsg package in complete)
            {
                if (CompletePackage != null)
                {
                    CompletePackage(this, package);
                }
            }
        }

        public void SocketRevbufferRemove(Socket socket)
        {
            if (socket == null) return;
            lock (objLock)
            {
                revBuffer.Remove(socket);
            }
        }
    }
}
