using System;
using System.Windows.Forms;
using InutilDock;
using InutilDock.Models;

namespace InutilDock.Example
{
    /// <summary>
    /// Hace la parte del launcher: crea el DockConfig, abre el dock en cada pantalla y corre el bucle de mensajes.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            var config = new DockConfig
            {
                DockEnTodasPantallas = true,
                BackgroundHex = "#202020"
            };

            DockManager.Inicializar(config);

            Application.Run();
        }
    }
}
