/*
 * Returns configuration, own user record and a message text; the connect field starts true.
 */
namespace Entity.NewEntity
{
    public class LoginEventArgs : ResultEventArgs
    {
        public MsgConfigure conf { get; set; }
        public MsgUser self { get; set; }
        public string what { get; set; }
        public bool connect = true;
    }
}
