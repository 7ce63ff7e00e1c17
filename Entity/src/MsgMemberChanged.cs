/*
 * Reports membership changes for one group: ids of joined, left and removed members, plus full
 * records for updated members.
 */
using System.Collections.Generic;

namespace Entity
{
    public class MsgMemberChanged
    {
        public uint gid { get; set; }
        public IList<uint> joined_members { get; set; }
        public IList<uint> left_members { get; set; }
        public List<MsgUser> update_members { get; set; }
        public IList<uint> rm_members { get; set; }
    }
}
