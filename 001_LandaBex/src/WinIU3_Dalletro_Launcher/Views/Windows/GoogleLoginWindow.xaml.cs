/*
 * Shows a Google sign-in page in a WebView2 and hands the token that comes back to whoever awaits
 * ObtenerTokenAsync. The window is sized and centred, the web view loads the login endpoint, and
 * every navigation is checked. When a navigation reaches the auth-success address, the token query
 * parameter completes a TaskCompletionSource and the window closes. Closing the window or a failed
 * web view setup completes the same source with an empty string, so a waiting caller always gets a
 * result.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.Web.WebView2.Core;
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using System.Web;

namespace WinIU3_Dalletro_Launcher.Views.Windows
{
    public sealed partial class GoogleLoginWindow : Window
    {
        /// <summary>
        /// Completed at most once through TrySetResult, so the first outcome wins and later
        /// attempts are ignored.
        /// </summary>
        private readonly TaskCompletionSource<string> _tcs = new TaskCompletionSource<string>();

        private const string ApiLoginUrl = "https://launcher-api.example:5001/api/oauth/google";

        public GoogleLoginWindow()
        {
            InitializeComponent();
            // Gives the waiting caller "" if the user closes the window. After a successful login
            // the token is set before Close runs, so this later "" is ignored.
            this.Closed += (s, e) => _tcs.TrySetResult("");
            this.Activate();

            // Configurar tamaño y centrar la ventana
            if (this.AppWindow != null)
            {
                var displayArea = DisplayArea.GetFromWindowId(this.AppWindow.Id, DisplayAreaFallback.Primary);
                var workArea = displayArea.WorkArea;

                int width = 1000;
                int height = 700;
                // Centres the window in the work area: for a 1920×1040 area, x = (1920 − 1000) / 2
                // = 460 and y = (1040 − 700) / 2 = 170.
                int x = (workArea.Width - width) / 2;
                int y = (workArea.Height - height) / 2;

                this.AppWindow.MoveAndResize(new global::Windows.Graphics.RectInt32(x, y, width, height));
                this.AppWindow.Title = "Iniciar sesión con Google";
            }

            // Not awaited, so the constructor returns while the web view is still starting. Its
            // own catch handles any exception.
            InicializarWebView();
        }



        private async Task InicializarWebView()
        {
            try
            {
                // Ruta fija de perfil (adaptada para WinUI 3)
                var folder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "DalletroLauncher", "WebViewProfile");

                System.IO.Directory.CreateDirectory(folder);

                // Inicializar el WebView con loginWebView accesible desde el partial
                await this.LoginWebView.EnsureCoreWebView2Async();

                // Environment can be null here, and that case is only logged.
                var env = this.LoginWebView.CoreWebView2?.Environment;
                if (env != null)
                {
                    Console.WriteLine("✅ WebView2 usa entorno: " + env.BrowserVersionString);
                    Console.WriteLine("✅ Perfil en: " + folder);
                }
                else
                {
                    Console.WriteLine("⚠️ No se pudo acceder al entorno de WebView2, usando sesión temporal.");
                }

                // Cargar la URL de login
                this.LoginWebView.Source = new Uri(ApiLoginUrl);


                // Interceptar navegación
                this.LoginWebView.NavigationStarting += OnNavigationStarting;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al inicializar WebView2: " + ex.Message);
                // Completes the task with "" so ObtenerTokenAsync returns instead of waiting
                // forever when setup fails.
                _tcs.TrySetResult("");
            }
        }

        /// <summary>
        /// Runs the same load-and-listen sequence as InicializarWebView, but without the profile
        /// folder, the logging or the try/catch.
        /// </summary>
        private async void GoogleLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await this.LoginWebView.EnsureCoreWebView2Async();
            this.LoginWebView.Source = new Uri(ApiLoginUrl);
            this.LoginWebView.NavigationStarting += OnNavigationStarting;
        }

        private void OnNavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            // The prefix comparison ignores case, so any path or query that starts with the
            // success address counts as a match.
            if (args.Uri.StartsWith("https://launcher-api.example/launcher/auth-success", StringComparison.OrdinalIgnoreCase))
            {
                // Usa System.Uri y nombre explícito, y no var en esta línea
                System.Uri parsedUri = new System.Uri(args.Uri);
                // ParseQueryString decodes percent-escapes: for example, "?token=abc%3D" gives
                // "abc=". A missing token becomes "".
                System.Collections.Specialized.NameValueCollection queryParams = HttpUtility.ParseQueryString(parsedUri.Query);
                string token = queryParams.Get("token") ?? "";

                _tcs.TrySetResult(token);
                this.Close();
            }
        }

        /// <summary>
        /// Activates the window again and then waits for the result; an empty string means no token
        /// was obtained.
        /// </summary>
        public async Task<string> ObtenerTokenAsync()
        {
            // Asegura que la ventana esté activada y visible
            this.Activate();

            // Espera hasta que el token sea recibido desde la navegación
            return await _tcs.Task;
        }


    }
}
