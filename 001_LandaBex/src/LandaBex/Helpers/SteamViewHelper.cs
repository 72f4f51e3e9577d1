using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Prepara la vista de la tienda de Steam de la página de inicio: los enlaces que Steam abre en
    /// una ventana nueva se cargan en la misma vista. La vista ya debe tener su CoreWebView2.
    /// </summary>
    public static class SteamViewHelper
    {
        public static Task InicializarAsync(WebView2 webView)
        {
            var core = webView?.CoreWebView2;
            if (core == null)
                return Task.CompletedTask;

            core.NewWindowRequested -= Core_NewWindowRequested;
            core.NewWindowRequested += Core_NewWindowRequested;
            return Task.CompletedTask;
        }

        private static void Core_NewWindowRequested(Microsoft.Web.WebView2.Core.CoreWebView2 sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs args)
        {
            args.Handled = true;
            sender.Navigate(args.Uri);
        }
    }
}
