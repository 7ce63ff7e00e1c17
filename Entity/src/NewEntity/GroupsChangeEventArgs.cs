/*
 * Declares three event payloads: group updates with removals by id, one configuration object, and
 * a user query holding its department, online-only filter and resulting users.
 */
using System;
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class GroupsChangeEventArgs : System.EventArgs
    {
        public List<MsgGroup> UpdateGroupsList;
        public List<uint> RmGroupsList;
    }

    public class ConfigureEventArgs : System.EventArgs
    {
        public MsgConfigure Conf { get; set; }
    }

    public class QueryUsersEventArgs : ResultEventArgs
    {
        public uint Department { get; set; }
        public bool OnlyOnline { get; set; }
        public List<MsgUser> UsersList { get; set; }
    }

}
