/*
 * Declares COM-visible work-sheet sending, implemented by eChatMain. PostWorkSheet sends text and
 * audio to a uid list, and the other members record, replay or send a voice note, or send text to
 * comma-separated uids.
 */
using System.Runtime.InteropServices;

namespace RalvaRo
{
    /// <summary>
    /// 工作单：文本、语音
    /// </summary>
    [ComVisible(true)]
    [Guid("68233c9a-057f-491a-a65c-fd099bcacae1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPostWorkSheet
    {
        bool PostWorkSheet(string phone, string ContentText, byte[] AudioData, uint[] uids);
        bool PostContentText(string content, string uids);
        bool PostAudioData(string uids);
        void PostAudioDataStartRecord();
        void PostAudioDataStopRecord();
        void PlayPostAudioData();
    }
}
