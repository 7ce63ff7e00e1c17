using Entity;
using Entity.NewEntity;
using RalvaRo.BLL;
using RalvaRo.Common;
using Xunit;

namespace Tests.RalvaRo
{
    public class CommonTests
    {
        [Fact]
        public void Md5IsLowerHexAnd16IsTheMiddle()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.md5("abc", 32));
            Assert.Equal("3cd24fb0d6963f7d", MD5.md5("abc", 16));
        }

        [Fact]
        public void NumberToIpPutsTheHighByteFirst()
        {
            Assert.Equal("127.0.0.1", common.NumberToIP(0x7F000001));
            Assert.Equal("192.168.1.20", common.NumberToIP(unchecked((int)0xC0A80114)));
        }

        [Fact]
        public void DepartmentTreeKeepsGroupsAndSubDepartments()
        {
            ptt.Group g = new ptt.Group.Builder().SetGid(11).SetName("巡逻").SetType(ptt.Group.Types.GroupType.TEMP).Build();
            ptt.Department sub = new ptt.Department.Builder().SetDid(2).SetName("二队").AddGroups(g).Build();
            ptt.Department root = new ptt.Department.Builder().SetDid(1).SetName("总部").AddSubDepartments(sub).SetTimestamp(9).Build();

            DepartmentEntity d = common.TurnToMsgDepartment(new ptt.Department.Builder().MergeFrom(root.ToByteArray()).Build());

            Assert.Equal(1u, d.Did);
            Assert.Equal(9u, d.Timestamp);
            Assert.Empty(d.ChatGroupList);
            DepartmentEntity s = Assert.Single(d.SubDepartmentList);
            Assert.Equal("二队", s.Name);
            MsgGroup mg = Assert.Single(s.ChatGroupList);
            Assert.Equal((byte)ChatGroupType.Temporary, mg.type);
            Assert.Equal("巡逻", mg.name);
        }

        [Fact]
        public void MemberListsAndUsersAreCopied()
        {
            ptt.User u = new ptt.User.Builder().SetUid(8).SetName("张三").SetDepartment(2).SetRole(2).SetOnline(true).SetAudioEnabled(true).SetLocationOn(true).Build();

            MsgGroupMembers gm = common.TurnToMsgGroupMembers(new ptt.rr.QueryMembersAck.Types.GroupMembers.Builder()
                .SetGid(5).AddIngroups(8).AddOutgroups(9).AddMembers(u).Build());
            Assert.Equal(new uint[] { 8 }, gm.ingroups);
            Assert.Equal(new uint[] { 9 }, gm.outgroups);
            MsgUser mu = Assert.Single(gm.members);
            Assert.True(mu.uid == 8 && mu.name == "张三" && mu.department == 2 && mu.role == 2 && mu.online && mu.audio_enabled && mu.locationOn);

            DepartmentMembers dm = common.TurnToDeparrtmentMembers(new ptt.rr.QueryDepartmentMembersAck.Types.DepartmentMembers.Builder().SetDid(2).AddMembers(u).Build());
            Assert.Equal(2u, dm.did);
            Assert.Equal(8u, Assert.Single(dm.MembersList).uid);

            MsgMemberChanged mc = common.TurnToMsgMemberChanged(new ptt.push.MembersChanged.Types.MemberChanged.Builder()
                .SetGid(5).AddJoinedMembers(1).AddLeftMembers(2).AddRmMembers(3).AddUpdateMembers(u).Build());
            Assert.Equal(5u, mc.gid);
            Assert.Equal(new uint[] { 1 }, mc.joined_members);
            Assert.Equal(new uint[] { 2 }, mc.left_members);
            Assert.Equal(new uint[] { 3 }, mc.rm_members);
            Assert.Equal("张三", Assert.Single(mc.update_members).name);
        }
    }
}
