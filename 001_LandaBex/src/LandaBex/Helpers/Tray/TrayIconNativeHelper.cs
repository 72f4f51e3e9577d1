/*
 * Icono de la bandeja del sistema del launcher: doble clic o "Abrir" muestra la ventana, "Salir"
 * quita el icono y cierra la aplicación. Usa el NotifyIcon de Windows Forms, que ya carga el dock.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LandaBex.Helpers.Tray
{
    public static class TrayIconNativeHelper
    {
        private static NotifyIcon? _icono;

        public static void Initialize(string rutaIcono, string tooltip, Action alAbrir, Action alSalir)
        {
            if (_icono != null)
                return;

            string ruta = Path.IsPathRooted(rutaIcono) ? rutaIcono : Path.Combine(AppContext.BaseDirectory, rutaIcono);

            var menu = new ContextMenuStrip();
            menu.Items.Add("Abrir Inutil Launcher", null, (s, e) => alAbrir?.Invoke());
            menu.Items.Add("Salir", null, (s, e) =>
            {
                Quitar();
                alSalir?.Invoke();
            });

            _icono = new NotifyIcon
            {
                Icon = File.Exists(ruta) ? new Icon(ruta) : SystemIcons.Application,
                Text = tooltip.Length > 63 ? tooltip.Substring(0, 63) : tooltip,
                ContextMenuStrip = menu,
                Visible = true
            };
            _icono.DoubleClick += (s, e) => alAbrir?.Invoke();
        }

        private static void Quitar()
        {
            if (_icono == null)
                return;

            _icono.Visible = false;
            _icono.Dispose();
            _icono = null;
        }
    }
}
