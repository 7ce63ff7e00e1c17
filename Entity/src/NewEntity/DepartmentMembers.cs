/*
 * Pairs a department id with the list of its member users.
 */
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class DepartmentMembers
    {
        public uint did { get; set; }
        public List<MsgUser> MembersList { get; set; }
    }
}
