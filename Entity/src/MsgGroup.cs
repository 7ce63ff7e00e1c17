/*
 * Describes one message group by id, name, timestamp and byte type; GroupType lists three codes, 0
 * to 2.
 */
namespace Entity
{
    public class MsgGroup
    {
        public uint gid {get;set;}
        public uint timestamp { get; set; }
        public string name { get; set; }
        public byte type { get; set; }

        public enum GroupType
        {
            BUILTIN = 0,
            STATIC = 1,
            TEMP = 2,
        };

    }

}
