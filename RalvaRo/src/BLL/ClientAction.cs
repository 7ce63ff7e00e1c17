/*
 * Builds one generated message per request with its Builder, serialises it, and passes the
 * message's full descriptor name and bytes to the private Send. Send reads the shared
 * eChatMain.tcpSocket and refuses when it is missing or disconnected. Otherwise it frames the pair
 * with ptt.Pttpro.packet_encode and writes it, logging and returning false on any exception. Each
 * public method therefore reports only whether the bytes reached the socket. The class keeps no
 * state of its own, so any instance behaves the same.
 */
using System;
using ShanliTech.TCPFrameWork;
using ShanliTech.Utils.Log;
using RalvaRo.Common;

namespace RalvaRo.BLL
{
    /// <summary>
    /// 指令集：每个请求构造成 ptt 消息，按 Pttpro 打包，经 eChatMain.tcpSocket 发往指挥服务器。
    /// 返回 true 表示已发出，结果由服务器的应答（XAck）回调。
    /// </summary>
    public class ClientAction
    {
        /// <summary>
        /// 登录，password 为 MD5 后的密码
        /// </summary>
        public bool Login(string userName, string password)
        {
            // The password is sent as given, so callers must hash it first, unlike ChangePassword,
            // which hashes its arguments itself.
            ptt.rr.Login m = new ptt.rr.Login.Builder().SetName(userName).SetPassword(password).Build();
            return Send(ptt.rr.Login.Descriptor.FullName, m.ToByteArray());
        }

