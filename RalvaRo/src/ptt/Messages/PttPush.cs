/*
 * Declares the messages the server pushes without a request. Each is a protobuf-net contract whose
 * numbered members fix the wire layout. Senders fill them through the nested Builder. Receivers
 * decode with MergeFrom and then read scalar properties directly and repeated fields through
 * read-only views. Unset uint fields read as 0, string fields as an empty string, lists as empty,
 * and fields that hold another message as null.
 */
using System.Collections.Generic;
using ProtoBuf;

//服务器主动推送的消息
namespace ptt.push
{
    /// <summary>
    /// 当前所在群组（被拉入、临时呼叫等）：Ip、Port 为该群组 MIC 服务器（UDP）的地址
    /// </summary>
    [ProtoContract]
    public sealed class CurrentGroup : GeneratedMessage<CurrentGroup, CurrentGroup.Builder>
    {
        /// <summary>
        /// Gid names the group that became current. Ip and Port arrive as bare uints with no
        /// address type around them.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] public uint Ip { get; private set; }
        [ProtoMember(3)] public uint Port { get; private set; }
        /// <summary>
        /// Starts as an empty string, so a message built or decoded without field 4 gives an empty
        /// Reason rather than null.
        /// </summary>
        [ProtoMember(4)] public string Reason { get; private set; } = "";

