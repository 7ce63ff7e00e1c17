/*
 * Converts protobuf messages from the ptt namespace into the plain entity classes that eChatMain
 * caches and passes to event subscribers. It also turns the packed IPv4 numbers in join and
 * CurrentGroup messages into dotted text. Department conversion recurses through the
 * sub-department tree and uses the group converter for each department's groups. The member-list
 * converters share TurnToMsgUsers. Repeated protobuf fields are copied into new List instances, so
 * each result is separate from the message object it came from.
 */
using System.Collections.Generic;
using Entity;
using Entity.NewEntity;

namespace RalvaRo.BLL
{
    /// <summary>
    /// 公共转换：ptt 消息转为 Entity 对象
    /// </summary>
    public class common
    {
        /// <summary>
        /// 整数转 IP 字符串，高字节为第一段（0x7F000001 = 127.0.0.1）
        /// </summary>
        public static string NumberToIP(int ip)
        {
            // Each shift moves one byte to the bottom and & 0xFF keeps only that byte, which also
            // removes sign extension: 0xC0A80105, negative as an int, still gives 192.168.1.5.
            return ((ip >> 24) & 0xFF) + "." + ((ip >> 16) & 0xFF) + "." + ((ip >> 8) & 0xFF) + "." + (ip & 0xFF);
        }

        public static MsgGroup TurnToMsgGroup(ptt.Group g)
        {
            MsgGroup m = new MsgGroup();
            m.gid = g.Gid;
            m.name = g.Name;
            // The type is narrowed to byte; eChatMain compares it with ChatGroupType.Temporary to
            // decide isTempCall.
            m.type = (byte)g.Type;
            m.timestamp = g.Timestamp;
            return m;
        }

        public static MsgUser TurnToMsgUser(ptt.User u)
        {
            MsgUser m = new MsgUser();
            m.uid = u.Uid;
            m.name = u.Name;
            m.department = u.Department;
            m.role = u.Role;
            m.online = u.Online;
            m.audio_enabled = u.AudioEnabled;
            m.locationOn = u.LocationOn;
            m.timestamp = u.Timestamp;
            m.sleep = u.Sleep;
            m.dnd = u.Dnd;
            return m;
        }

        public static MsgConfigure TurnToMsgConfigure(ptt.Configure c)
        {
            MsgConfigure m = new MsgConfigure();
            m.default_group = c.DefaultGroup;
            m.location_report_period = c.LocationReportPeriod;
            m.audio_enabled = c.AudioEnabled;
            return m;
        }

        /// <summary>
        /// 部门（含下级部门，递归）
        /// </summary>
        public static DepartmentEntity TurnToMsgDepartment(ptt.Department d)
        {
            DepartmentEntity m = new DepartmentEntity();
            m.Did = d.Did;
            m.Name = d.Name;
            m.Timestamp = d.Timestamp;
            m.ChatGroupList = new List<MsgGroup>();
            // Only this department's own groups go into ChatGroupList; groups of sub-departments
            // stay inside their own entities.
            foreach (ptt.Group g in d.GroupsList)
            {
                m.ChatGroupList.Add(TurnToMsgGroup(g));
            }
            m.SubDepartmentList = new List<DepartmentEntity>();
            foreach (ptt.Department sub in d.SubDepartmentsList)
            {
                // Recursion depth equals the nesting depth of the department tree, and each level
                // gets a new DepartmentEntity.
                m.SubDepartmentList.Add(TurnToMsgDepartment(sub));
            }
            return m;
        }

        public static MsgGroupMembers TurnToMsgGroupMembers(ptt.rr.QueryMembersAck.Types.GroupMembers g)
        {
            MsgGroupMembers m = new MsgGroupMembers();
            m.gid = g.Gid;
            // eChatMain maps the uids in ingroups to this group in OnlineUids.
            m.ingroups = new List<uint>(g.IngroupsList);
            m.outgroups = new List<uint>(g.OutgroupsList);
            m.members = TurnToMsgUsers(g.MembersList);
            return m;
        }

        public static DepartmentMembers TurnToDepartmentMembers(ptt.rr.QueryDepartmentMembersAck.Types.DepartmentMembers d)
        {
            DepartmentMembers m = new DepartmentMembers();
            m.did = d.Did;
            m.MembersList = TurnToMsgUsers(d.MembersList);
            return m;
        }

        public static MsgMemberChanged TurnToMsgMemberChanged(ptt.push.MembersChanged.Types.MemberChanged c)
        {
            MsgMemberChanged m = new MsgMemberChanged();
            m.gid = c.Gid;
            m.joined_members = new List<uint>(c.JoinedMembersList);
            m.left_members = new List<uint>(c.LeftMembersList);
            m.update_members = TurnToMsgUsers(c.UpdateMembersList);
            m.rm_members = new List<uint>(c.RmMembersList);
            return m;
        }

        /// <summary>
        /// Shared by the group, department and member-change converters; the output keeps the order
        /// of the protobuf list.
        /// </summary>
        private static List<MsgUser> TurnToMsgUsers(IList<ptt.User> users)
        {
            List<MsgUser> list = new List<MsgUser>();
            foreach (ptt.User u in users)
            {
                list.Add(TurnToMsgUser(u));
            }
            return list;
        }
    }
}
