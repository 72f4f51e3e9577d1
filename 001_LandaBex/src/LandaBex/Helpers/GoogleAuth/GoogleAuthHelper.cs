/*
 * Runs the Google sign-in flow. A login window yields a bearer token, and that token fetches the
 * user profile from the launcher API. If the profile needs a gamertag, a dialog collects it along
 * with a choice of profile image, and a PUT saves both. Cancellation, non-success status codes and
 * a missing "user" object return null with a console message. The profile update also returns null
 * on any exception. The token from the first method is the bearer credential for the other two.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using WinIU3_Dalletro_Launcher.Views.Windows;
using Microsoft.UI.Xaml;
using WinIU3_Dalletro_Launcher.Views.Dialogs;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using LandaBex.Domain.Users;
using LandaBex.Helpers.Converters;
namespace LandaBex.Helpers.GoogleAuth
{
    public static class GoogleAuthHelper
    {
        public static async Task<string?> IniciarLoginGoogleAsync()
        {
            var login = new GoogleLoginWindow();
            var token = await login.ObtenerTokenAsync();             
            // A null token and an empty token are both treated as a cancelled login.
            if (string.IsNullOrEmpty(token))
            {
                Console.WriteLine("⚠️ Login cancelado o token no recibido.");
                return null;
            }

            return token;
        }
        public static async Task<UserInfoDto?> ObtenerUsuarioDesdeApiAsync(string token)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", token);

            var resp = await client.GetAsync("https://api.launcher.example:5001/api/oauth/google/user");
            if (!resp.IsSuccessStatusCode)
            {
                Console.WriteLine($"❌ Error al obtener datos del usuario: {resp.StatusCode}");
                return null;
            }

            var json = await resp.Content.ReadAsStringAsync();
            using var doc = JsonDocument.Parse(json);

            // Only a missing "user" wrapper is handled here. A missing nombre, email, gamertag or
            // requiresGamertag field throws from GetProperty. A value of the wrong JSON type
            // throws from GetString or GetBoolean. Network errors also propagate, because this
            // method has no catch.
            if (!doc.RootElement.TryGetProperty("user", out var userElement))
            {
                Console.WriteLine($"❌ Respuesta inesperada de la API.");
                return null;
            }

            return new UserInfoDto
            {
                Nombre = userElement.GetProperty("nombre").GetString(),
                Email = userElement.GetProperty("email").GetString(),
                Gamertag = userElement.GetProperty("gamertag").GetString(),
                ImagenBase64 = userElement.TryGetProperty("imagenBase64", out var img) ? img.GetString() : "",
                RequiresGamertag = userElement.GetProperty("requiresGamertag").GetBoolean()
            };
        }
        /// <summary>
        /// Shows the dialog with the user's name, email and decoded Google picture, then sends the
        /// entered gamertag. It returns null when the dialog is cancelled, when the PUT fails, or
        /// when any exception occurs, including one raised while showing the dialog.
        /// </summary>
        public static async Task<UserInfoDto?> ProcesarUsuarioSinGamertagAsync(UserInfoDto user, string token, Window? parentWindow = null)
        {
            try
            {
                // === Convertir Base64 a BitmapImage para mostrar en el Dialog ===
                BitmapImage? imagenGoogle = await ImageConverter.ConvertirBase64AImagenAsync(user.ImagenBase64);

                // === Mostrar el Dialog ===
                var dialog = new GoogleConfirmDialog(user.Nombre, user.Email, imagenGoogle, parentWindow)
                {
                    XamlRoot = parentWindow?.Content?.XamlRoot
                };

                var result = await dialog.ShowAsync();

                // Any result other than the primary button counts as cancel, including the
                // secondary and close buttons.
                if (result != ContentDialogResult.Primary)
                    return null; // Usuario canceló

                // === Recuperar datos del formulario ===
                var gamertag = dialog.GamerTag;
                bool usarImagenGoogle = dialog.UsarImagenGoogle;

                // When the Google picture is kept, the original Base64 is sent back. Otherwise the
                // image chosen in the dialog is sent. The name comes from the fetched profile, not
                // from the dialog.
                var dto = new GameTagDTO
                {
                    nombre = user.Nombre,
                    gamertag = gamertag,
                    imagenBase64 = usarImagenGoogle ? user.ImagenBase64 : dialog.ImagenSeleccionadaBase64,
                    usarImagenGoogle = usarImagenGoogle
                };

                using var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                var json = JsonSerializer.Serialize(dto);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PutAsync("https://api.launcher.example:5001/api/oauth/google/putinfo", content);
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine("❌ Error al actualizar el perfil en /oauth/google/putinfo");
                    return null;
                }

                // Devolver el nuevo perfil actualizado
                var actualizado = new UserInfoDto
                {
                    Nombre = dto.nombre,
                    Gamertag = dto.gamertag,
                    ImagenBase64 = dto.imagenBase64,
                    Email = user.Email,
                    RequiresGamertag = false
                };

                // The returned profile is built from the values that were sent, not read from the
                // response. The email is carried over, and RequiresGamertag is set to false
                // because a gamertag has now been supplied.
                return actualizado;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al procesar usuario sin gamertag: {ex.Message}");
                return null;
            }
        }
    }
}
