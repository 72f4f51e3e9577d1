/*
 * Win32 and shell imports. The two constants go with SendMessage to report a left-button press on
 * the caption area after ReleaseCapture. The last import sets the process app user model ID.
 */
using System.Runtime.InteropServices;

namespace LandaBex.Helpers
{
    internal static class NativeMethods
    {
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HTCAPTION = 0x2;

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern nint SendMessage(nint hWnd, int Msg, int wParam, int lParam);

        [DllImport("shell32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern int SetCurrentProcessExplicitAppUserModelID(string AppID);
    }
}
