/*
 * Carries three configuration values: a default group id, a location report period and an audio
 * switch.
 */
namespace Entity
{
    public class MsgConfigure
    {
        public uint default_group { get; set; }
        public uint location_report_period { get; set; }
        public bool audio_enabled { get; set; }
    }
}
