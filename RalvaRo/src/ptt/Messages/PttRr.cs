/*
 * Declares the requests the client sends and the answers the server returns. Each answer type is
 * named after its request plus Ack. Every answer keeps an int Result in field 1 and then adds the
 * data asked for; several also repeat the Gid the request named. Requests are built with new
 * X.Builder(), chained setters and Build, then sent with ToByteArray. Answers are read back with
 * new XAck.Builder().MergeFrom(bytes).Build(). Repeated fields are private lists exposed through
 * read-only views, and some request builders offer AddRange to take a whole sequence at once.
 */
using System.Collections.Generic;
using ProtoBuf;

//请求与应答：客户端发请求 X，服务器回 XAck。Result 为 0（E_SUCCESS）表示成功。
namespace ptt.rr
{
    /// <summary>
    /// 登录，Password 为 MD5(32位小写)
    /// </summary>
    [ProtoContract]
    public sealed class Login : GeneratedMessage<Login, Login.Builder>
    {
        /// <summary>
        /// Both strings start empty. Nothing here hashes the password, so the caller must pass the
        /// already hashed form the summary describes.
        /// </summary>
        [ProtoMember(1)] public string Name { get; private set; } = "";
        [ProtoMember(2)] public string Password { get; private set; } = "";

        public sealed class Builder : GeneratedBuilder<Login, Builder>
        {
            public Builder SetName(string value) { result.Name = value; return this; }
            public Builder SetPassword(string value) { result.Password = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class LoginAck : GeneratedMessage<LoginAck, LoginAck.Builder>
    {
        /// <summary>
        /// 0 means success; any other value is a failure, and What then holds the explanation.
        /// </summary>
        [ProtoMember(1)] public int Result { get; private set; }
        [ProtoMember(2)] public string What { get; private set; } = "";     //失败原因
        /// <summary>
        /// Self and Conf are nested messages and stay null when the answer omits them, so check
        /// Result before reading them.
        /// </summary>
        [ProtoMember(3)] public User Self { get; private set; }
        [ProtoMember(4)] public Configure Conf { get; private set; }

        public sealed class Builder : GeneratedBuilder<LoginAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetWhat(string value) { result.What = value; return this; }
            public Builder SetSelf(User value) { result.Self = value; return this; }
            public Builder SetConf(Configure value) { result.Conf = value; return this; }
        }
    }

    /// <summary>
    /// Has no fields; sending the type alone is the request.
    /// </summary>
    [ProtoContract]
    public sealed class Logout : GeneratedMessage<Logout, Logout.Builder>
    {
        public sealed class Builder : GeneratedBuilder<Logout, Builder> { }
    }

    [ProtoContract]
    public sealed class LogoutAck : GeneratedMessage<LogoutAck, LogoutAck.Builder>
    {
        /// <summary>
        /// Only a Result comes back; 0 means the logout was accepted.
        /// </summary>
        [ProtoMember(1)] public int Result { get; private set; }

        public sealed class Builder : GeneratedBuilder<LogoutAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
        }
    }

    /// <summary>
    /// 修改密码，两个密码均为 MD5(32位小写)
    /// </summary>
    [ProtoContract]
    public sealed class ChangePassword : GeneratedMessage<ChangePassword, ChangePassword.Builder>
    {
        /// <summary>
        /// Both values start empty and are sent exactly as given, so each must already be hashed as
        /// the summary states.
        /// </summary>
        [ProtoMember(1)] public string OldPassword { get; private set; } = "";
        [ProtoMember(2)] public string NewPassword { get; private set; } = "";

        public sealed class Builder : GeneratedBuilder<ChangePassword, Builder>
        {
            public Builder SetOldPassword(string value) { result.OldPassword = value; return this; }
            public Builder SetNewPassword(string value) { result.NewPassword = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class ChangePasswordAck : GeneratedMessage<ChangePasswordAck, ChangePasswordAck.Builder>
    {
        /// <summary>
        /// Only when Result is 0 does Password carry the new value described beside it.
        /// </summary>
        [ProtoMember(1)] public int Result { get; private set; }
        [ProtoMember(2)] public string Password { get; private set; } = "";  //新密码的MD5，重连登录时使用

        public sealed class Builder : GeneratedBuilder<ChangePasswordAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetPassword(string value) { result.Password = value; return this; }
        }
    }

