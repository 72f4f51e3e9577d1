/*
 * Holds the signed-in session for the whole app in static state: the token, the user record, and
 * an admin flag derived from the token. Setting Token recomputes EsAdmin, which raises
 * OnRoleChanged only when the flag actually flips. The avatar and name notifiers write through
 * Usuario before raising their events, so Usuario must be set before they are called.
 */
using LandaBex.Domain.Users;
using System;
using System.Text.Json;

namespace WinIU3_Dalletro_Launcher.Services.Info
{
    public static class Session
    {
        private static string _token;
        private static bool _esAdmin;

        public static event Action<string> OnAvatarChanged;
        public static event Action<string> OnNombreChanged;
        public static void NotificarAvatarCambiado(string base64)
        {
            // Actualiza el objeto Usuario también
            Usuario.ImagenBase64 = base64;
            // Raised after the update so handlers reading Session.Usuario already see the new
            // image.
            OnAvatarChanged?.Invoke(base64);
        }

        public static void NotificarNombreCambiado(string nuevoNombre)
        {
            Usuario.Nombre = nuevoNombre;
            OnNombreChanged?.Invoke(nuevoNombre);
        }


        /// <summary>
        /// Se dispara cuando el rol del usuario cambia.
        /// El payload es true si el usuario actual es admin, false si no.
        /// </summary>
        public static event Action<bool> OnRoleChanged;

        public static string Token
        {
            get => _token;
            set
            {
                _token = value;
                // Every assignment, including null on sign-out, re-derives the role, so the admin
                // flag always matches the current token.
                EsAdmin = ReadAdminRole(value);
            }
        }

        public static UserInfoDto Usuario { get; set; }

        /// <summary>
        /// Both parts are required; a token set before Usuario still reports not logged in.
        /// </summary>
        public static bool EstaLogueado =>
            !string.IsNullOrEmpty(Token) && Usuario != null;

        /// <summary>
        /// Verdadero si el usuario actual tiene rol "admin" segun el JWT y notifica
        /// cambios mediante OnRoleChanged.
        /// </summary>
        public static bool EsAdmin
        {
            get => _esAdmin;
            set
            {
                // Equal assignments return early, so for example logging in twice as a non-admin
                // raises no event.
                if (_esAdmin == value) return;
                _esAdmin = value;
                OnRoleChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Lee la claim de rol del JWT sin verificar la firma; si el claim falta o esta
        /// mal formado devolvemos false.
        /// </summary>
        private static bool ReadAdminRole(string token)
        {
            if (string.IsNullOrWhiteSpace(token)) return false;
            try
            {
                var parts = token.Split('.');
                if (parts.Length != 3) return false;
                // JWT segments use base64url; mapping '-' and '_' back to '+' and '/' lets
                // Convert.FromBase64String read them.
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                // Pads to a multiple of four: a 10-character segment gets (4 - 2) % 4 = 2 '='
                // characters, while a 12-character one gets (4 - 0) % 4 = 0.
                payload += new string('=', (4 - payload.Length % 4) % 4);
                var bytes = Convert.FromBase64String(payload);
                using var json = JsonDocument.Parse(bytes);
                if (json.RootElement.TryGetProperty("rol", out var rolElement))
                {
                    // Only a string claim equal to "admin", ignoring case, counts; a non-string
                    // value makes GetString throw, and the catch turns that into false.
                    return string.Equals(rolElement.GetString(), "admin", StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static void CerrarSesion()
        {
            Token = null;
            Usuario = null;
            // Token = null has already cleared the flag through ReadAdminRole, so this assignment
            // hits the early return and raises nothing further.
            EsAdmin = false;
        }
    }
}
