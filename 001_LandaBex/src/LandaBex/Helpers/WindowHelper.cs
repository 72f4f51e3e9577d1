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
            window.ExtendsContentIntoTitleBar = true;
            window.SetTitleBar(dragArea);
        }
    }
}
