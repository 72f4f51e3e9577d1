using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Helpers
{
    /// <summary>
    /// WebView2 del panel de TV: lo crea en memoria, lo coloca en el contenedor del panel y lo
    /// pasa a pantalla completa en otra ventana a través de FullScreenManager.
    /// </summary>
    public static class TvFullScreenManager
    {
        private static WebView2 _webView;

        public static WebView2 AttachToPanel(Grid contenedor)
        {
            _webView = new WebView2
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            contenedor.Children.Add(_webView);
            return _webView;
        }

        public static void ShowFullscreen(int indicePantalla)
        {
            if (_webView == null) return;
            FullScreenManager.Open(_webView, indicePantalla);
        }

        public static void CloseFullscreen()
        {
            FullScreenManager.Close();
        }
    }
}
