/*
 * Adds a group id with an ip and port to a result.
 */
namespace Entity.NewEntity
{
    public class CurrentGroupEventArgs : ResultEventArgs
    {
        public uint Gid { get; set; }
        public string ip { get; set; }
        public uint Port { get; set; }
    }
}
