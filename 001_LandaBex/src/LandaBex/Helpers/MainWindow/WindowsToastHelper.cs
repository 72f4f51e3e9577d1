/*
 * Shows Windows toast notifications with a title line, a message line and an optional circular
 * logo image. Inicializar sets the process's explicit AppUserModelID and subscribes to toast
 * activation, so it is meant to run before any toast is sent. Enviar accepts only an existing
 * local image file. EnviarAsync also accepts an http URL, downloads it through
 * DescargarImagenTemporal into a per-user cache folder and uses the saved path. EnviarAsync
 * catches every exception and writes it only to debug output.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace LandaBex.Helpers.MainWindow
{
    public static class WindowsToastHelper
    {
        internal const string AppId = "Dalletro.WIU3.Launcher";

        public static void Inicializar()
        {
            // A nonzero HRESULT is only printed to the console, and setup continues either way.
            int hr = NativeMethods.SetCurrentProcessExplicitAppUserModelID(AppId);
            if (hr != 0)
            {
                Console.WriteLine($"❌ SetCurrentProcessExplicitAppUserModelID falló. HRESULT=0x{hr:X8}");
            }

            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
            };
        }

        public static void Enviar(string titulo, string mensaje, string rutaImagen = null)
        {
            var builder = new ToastContentBuilder()
                .AddText(titulo)
                .AddText(mensaje);

            // A missing, blank or nonexistent path is ignored and the toast shows without a logo.
            // GetFullPath resolves a relative path against the current directory, because the Uri
            // constructor needs an absolute path.
            if (!string.IsNullOrWhiteSpace(rutaImagen) && System.IO.File.Exists(rutaImagen))
            {
                builder.AddAppLogoOverride(new Uri(System.IO.Path.GetFullPath(rutaImagen)), ToastGenericAppLogoCrop.Circle);
            }

            builder.Show();
        }

        public static async Task EnviarAsync(string titulo, string mensaje, string imagen = null)
        {
            try
            {
                var builder = new ToastContentBuilder()
                    .AddText(titulo)
                    .AddText(mensaje);

                if (!string.IsNullOrWhiteSpace(imagen))
                {
                    string finalPath = imagen;

                    // Any string starting with "http", including "https", is treated as a URL. If
                    // the download fails it returns null, and the check below then shows the toast
                    // without a logo.
                    if (imagen.StartsWith("http"))
                    {
                        finalPath = await DescargarImagenTemporal(imagen);
                    }

                    if (!string.IsNullOrWhiteSpace(finalPath) && System.IO.File.Exists(finalPath))
                    {
                        builder.AddAppLogoOverride(new Uri(System.IO.Path.GetFullPath(finalPath)), ToastGenericAppLogoCrop.Circle);
                    }
                }

                builder.Show();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("❌ Error toast: " + ex.Message);
            }
        }


        private static async Task<string> DescargarImagenTemporal(string url)
        {
            try
            {
                string folder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "InutilLauncher", "Cache"
                );

                if (!System.IO.Directory.Exists(folder))
                    System.IO.Directory.CreateDirectory(folder);

                string fileName;
                // The name is the upper-case hex SHA-256 of the URL's UTF-8 bytes. The same URL
                // always maps to the same file, so a later download overwrites it.
                using (var sha = System.Security.Cryptography.SHA256.Create())
                    fileName = $"avatar_{BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url))).Replace("-", "")}.png";
                string path = System.IO.Path.Combine(folder, fileName);

                using (var http = new HttpClient())
                {
                    var bytes = await http.GetByteArrayAsync(url);
                    await System.IO.File.WriteAllBytesAsync(path, bytes);
                    return path;
                }
            }
            catch
            {
                return null;
            }
        }

    }
}
