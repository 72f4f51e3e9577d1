/*
 * One entry of DockPlataformas.json: display name, icon file, whether the dock shows it, and the
 * file name of its game list.
 */
using System.Text.Json.Serialization;

namespace InutilDock.Models
{
    public class Plataforma
    {
        [JsonPropertyName("nombre")]
        public string Nombre { get; set; } = string.Empty;

        [JsonPropertyName("iconPath")]
        public string IconPath { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true, so entries without "esValida" are still shown.
        /// </summary>
        [JsonPropertyName("esValida")]
        public bool EsValida { get; set; } = true;

        [JsonPropertyName("json")]
        public string Json { get; set; } = string.Empty;
    }
}
