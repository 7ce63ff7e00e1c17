/*
 * Returns a list of groups along with the inherited result code and remark.
 */
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class GroupsEventArgs : ResultEventArgs
    {
        public List<MsgGroup> groups { get; set; }
    }
}
