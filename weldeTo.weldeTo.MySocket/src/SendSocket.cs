/*
 * A thread-safe, two-level registry that maps a one-byte command and an identifier string to the
 * sockets registered for that pair. SendCmd keeps one SendSimSock per command, and each
 * SendSimSock maps identifiers to socket lists. Adds create missing levels on demand. Removals
 * prune an identifier whose list empties, and then a command whose table empties. Lookups hand
 * back a copy of the socket list, or null when nothing matches. Boolean results report whether an
 * identifier entry was created or deleted, not whether a socket changed.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace weldeTo.weldeTo.MySocket
{
    /// <summary>
    /// string-SocketList键值表
    /// </summary>
    public class SendSimSock
    {
        /// <summary>
        /// Maps one identifier string to every socket registered under it; an empty list never
        /// stays in the table.
        /// </summary>
        Dictionary<string, List<Socket>> SimSockList;
        /// <summary>
        /// Guards SimSockList, and every public method holds it. Each single call is atomic, but a
        /// sequence of calls made by a caller is not.
        /// </summary>
        private object objLock;
        public SendSimSock()
        {
            SimSockList = new Dictionary<string, List<Socket>>();
            objLock = new object();
        }
        /// <summary>
        /// 添加元素
        /// </summary>
        /// <param name="strSim"></param>
        /// <param name="sock"></param>
        public bool Add(string strSim, Socket sock)
        {
            List<Socket> listSocket;
            lock (objLock)
            {
                // Returns true only when strSim was not yet a key and a new list is created.
                // Adding to an existing key returns false whether or not the socket was new:
                // Add("A",s1) gives true, Add("A",s2) gives false, and Add("A",s1) again gives
                // false.
                if (SimSockList.TryGetValue(strSim,out listSocket))
                {
                    // This check keeps each socket at most once per list, so a single List.Remove
                    // call fully unregisters it.
                    if (!listSocket.Contains(sock))
                    {
                        listSocket.Add(sock);
                        SimSockList[strSim] = listSocket;
                        return false;
                    }
                    return false;
                }
                else
                {
                    listSocket = new List<Socket>();
                    listSocket.Add(sock);
                    SimSockList.Add(strSim, listSocket);
                    return true;
                }
            }
        }
        /// <summary>
        /// 移除元素
        /// </summary>
        /// <param name="strSim"></param>
        /// <param name="sock"></param>
        public bool Remove(string strSim, Socket sock)
        {
            // Returns true only when removing the socket empties the list and the key is dropped.
            // A missing key, a socket not in the list, or sockets still remaining all give false.
            // With "A" holding s1 and s2, Remove("A",s1) gives false, then Remove("A",s2) gives
            // true.
            lock (objLock)
            {
                List<Socket> listSocket;
                if (SimSockList.TryGetValue(strSim, out listSocket))
                {
                    if (listSocket.Contains(sock))
                    {
                        listSocket.Remove(sock);
                        if (listSocket.Count == 0)
                        {
                            SimSockList.Remove(strSim);
                            return true;
                        }
                        else
                        {
                            SimSockList[strSim] = listSocket;
                            return false;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 移除Sim的所有连接
        /// </summary>
        /// <param name="strSim"></param>
        public bool Remove(string strSim)
        {
            // Drops the identifier with all its sockets and returns false if it was absent. The
            // sockets themselves are not closed.
            lock (objLock)
            {
                return SimSockList.Remove(strSim);
            }
        }
        /// <summary>
        /// 移除Sock
        /// </summary>
        /// <param name="sock"></param>
        public void Remove(Socket sock)
        {
            // Scans every identifier, since one socket may be registered under several. Any list
            // left empty loses its key.
            lock (objLock)
            {
                // The keys are copied first because entries are removed during the loop.
                string[] sSim = new string[SimSockList.Count];
                SimSockList.Keys.CopyTo(sSim, 0);
                foreach (string strSim in sSim)
                {
                    List<Socket> listSocket;
                    if (SimSockList.TryGetValue(strSim, out listSocket))
                    {
                        if (listSocket.Contains(sock))
                        {
                            listSocket.Remove(sock);
                            if (listSocket.Count == 0)
                            {
                                SimSockList.Remove(strSim);
                            }
                            else
                            {
                                SimSockList[strSim] = listSocket;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 包含元素
        /// </summary>
        /// <param name="strSim"></param>
        /// <returns></returns>
        public List<Socket> Contains(string strSim)
        {
            // Gives null rather than an empty list for an unknown identifier, so callers must test
            // for null.
            List<Socket> listSocket;
            lock (objLock)
            {
                if (SimSockList.TryGetValue(strSim,out listSocket))
                {
                    return new List<Socket>(listSocket);//副本: 调用方在锁外遍历
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取长度
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            // Counts identifiers, not sockets.
            lock (objLock)
            {
                return SimSockList.Count;
            }
        }
    }

    /// <summary>
    /// bytCmd-Socklist键值表
    /// </summary>
    public class SendCmd
    {
        /// <summary>
        /// One SendSimSock per command byte; an entry is removed as soon as its inner table has no
        /// identifiers.
        /// </summary>
        Dictionary<byte, SendSimSock> SendCmdList;
        /// <summary>
        /// Outer lock. Methods hold it while calling into SendSimSock, which takes its own lock, so
        /// in this code the order is always this lock first, then the inner one.
        /// </summary>
        private object objLock;
        public SendCmd()
        {

            SendCmdList = new Dictionary<byte, SendSimSock>();
            objLock = new object();
        }

        /// <summary>
        /// 添加元素
        /// </summary>
        /// <param name="strSim"></param>
        /// <param name="sock"></param>
        public bool Add(byte bytCmd,string strSim, Socket sock)
        {
            SendSimSock sendSimSock;
            lock (objLock)
            {
                // For a known command the result is the inner Add result: true only when strSim is
                // new under that command. A new command always returns true, because its fresh
                // table receives its first identifier.
                if (SendCmdList.TryGetValue(bytCmd,out sendSimSock))
                {
                    if (sendSimSock.Add(strSim, sock))
                    {
                        SendCmdList[bytCmd] =sendSimSock;
                        return true;
                    }
                    else
                    {
                        SendCmdList[bytCmd] = sendSimSock;
                        return false;
                    }
                }
                else
                {
                    sendSimSock = new SendSimSock();
                    sendSimSock.Add(strSim, sock);
                    SendCmdList.Add(bytCmd, sendSimSock);
                    return true;
                }
            }
        }
        /// <summary>
        /// 移除元素
        /// </summary>
        /// <param name="strSim"></param>
        /// <param name="sock"></param>
        public bool Remove(byte bytCmd, string strSim, Socket sock)
        {
            lock (objLock)
            {
                SendSimSock sendSimSock;
                if (SendCmdList.TryGetValue(bytCmd,out sendSimSock))
                {
                    // Returns true only when the identifier's entry disappeared, so a false result
                    // with the socket removed is still possible.
                    if (sendSimSock.Remove(strSim, sock))
                    {
                        // With the identifier gone, the command is dropped once its table holds no
                        // identifiers.
                        if (sendSimSock.Count() == 0)
                        {
                            SendCmdList.Remove(bytCmd);
                        }
                        else
                        {
                            SendCmdList[bytCmd] = sendSimSock;
                        }
                        return true;
                    }
                    else
                    {
                        SendCmdList[bytCmd] = sendSimSock;
                        return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 移除元素
        /// </summary>
        /// <param name="bytCmd"></param>
        /// <param name="strSim"></param>
        public bool Remove(byte bytCmd, string strSim)
        {
            lock (objLock)
            {
                SendSimSock sendSimSock;
                // Removes all sockets of strSim under this one command. Returns true only if the
                // identifier existed there, and false for an unknown command.
                if (SendCmdList.TryGetValue(bytCmd,out sendSimSock))
                {
                    if (sendSimSock.Remove(strSim))
                    {
                        if (sendSimSock.Count() == 0)
                        {
                            SendCmdList.Remove(bytCmd);
                        }
                        else
                        {
                            SendCmdList[bytCmd] = sendSimSock;
                        }
 
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// 移除元素
        /// </summary>
        /// <param name="strSim"></param>
        public void Remove(string strSim)
        {
            lock (objLock)
            {
                // Keys are copied so commands can be removed during the loop. Holding the lock
                // keeps every copied key present when it is indexed below.
                byte[] bytCmds = new byte[SendCmdList.Count];
                SendCmdList.Keys.CopyTo(bytCmds, 0);
                foreach (byte bytCmd in bytCmds)
                {
                    SendSimSock sendSimSock = SendCmdList[bytCmd];

                    // For command 114 the identifier carries a two-digit suffix 00 to 03, e.g. "A"
                    // clears "A00" through "A03".
                    if (bytCmd == 114)
                    {
                        // Under command 114 the bare identifier is left in place and only its four
                        // suffixed forms are removed. For example, i = 3 becomes "3", which is
                        // padded to "03".
                        for (int i = 0; i < 4; i++)
                        {
                            if (sendSimSock.Remove(strSim + i.ToString().PadLeft(2, '0')))
                            {
                                if (sendSimSock.Count() == 0)
                                {
                                    // After the command is removed, later iterations still work on
                                    // the detached SendSimSock, which has no further effect on the
                                    // table.
                                    SendCmdList.Remove(bytCmd);
                                }
                                else
                                {
                                    SendCmdList[bytCmd] = sendSimSock;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every other command removes the identifier exactly as given.
                        if (sendSimSock.Remove(strSim))
                        {
                            if (sendSimSock.Count() == 0)
                            {
                                SendCmdList.Remove(bytCmd);
                            }
                            else
                            {
                                SendCmdList[bytCmd] = sendSimSock;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 移除指定Sock的元素
        /// </summary>
        /// <param name="sock"></param>
        public void Remove(Socket sock)
        {
            lock (objLock)
            {
                // Each command's table drops the socket from all of its identifiers. The count
                // check that follows then prunes commands left with nothing.
                byte[] bytCmds = new byte[SendCmdList.Count];
                SendCmdList.Keys.CopyTo(bytCmds, 0);
                foreach (byte bytCmd in bytCmds)
                {
                    // Indexing is safe here because the keys were snapshotted under the same lock
                    // and no other thread can remove them meanwhile.
                    SendSimSock sendSimSock = SendCmdList[bytCmd];
                    sendSimSock.Remove(sock);
                    if (sendSimSock.Count() == 0)
                    {
                        SendCmdList.Remove(bytCmd);
                    }
                    else
                    {
                        SendCmdList[bytCmd] = sendSimSock;
                    }

                }
            }
        }
        /// <summary>
        /// 包含元素
        /// </summary>
        /// <param name="strSim"></param>
        /// <returns></returns>
        public List<Socket> Contains(byte bytCmd,string strSim)
        {
            lock (objLock)
            {
                SendSimSock sendSimSock;
                // Null covers both an unknown command and an identifier that is unknown under a
                // known command.
                if (SendCmdList.TryGetValue(bytCmd,out sendSimSock))
                {
                    // Returns a copy of the inner list, so the caller can read it outside this
                    // lock.
                    return sendSimSock.Contains(strSim);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取长度
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            lock (objLock)
            {
                // Counts command bytes, not identifiers or sockets.
                return SendCmdList.Count;
            }
        }
        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            lock (objLock)
            {
                // Only the registrations are dropped; no socket is closed here.
                SendCmdList.Clear();
            }
        }
    }
}
