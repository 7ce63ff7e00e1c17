/*
 * Base payload holding an integer result code and remark text, extended here by a result listing
 * members per department.
 */
using System;
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class ResultEventArgs : System.EventArgs
    {
        public int result { get; set; }
        public string remark { get; set; }
    }

    public class QueryDepartmentMembersEventArgs : ResultEventArgs
    {
        public List<DepartmentMembers> DepMembersList { get; set; }
    }

}
