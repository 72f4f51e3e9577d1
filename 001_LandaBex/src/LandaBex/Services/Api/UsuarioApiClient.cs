/*
 * Client for the user endpoints of the same API: lookup by email, profile updates, gamertag
 * checks, OAuth registration, token refresh and the community gamertag list. It takes an
 * HttpClient from outside but clears its default headers and sets its own bearer token, so
 * anything else using that instance sees those changes. Most methods catch failures and return
 * null, false, an empty list or an error message, while RefrescarTokenSesionLocalAsync lets
 * exceptions through. After a successful update, ActualizarUsuarioAsync also writes the new name
 * and image into the session saved through LoginSessionManager.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LandaBex.Domain.Users;
using LandaBex.Models;
using WinIU3_Dalletro_Launcher.Helpers.Auth;
using System.Text.Json;

using System.Collections.Generic;

namespace LandaBex.Services.Api
{
    public class UsuarioApiClient
    {
        private readonly HttpClient _client;
        private const string BaseUrl = "https://launcher-api.example:5001/api/usuario";

        /// <summary>
        /// Any default headers set by whoever supplied the client are wiped here, so Authorization
        /// is the only default header left.
        /// </summary>
        public UsuarioApiClient(HttpClient httpClient)
        {
            _client = httpClient;
            _client.DefaultRequestHeaders.Clear();
            _client.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

        }

        // obtener el usuario de BD C# por email
        public async Task<UsuarioDto?> ObtenerUsuarioPorEmailAsync(string email)
        {
            // Returns null for a blank email, a non-success status, any exception, or a body that
            // is JSON null.
            if (string.IsNullOrWhiteSpace(email)) return null;

            try
            {
                var url = $"https://launcher-api.example:5001/api/usuario/email/{Uri.EscapeDataString(email)}";
                var resp = await _client.GetAsync(url);

                if (!resp.IsSuccessStatusCode)
                    return null;

                return await resp.Content.ReadFromJsonAsync<UsuarioDto>();
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The local session is touched only after the server accepts the PUT. A failure saving it
        /// is logged, yet true is still returned because the remote change has already happened.
        /// </summary>
        public async Task<bool> ActualizarUsuarioAsync(UsuarioDto dto)
        {
            try
            {
                var resp = await _client.PutAsJsonAsync(BaseUrl, dto);
                if (!resp.IsSuccessStatusCode) return false;

                // Actualización opcional del cache local
                try
                {
                    var session = LoginSessionManager.CargarSesion();
                    if (session != null)
                    {
                        // A null Nombre keeps the cached name and a blank image keeps the cached
                        // image, so partial DTOs do not erase local values.
                        session.Nombre = dto.Nombre ?? session.Nombre;
                        if (!string.IsNullOrWhiteSpace(dto.ImagenBase64))
                            session.ImagenBase64 = dto.ImagenBase64;

                        LoginSessionManager.GuardarSesion(session);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("❌ Error al guardar la sesión local en ActualizarUsuarioAsync: " + ex.Message);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Blank input and a non-success status also report true, so a caller reading true as taken
        /// refuses the gamertag whenever the check cannot be made.
        /// </summary>
        public async Task<bool> ExisteGamertagAsync(string gamertag)
        {
            if (string.IsNullOrWhiteSpace(gamertag)) return true;

            try
            {
                var url = $"https://launcher-api.example:5001/api/usuario/gamertag/existe?value={Uri.EscapeDataString(gamertag)}";
                var resp = await _client.GetAsync(url);
                if (!resp.IsSuccessStatusCode)
                    return true;

                // The body must be a bare JSON boolean; anything else throws and the catch turns
                // it into true.
                return await resp.Content.ReadFromJsonAsync<bool>();
            }
            catch
            {
                return true; // En caso de error, se asume que ya existe
            }
        }

        /// <summary>
        /// Uses the same PUT route as ActualizarUsuarioAsync but sends a UsuarioUpdateDto and
        /// leaves the local session alone.
        /// </summary>
        public async Task<bool> ActualizarDatosUsuarioAsync(UsuarioUpdateDto dto)
        {
            try
            {
                var resp = await _client.PutAsJsonAsync(BaseUrl, dto);
                return resp.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error en ActualizarDatosUsuarioAsync: " + ex.Message);
                return false;
            }
        }

        // crear en la BBDD el usuario que ha entrado con Google o Microsoft (con el gamertag elegido)
        public Task<(bool ok, string message)> RegistrarUsuarioOAuthAsync(UserInfoDto user, string provider)
            => EnviarUsuarioOAuthAsync(HttpMethod.Post, $"{BaseUrl}/oauth", user, provider);

        // completar el gamertag de un usuario OAuth que ya existe en la BBDD
        public Task<(bool ok, string message)> CompletarGamertagOAuthAsync(UserInfoDto user)
            => EnviarUsuarioOAuthAsync(HttpMethod.Put, $"{BaseUrl}/oauth/gamertag", user, null);

        /// <summary>
        /// Shared by both OAuth methods: the body always carries nombre, email, gamertag,
        /// imagenBase64 and provider, with provider null when completing a gamertag. On success the
        /// message is the raw body; otherwise it is prefixed with the numeric status and reason,
        /// such as "409 Conflict: …".
        /// </summary>
        private async Task<(bool ok, string message)> EnviarUsuarioOAuthAsync(HttpMethod metodo, string url, UserInfoDto user, string? provider)
        {
            try
            {
                var resp = await _client.SendAsync(new HttpRequestMessage(metodo, url)
                {
                    Content = JsonContent.Create(new { nombre = user.Nombre, email = user.Email, gamertag = user.Gamertag, imagenBase64 = user.ImagenBase64, provider })
                });
                string cuerpo = await resp.Content.ReadAsStringAsync();
                return (resp.IsSuccessStatusCode, resp.IsSuccessStatusCode ? cuerpo : $"{(int)resp.StatusCode} {resp.ReasonPhrase}: {cuerpo}");
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        // pedir un JWT nuevo para la sesión guardada; null si la API no lo renueva
        public async Task<string?> RefrescarTokenSesionLocalAsync(SessionData session)
        {
            // A null session or a blank email returns null before any request. Network errors and
            // malformed JSON are not caught here and reach the caller.
            if (session == null || string.IsNullOrWhiteSpace(session.Email)) return null;

            var resp = await _client.PostAsJsonAsync($"{BaseUrl}/token/refrescar",
                new { provider = session.Provider, email = session.Email, gamertag = session.Gamertag, token = session.Token });
            if (!resp.IsSuccessStatusCode) return null;

            string cuerpo = (await resp.Content.ReadAsStringAsync()).Trim();
            // Two body shapes are accepted: a JSON object, whose token property is returned (null
            // if absent), or a bare token whose surrounding quotes are stripped, so a body of
            // "abc" with quotes yields abc.
            if (cuerpo.StartsWith("{"))
            {
                using var doc = JsonDocument.Parse(cuerpo);
                return doc.RootElement.TryGetProperty("token", out var token) ? token.GetString() : null;
            }
            return string.IsNullOrWhiteSpace(cuerpo) ? null : cuerpo.Trim('"');
        }

        // obtener la lista de usuarios con Gametag de comunidad para el combo de Game Station
        public async Task<List<UsuarioGamertagComunidadDto>> ObtenerGamertagComunidadAsync()
        {
            // A failed call, an exception or a JSON null body all give an empty list, never null,
            // so the combo can always be filled.
            try
            {
                var url = $"https://launcher-api.example:5001/api/usuario/gamertag-comunidad";
                var resp = await _client.GetAsync(url);

                if (!resp.IsSuccessStatusCode)
                    return new List<UsuarioGamertagComunidadDto>();

                return await resp.Content.ReadFromJsonAsync<List<UsuarioGamertagComunidadDto>>()
                       ?? new List<UsuarioGamertagComunidadDto>();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error en ObtenerGamertagComunidadAsync: " + ex.Message);
                return new List<UsuarioGamertagComunidadDto>();
            }
        }


    }
}
