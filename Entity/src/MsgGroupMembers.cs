/*
 * Pairs a group id with two id lists, ingroups and outgroups, and full member user records.
 */
using System.Collections.Generic;

namespace Entity
{
    public class MsgGroupMembers
    {
        public uint gid { get; set; }
        public IList<uint> ingroups { get; set; }
        public IList<uint> outgroups { get; set; }
        public List<MsgUser> members { get; set; }
    }
}
