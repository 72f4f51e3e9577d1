/*
 * Holds app-wide login state in static members: a token and a user record, and the user counts as
 * logged in only when both are present. The two change notifications write the new avatar or name
 * into the stored user and then raise an event so listeners can refresh.
 */
using System;
using LandaBex.Domain.Users;

namespace WinIU3_Dalletro_Launcher.Services.Info
{
    public static class Session
    {
        public static string? Token { get; set; }
        public static UserInfoDto? Usuario { get; set; }
        public static bool EsAdmin = false;

        public static bool EstaLogueado => !string.IsNullOrEmpty(Token) && Usuario != null;

        public static void CerrarSesion()
        {
            Token = null;
            Usuario = null;
        }
        public static event Action<string>? OnAvatarChanged;
        public static event Action<string>? OnNombreChanged;
        /// <summary>
        /// Usuario must already be set: the null-forgiving access throws if it is null.
        /// </summary>
        public static void NotificarAvatarCambiado(string base64)
        {
            Usuario!.ImagenBase64 = base64;
            OnAvatarChanged?.Invoke(base64);
        }


        public static void NotificarNombreCambiado(string nuevoNombre)
        {
            Usuario!.Nombre = nuevoNombre;
            OnNombreChanged?.Invoke(nuevoNombre);
        }
    }
}