        public sealed class Builder : GeneratedBuilder<CurrentGroup, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder SetIp(uint value) { result.Ip = value; return this; }
            public Builder SetPort(uint value) { result.Port = value; return this; }
            public Builder SetReason(string value) { result.Reason = value; return this; }
        }
    }

    /// <summary>
    /// 群组列表改变：更新的群组，删除的群组ID
    /// </summary>
    [ProtoContract]
    public sealed class GroupListChanged : GeneratedMessage<GroupListChanged, GroupListChanged.Builder>
    {
        /// <summary>
        /// Field 1 carries full Group records for groups that changed, while field 2 carries only
        /// the ids of removed groups. Both lists start empty, never null, so the views below can be
        /// enumerated on an empty message.
        /// </summary>
        [ProtoMember(1)] private List<Group> updateGroups_ = new List<Group>();
        [ProtoMember(2)] private List<uint> rmGroups_ = new List<uint>();

        /// <summary>
        /// AsReadOnly wraps the list without copying it, so callers cannot add to or remove from
        /// the message through this view.
        /// </summary>
        public IList<Group> UpdateGroupsList { get { return updateGroups_.AsReadOnly(); } }
        public IList<uint> RmGroupsList { get { return rmGroups_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<GroupListChanged, Builder>
        {
            /// <summary>
            /// Add appends without checking for duplicates, and the order of Add calls is the order
            /// on the wire.
            /// </summary>
            public Builder AddUpdateGroups(Group value) { result.updateGroups_.Add(value); return this; }
            public Builder AddRmGroups(uint value) { result.rmGroups_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 被管理员踢出
    /// </summary>
    [ProtoContract]
    public sealed class Kickout : GeneratedMessage<Kickout, Kickout.Builder>
    {
        /// <summary>
        /// Reason is the only content; receiving the message at all is the kick-out signal.
        /// </summary>
        [ProtoMember(1)] public string Reason { get; private set; } = "";

        public sealed class Builder : GeneratedBuilder<Kickout, Builder>
        {
            public Builder SetReason(string value) { result.Reason = value; return this; }
        }
    }

    /// <summary>
    /// 自己失去麦克
    /// </summary>
    [ProtoContract]
    public sealed class LostMic : GeneratedMessage<LostMic, LostMic.Builder>
    {
        /// <summary>
        /// Gid identifies the group in which this client's mic was taken away; Reason defaults to
        /// an empty string.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] public string Reason { get; private set; } = "";

        public sealed class Builder : GeneratedBuilder<LostMic, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder SetReason(string value) { result.Reason = value; return this; }
        }
    }

    /// <summary>
    /// 群组中有成员获得麦克
    /// </summary>
    [ProtoContract]
    public sealed class MemberGetMic : GeneratedMessage<MemberGetMic, MemberGetMic.Builder>
    {
        /// <summary>
        /// Together these say that member Uid now holds the mic in group Gid.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] public uint Uid { get; private set; }

        public sealed class Builder : GeneratedBuilder<MemberGetMic, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder SetUid(uint value) { result.Uid = value; return this; }
        }
    }

    /// <summary>
    /// 群组中有成员失去麦克
    /// </summary>
    [ProtoContract]
    public sealed class MemberLostMic : GeneratedMessage<MemberLostMic, MemberLostMic.Builder>
    {
        /// <summary>
        /// Mirrors MemberGetMic: member Uid no longer holds the mic in group Gid.
        /// </summary>
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] public uint Uid { get; private set; }

        public sealed class Builder : GeneratedBuilder<MemberLostMic, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder SetUid(uint value) { result.Uid = value; return this; }
        }
    }

    /// <summary>
    /// 群组成员改变，每个群组一项
    /// </summary>
    [ProtoContract]
    public sealed class MembersChanged : GeneratedMessage<MembersChanged, MembersChanged.Builder>
    {
        /// <summary>
        /// Each entry describes one group. Nothing here prevents two entries with the same Gid, so
        /// receivers match entries by Gid.
        /// </summary>
        [ProtoMember(1)] private List<Types.MemberChanged> changes_ = new List<Types.MemberChanged>();

        public IList<Types.MemberChanged> ChangesList { get { return changes_.AsReadOnly(); } }

        /// <summary>
        /// Because MessageDescriptor strips the Types holder from the name, the nested message goes
        /// on the wire as ptt.push.MembersChanged.MemberChanged.
        /// </summary>
        public static class Types
        {
            /// <summary>
            /// 一个群组的成员改变：进入、离开、移除的uid，更新了的成员
            /// </summary>
            [ProtoContract]
            public sealed class MemberChanged : GeneratedMessage<MemberChanged, MemberChanged.Builder>
            {
                /// <summary>
                /// Joined, left and removed members arrive as bare uids. Only the updated members
                /// in field 4 carry full User records.
                /// </summary>
                [ProtoMember(1)] public uint Gid { get; private set; }
                [ProtoMember(2)] private List<uint> joinedMembers_ = new List<uint>();
                [ProtoMember(3)] private List<uint> leftMembers_ = new List<uint>();
                [ProtoMember(4)] private List<User> updateMembers_ = new List<User>();
                [ProtoMember(5)] private List<uint> rmMembers_ = new List<uint>();

                public IList<uint> JoinedMembersList { get { return joinedMembers_.AsReadOnly(); } }
                public IList<uint> LeftMembersList { get { return leftMembers_.AsReadOnly(); } }
                public IList<User> UpdateMembersList { get { return updateMembers_.AsReadOnly(); } }
                public IList<uint> RmMembersList { get { return rmMembers_.AsReadOnly(); } }

                public sealed class Builder : GeneratedBuilder<MemberChanged, Builder>
                {
                    /// <summary>
                    /// Every builder method returns the same builder so calls can be chained. The
                    /// lists only grow, because there is no remove or clear.
                    /// </summary>
                    public Builder SetGid(uint value) { result.Gid = value; return this; }
                    public Builder AddJoinedMembers(uint value) { result.joinedMembers_.Add(value); return this; }
                    public Builder AddLeftMembers(uint value) { result.leftMembers_.Add(value); return this; }
                    public Builder AddUpdateMembers(User value) { result.updateMembers_.Add(value); return this; }
                    public Builder AddRmMembers(uint value) { result.rmMembers_.Add(value); return this; }
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<MembersChanged, Builder>
        {
            /// <summary>
            /// Each call adds one finished MemberChanged; build it with its own Builder first.
            /// </summary>
            public Builder AddChanges(Types.MemberChanged value) { result.changes_.Add(value); return this; }
        }
    }

    /// <summary>
    /// 自己的账号配置改变
    /// </summary>
    [ProtoContract]
    public sealed class Reconfigured : GeneratedMessage<Reconfigured, Reconfigured.Builder>
    {
        /// <summary>
        /// Conf is a nested Configure message. It stays null when the push carries no field 1, so a
        /// reader gets null rather than an empty Configure.
        /// </summary>
        [ProtoMember(1)] public Configure Conf { get; private set; }

        public sealed class Builder : GeneratedBuilder<Reconfigured, Builder>
        {
            public Builder SetConf(Configure value) { result.Conf = value; return this; }
        }
    }

    /// <summary>
    /// 用户信息改变
    /// </summary>
    [ProtoContract]
    public sealed class UsersChanged : GeneratedMessage<UsersChanged, UsersChanged.Builder>
    {
        /// <summary>
        /// Each User record in the list replaces what the receiver knew about that user; the list
        /// may hold one user or many.
        /// </summary>
        [ProtoMember(1)] private List<User> users_ = new List<User>();

        public IList<User> UsersList { get { return users_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<UsersChanged, Builder>
        {
            public Builder AddUsers(User value) { result.users_.Add(value); return this; }
        }
    }
}
