// Stands for the PTT dispatch server's answers: each request of ptt.rr, the pushes of ptt.push
// it causes, all computed from the data file and the clients' state (who is logged in, in which
// group, who holds each group's mic). Called with the server's lock held.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ptt;
using ptt.rr;
using ptt.push;

namespace PttServer
{
    public partial class PttServer
    {
        #region 登录
        private void DoLogin(Session s, Login m)
        {
            UserRec u = data.Users.FirstOrDefault(x => x.Name == m.Name);
            LoginAck.Builder ack = new LoginAck.Builder();
            if (u == null)
            {
                Send(s, ack.SetResult(E_NO_USER).SetWhat("用户不存在").Build());
                return;
            }
            if (!string.Equals(u.Password, m.Password, StringComparison.OrdinalIgnoreCase))
            {
                Send(s, ack.SetResult(E_PASSWORD).SetWhat("密码错误").Build());
                return;
            }
            if (s.User != null) SignOff(s);
            //同一账号只能在一处登录：先登录的被踢出
            foreach (Session other in sessions.Where(x => x != s && x.User == u).ToList())
            {
                Send(other, new Kickout.Builder().SetReason("账号在别处登录").Build());
                SignOff(other);
            }
            s.User = u;
            Send(s, ack.SetResult(E_SUCCESS).SetSelf(ToUser(u)).SetConf(ToConf(u)).Build());
        }

        private void DoLogout(Session s, Logout m)
        {
            Send(s, new LogoutAck.Builder().SetResult(E_SUCCESS).Build());
            SignOff(s);
        }

        private void DoChangePassword(Session s, ChangePassword m)
        {
            ChangePasswordAck.Builder ack = new ChangePasswordAck.Builder();
            if (!string.Equals(s.User.Password, m.OldPassword, StringComparison.OrdinalIgnoreCase) || m.NewPassword.Length != 32)
            {
                Send(s, ack.SetResult(E_PASSWORD).Build());
                return;
            }
            s.User.Password = m.NewPassword;
            Send(s, ack.SetResult(E_SUCCESS).SetPassword(m.NewPassword).Build());
        }
        #endregion

        #region 查询
        private void DoQueryDepartmentTree(Session s, QueryDepartmentTree m)
        {
            DepartmentRec d = m.Did == 0 ? data.Departments.FirstOrDefault(x => x.Parent == 0) : data.Department(m.Did);
            QueryDepartmentTreeAck.Builder ack = new QueryDepartmentTreeAck.Builder();
            Send(s, d == null ? ack.SetResult(E_NO_GROUP).Build() : ack.SetResult(E_SUCCESS).SetDepartment(ToDepartment(d)).Build());
        }

        //可进入的群组：本人是成员的群组（含临时呼叫组）
        private void DoQueryGroup(Session s, QueryGroup m)
        {
            QueryGroupAck.Builder ack = new QueryGroupAck.Builder().SetResult(E_SUCCESS);
            foreach (GroupRec g in data.Groups.Where(x => x.Members.Contains(s.User.Uid))) ack.AddGroups(ToGroup(g));
            Send(s, ack.Build());
        }

        private void DoQueryMembers(Session s, QueryMembers m)
        {
            QueryMembersAck.Builder ack = new QueryMembersAck.Builder().SetResult(E_SUCCESS);
            foreach (GroupRec g in m.GidsList.Select(data.Group).Where(x => x != null))
            {
                var gm = new QueryMembersAck.Types.GroupMembers.Builder().SetGid(g.Gid);
                List<uint> inGroup = InGroup(g.Gid).Select(x => x.User.Uid).ToList();
                foreach (uint uid in g.Members.Union(inGroup))
                {
                    if (inGroup.Contains(uid)) gm.AddIngroups(uid); else gm.AddOutgroups(uid);
                    gm.AddMembers(ToUser(data.User(uid)));
                }
                ack.AddMembers(gm.Build());
            }
            Send(s, ack.Build());
        }

