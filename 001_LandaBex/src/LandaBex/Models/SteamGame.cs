/*
 * Represents an installed Steam app with its library location, build id, last update, running
 * flag, icon and executable path. ToJuegoBase maps it onto the shared JuegoBase record. The Image
 * icon is kept out of JSON.
 */
using System;
using System.Drawing;
using System.Text.Json.Serialization;

namespace LandaBex.Models
{
    public class SteamGame
    {
        public string AppId { get; set; }
        public string Name { get; set; }
        public string InstallDir { get; set; }
        public string LibraryPath { get; set; }   // ej: C:\SteamLibrary
        public string InstallFullPath { get; set; }
        public string BuildId { get; set; }
        public DateTime? LastUpdate { get; set; }
        public bool IsRunning { get; set; }    // si quieres detectar si está abierto

        // Solo lectura fuera de JSON
        [JsonIgnore]
        public Image Icono { get; set; }

        public string IconPath { get; set; }     // Miniatura del juego (carátula o icono)
        public string ExePath { get; set; }      // Ruta al ejecutable real
        /// <summary>
        /// Copied into JuegoBase.Manual; defaults to false.
        /// </summary>
        public bool ManualChecked { get; set; } = false;

        /// <summary>
        /// Convierte SteamGame a un JuegoBase unificado para JSON y launcher
        /// </summary>
        public JuegoBase ToJuegoBase()
        {
            // Nulls become empty strings and the platform is fixed to Steam. AppId becomes the
            // platform id, InstallFullPath the install folder, BuildId the version, LibraryPath
            // goes to ExtraInfo, and LastUpdate becomes the install date.
            return new JuegoBase
            {
                Nombre = this.Name ?? string.Empty,
                Ejecutable = this.ExePath ?? string.Empty,
                IconPath = this.IconPath ?? string.Empty,
                CarpetaInstalacion = this.InstallFullPath ?? string.Empty,
                Plataforma = "Steam",
                IdPlataforma = this.AppId ?? string.Empty,
                FechaInstalacion = this.LastUpdate,
                Version = this.BuildId ?? string.Empty,
                ExtraInfo = this.LibraryPath ?? string.Empty,
                Manual = this.ManualChecked
            };
        }
    }
}
