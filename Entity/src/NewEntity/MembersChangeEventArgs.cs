/*
 * Wraps a list of per-group membership change records for one event.
 */
using System;
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class MembersChangeEventArgs : System.EventArgs
    {
        public List<MsgMemberChanged> ChangesList { get; set; }
    }

}
