/*
 * Common game record that the Epic, Steam and manual PC game types convert into, serialized with
 * System.Text.Json under fixed lowerCamelCase keys. String fields start empty; only the install
 * date and the size are nullable.
 */
using System;
using System.Text.Json.Serialization;

namespace LandaBex.Models
{
    public class JuegoBase
    {
        /// <summary>
        /// The attribute names, not the C# names, are the JSON keys. Changing one means data saved
        /// under the old key is no longer read into that property.
        /// </summary>
        [JsonPropertyName("nombre")]
        public string Nombre { get; set; } = string.Empty;

        [JsonPropertyName("ejecutable")]
        public string Ejecutable { get; set; } = string.Empty;

        [JsonPropertyName("iconPath")]
        public string IconPath { get; set; } = string.Empty;

        [JsonPropertyName("carpetaInstalacion")]
        public string CarpetaInstalacion { get; set; } = string.Empty;

        [JsonPropertyName("plataforma")]
        public string Plataforma { get; set; } = string.Empty;

        [JsonPropertyName("idPlataforma")]
        public string IdPlataforma { get; set; } = string.Empty;

        /// <summary>
        /// Filled from Steam's LastUpdate and from a manual game's add date; the Epic conversion
        /// leaves it null.
        /// </summary>
        [JsonPropertyName("fechaInstalacion")]
        public DateTime? FechaInstalacion { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;

        [JsonPropertyName("launchArgs")]
        public string LaunchArgs { get; set; } = string.Empty;

        [JsonPropertyName("extraInfo")]
        public string ExtraInfo { get; set; } = string.Empty;

        /// <summary>
        /// Left null by all three ToJuegoBase methods in these models.
        /// </summary>
        [JsonPropertyName("tamanoBytes")]
        public long? TamanoBytes { get; set; }
        /// <summary>
        /// True for every manually added PC game, copied from ManualChecked for Steam, and false
        /// for Epic.
        /// </summary>
        [JsonPropertyName("manual")]
        public bool Manual { get; set; }
    }
}
