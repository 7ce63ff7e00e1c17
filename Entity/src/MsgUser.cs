/*
 * Holds one user's id, name, role, department id, timestamp and presence flags, plus an optional
 * status image for display.
 */
using System.Drawing;

namespace Entity
{
    public class MsgUser
    {
        public Image StateImage { get; set; }
        public uint uid { get; set; }
        public bool audio_enabled { get; set; }
        public bool locationOn { get; set; }
        public string name { get; set; }
        public bool online { get; set; }
        public int role { get; set; }
        public uint department { get; set; }
        public uint timestamp { get; set; }
        public bool sleep { get; set; }
        public bool dnd { get; set; }

        /// <summary>
        /// Uses the name as the display text, so this returns null when name is unset.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
