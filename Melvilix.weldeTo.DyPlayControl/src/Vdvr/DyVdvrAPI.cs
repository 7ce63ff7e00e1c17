using System;
using System.Runtime.InteropServices;

namespace Melvilix.weldeTo.DyPlayControl.Vdvr
{
    /// <summary>
    /// DyVdvr.dll 관련 API 모음
    /// </summary>
    internal class DyVdvrAPI
    {
        #region 화면 출력 관련 API Function
        /// <summary>
        /// 다이렉트 방식으로 DrawPic() 실행 중 video rendering
        /// </summary>
        /// <param name="iNo">카메라 번호 1~16</param>
        /// <param name="hWndNewParent">Window Handle</param>
        /// <param name="enable_direct_output">사용하지 않음 (true)</param>
        /// <param name="enable_deinterlace">디인터레이스 사용 (true)</param>
        /// <returns>true : 성공 , false : 실패</returns>
        [DllImport("DyVdvr.dll", EntryPoint = "playinit", CharSet = CharSet.Auto)]
        internal extern static Boolean playinit(int iNo, IntPtr hWndNewParent, Boolean enable_direct_output, Boolean enable_deinterlace);

        /// <summary>
        /// 메시지 방식으로 DrawPic() 실행 중 video, audio rendering
        /// </summary>
        /// <param name="iNo">카메라 번호 1~16</param>
        /// <param name="iType">사용하지 않음 (0)</param>
        /// <param name="iMediaType">HOST로 부터 넘겨 받는 media type</param>
        /// <param name="bytData">rendering 할 데이터</param>
        /// <param name="iLength">rendering 할 데이터 사이즈</param>
        /// <param name="bInterruption">사용하지 않음 (false)</param>
        /// <param name="iFrame">사용하지 않음 (0)</param>
        /// <returns>true : 성공 , false : 실패</returns>
        [DllImport("DyVdvr.dll", EntryPoint = "play", CharSet = CharSet.Auto)]
        internal extern static Boolean play(int iNo, int iType, Int16 iMediaType, Byte[] bytData, int iLength, Boolean bInterruption, int iFrame);
        #endregion

        #region video rendering 관련 API Function
        /// <summary>
        /// video rendering 실행 (Thread, Timer 등 반복 실행 함수 사용하여 실행)
        /// </summary>
        /// <param name="iNo">카메라 번호 1~16</param>
        [DllImport("DyVdvr.dll", EntryPoint = "DrawPic", CharSet = CharSet.Auto)]
        internal extern static void DrawPic(int iNo);

        /// <summary>
        /// 프로그램 종료시 byte[] 변수 clear
        /// </summary>
        /// <param name="iNo">카메라 번호 1~16</param>
        [DllImport("DyVdvr.dll", EntryPoint = "uninit", CharSet = CharSet.Auto)]
        internal extern static void uninit(int iNo);
        #endregion

        #region LHV Audio 관련 API Function
        /// <summary>
        /// LHV Audio Decompress
        /// </summary>
        /// <param name="bytInData">오디오 데이터</param>
        /// <param name="bytOutData">[out]Decompress 된 오디오 데이터</param>
        [DllImport("voiceDll.dll", EntryPoint = "OutEncReset", CharSet = CharSet.Auto)]
        internal extern static void OutEncReset(Byte[] bytInData, Byte[] bytOutData);
        #endregion

    }
}
