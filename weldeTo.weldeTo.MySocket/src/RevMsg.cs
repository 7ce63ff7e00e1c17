/*
 * Carries one read or system message to handlers; for each whole frame, GroupPackage fills
 * RevByte, iRev, socket, strIP and strPort.
 */
using System;
using System.Net.Sockets;

namespace weldeTo.weldeTo.MySocket
{
    /// <summary>
    /// 收到的数据或系统消息: RevByte 的前 iRev 个字节有效
    /// </summary>
    public class RevMsg : EventArgs
    {
        public byte[] RevByte;
        public int iRev;
        public Socket socket;
        public string strMsg;
        public string strSys;
        public string strEx;
        public string strIP;
        public string strPort;
    }
}
