/*
 * Protobuf-net message types for the PTT protocol: a user, a talk group, a department and an
 * account configuration. Each class derives from GeneratedMessage with its own nested Builder and
 * has only private setters, so values are filled in through the Builder. Each Builder setter
 * writes straight into the `result` instance inherited from GeneratedBuilder and returns the
 * builder, so calls chain up to Build. Departments hold their groups and child departments,
 * forming a tree of any depth. The ProtoMember numbers are the wire tags, so renumbering a field
 * breaks exchange with peers that use the old numbers.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ptt
{
    /// <summary>
    /// 用户（成员）
    /// </summary>
    [ProtoContract]
    public sealed class User : GeneratedMessage<User, User.Builder>
    {
        /// <summary>
        /// Tags 1 to 10 identify the fields on the wire; the property names themselves are never
        /// serialized.
        /// </summary>
        [ProtoMember(1)] public uint Uid { get; private set; }
        /// <summary>
        /// Starts as an empty string rather than null, so a User built without SetName still has a
        /// non-null Name.
        /// </summary>
        [ProtoMember(2)] public string Name { get; private set; } = "";
        [ProtoMember(3)] public uint Department { get; private set; }       //所属部门ID
        [ProtoMember(4)] public int Role { get; private set; }
        [ProtoMember(5)] public bool Online { get; private set; }
        [ProtoMember(6)] public bool AudioEnabled { get; private set; }     //是否允许说话
        [ProtoMember(7)] public bool LocationOn { get; private set; }       //是否上报位置
        [ProtoMember(8)] public uint Timestamp { get; private set; }
        [ProtoMember(9)] public bool Sleep { get; private set; }
        [ProtoMember(10)] public bool Dnd { get; private set; }

        /// <summary>
        /// Setters only copy their value; no range or null check is done, so SetName(null) is
        /// stored as given.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<User, Builder>
        {
            public Builder SetUid(uint value) { result.Uid = value; return this; }
            public Builder SetName(string value) { result.Name = value; return this; }
            public Builder SetDepartment(uint value) { result.Department = value; return this; }
            public Builder SetRole(int value) { result.Role = value; return this; }
            public Builder SetOnline(bool value) { result.Online = value; return this; }
            public Builder SetAudioEnabled(bool value) { result.AudioEnabled = value; return this; }
            public Builder SetLocationOn(bool value) { result.LocationOn = value; return this; }
            public Builder SetTimestamp(uint value) { result.Timestamp = value; return this; }
            public Builder SetSleep(bool value) { result.Sleep = value; return this; }
            public Builder SetDnd(bool value) { result.Dnd = value; return this; }
        }
    }

    /// <summary>
    /// 群组（队列）
    /// </summary>
    [ProtoContract]
    public sealed class Group : GeneratedMessage<Group, Group.Builder>
    {
        [ProtoMember(1)] public uint Gid { get; private set; }
        [ProtoMember(2)] public string Name { get; private set; } = "";
        /// <summary>
        /// An unset or absent type reads as the enum's zero value, BUILTIN.
        /// </summary>
        [ProtoMember(3)] public Types.GroupType Type { get; private set; }
        [ProtoMember(4)] public uint Timestamp { get; private set; }

        public static class Types
        {
            /// <summary>
            /// The numeric values are what go on the wire, so they must not be reordered or
            /// renumbered.
            /// </summary>
            public enum GroupType
            {
                BUILTIN = 0,
                STATIC = 1,
                TEMP = 2,   //临时呼叫组
            }
        }

        public sealed class Builder : GeneratedBuilder<Group, Builder>
        {
            public Builder SetGid(uint value) { result.Gid = value; return this; }
            public Builder SetName(string value) { result.Name = value; return this; }
            public Builder SetType(Types.GroupType value) { result.Type = value; return this; }
            public Builder SetTimestamp(uint value) { result.Timestamp = value; return this; }
        }
    }

    /// <summary>
    /// 部门：本部门的群组和下级部门
    /// </summary>
    [ProtoContract]
    public sealed class Department : GeneratedMessage<Department, Department.Builder>
    {
        [ProtoMember(1)] public uint Did { get; private set; }
        [ProtoMember(2)] public string Name { get; private set; } = "";
        /// <summary>
        /// A private field serialized directly by protobuf-net; the builder's AddGroups is the only
        /// code here that adds to it.
        /// </summary>
        [ProtoMember(3)] private List<Group> groups_ = new List<Group>();
        /// <summary>
        /// Each child is a full Department with its own groups and children, so one message can
        /// carry a whole subtree.
        /// </summary>
        [ProtoMember(4)] private List<Department> subDepartments_ = new List<Department>();
        [ProtoMember(5)] public uint Timestamp { get; private set; }

        /// <summary>
        /// AsReadOnly wraps the live list rather than copying it, so groups added later show
        /// through, and any attempt to add through this view throws NotSupportedException.
        /// </summary>
        public IList<Group> GroupsList { get { return groups_.AsReadOnly(); } }
        public IList<Department> SubDepartmentsList { get { return subDepartments_.AsReadOnly(); } }

        public sealed class Builder : GeneratedBuilder<Department, Builder>
        {
            public Builder SetDid(uint value) { result.Did = value; return this; }
            public Builder SetName(string value) { result.Name = value; return this; }
            /// <summary>
            /// Appends without checking for duplicates, so adding the same group twice serializes
            /// it twice.
            /// </summary>
            public Builder AddGroups(Group value) { result.groups_.Add(value); return this; }
            public Builder AddSubDepartments(Department value) { result.subDepartments_.Add(value); return this; }
            public Builder SetTimestamp(uint value) { result.Timestamp = value; return this; }
        }
    }

    /// <summary>
    /// 账号配置
    /// </summary>
    [ProtoContract]
    public sealed class Configure : GeneratedMessage<Configure, Configure.Builder>
    {
        [ProtoMember(1)] public uint DefaultGroup { get; private set; }          //默认进入的群组
        [ProtoMember(2)] public uint LocationReportPeriod { get; private set; }  //位置上报周期
        [ProtoMember(3)] public bool AudioEnabled { get; private set; }

        /// <summary>
        /// Same chaining pattern as the other builders: each setter writes one field and returns
        /// this.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<Configure, Builder>
        {
            public Builder SetDefaultGroup(uint value) { result.DefaultGroup = value; return this; }
            public Builder SetLocationReportPeriod(uint value) { result.LocationReportPeriod = value; return this; }
            public Builder SetAudioEnabled(bool value) { result.AudioEnabled = value; return this; }
        }
    }
}
