/*
 * Win32 imports. ReleaseCapture, followed by SendMessage with WM_NCLBUTTONDOWN and HTCAPTION, lets
 * a window be dragged as if grabbed by its title bar. The last import sets the process
 * AppUserModelID.
 */
using System;
using System.Runtime.InteropServices;

namespace LandaBex.Helpers
{
    internal static class NativeMethods
    {
        // Constantes para mover la ventana
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HTCAPTION = 0x2;

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// Returns an HRESULT; SetLastError keeps the Win32 error available after the call.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int SetCurrentProcessExplicitAppUserModelID(string AppID);
    }
}
