/*
 * Full user profile: identity, role, avatar choice, location, and optional Discord and Steam link
 * data. Every text field is nullable, so a missing section in the payload simply leaves those
 * properties null. A second, smaller shape pairs a gamertag with its autonomous community.
 */
using System;

namespace LandaBex.Domain.Users
{
    public class UsuarioDto
    {
        public string? Nombre { get; set; }
        public string? Email { get; set; }
        public string? GamerTag { get; set; }
        public string? Rol { get; set; }
        public string? ImagenBase64 { get; set; } = null;
        public bool UsarImagenGoogle { get; set; } = false;
        public bool RequiresGamertag { get; set; } = false;
        public string? Telefono { get; set; }
        public string? Ciudad { get; set; }

        // Comunidad Autónoma
        public string? ComunidadAutonoma { get; set; }

        public string? Pais { get; set; }
        // Discord
        public string? DiscordTag { get; set; }
        public string? DiscordId { get; set; }

        // Steam
        public string? SteamId { get; set; }
        public string? SteamNombre { get; set; }
        public string? SteamAvatarUrl { get; set; }
        public bool SteamPerfilPublico { get; set; }
        /// <summary>
        /// Null when no Steam activity time is known.
        /// </summary>
        public DateTime? SteamUltimaActividad { get; set; }
    }



    /// <summary>
    /// Minimal pair; the community value can be passed to `ComunidadFlagHelper.ObtenerRutaBandera`
    /// to get a flag.
    /// </summary>
    public class UsuarioGamertagComunidadDto
    {
        public string? gamertag { get; set; }
        public string? ComunidadAutonoma { get; set; }

    }
}
