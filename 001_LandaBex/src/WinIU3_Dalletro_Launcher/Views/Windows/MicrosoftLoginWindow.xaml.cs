/*
 * Shows the sign-in page in an embedded WebView2 and turns its outcome into the result of one
 * TaskCompletionSource. The constructor sizes the window and hooks Closed to complete with null.
 * It then starts WebView setup, which loads the authorize URL and watches every navigation. The
 * first navigation to the redirect address is cancelled, its fragment is parsed for access_token,
 * and the window closes. ObtenerTokenAsync awaits whichever completion happens first.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using System;
using System.Threading.Tasks;
using System.Web;

namespace WinIU3_Dalletro_Launcher.Views.Windows
{
    public sealed partial class MicrosoftLoginWindow : Window
    {
        private const string RedirectUri = "http://localhost:7414/microsoft/return";
        private const string Scope = "openid profile email User.Read";
        private const string AuthUrl = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";
        private const string MicrosoftClientId = "YOUR_MICROSOFT_CLIENT_ID";

        /// <summary>
        /// Completed at most once. TrySetResult ignores later calls, so the null set by Closed
        /// after a token was delivered has no effect.
        /// </summary>
        private readonly TaskCompletionSource<string> _tcs = new();

        public MicrosoftLoginWindow()
        {
            this.InitializeComponent();
            this.Activate();

            if (AppWindow != null)
            {
                var displayArea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Primary);
                var workArea = displayArea.WorkArea;

                int width = 1000;
                int height = 700;
                // Integer division, for example a 1920x1040 work area gives x = 460 and y = 170.
                int x = (workArea.Width - width) / 2;
                int y = (workArea.Height - height) / 2;

                AppWindow.MoveAndResize(new global::Windows.Graphics.RectInt32(x, y, width, height));
                AppWindow.Title = "Iniciar sesion con Microsoft";
            }

            this.Closed += (sender, args) => _tcs.TrySetResult(null);

            InicializarWebViewAsync();
        }

        private static string BuildLoginUrl()
        {
            // response_type=token asks for the token in the URL fragment, which
            // OnNavigationStarting reads.
            return $"{AuthUrl}?" +
                   $"client_id={MicrosoftClientId}&response_type=token" +

                   $"&redirect_uri={HttpUtility.UrlEncode(RedirectUri)}&scope={HttpUtility.UrlEncode(Scope)}";
        }

        private async Task InicializarWebViewAsync()
        {
            await LoginWebView.EnsureCoreWebView2Async();
            LoginWebView.NavigationStarting += OnNavigationStarting;
            LoginWebView.Source = new Uri(BuildLoginUrl());
        }

        private void OnNavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            // Case-insensitive prefix match, so every other page navigates normally.
            if (!args.Uri.StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase))
                return;

            // Stops the browser from loading the redirect address, since only its URL is needed.
            args.Cancel = true;

            var uri = new Uri(args.Uri);
            var fragment = uri.Fragment.TrimStart('#');
            // For example, "access_token=abc&token_type=Bearer" gives "abc". A missing key gives
            // null, which reaches the caller as null.
            var query = HttpUtility.ParseQueryString(fragment);
            var accessToken = query.Get("access_token");

            _tcs.TrySetResult(accessToken);
            this.Close();
        }

        public async Task<string> ObtenerTokenAsync()
        {
            this.Activate();
            // Resolves with the token, or with null if the window closed first.
            return await _tcs.Task;
        }
    }
}
