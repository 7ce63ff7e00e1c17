/*
 * Wraps a list of user records for a change notification, with no result code.
 */
using System;
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class UsersChangedEventArgs : System.EventArgs
    {
        public List<MsgUser> UsersList { get; set; }
    }
}
