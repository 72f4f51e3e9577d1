/*
 * Opens a window whose WebView2 loads the given game address full screen, and F11 toggles between
 * full screen and a normal window. The constructor activates the window and starts
 * InicializarAsync without awaiting it. That method initializes the WebView2 core, gets the
 * AppWindow from this window's handle, switches it to full screen and only then sets the source.
 * If any of these steps fails, an error text replaces the content.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.Diagnostics;
using Windows.System;
using WinRT.Interop;

namespace LandaBex.Views.Popups
{
    public sealed partial class LunaGameWindow : Window
    {
        private WebView2 _webView;
        private AppWindow _appWindow;
        /// <summary>
        /// Starts true to match the presenter InicializarAsync sets.
        /// </summary>
        private bool _isFullscreen = true;

        public LunaGameWindow(string url)
        {
            this.Title = "Amazon Luna - Juego";
            ExtendsContentIntoTitleBar = true;

            _webView = new WebView2()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            this.Content = _webView;

            // ⌨️ F11 para alternar fullscreen
            _webView.KeyDown += LunaGameWindow_KeyDown;
            Activate();

            // Not awaited; errors are caught inside InicializarAsync.
            _ = InicializarAsync(url);
        }

        private async System.Threading.Tasks.Task InicializarAsync(string url)
        {
            try
            {
                await _webView.EnsureCoreWebView2Async();

                var hwnd = WindowNative.GetWindowHandle(this);
                var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd);
                _appWindow = AppWindow.GetFromWindowId(windowId);
                _appWindow.SetPresenter(AppWindowPresenterKind.FullScreen);

                _webView.Source = new Uri(url);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error al abrir juego en WebView2: " + ex.Message);
                this.Content = new TextBlock()
                {
                    Text = "❌ Error al abrir juego: " + ex.Message,
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
        }

        private void LunaGameWindow_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // F11 does nothing until InicializarAsync has obtained the AppWindow.
            if (e.Key == VirtualKey.F11 && _appWindow != null)
            {
                _isFullscreen = !_isFullscreen;

                _appWindow.SetPresenter(_isFullscreen
                    ? AppWindowPresenterKind.FullScreen
                    : AppWindowPresenterKind.Overlapped);

                // Content extends into the title bar only in full screen.
                ExtendsContentIntoTitleBar = _isFullscreen;
            }
        }
    }
}
