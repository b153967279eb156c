/*
 * Calls the Desktop Window Manager through P/Invoke to switch blur behind a WPF window on or off.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Flow.Core.WinSDKHelpers
{
    /// <summary>
    /// Turns Windows' blur behind a window on and off.
    /// </summary>
    public class Fader
    {
        private const int DWM_BB_ENABLE = 1;

        /// <summary>
        /// Sequential layout matches the native struct. Each bool is marshalled as a 4-byte Win32
        /// BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DWM_BLURBEHIND
        {
            public int dwFlags;
            public bool fEnable;
            public IntPtr hRgnBlur;
            public bool fTransitionOnMaximized;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmEnableBlurBehindWindow(IntPtr hWnd, ref DWM_BLURBEHIND blurBehind);

        public void EnableBlur(Window window, bool enable)
        {
            // Only the enable flag is set, so hRgnBlur and fTransitionOnMaximized are ignored and
            // the blur covers the whole window.
            var blurBehind = new DWM_BLURBEHIND { dwFlags = DWM_BB_ENABLE, fEnable = enable };
            // The handle is zero until the window's native window exists, so this call only acts
            // on a window that has been shown or had its handle created.
            DwmEnableBlurBehindWindow(new WindowInteropHelper(window).Handle, ref blurBehind);
        }
    }
}