        public bool Logout()
        {
            ptt.rr.Logout m = new ptt.rr.Logout.Builder().Build();
            return Send(ptt.rr.Logout.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 修改密码，新旧密码都以 MD5 发送
        /// </summary>
        public bool ChangePassword(string oldpwd, string newpwd)
        {
            // Both passwords are hashed here, so callers pass them as plain text.
            ptt.rr.ChangePassword m = new ptt.rr.ChangePassword.Builder()
                .SetOldPassword(MD5.md5(oldpwd, 32)).SetNewPassword(MD5.md5(newpwd, 32)).Build();
            return Send(ptt.rr.ChangePassword.Descriptor.FullName, m.ToByteArray());
        }

        public bool GetDepartments(uint did)
        {
            ptt.rr.QueryDepartmentTree m = new ptt.rr.QueryDepartmentTree.Builder().SetDid(did).Build();
            return Send(ptt.rr.QueryDepartmentTree.Descriptor.FullName, m.ToByteArray());
        }

        public bool GetGroups()
        {
            ptt.rr.QueryGroup m = new ptt.rr.QueryGroup.Builder().Build();
            return Send(ptt.rr.QueryGroup.Descriptor.FullName, m.ToByteArray());
        }

        public bool EnterGroup(uint gid)
        {
            ptt.rr.JoinGroup m = new ptt.rr.JoinGroup.Builder().SetGid(gid).Build();
            return Send(ptt.rr.JoinGroup.Descriptor.FullName, m.ToByteArray());
        }

        public bool LeftGroup(uint gid)
        {
            ptt.rr.LeaveGroup m = new ptt.rr.LeaveGroup.Builder().SetGid(gid).Build();
            return Send(ptt.rr.LeaveGroup.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 查询多个群组的成员
        /// </summary>
        public bool QueryMembers(uint[] gids)
        {
            // Several groups can be asked about in one message; each id becomes one repeated
            // entry.
            ptt.rr.QueryMembers m = new ptt.rr.QueryMembers.Builder().AddRangeGids(gids).Build();
            return Send(ptt.rr.QueryMembers.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 查询一个群组的成员
        /// </summary>
        public bool GetGroupMembers(uint gid)
        {
            // A single id is wrapped in a one-element array, so it goes out as the same
            // QueryMembers message.
            return QueryMembers(new uint[] { gid });
        }

        public bool QueryDepartmentMembers(uint[] dids)
        {
            ptt.rr.QueryDepartmentMembers m = new ptt.rr.QueryDepartmentMembers.Builder().AddRangeDids(dids).Build();
            return Send(ptt.rr.QueryDepartmentMembers.Descriptor.FullName, m.ToByteArray());
        }

        public bool QueryUsers(uint gid, uint[] uids)
        {
            // The group id and the user ids travel together in one request.
            ptt.rr.QueryUsers m = new ptt.rr.QueryUsers.Builder().SetGid(gid).AddRangeUids(uids).Build();
            return Send(ptt.rr.QueryUsers.Descriptor.FullName, m.ToByteArray());
        }

        public bool RequestMIC(uint gid)
        {
            ptt.rr.RequestMic m = new ptt.rr.RequestMic.Builder().SetGid(gid).Build();
            return Send(ptt.rr.RequestMic.Descriptor.FullName, m.ToByteArray());
        }

        public bool ReleaseMIC(uint gid)
        {
            ptt.rr.ReleaseMic m = new ptt.rr.ReleaseMic.Builder().SetGid(gid).Build();
            return Send(ptt.rr.ReleaseMic.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 临时呼叫
        /// </summary>
        public bool TempCall(uint[] uids)
        {
            // All listed users are put into a single Call message.
            ptt.rr.Call m = new ptt.rr.Call.Builder().AddRangeUids(uids).Build();
            return Send(ptt.rr.Call.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 将成员拉入群组
        /// </summary>
        public bool Dispatch(uint[] uids, uint gid)
        {
            // The target group and the users to pull in are sent as one Dispatch message.
            ptt.rr.Dispatch m = new ptt.rr.Dispatch.Builder().SetGid(gid).AddRangeUids(uids).Build();
            return Send(ptt.rr.Dispatch.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 强拆麦克
        /// </summary>
        public bool TakebackMic(uint uid)
        {
            // Only one user id is set, so each call takes back one user's microphone.
            ptt.rr.TakeMic m = new ptt.rr.TakeMic.Builder().SetUid(uid).Build();
            return Send(ptt.rr.TakeMic.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 批量设置成员是否可以说话
        /// </summary>
        /// <param name="uids">成员</param>
        /// <param name="setAudio">是否设置说话权限</param>
        /// <param name="audio_enabled">允许=true，禁止=false</param>
        public bool ConfigureUser(uint[] uids, bool setAudio, bool audio_enabled)
        {
            // Without setAudio the audio field stays unset, so the message carries only the user
            // ids.
            ptt.rr.ConfigureUsers.Builder b = new ptt.rr.ConfigureUsers.Builder().AddRangeUids(uids);
            if (setAudio)
            {
                b.SetAudioEnabled(audio_enabled);
            }
            return Send(ptt.rr.ConfigureUsers.Descriptor.FullName, b.Build().ToByteArray());
        }

        /// <summary>
        /// 批量设置成员是否上报位置
        /// </summary>
        public bool ConfigureUserLocation(uint[] uids, bool switchLocation)
        {
            // This sends the same ConfigureUsers message as ConfigureUser, but sets only the
            // location flag and never the audio field.
            ptt.rr.ConfigureUsers m = new ptt.rr.ConfigureUsers.Builder().AddRangeUids(uids).SetLocationOn(switchLocation).Build();
            return Send(ptt.rr.ConfigureUsers.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 发送工作单
        /// </summary>
        public bool PostWorkSheet(string phone, string ContentText, byte[] AudioData, uint[] uids)
        {
            ptt.rr.PostWorksheet.Builder b = new ptt.rr.PostWorksheet.Builder()
                .SetPhone(phone).SetContent(ContentText).AddRangeUids(uids);
            // A null AudioData leaves the audio field out, so a text-only worksheet is sent.
            if (AudioData != null)
            {
                b.SetAudio(AudioData);
            }
            return Send(ptt.rr.PostWorksheet.Descriptor.FullName, b.Build().ToByteArray());
        }

        /// <summary>
        /// 回应服务器的 Ping
        /// </summary>
        public bool Pong()
        {
            // Pong answers a Ping from the server, while HeartBeat below sends a Ping of its own.
            ptt.net.Pong m = new ptt.net.Pong.Builder().Build();
            return Send(ptt.net.Pong.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 心跳
        /// </summary>
        public bool HeartBeat()
        {
            ptt.net.Ping m = new ptt.net.Ping.Builder().Build();
            return Send(ptt.net.Ping.Descriptor.FullName, m.ToByteArray());
        }

        /// <summary>
        /// 打包并发送
        /// </summary>
        private bool Send(string type, byte[] data)
        {
            // The static field is read once, so the null check, the connection check and the write
            // all use the same connection object.
            TcpCli tcp = eChatMain.tcpSocket;
            if (tcp == null || !tcp.IsConnected)
            {
                return false;
            }
            try
            {
                // The full message name is packed with the bytes, so the receiver can tell which
                // message type follows.
                tcp.Send(ptt.Pttpro.packet_encode(type, data));
                return true;
            }
            catch (Exception e)
            {
                // The failure is logged with the message type and stack trace, and the caller only
                // sees false.
                AppLogger.Instance.Log.Error("发送 " + type + " 出错。" + e.Message + e.StackTrace);
                return false;
            }
        }
    }
}
