/*
 * Declares a payload naming one user in one group, and a password-change result carrying the
 * password.
 */
using System;

namespace Entity.NewEntity
{
    public class MemberOfGroupEventArgs : System.EventArgs
    {
        public uint Gid { get; set; }
        public uint Uid { get; set; }
    }

    public class ChangePasswordEventArgs : ResultEventArgs
    {
        public string Password { get; set; }
    }
}
