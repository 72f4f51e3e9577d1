/*
 * Full user profile with contact, location and linked-account fields. Two alias properties carry
 * different JSON names over a single backing value each, so each pair of names always holds the
 * same data.
 */
using System;
using System.Text.Json.Serialization;

namespace LandaBex.Domain.Users
{
    public class UsuarioDto
    {
        public string Nombre { get; set; }
        public string Email { get; set; }

        // En JSON va solo como "gamertag" (GamertagApi): con los nombres sin distinguir
        // mayusculas de ReadFromJsonAsync, "gamerTag" y "gamertag" chocarian.
        [JsonIgnore]
        public string GamerTag { get; set; }

        /// <summary>
        /// Reading "gamertag" from JSON stores the value in GamerTag, and getting it returns
        /// GamerTag.
        /// </summary>
        [JsonPropertyName("gamertag")]
        public string GamertagApi
        {
            get => GamerTag;
            set => GamerTag = value;
        }

        public string Rol { get; set; }
        public string ImagenBase64 { get; set; }

        /// <summary>
        /// Same aliasing: the JSON name "imagenPerfil" reads and writes ImagenBase64.
        /// </summary>
        [JsonPropertyName("imagenPerfil")]
        public string ImagenPerfil
        {
            get => ImagenBase64;
            set => ImagenBase64 = value;
        }

        public bool UsarImagenGoogle { get; set; } = false;
        public string Telefono { get; set; }

        public string Ciudad { get; set; }
        public string ComunidadAutonoma { get; set; }
        public string Pais { get; set; }

        public string DiscordTag { get; set; }
        public string DiscordId { get; set; }

        public string SteamId { get; set; }
        public string SteamNombre { get; set; }
        public string SteamAvatarUrl { get; set; }
        public bool SteamPerfilPublico { get; set; }
        /// <summary>
        /// Nullable, so a profile with no recorded last activity stays null rather than taking
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? SteamUltimaActividad { get; set; }

        public bool RequiresGamertag { get; set; } = false;
    }
}
