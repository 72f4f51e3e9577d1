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
        public string LibraryPath { get; set; }
        public string BuildId { get; set; }
        public DateTime? LastUpdate { get; set; }
        public bool IsRunning { get; set; }

        // propiedades para enlagar aqui todo lo que provenga del juego steam  y hacer mas facil conexion con la base de datos

        [JsonIgnore]
        public Image? Icono { get; set; }
        public string? IconPath { get; set; }
        public string? ExePath { get; set; }
        public string? InstallFullPath { get; set; }

        // Controla el estado del checkbox Manual en la UI 
        public bool ManualChecked { get; set; } = false;

        public JuegoBase ToJuegoBase()
        {
            return new JuegoBase
            {
                Nombre = Name ?? string.Empty,
                Ejecutable = ExePath ?? string.Empty,
                IconPath = IconPath ?? string.Empty,
                CarpetaInstalacion = InstallFullPath ?? string.Empty,
                Plataforma = "Steam",
                IdPlataforma = AppId ?? string.Empty,
                FechaInstalacion = LastUpdate,
                Version = BuildId ?? string.Empty,
                ExtraInfo = LibraryPath ?? string.Empty,
                Manual = ManualChecked
            };
        }
    }
}
