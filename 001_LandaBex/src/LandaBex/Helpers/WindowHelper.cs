/*
 * Ayudas de ventana: hace que un elemento propio (la barra superior) sirva para arrastrar la ventana
 * cuando la barra de título del sistema está oculta.
 */
using Microsoft.UI.Xaml;

namespace LandaBex.Helpers
{
    public static class WindowHelper
    {
        public static void EnableDrag(Window window, UIElement dragArea)
        {
            // Los botones marcan su pulsación como manejada: solo llega aquí la que empieza sobre la
            // propia barra, y esa mueve la ventana como si fuera la barra de título.
            dragArea.PointerPressed += (s, e) =>
            {
                if (!e.GetCurrentPoint(dragArea).Properties.IsLeftButtonPressed) return;
                NativeMethods.ReleaseCapture();
                NativeMethods.SendMessage(WinRT.Interop.WindowNative.GetWindowHandle(window), NativeMethods.WM_NCLBUTTONDOWN, NativeMethods.HTCAPTION, 0);
            };
        }
    }
}