        private void DoQueryDepartmentMembers(Session s, QueryDepartmentMembers m)
        {
            QueryDepartmentMembersAck.Builder ack = new QueryDepartmentMembersAck.Builder().SetResult(E_SUCCESS);
            foreach (DepartmentRec d in m.DidsList.Select(data.Department).Where(x => x != null))
            {
                var dm = new QueryDepartmentMembersAck.Types.DepartmentMembers.Builder().SetDid(d.Did);
                foreach (UserRec u in data.Users.Where(x => x.Department == d.Did)) dm.AddMembers(ToUser(u));
                ack.AddMembers(dm.Build());
            }
            Send(s, ack.Build());
        }

        //gid 为 0 查全部用户，否则查该群组的成员；uids 不空时只取其中的用户
        private void DoQueryUsers(Session s, QueryUsers m)
        {
            GroupRec g = data.Group(m.Gid);
            QueryUsersAck.Builder ack = new QueryUsersAck.Builder();
            if (m.Gid != 0 && g == null)
            {
                Send(s, ack.SetResult(E_NO_GROUP).Build());
                return;
            }
            ack.SetResult(E_SUCCESS).SetOnlyOnline(false).SetDepartment(0);
            foreach (UserRec u in data.Users.Where(x => (g == null || g.Members.Contains(x.Uid)) && (m.UidsList.Count == 0 || m.UidsList.Contains(x.Uid))))
                ack.AddUsers(ToUser(u));
            Send(s, ack.Build());
        }
        #endregion

        #region 群组
        private void DoJoinGroup(Session s, JoinGroup m)
        {
            GroupRec g = data.Group(m.Gid);
            JoinGroupAck.Builder ack = new JoinGroupAck.Builder().SetGid(m.Gid);
            if (g == null || !(g.Members.Contains(s.User.Uid) || IsDispatcher(s)))
            {
                Send(s, ack.SetResult(g == null ? E_NO_GROUP : E_NO_RIGHT).Build());
                return;
            }
            Send(s, ack.SetResult(E_SUCCESS).SetIp(RelayIp(s)).SetPort((uint)relay.Port).Build());
            MoveTo(s, g.Gid);
        }

        private void DoLeaveGroup(Session s, LeaveGroup m)
        {
            LeaveGroupAck.Builder ack = new LeaveGroupAck.Builder().SetGid(m.Gid);
            if (s.Gid == 0 || s.Gid != m.Gid)
            {
                Send(s, ack.SetResult(E_NOT_IN_GROUP).Build());
                return;
            }
            MoveTo(s, 0);
            Send(s, ack.SetResult(E_SUCCESS).Build());
        }

        //临时呼叫：建一个临时组，把在线的被呼叫者和呼叫者拉进去
        private void DoCall(Session s, Call m)
        {
            CallAck.Builder ack = new CallAck.Builder();
            List<Session> called = m.UidsList.Distinct().Select(SessionOf).Where(x => x != null).ToList();
            if (!called.Any(x => x != s))
            {
                Send(s, ack.SetResult(E_NOBODY).Build());
                return;
            }
            GroupRec g = new GroupRec { Gid = nextTempGid++, Name = "临时呼叫-" + s.User.Name, Type = GroupRec.TEMP };
            g.Members.AddRange(called.Select(x => x.User.Uid));
            data.Groups.Add(g);
            foreach (Session c in called) ack.AddUids(c.User.Uid);
            Send(s, ack.SetResult(E_SUCCESS).Build());
            foreach (Session c in called)
            {
                Send(c, new GroupListChanged.Builder().AddUpdateGroups(ToGroup(g)).Build());
                PutInGroup(c, g, s.User.Name + " 发起临时呼叫");
            }
        }

        //调度：把在线的成员拉入群组
        private void DoDispatch(Session s, Dispatch m)
        {
            GroupRec g = data.Group(m.Gid);
            DispatchAck.Builder ack = new DispatchAck.Builder().SetGid(m.Gid);
            if (g == null || !IsDispatcher(s))
            {
                Send(s, ack.SetResult(g == null ? E_NO_GROUP : E_NO_RIGHT).Build());
                return;
            }
            List<Session> moved = m.UidsList.Distinct().Select(SessionOf).Where(x => x != null).ToList();
            foreach (Session c in moved) ack.AddDispatchedUids(c.User.Uid);
            Send(s, ack.SetResult(moved.Count > 0 ? E_SUCCESS : E_NOBODY).Build());
            foreach (Session c in moved)
            {
                if (!g.Members.Contains(c.User.Uid)) g.Members.Add(c.User.Uid);
                PutInGroup(c, g, "调度员 " + s.User.Name + " 调度");
            }
        }

