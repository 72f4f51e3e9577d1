/*
 * Describes games as read from a platform's cache JSON, with each property bound to a camelCase
 * JSON key; the dock reads only Nombre, Ejecutable and IconPath.
 */
using System;
using System.Text.Json.Serialization;

namespace InutilDock.Models
{
    public class JuegoBase
    {
        [JsonPropertyName("nombre")]
        public string Nombre { get; set; } = string.Empty;

        [JsonPropertyName("ejecutable")]
        public string Ejecutable { get; set; } = string.Empty;

        [JsonPropertyName("iconPath")]
        public string IconPath { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so they stay null when the JSON lacks these keys; string properties default to
        /// empty instead.
        /// </summary>
        [JsonPropertyName("fechaInstalacion")]
        public DateTime? FechaInstalacion { get; set; }

        [JsonPropertyName("tamanoBytes")]
        public long? TamanoBytes { get; set; }

        [JsonPropertyName("carpetaInstalacion")]
        public string CarpetaInstalacion { get; set; } = string.Empty;

        [JsonPropertyName("manual")]
        public bool Manual { get; set; } = false;

        [JsonPropertyName("plataforma")]
        public string Plataforma { get; set; } = string.Empty;

        [JsonPropertyName("idPlataforma")]
        public string IdPlataforma { get; set; } = string.Empty;

        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;

        [JsonPropertyName("launchArgs")]
        public string LaunchArgs { get; set; } = string.Empty;

        [JsonPropertyName("extraInfo")]
        public string ExtraInfo { get; set; } = string.Empty;
    }
    /// <summary>
    /// A three-field game record with no JSON name attributes, so its keys follow the property
    /// names.
    /// </summary>
    public class JuegoGenerico
    {
        public string Nombre { get; set; } = string.Empty;
        public string Ejecutable { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;
    }
}
