/*
 * Holds the active config in static state and creates one dock window per chosen screen, closing
 * any earlier docks first, so Inicializar can be called again to rebuild every dock with a new
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using InutilDock.Models;

namespace InutilDock
{
    public static class DockManager
    {
        /// <summary>
        /// Every dock created by the last CrearBarras call; cleared and refilled on each rebuild.
        /// </summary>
        public static List<BarraIconos> BarrasActivas { get; private set; } = new();

        private static DockConfig _config = new();

        public static DockConfig GetConfigActual() => _config;

        public static void Inicializar(DockConfig config)
        {
            // A null config falls back to defaults, which put a dock on every screen.
            if (config == null)
            {
                Console.WriteLine("❌ DockManager.Inicializar recibió un config NULL. Se usan valores por defecto.");
                _config = new DockConfig();
            }
            else
            {
                _config = config;
            }

            CrearBarras();
        }

        private static void CrearBarras()
        {
            foreach (var barra in BarrasActivas)
            {
                // Errors while closing an old dock are swallowed so the rebuild continues.
                try { barra.Close(); } catch { }
            }

            BarrasActivas.Clear();

            var pantallas = Screen.AllScreens;

            if (_config.DockEnTodasPantallas)
            {
                foreach (var screen in pantallas)
                    CrearBarraEnPantalla(screen);
            }
            else if (_config.PantallasActivas.Any())
            {
                // Indices outside Screen.AllScreens are skipped; a repeated index creates a second
                // dock on the same screen.
                foreach (var index in _config.PantallasActivas)
                {
                    if (index >= 0 && index < pantallas.Length)
                        CrearBarraEnPantalla(pantallas[index]);
                }
            }
            else
            {
                // Used only when neither all screens nor any index is configured.
                CrearBarraEnPantalla(Screen.PrimaryScreen);
            }

            Console.WriteLine($"🟢 {BarrasActivas.Count} dock(s) creados.");
        }

        private static void CrearBarraEnPantalla(Screen screen)
        {
            var barra = new BarraIconos(screen);
            BarrasActivas.Add(barra);
            barra.Show();
        }
    }
}
