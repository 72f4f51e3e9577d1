/*
 * Reads Epic launcher game entries, whose JSON keys match the property names exactly. It keeps an
 * in-memory icon that serialization skips, then converts each entry into the shared JuegoBase
 * record tagged "Epic Games".
 */
using System.IO;
using System.Text.Json.Serialization;

namespace LandaBex.Models
{
    public sealed class EpicGame
    {
        [JsonPropertyName("DisplayName")]
        public string DisplayName { get; set; } = string.Empty;

        [JsonPropertyName("InstallLocation")]
        public string? InstallLocation { get; set; }

        [JsonPropertyName("LaunchExecutable")]
        public string? LaunchExecutable { get; set; }

        [JsonPropertyName("MainGameAppName")]
        public string? MainGameAppName { get; set; }

        [JsonPropertyName("AppName")]
        public string? AppName { get; set; }

        [JsonPropertyName("CatalogNamespace")]
        public string? CatalogNamespace { get; set; }

        [JsonPropertyName("AppVersion")]
        public string? AppVersion { get; set; }

        /// <summary>
        /// JsonIgnore keeps the image out of serialization. IconPath and ExePath have no attribute,
        /// so they use the default property names.
        /// </summary>
        [JsonIgnore]
        public System.Drawing.Image? Icono { get; set; }

        public string? IconPath { get; set; }

        public string? ExePath { get; set; }

        public JuegoBase ToJuegoBase()
        {
            // The executable is chosen in order. A non-blank ExePath wins. Otherwise
            // InstallLocation is joined with LaunchExecutable when both are non-blank, for example
            // "C:\Games\X" and "bin\x.exe" give "C:\Games\X\bin\x.exe". Failing both, it is empty.
            // Path.Combine returns LaunchExecutable alone if that is already a rooted path.
            string ruta;
            if (!string.IsNullOrWhiteSpace(ExePath))
            {
                ruta = ExePath;
            }
            else if (!string.IsNullOrWhiteSpace(InstallLocation) && !string.IsNullOrWhiteSpace(LaunchExecutable))
            {
                ruta = Path.Combine(InstallLocation, LaunchExecutable);
            }
            else
            {
                ruta = string.Empty;
            }
            // Null strings become empty. AppName goes to IdPlataforma and CatalogNamespace to
            // ExtraInfo. FechaInstalacion and TamanoBytes are left unset.
            return new JuegoBase
            {
                Nombre = DisplayName ?? string.Empty,
                Ejecutable = ruta,
                IconPath = IconPath ?? string.Empty,
                CarpetaInstalacion = InstallLocation ?? string.Empty,
                Plataforma = "Epic Games",
                IdPlataforma = AppName ?? string.Empty,
                Version = AppVersion ?? string.Empty,
                ExtraInfo = CatalogNamespace ?? string.Empty
            };
        }
    }
}
