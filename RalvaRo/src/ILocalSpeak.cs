/*
 * Declares the COM-visible controls for local audio, implemented by eChatMain. These cover device
 * counts, mic and playback volume through the mixer, and browsing, playing, deleting and exporting
 * stored speech recordings. List queries return JSON text, and file arguments are comma-separated
 * names.
 */
using System.Runtime.InteropServices;

namespace RalvaRo
{
    /// <summary>
    /// 本地语音：设备、音量、发言记录
    /// </summary>
    [ComVisible(true)]
    [Guid("3be5365f-d7e2-4fb1-821d-f226ded3760a")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILocalSpeak
    {
        bool LocalRecordEnable { get; set; }
        int MicDevsNum { get; }
        int PlayDevsNum { get; }
        int GetMicVolume();
        void SetMicVolume(int value);
        int GetPlayVolume();
        void SetPlayVolume(int value);
        string GetRecordList(uint groupID, string timestr, string speakerName, int pageIndex, out int pageCount);
        string GetLastRecord(uint groupID);
        void StartPlay(string filename);
        void StopPlay();
        bool DelFile(string filenames);
        void ExportFile(string filenames, string TargetPath);
    }
}