        private void PutInGroup(Session c, GroupRec g, string reason)
        {
            MoveTo(c, g.Gid);
            Send(c, new CurrentGroup.Builder().SetGid(g.Gid).SetIp(RelayIp(c)).SetPort((uint)relay.Port).SetReason(reason).Build());
        }
        #endregion

        #region 麦克
        private void DoRequestMic(Session s, RequestMic m)
        {
            GroupRec g = data.Group(m.Gid);
            int result = s.Gid == 0 || s.Gid != m.Gid ? E_NOT_IN_GROUP
                : !s.User.AudioEnabled ? E_AUDIO_DISABLED
                : g.MicHolder != 0 && g.MicHolder != s.User.Uid ? E_MIC_BUSY
                : E_SUCCESS;
            Send(s, new RequestMicAck.Builder().SetResult(result).SetGid(m.Gid).Build());
            if (result != E_SUCCESS || g.MicHolder == s.User.Uid) return;
            g.MicHolder = s.User.Uid;
            PushToGroup(g.Gid, s, new MemberGetMic.Builder().SetGid(g.Gid).SetUid(s.User.Uid).Build());
        }

        private void DoReleaseMic(Session s, ReleaseMic m)
        {
            GroupRec g = data.Group(m.Gid);
            bool holder = g != null && g.MicHolder == s.User.Uid;
            Send(s, new ReleaseMicAck.Builder().SetResult(holder ? E_SUCCESS : E_NOT_HOLDER).SetGid(m.Gid).Build());
            if (holder) ReleaseMicOf(s, g);
        }

        //强拆麦克：发言者收到 LostMic，组内其他人收到 MemberLostMic
        private void DoTakeMic(Session s, TakeMic m)
        {
            TakeMicAck.Builder ack = new TakeMicAck.Builder();
            GroupRec g = data.Groups.FirstOrDefault(x => x.MicHolder == m.Uid && m.Uid != 0);
            if (g == null || !IsDispatcher(s))
            {
                Send(s, ack.SetResult(g == null ? E_NOT_HOLDER : E_NO_RIGHT).Build());
                return;
            }
            Session holder = SessionOf(m.Uid);
            Send(s, ack.SetResult(E_SUCCESS).AddUids(m.Uid).Build());
            Send(holder, new LostMic.Builder().SetGid(g.Gid).SetReason("麦克被调度员 " + s.User.Name + "收回").Build());
            ReleaseMicOf(holder, g);
        }

        private void ReleaseMicOf(Session holder, GroupRec g)
        {
            g.MicHolder = 0;
            PushToGroup(g.Gid, holder, new MemberLostMic.Builder().SetGid(g.Gid).SetUid(holder.User.Uid).Build());
        }
        #endregion

        #region 设置
        //设置说话权限/位置上报：所有在线用户收到 UsersChanged，被设置的在线用户收到 Reconfigured
        private void DoConfigureUsers(Session s, ConfigureUsers m)
        {
            if (!IsDispatcher(s))
            {
                Log(s.Name + " is no dispatcher, ConfigureUsers refused");
                return;
            }
            List<UserRec> users = m.UidsList.Select(data.User).Where(x => x != null).ToList();
            foreach (UserRec u in users)
            {
                if (m.HasAudioEnabled) u.AudioEnabled = m.AudioEnabled;
                if (m.HasLocationOn) u.LocationOn = m.LocationOn;
            }
            UsersChanged.Builder changed = new UsersChanged.Builder();
            foreach (UserRec u in users) changed.AddUsers(ToUser(u));
            UsersChanged push = changed.Build();
            foreach (Session o in sessions.Where(x => x.User != null).ToList()) Send(o, push);
            foreach (Session o in users.Select(x => SessionOf(x.Uid)).Where(x => x != null).ToList())
                Send(o, new Reconfigured.Builder().SetConf(ToConf(o.User)).Build());
        }

        private void DoPostWorksheet(Session s, PostWorksheet m)
        {
            bool known = m.UidsList.Count > 0 && m.UidsList.All(x => data.User(x) != null);
            Log(string.Format("worksheet from {0} to {1}: phone \"{2}\", text \"{3}\", {4} audio bytes",
                s.User.Name, string.Join(",", m.UidsList), m.Phone, m.Content, m.Audio == null ? 0 : m.Audio.Length));
            Send(s, new PostWorksheetAck.Builder().SetResult(known ? E_SUCCESS : E_NO_USER).Build());
        }
        #endregion

