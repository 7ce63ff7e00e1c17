/*
 * Turns one configured key into push-to-talk press and release events by filtering this thread's
 * Windows Forms messages rather than hooking the whole system, so only key messages reaching this
 * application's windows count. InstallHook resolves the key and registers the filter once.
 * PreFilterMessage raises OnKeyDown on the first down message and OnKeyUp on the next up, using
 * pressed to skip auto-repeat. UnInstallHook removes the filter and resets that state.
 */
using System;
using System.Windows.Forms;

namespace KeyboardHook
{
    /// <summary>
    /// 按键通话（PTT）热键。装在 Windows Forms 的消息循环上（Application 的消息过滤器），
    /// 本程序的窗口收到热键时，按下报一次 OnKeyDown（按住时的自动重复不再报），松开报 OnKeyUp。
    /// 消息照常交给窗口。
    /// </summary>
    public class Hocy_Hook : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        public event KeyEventHandler OnKeyDown;
        public event KeyEventHandler OnKeyUp;

        private Keys hotKey = Keys.None;
        private bool installed = false;
        private bool pressed = false;

        /// <summary>
        /// 安装热键
        /// </summary>
        /// <param name="key">热键：一个数字或字母（"1" 为数字键 1），或 Keys 的名称（如 "F2"、"Space"）</param>
        /// <returns>是否安装成功</returns>
        public bool InstallHook(string key)
        {
            try
            {
                if (key.Length == 1 && char.IsLetterOrDigit(key[0]))
                {
                    char c = char.ToUpperInvariant(key[0]);
                    // Digits map from D0, so "1" becomes Keys.D1, and an upper-case letter equals
                    // its Keys value, so "a" becomes Keys.A. Other text goes to Enum.Parse
                    // case-insensitively; an unknown name throws, is logged, returns false, and
                    // keeps the previous key.
                    hotKey = char.IsDigit(c) ? Keys.D0 + (c - '0') : (Keys)c;
                }
                else
                {
                    hotKey = (Keys)Enum.Parse(typeof(Keys), key, true);
                }
                if (!installed)
                {
                    // The installed flag stops a second call from registering the filter twice; a
                    // later call only changes the key.
                    Application.AddMessageFilter(this);
                    installed = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error("InstallHook:" + ex.Message + ex.StackTrace);
                return false;
            }
        }

        public void UnInstallHook()
        {
            if (installed)
            {
                Application.RemoveMessageFilter(this);
                installed = false;
            }
            pressed = false;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN && m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYUP)
                return false;
            // The low word of WParam carries the virtual-key code, and masking with Keys.KeyCode
            // drops everything above it; the SYS message variants cover presses made while Alt is
            // held.
            Keys key = (Keys)((int)m.WParam.ToInt64() & (int)Keys.KeyCode);
            if (key != hotKey)
                return false;
            // Modifiers held at the time are added to the event data but play no part in matching
            // the key.
            KeyEventArgs e = new KeyEventArgs(key | Control.ModifierKeys);
            if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
            {
                if (!pressed)
                {
                    pressed = true;
                    if (OnKeyDown != null) OnKeyDown(this, e);
                }
            }
            else if (pressed)
            {
                pressed = false;
                if (OnKeyUp != null) OnKeyUp(this, e);
            }
            // Always false, so the key message still reaches its window after the events have run.
            return false;
        }
    }
}
