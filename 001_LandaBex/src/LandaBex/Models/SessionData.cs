/*
 * Holds a signed-in user's session: provider, email, name, gamertag, Base64 profile image, token,
 * CPU and GPU identifiers, Windows account and a timestamp. Every string starts empty rather than
 * null.
 */
using System;

namespace LandaBex.Models
{
    public class SessionData
    {
        public string Provider { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Nombre { get; set; } = string.Empty;
        public string Gamertag { get; set; } = string.Empty;
        public string ImagenBase64 { get; set; } = string.Empty;
        public string Token { get; set; } = string.Empty;

        // Identificadores del PC donde se inició sesión (CPU y GPU)
        public string Cpuid { get; set; } = string.Empty;
        public string Gpuid { get; set; } = string.Empty;

        // Cuenta de Windows del dispositivo (con dominio)
        public string WindowsUser { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to the UTC time of construction, unlike JuegoIndividual, which stamps local
        /// time.
        /// </summary>
        public DateTime Fecha { get; set; } = DateTime.UtcNow;
    }
}
