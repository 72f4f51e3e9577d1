/*
 * Parte de MainWindow sin interfaz: la versión que muestra el título, la comprobación de una versión
 * publicada más nueva y la elección de qué hace el botón de cerrar según los ajustes.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace LandaBex
{
    public sealed partial class MainWindow
    {
        private const string UrlVersionPublicada = "https://launcher-files.example/files/LauncherVersion.txt";

        public static string GetVersion()
        {
            var version = System.Reflection.Assembly
                .GetExecutingAssembly()
                .GetName()
                .Version;

            return version != null
                ? $"{version.Major}.{version.Minor}.{version.Build}"
                : "1.0.0";
        }

        private static bool EsVersionMayor(string remota, string local)
        {
            try
            {
                Version vLocal = new Version(local);
                Version vRemota = new Version(remota);
                return vRemota > vLocal;
            }
            catch { return false; }
        }

        internal static async Task<bool> HayVersionNuevaAsync(HttpClient http)
        {
            string remota = await http.GetStringAsync(UrlVersionPublicada);
            string s = remota.Trim();
            string actual = GetVersion();

            return EsVersionMayor(s, actual);
        }

        internal static CloseBehavior ElegirCierre(LauncherSettings settings)
        {
            return settings?.CloseBehavior ?? CloseBehavior.Ask;
        }
    }
}