        #region 状态
        private bool IsDispatcher(Session s) { return s.User.Role == data.DispatcherRole; }

        private Session SessionOf(uint uid) { return sessions.FirstOrDefault(x => x.User != null && x.User.Uid == uid); }

        private IEnumerable<Session> InGroup(uint gid) { return sessions.Where(x => x.User != null && x.Gid == gid); }

        private void PushToGroup(uint gid, Session except, object push)
        {
            foreach (Session o in InGroup(gid).Where(x => x != except).ToList()) Send(o, push);
        }

        //换群组：离开原群组（发言中的麦克随之释放），组内其他人收到 MembersChanged
        private void MoveTo(Session s, uint gid)
        {
            uint old = s.Gid;
            if (old == gid) return;
            if (old != 0)
            {
                GroupRec g = data.Group(old);
                if (g.MicHolder == s.User.Uid) ReleaseMicOf(s, g);
                s.Gid = 0;
                PushToGroup(old, s, MembersChangedOf(old, false, s.User.Uid));
            }
            if (gid != 0)
            {
                s.Gid = gid;
                PushToGroup(gid, s, MembersChangedOf(gid, true, s.User.Uid));
            }
        }

        private static MembersChanged MembersChangedOf(uint gid, bool joined, uint uid)
        {
            var c = new MembersChanged.Types.MemberChanged.Builder().SetGid(gid);
            if (joined) c.AddJoinedMembers(uid); else c.AddLeftMembers(uid);
            return new MembersChanged.Builder().AddChanges(c.Build()).Build();
        }

        private void SignOff(Session s)
        {
            MoveTo(s, 0);
            relay.Forget(s.User.Uid);
            s.User = null;
        }

        //MIC 中继收到 uid 的语音包：uid 正持有所在群组的麦克时，转给组内其他成员
        private IEnumerable<uint> ListenersOf(uint uid)
        {
            lock (sync)
            {
                Session s = SessionOf(uid);
                if (s == null || s.Gid == 0 || data.Group(s.Gid).MicHolder != uid) return new uint[0];
                return InGroup(s.Gid).Where(x => x != s).Select(x => x.User.Uid).ToList();
            }
        }

        //MIC 中继的地址：客户端连上来的本机地址，首字节在最高位（BLL.common.NumberToIP 的逆）
        private static uint RelayIp(Session s)
        {
            IPAddress a = ((IPEndPoint)s.Client.Client.LocalEndPoint).Address;
            if (a.IsIPv4MappedToIPv6) a = a.MapToIPv4();
            byte[] b = a.GetAddressBytes();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }
        #endregion

        #region ptt 消息
        private ptt.User ToUser(UserRec u)
        {
            return new ptt.User.Builder().SetUid(u.Uid).SetName(u.Name).SetDepartment(u.Department).SetRole(u.Role)
                .SetOnline(SessionOf(u.Uid) != null).SetAudioEnabled(u.AudioEnabled).SetLocationOn(u.LocationOn).Build();
        }

        private Configure ToConf(UserRec u)
        {
            return new Configure.Builder().SetDefaultGroup(u.DefaultGroup).SetAudioEnabled(u.AudioEnabled)
                .SetLocationReportPeriod(u.LocationOn ? data.LocationReportPeriod : 0).Build();
        }

        private static ptt.Group ToGroup(GroupRec g)
        {
            return new ptt.Group.Builder().SetGid(g.Gid).SetName(g.Name).SetType((ptt.Group.Types.GroupType)g.Type).Build();
        }

        private Department ToDepartment(DepartmentRec d)
        {
            Department.Builder b = new Department.Builder().SetDid(d.Did).SetName(d.Name);
            foreach (GroupRec g in data.Groups.Where(x => x.Department == d.Did && x.Type != GroupRec.TEMP)) b.AddGroups(ToGroup(g));
            foreach (DepartmentRec sub in data.Departments.Where(x => x.Parent == d.Did)) b.AddSubDepartments(ToDepartment(sub));
            return b.Build();
        }
        #endregion
    }
}
