/*
 * Represents an installed Epic Games title read from JSON whose keys match the property names,
 * plus an in-memory icon and resolved paths. ToJuegoBase turns it into the shared JuegoBase
 * record: it picks the executable path and maps the Epic identifiers into the common fields.
 */
using System;
using System.Text.Json.Serialization;
using System.Drawing; // Icono es Image
using Windows.Storage; // para UWP
using System.IO;
using System.Collections.Generic; // <- para List<>

using LandaBex.Helpers;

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
        /// Excluded from System.Text.Json, so the image object is neither written nor read; only
        /// IconPath carries the icon through JSON.
        /// </summary>
        [JsonIgnore]
        public System.Drawing.Image? Icono { get; set; }
        public string? IconPath { get; set; }
        public string? ExePath { get; set; }  // ✅ nueva propiedad

        public JuegoBase ToJuegoBase()
        {
            // ExePath wins when set. Otherwise InstallLocation and LaunchExecutable are joined,
            // e.g. C:\Games\X plus Bin\x.exe gives C:\Games\X\Bin\x.exe. If either is blank, the
            // executable is empty.
            string resolvedExe = !string.IsNullOrWhiteSpace(ExePath)
                ? ExePath!
                : (!string.IsNullOrWhiteSpace(InstallLocation) && !string.IsNullOrWhiteSpace(LaunchExecutable)
                    ? Path.Combine(InstallLocation!, LaunchExecutable!)
                    : string.Empty);

            // Nulls become empty strings and the platform is fixed to Epic Games. AppName becomes
            // the platform id and CatalogNamespace goes in ExtraInfo, while FechaInstalacion,
            // LaunchArgs and Manual keep their defaults.
            return new JuegoBase
            {
                Nombre = DisplayName ?? string.Empty,
                Ejecutable = resolvedExe,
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