    /// <summary>
    /// 查询部门树
    /// </summary>
    [ProtoContract]
    public sealed class QueryDepartmentTree : GeneratedMessage<QueryDepartmentTree, QueryDepartmentTree.Builder>
    {
        /// <summary>
        /// Did selects the department whose tree is wanted. It is 0 when SetDid is never called.
        /// </summary>
        [ProtoMember(1)] public uint Did { get; private set; }

        public sealed class Builder : GeneratedBuilder<QueryDepartmentTree, Builder>
        {
            public Builder SetDid(uint value) { result.Did = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class QueryDepartmentTreeAck : GeneratedMessage<QueryDepartmentTreeAck, QueryDepartmentTreeAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// A single nested Department message, which is null when the answer has no field 2.
        /// </summary>
        [ProtoMember(2)] public Department Department { get; private set; }

        public sealed class Builder : GeneratedBuilder<QueryDepartmentTreeAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetDepartment(Department value) { result.Department = value; return this; }
        }
    }

    /// <summary>
    /// 查询可进入的群组
    /// </summary>
    [ProtoContract]
    public sealed class QueryGroup : GeneratedMessage<QueryGroup, QueryGroup.Builder>
    {
        /// <summary>
        /// Has no fields; the server decides which groups this user may enter.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<QueryGroup, Builder> { }
    }

    [ProtoContract]
    public sealed class QueryGroupAck : GeneratedMessage<QueryGroupAck, QueryGroupAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// Each Group record describes one group open to this user. The list is empty, not null,
        /// when no groups come back.
        /// </summary>
        [ProtoMember(2)] private List<Group> groups_ = new List<Group>();

