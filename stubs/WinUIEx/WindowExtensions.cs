// Stand-in for the WinUIEx package (window extension methods), which no registry here serves.
// Written from the app's callers: this.Hide(), this.Minimize(), this.SetIcon(path), win.CenterOnScreen().
using System;
using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Graphics;

namespace WinUIEx
{
    public static class WindowExtensions
    {
        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hwnd);

        /// <summary>Hides the window (it stays alive; Activate shows it again).</summary>
        public static void Hide(this Window window) => window.AppWindow.Hide();

        /// <summary>Minimizes an overlapped window.</summary>
        public static void Minimize(this Window window)
        {
            if (window.AppWindow.Presenter is OverlappedPresenter presenter)
                presenter.Minimize();
        }

        /// <summary>Sets the title bar and taskbar icon from an .ico file (relative paths are taken from the app folder).</summary>
        public static void SetIcon(this Window window, string iconPath)
        {
            if (string.IsNullOrEmpty(iconPath))
                throw new ArgumentException("The icon path is empty.", nameof(iconPath));
            string path = System.IO.Path.IsPathRooted(iconPath)
                ? iconPath
                : System.IO.Path.Combine(AppContext.BaseDirectory, iconPath);
            window.AppWindow.SetIcon(path);
        }

        /// <summary>Moves the window to the centre of the work area of the display it is on.</summary>
        public static void CenterOnScreen(this Window window)
        {
            AppWindow appWindow = window.AppWindow;
            DisplayArea area = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Nearest);
            if (area == null)
                return;
            RectInt32 work = area.WorkArea;
            SizeInt32 size = appWindow.Size;
            appWindow.Move(new PointInt32(
                work.X + (work.Width - size.Width) / 2,
                work.Y + (work.Height - size.Height) / 2));
        }

        /// <summary>Physical pixels per device-independent pixel of the window's monitor.</summary>
        internal static double GetScale(Window window)
        {
            IntPtr hwnd = WinRT.Interop.WindowNative.GetWindowHandle(window);
            uint dpi = hwnd == IntPtr.Zero ? 0 : GetDpiForWindow(hwnd);
            return dpi == 0 ? 1.0 : dpi / 96.0;
        }
    }
}
