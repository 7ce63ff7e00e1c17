/*
 * Declares a member-query result with one entry per group, and a dispatch result naming a group
 * and user ids.
 */
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class QueryMembersEventArgs : ResultEventArgs
    {
        public List<MsgGroupMembers> GroupMemberList;
    }

    public class DispatchEventArgs : ResultEventArgs
    {
        public List<uint> DispatchedUidsList;
        public uint gid;
    }
}
