/*
 * Reads and sets microphone and speaker levels and mute switches through the winmm mixer API, and
 * reports sound device counts. Every volume or mute call goes through OpenControl. It opens the
 * mixer by id, finds the line by component type, then finds one control of the wanted type on that
 * line. The caller then reads or writes a single 4-byte value through a MIXERCONTROLDETAILS built
 * by Details, and closes the mixer handle. GetVolume and SetVolume convert between 0-100
 * percentages and the control's own lMinimum..lMaximum range. Each call opens and closes its own
 * handle, so no state is kept between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace RalvaRo.BLL
{
    /// <summary>
    /// 声卡设备数和混音器音量（winmm）。音量为 0-100 的百分比，读出时取整数部分，
    /// 所以设置时调用方加 1（见 eChatMain.SetMicVolume/SetPlayVolume）。
    /// 找不到对应的线路或控件时，读音量返回 -1。
    /// </summary>
    public static class MixerControl
    {
        /// <summary>
        /// winmm calls return 0 on success, and every result check below compares against this
        /// value.
        /// </summary>
        private const int MMSYSERR_NOERROR = 0;
        /// <summary>
        /// Combined into each flags argument so that winmm treats the first parameter as the handle
        /// returned by mixerOpen, not as a mixer id.
        /// </summary>
        private const int MIXER_OBJECTF_HMIXER = unchecked((int)0x80000000);
        private const int MIXER_GETLINEINFOF_COMPONENTTYPE = 3;
        private const int MIXER_GETLINECONTROLSF_ONEBYTYPE = 2;
        private const int MIXER_GETCONTROLDETAILSF_VALUE = 0;
        private const int MIXER_SETCONTROLDETAILSF_VALUE = 0;

        private const int MIXERLINE_COMPONENTTYPE_DST_SPEAKERS = 4;
        private const int MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE = 0x1003;
        private const int MIXERCONTROL_CONTROLTYPE_MUTE = 0x20010002;
        private const int MIXERCONTROL_CONTROLTYPE_VOLUME = 0x50030001;

        /// <summary>
        /// These sequential layouts are passed by ref to winmm. cbStruct must hold Marshal.SizeOf
        /// of the struct before each call, as OpenControl and Details set it, and the string fields
        /// are fixed-size ANSI buffers of the given lengths.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        private struct MIXERLINE
        {
            public int cbStruct;
            public int dwDestination;
            public int dwSource;
            public int dwLineID;
            public int fdwLine;
            public IntPtr dwUser;
            public int dwComponentType;
            public int cChannels;
            public int cConnections;
            public int cControls;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szShortName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szName;
            public int dwType;
            public int dwDeviceID;
            public short wMid;
            public short wPid;
            public int vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
        }

        /// <summary>
        /// Filled by mixerGetLineControls into unmanaged memory and copied out with PtrToStructure;
        /// only dwControlID, lMinimum and lMaximum are read from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        private struct MIXERCONTROL
        {
            public int cbStruct;
            public int dwControlID;
            public int dwControlType;
            public int fdwControl;
            public int cMultipleItems;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szShortName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szName;
            public int lMinimum;
            public int lMaximum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] boundsReserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public int[] metrics;
        }

        /// <summary>
        /// Asks for one control by type: cControls is 1, and pamxctrl points to a buffer of
        /// cbmxctrl bytes that holds exactly one MIXERCONTROL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct MIXERLINECONTROLS
        {
            public int cbStruct;
            public int dwLineID;
            public int dwControlType;
            public int cControls;
            public int cbmxctrl;
            public IntPtr pamxctrl;
        }

        /// <summary>
        /// Describes one 4-byte value. cChannels of 1 asks for a single value that applies to all
        /// channels, and paDetails points to that value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct MIXERCONTROLDETAILS
        {
            public int cbStruct;
            public int dwControlID;
            public int cChannels;
            public IntPtr item;
            public int cbDetails;
            public IntPtr paDetails;
        }

        [DllImport("winmm.dll")]
        public static extern int waveInGetNumDevs();
        [DllImport("winmm.dll")]
        public static extern int waveOutGetNumDevs();
        [DllImport("winmm.dll")]
        public static extern int mixerGetNumDevs();
        [DllImport("winmm.dll")]
        private static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);
        [DllImport("winmm.dll")]
        private static extern int mixerOpen(out IntPtr phmx, int uMxId, IntPtr dwCallback, IntPtr dwInstance, int fdwOpen);
        [DllImport("winmm.dll")]
        private static extern int mixerClose(IntPtr hmx);
        [DllImport("winmm.dll", CharSet = CharSet.Ansi)]
        private static extern int mixerGetLineInfo(IntPtr hmxobj, ref MIXERLINE pmxl, int fdwInfo);
        [DllImport("winmm.dll", CharSet = CharSet.Ansi)]
        private static extern int mixerGetLineControls(IntPtr hmxobj, ref MIXERLINECONTROLS pmxlc, int fdwControls);
        [DllImport("winmm.dll")]
        private static extern int mixerGetControlDetails(IntPtr hmxobj, ref MIXERCONTROLDETAILS pmxcd, int fdwDetails);
        [DllImport("winmm.dll")]
        private static extern int mixerSetControlDetails(IntPtr hmxobj, ref MIXERCONTROLDETAILS pmxcd, int fdwDetails);

        #region 麦克风
        public static int GetMicRecordVolume(int mixerId)
        {
            return GetVolume(mixerId, MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE);
        }
        public static void SetMicRecordVolume(int mixerId, int volume)
        {
            SetVolume(mixerId, MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE, volume);
        }
        public static void SetMicMute(int mixerId, bool mute)
        {
            SetValue(mixerId, MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE, MIXERCONTROL_CONTROLTYPE_MUTE, mute ? 1 : 0);
        }
        #endregion

        #region 扬声器
        public static int GetMainVolume(int mixerId)
        {
            return GetVolume(mixerId, MIXERLINE_COMPONENTTYPE_DST_SPEAKERS);
        }
        public static void SetMainVolume(int mixerId, int volume)
        {
            SetVolume(mixerId, MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, volume);
        }
        public static void SetMainMute(int mixerId, bool mute)
        {
            SetValue(mixerId, MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, MIXERCONTROL_CONTROLTYPE_MUTE, mute ? 1 : 0);
        }
        /// <summary>
        /// 波形输出设备 deviceId 的音量（左右声道相同）
        /// </summary>
        public static void SetWaveOutVolume(int deviceId, int volume)
        {
            // Scales 0-100 to 0..0xFFFF, so 50 gives 50*65535/100 = 32767. The same value is
            // placed in the low and high 16 bits so both channels get it.
            uint v = (uint)(volume * 0xFFFF / 100);
            waveOutSetVolume(new IntPtr(deviceId), v | (v << 16));
        }
        #endregion

        private static int GetVolume(int mixerId, int componentType)
        {
            int min, max;
            int value = GetValue(mixerId, componentType, MIXERCONTROL_CONTROLTYPE_VOLUME, out min, out max);
            // A failed GetValue leaves min = max = 0, so this test also catches failure; it also
            // avoids dividing by a zero range.
            if (value < 0 || max <= min)
                return -1;
            // Truncating conversion to a percentage, widened to long so (value-min)*100 cannot
            // overflow int. With range 0..65535, raw 32767 gives 3276700/65535 = 49, one below the
            // 50 that SetVolume used to write it.
            return (int)((long)(value - min) * 100 / (max - min));
        }

        private static void SetVolume(int mixerId, int componentType, int volume)
        {
            IntPtr hmx;
            MIXERCONTROL ctrl;
            if (OpenControl(mixerId, componentType, MIXERCONTROL_CONTROLTYPE_VOLUME, out hmx, out ctrl))
            {
                // Inverse of GetVolume's mapping, also truncated: 50 on range 0..65535 writes
                // 32767. The result is not clamped, so a volume outside 0-100 lands outside the
                // control's range.
                int value = ctrl.lMinimum + (int)((long)volume * (ctrl.lMaximum - ctrl.lMinimum) / 100);
                SetDetails(hmx, ctrl.dwControlID, value);
                // OpenControl leaves the handle open on success, so it is closed here after the
                // write.
                mixerClose(hmx);
            }
        }

        private static void SetValue(int mixerId, int componentType, int controlType, int value)
        {
            IntPtr hmx;
            MIXERCONTROL ctrl;
            // Used for mute controls, which take 1 for muted and 0 for unmuted.
            if (OpenControl(mixerId, componentType, controlType, out hmx, out ctrl))
            {
                SetDetails(hmx, ctrl.dwControlID, value);
                mixerClose(hmx);
            }
        }

        //控件的当前值，失败时返回 -1
        private static int GetValue(int mixerId, int componentType, int controlType, out int min, out int max)
        {
            // Outputs are zeroed first so callers see min = max = 0 on every failure path.
            min = max = 0;
            IntPtr hmx;
            MIXERCONTROL ctrl;
            if (!OpenControl(mixerId, componentType, controlType, out hmx, out ctrl))
                return -1;
            min = ctrl.lMinimum;
            max = ctrl.lMaximum;
            // Buffer for the single 4-byte value. The finally block frees it and closes the mixer
            // on both success and failure.
            IntPtr p = Marshal.AllocHGlobal(4);
            try
            {
                MIXERCONTROLDETAILS d = Details(ctrl.dwControlID, p);
                // -1 marks failure; GetVolume rejects any negative result as a failure.
                if (mixerGetControlDetails(hmx, ref d, MIXER_OBJECTF_HMIXER | MIXER_GETCONTROLDETAILSF_VALUE) != MMSYSERR_NOERROR)
                    return -1;
                return Marshal.ReadInt32(p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
                mixerClose(hmx);
            }
        }

        private static void SetDetails(IntPtr hmx, int controlId, int value)
        {
            IntPtr p = Marshal.AllocHGlobal(4);
            try
            {
                // The value must be in unmanaged memory before the descriptor that points to it is
                // passed to winmm.
                Marshal.WriteInt32(p, value);
                MIXERCONTROLDETAILS d = Details(controlId, p);
                mixerSetControlDetails(hmx, ref d, MIXER_OBJECTF_HMIXER | MIXER_SETCONTROLDETAILSF_VALUE);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>
        /// Builds the descriptor for one value held in the given 4-byte buffer. The caller owns and
        /// frees that buffer, which must stay allocated until the winmm call returns.
        /// </summary>
        private static MIXERCONTROLDETAILS Details(int controlId, IntPtr value)
        {
            MIXERCONTROLDETAILS d = new MIXERCONTROLDETAILS();
            d.cbStruct = Marshal.SizeOf(typeof(MIXERCONTROLDETAILS));
            d.dwControlID = controlId;
            d.cChannels = 1;
            d.cbDetails = 4;
            d.paDetails = value;
            return d;
        }

        //打开混音器，找到线路 componentType 上类型为 controlType 的控件；失败时不留下打开的混音器
        private static bool OpenControl(int mixerId, int componentType, int controlType, out IntPtr hmx, out MIXERCONTROL ctrl)
        {
            // ctrl is assigned up front so the out parameter is set on every return path.
            ctrl = new MIXERCONTROL();
            // If the open fails, no handle was opened, so there is nothing to close.
            if (mixerOpen(out hmx, mixerId, IntPtr.Zero, IntPtr.Zero, 0) != MMSYSERR_NOERROR)
                return false;
            MIXERLINE line = new MIXERLINE();
            line.cbStruct = Marshal.SizeOf(typeof(MIXERLINE));
            line.dwComponentType = componentType;
            // COMPONENTTYPE asks winmm for the first line of that type and fills dwLineID, which
            // the control lookup uses next.
            if (mixerGetLineInfo(hmx, ref line, MIXER_OBJECTF_HMIXER | MIXER_GETLINEINFOF_COMPONENTTYPE) == MMSYSERR_NOERROR)
            {
                int size = Marshal.SizeOf(typeof(MIXERCONTROL));
                IntPtr p = Marshal.AllocHGlobal(size);
                try
                {
                    MIXERLINECONTROLS lc = new MIXERLINECONTROLS();
                    lc.cbStruct = Marshal.SizeOf(typeof(MIXERLINECONTROLS));
                    lc.dwLineID = line.dwLineID;
                    lc.dwControlType = controlType;
                    lc.cControls = 1;
                    lc.cbmxctrl = size;
                    lc.pamxctrl = p;
                    // ONEBYTYPE returns the single control of dwControlType on the line. On
                    // success the handle stays open and passes to the caller, who must call
                    // mixerClose.
                    if (mixerGetLineControls(hmx, ref lc, MIXER_OBJECTF_HMIXER | MIXER_GETLINECONTROLSF_ONEBYTYPE) == MMSYSERR_NOERROR)
                    {
                        ctrl = (MIXERCONTROL)Marshal.PtrToStructure(p, typeof(MIXERCONTROL));
                        return true;
                    }
                }
                finally
                {
                    // The unmanaged control buffer is freed on every path, because ctrl is already
                    // a managed copy.
                    Marshal.FreeHGlobal(p);
                }
            }
            // Reached when the line or control is missing; closing here means a false result never
            // leaves a mixer open.
            mixerClose(hmx);
            return false;
        }
    }
}
