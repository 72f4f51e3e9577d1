using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using WinRT.Interop;

namespace LandaBex.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Minimiza la ventana a través de su AppWindow.
        /// </summary>
        public static void Minimize(this Window window)
        {
            var hwnd = WindowNative.GetWindowHandle(window);
            var appWindow = AppWindow.GetFromWindowId(Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd));
            if (appWindow.Presenter is OverlappedPresenter presenter)
                presenter.Minimize();
        }
    }
}