        public IList<Group> GroupsList { get { return groups_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<QueryGroupAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder AddGroups(Group value) { result.groups_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 查询群组成员
    /// </summary>
    [ProtoContract]
    public sealed class QueryMembers : GeneratedMessage<QueryMembers, QueryMembers.Builder>
    {
        /// <summary>
        /// One request can ask about several groups at once.
        /// </summary>
        [ProtoMember(1)] private List<uint> gids_ = new List<uint>();

        public IList<uint> GidsList { get { return gids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<QueryMembers, Builder>
        {
            public Builder AddGids(uint value) { result.gids_.Add(value); return this; }
            /// <summary>
            /// Appends the whole sequence in order. A null sequence throws ArgumentNullException
            /// from List.AddRange.
            /// </summary>
            public Builder AddRangeGids(IEnumerable<uint> values) { result.gids_.AddRange(values); return this; }
        }
    }

    [ProtoContract]
    public sealed class QueryMembersAck : GeneratedMessage<QueryMembersAck, QueryMembersAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// Each entry carries its own Gid, so results are matched to the requested groups by Gid
        /// rather than by position.
        /// </summary>
        [ProtoMember(2)] private List<Types.GroupMembers> members_ = new List<Types.GroupMembers>();

        public IList<Types.GroupMembers> MembersList { get { return members_.AsReadOnly(); } }

        /// <summary>
        /// A static holder, so the nested message's wire name becomes
        /// ptt.rr.QueryMembersAck.GroupMembers.
        /// </summary>
        public static class Types
        {
            /// <summary>
            /// 一个群组的成员：Ingroups 当前在组内的uid，Outgroups 不在组内的uid
            /// </summary>
            [ProtoContract]
            public sealed class GroupMembers : GeneratedMessage<GroupMembers, GroupMembers.Builder>
            {
                [ProtoMember(1)] public uint Gid { get; private set; }
                /// <summary>
                /// Ingroups and Outgroups split the group's member uids by whether the member is
                /// currently inside the group.
                /// </summary>
                [ProtoMember(2)] private List<uint> ingroups_ = new List<uint>();
                [ProtoMember(3)] private List<uint> outgroups_ = new List<uint>();
                /// <summary>
                /// The User records in field 4 are a separate list and are not tied to either uid
                /// list by position; match them by user id.
                /// </summary>
                [ProtoMember(4)] private List<User> members_ = new List<User>();

                public IList<uint> IngroupsList { get { return ingroups_.AsReadOnly(); } }
                public IList<uint> OutgroupsList { get { return outgroups_.AsReadOnly(); } }
                public IList<User> MembersList { get { return members_.AsReadOnly(); } }

                public sealed class Builder : GeneratedBuilder<GroupMembers, Builder>
                {
                    public Builder SetGid(uint value) { result.Gid = value; return this; }
                    public Builder AddIngroups(uint value) { result.ingroups_.Add(value); return this; }
                    public Builder AddOutgroups(uint value) { result.outgroups_.Add(value); return this; }
                    public Builder AddMembers(User value) { result.members_.Add(value); return this; }
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<QueryMembersAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder AddMembers(Types.GroupMembers value) { result.members_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 查询部门成员
    /// </summary>
    [ProtoContract]
    public sealed class QueryDepartmentMembers : GeneratedMessage<QueryDepartmentMembers, QueryDepartmentMembers.Builder>
    {
        /// <summary>
        /// Several departments can be queried in one request, each by its Did.
        /// </summary>
        [ProtoMember(1)] private List<uint> dids_ = new List<uint>();

        public IList<uint> DidsList { get { return dids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<QueryDepartmentMembers, Builder>
        {
            public Builder AddDids(uint value) { result.dids_.Add(value); return this; }
            /// <summary>
            /// Appends the sequence in order; a null sequence throws ArgumentNullException.
            /// </summary>
            public Builder AddRangeDids(IEnumerable<uint> values) { result.dids_.AddRange(values); return this; }
        }
    }

    [ProtoContract]
    public sealed class QueryDepartmentMembersAck : GeneratedMessage<QueryDepartmentMembersAck, QueryDepartmentMembersAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// One DepartmentMembers entry per department, matched to the request by its Did.
        /// </summary>
        [ProtoMember(2)] private List<Types.DepartmentMembers> members_ = new List<Types.DepartmentMembers>();

        public IList<Types.DepartmentMembers> MembersList { get { return members_.AsReadOnly(); } }

        public static class Types
        {
            /// <summary>
            /// 一个部门的成员
            /// </summary>
            [ProtoContract]
            public sealed class DepartmentMembers : GeneratedMessage<DepartmentMembers, DepartmentMembers.Builder>
            {
                /// <summary>
                /// Did echoes which department these User records belong to.
                /// </summary>
                [ProtoMember(1)] public uint Did { get; private set; }
                [ProtoMember(2)] private List<User> members_ = new List<User>();

                public IList<User> MembersList { get { return members_.AsReadOnly(); } }

                public sealed class Builder : GeneratedBuilder<DepartmentMembers, Builder>
                {
                    public Builder SetDid(uint value) { result.Did = value; return this; }
                    public Builder AddMembers(User value) { result.members_.Add(value); return this; }
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<QueryDepartmentMembersAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder AddMembers(Types.DepartmentMembers value) { result.members_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 进入群组
    /// </summary>
    [ProtoContract]
    public sealed class JoinGroup : GeneratedMessage<JoinGroup, JoinGroup.Builder>
    {
        /// <summary>
        /// Gid is the group to enter; 0 is sent when SetGid is never called.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<JoinGroup, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    /// <summary>
    /// 进入群组应答：Ip、Port 为该群组 MIC 服务器（UDP）的地址，Ip 高字节为第一段
    /// </summary>
    [ProtoContract]
    public sealed class JoinGroupAck : GeneratedMessage<JoinGroupAck, JoinGroupAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        [ProtoMember(2)] public uint Gid { get; private set; }
        /// <summary>
        /// Ip packs the whole address into one uint with the first part in the high byte, as the
        /// summary says. For example, 0x0A000001 reads as 10.0.0.1. Port is also a uint even though
        /// it arrives alone.
        /// </summary>
        [ProtoMember(3)] public uint Ip { get; private set; }
        [ProtoMember(4)] public uint Port { get; private set; }

        public sealed class Builder : GeneratedBuilder<JoinGroupAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder SetIp(uint value) { result.Ip = value; return this; }
            public Builder SetPort(uint value) { result.Port = value; return this; }
        }
    }

    /// <summary>
    /// 退出群组
    /// </summary>
    [ProtoContract]
    public sealed class LeaveGroup : GeneratedMessage<LeaveGroup, LeaveGroup.Builder>
    {
        /// <summary>
        /// Gid is the group to leave.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<LeaveGroup, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class LeaveGroupAck : GeneratedMessage<LeaveGroupAck, LeaveGroupAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// Gid tells which group the answer is about, so replies can be paired with outstanding
        /// requests.
        /// </summary>
        [ProtoMember(2)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<LeaveGroupAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    /// <summary>
    /// 申请麦克
    /// </summary>
    [ProtoContract]
    public sealed class RequestMic : GeneratedMessage<RequestMic, RequestMic.Builder>
    {
        /// <summary>
        /// The mic is requested for one group at a time, named by Gid.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<RequestMic, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class RequestMicAck : GeneratedMessage<RequestMicAck, RequestMicAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// Result 0 means the mic was granted in group Gid.
        /// </summary>
        [ProtoMember(2)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<RequestMicAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    /// <summary>
    /// 释放麦克
    /// </summary>
    [ProtoContract]
    public sealed class ReleaseMic : GeneratedMessage<ReleaseMic, ReleaseMic.Builder>
    {
        /// <summary>
        /// Gid names the group whose mic this client gives up.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<ReleaseMic, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class ReleaseMicAck : GeneratedMessage<ReleaseMicAck, ReleaseMicAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// The answer carries Gid so it can be matched to the release request.
        /// </summary>
        [ProtoMember(2)] public uint Gid { get; private set; }

        public sealed class Builder : GeneratedBuilder<ReleaseMicAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetGid(uint value) { result.Gid = value; return this; }
        }
    }

    /// <summary>
    /// 临时呼叫：Uids 为被呼叫的成员（含呼叫者自己）
    /// </summary>
    [ProtoContract]
    public sealed class Call : GeneratedMessage<Call, Call.Builder>
    {
        /// <summary>
        /// The list includes the caller's own uid, as the summary notes.
        /// </summary>
        [ProtoMember(1)] private List<uint> uids_ = new List<uint>();

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<Call, Builder>
        {
            public Builder AddUids(uint value) { result.uids_.Add(value); return this; }
            /// <summary>
            /// Appends every uid from the sequence in order; a null sequence throws
            /// ArgumentNullException.
            /// </summary>
            public Builder AddRangeUids(IEnumerable<uint> values) { result.uids_.AddRange(values); return this; }
        }
    }

    [ProtoContract]
    public sealed class CallAck : GeneratedMessage<CallAck, CallAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// This list is separate from the request's list, so the answer can name a different set of
        /// uids than were called.
        /// </summary>
        [ProtoMember(2)] private List<uint> uids_ = new List<uint>();

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<CallAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder AddUids(uint value) { result.uids_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 查询用户：Gid 为0查询所有，大于0查询指定群组；Uids 指定用户
    /// </summary>
    [ProtoContract]
    public sealed class QueryUsers : GeneratedMessage<QueryUsers, QueryUsers.Builder>
    {
        /// <summary>
        /// Gid 0 asks about all users and a value above 0 asks about one group. The Uids list
        /// narrows the query to specific users.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] private List<uint> uids_ = new List<uint>();

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<QueryUsers, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder AddUids(uint value) { result.uids_.Add(value); return this; }
            public Builder AddRangeUids(IEnumerable<uint> values) { result.uids_.AddRange(values); return this; }
        }
    }

    [ProtoContract]
    public sealed class QueryUsersAck : GeneratedMessage<QueryUsersAck, QueryUsersAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// Department and OnlyOnline describe the returned user set; QueryUsers itself sends only
        /// Gid and Uids.
        /// </summary>
        [ProtoMember(2)] public uint Department { get; private set; }
        [ProtoMember(3)] public bool OnlyOnline { get; private set; }
        [ProtoMember(4)] private List<User> users_ = new List<User>();

        public IList<User> UsersList { get { return users_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<QueryUsersAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetDepartment(uint value) { result.Department = value; return this; }
            public Builder SetOnlyOnline(bool value) { result.OnlyOnline = value; return this; }
            public Builder AddUsers(User value) { result.users_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 将成员拉入群组
    /// </summary>
    [ProtoContract]
    public sealed class Dispatch : GeneratedMessage<Dispatch, Dispatch.Builder>
    {
        /// <summary>
        /// Gid is the target group; the uids are the members to pull into it.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] private List<uint> uids_ = new List<uint>();

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<Dispatch, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder AddUids(uint value) { result.uids_.Add(value); return this; }
            public Builder AddRangeUids(IEnumerable<uint> values) { result.uids_.AddRange(values); return this; }
        }
    }

    [ProtoContract]
    public sealed class DispatchAck : GeneratedMessage<DispatchAck, DispatchAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        [ProtoMember(2)] public uint Gid { get; private set; }
        /// <summary>
        /// The dispatched uids are kept apart from the request's list, so the answer can report
        /// fewer members than were asked for.
        /// </summary>
        [ProtoMember(3)] private List<uint> dispatchedUids_ = new List<uint>();

        public IList<uint> DispatchedUidsList { get { return dispatchedUids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<DispatchAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder AddDispatchedUids(uint value) { result.dispatchedUids_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 强拆麦克：收回 Uid 的麦克
    /// </summary>
    [ProtoContract]
    public sealed class TakeMic : GeneratedMessage<TakeMic, TakeMic.Builder>
    {
        /// <summary>
        /// Names one user whose mic is taken back; the answer reports a list.
        /// </summary>
        [ProtoMember(1)] public uint Uid { get; private set; }

        public sealed class Builder : GeneratedBuilder<TakeMic, Builder>
        {
            public Builder SetUid(uint value) { result.Uid = value; return this; }
        }
    }

    [ProtoContract]
    public sealed class TakeMicAck : GeneratedMessage<TakeMicAck, TakeMicAck.Builder>
    {
        [ProtoMember(1)] public int Result { get; private set; }
        /// <summary>
        /// The uids whose mic was actually taken; the list may be empty even when Result is 0.
        /// </summary>
        [ProtoMember(2)] private List<uint> uids_ = new List<uint>();

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<TakeMicAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
            public Builder AddUids(uint value) { result.uids_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 批量设置成员：只改设置了的项（说话、上报位置），服务器以 push.Reconfigured / push.UsersChanged 通知
    /// </summary>
    [ProtoContract]
    public sealed class ConfigureUsers : GeneratedMessage<ConfigureUsers, ConfigureUsers.Builder>
    {
        [ProtoMember(1)] private List<uint> uids_ = new List<uint>();
        /// <summary>
        /// A nullable bool stays null until its setter runs, and protobuf-net writes nothing for a
        /// null, so the server sees that setting as unchanged.
        /// </summary>
        [ProtoMember(2)] private bool? audioEnabled_;
        [ProtoMember(3)] private bool? locationOn_;

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }
        public bool HasAudioEnabled { get { return audioEnabled_.HasValue; } }
        /// <summary>
        /// Reads false both when the field was sent as false and when it was left unset. For
        /// example, after only SetLocationOn(true), HasAudioEnabled and AudioEnabled are both false
        /// while HasLocationOn is true. Check HasAudioEnabled to tell the two cases apart.
        /// </summary>
        public bool AudioEnabled { get { return audioEnabled_ ?? false; } }
        public bool HasLocationOn { get { return locationOn_.HasValue; } }
        public bool LocationOn { get { return locationOn_ ?? false; } }

        public sealed class Builder : GeneratedBuilder<ConfigureUsers, Builder>
        {
            /// <summary>
            /// The only way to fill the uid list; each call appends, so repeated calls add up.
            /// </summary>
            public Builder AddRangeUids(IEnumerable<uint> values) { result.uids_.AddRange(values); return this; }
            public Builder SetAudioEnabled(bool value) { result.audioEnabled_ = value; return this; }
            public Builder SetLocationOn(bool value) { result.locationOn_ = value; return this; }
        }
    }

    /// <summary>
    /// 发送工作单：文本和/或语音（EVRC 帧，每帧前 4 字节长度）
    /// </summary>
    [ProtoContract]
    public sealed class PostWorksheet : GeneratedMessage<PostWorksheet, PostWorksheet.Builder>
    {
        /// <summary>
        /// Phone and Content start empty and are sent as given.
        /// </summary>
        [ProtoMember(1)] public string Phone { get; private set; } = "";
        [ProtoMember(2)] public string Content { get; private set; } = "";
        /// <summary>
        /// Stays null when no audio is attached. SetAudio stores the array reference it is given,
        /// so changing the array afterwards changes the built message.
        /// </summary>
        [ProtoMember(3)] public byte[] Audio { get; private set; }
        /// <summary>
        /// Field 4 is filled only through AddRangeUids.
        /// </summary>
        [ProtoMember(4)] private List<uint> uids_ = new List<uint>();

        public IList<uint> UidsList { get { return uids_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<PostWorksheet, Builder>
        {
            public Builder SetPhone(string value) { result.Phone = value; return this; }
            public Builder SetContent(string value) { result.Content = value; return this; }
            public Builder SetAudio(byte[] value) { result.Audio = value; return this; }
            public Builder AddRangeUids(IEnumerable<uint> values) { result.uids_.AddRange(values); return this; }
        }
    }

    [ProtoContract]
    public sealed class PostWorksheetAck : GeneratedMessage<PostWorksheetAck, PostWorksheetAck.Builder>
    {
        /// <summary>
        /// Only a Result comes back; 0 means the worksheet was accepted.
        /// </summary>
        [ProtoMember(1)] public int Result { get; private set; }

        public sealed class Builder : GeneratedBuilder<PostWorksheetAck, Builder>
        {
            public Builder SetResult(int value) { result.Result = value; return this; }
        }
    }
}
