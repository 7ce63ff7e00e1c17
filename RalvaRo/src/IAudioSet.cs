/*
 * Declares the COM-visible dual interface for group voice, which eChatMain implements. It covers
 * creating and ending the NetChat session, starting and stopping capture, releasing the audio
 * manager, and playing or exporting a recording's bytes.
 */
using System.Runtime.InteropServices;

namespace RalvaRo
{
    /// <summary>
    /// 音频控制
    /// </summary>
    [ComVisible(true)]
    [Guid("a55e0e8b-a06d-4133-8c15-1bf3f48c1305")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAudioSet
    {
        void NewAudio();
        void Listen();
        void Exit();
        void StartRecord();
        void StopRecord();
        void CloseIntPtr();
        void startPalyRecord(byte[] bFile);
        void OutRecord(byte[] bFile, string filePath);
    }
}
