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

        public UsuarioApiClient(HttpClient httpClient)
        {
            _client = httpClient;
            _client.DefaultRequestHeaders.Clear();
            _client.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

        }

        // obtener el usuario de BD C# por email
        public async Task<UsuarioDto?> ObtenerUsuarioPorEmailAsync(string email)
        {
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
        public async Task<bool> ActualizarUsuarioAsync(UsuarioDto dto)
        {
            try
            {
                var resp = await _client.PutAsJsonAsync(BaseUrl, dto);
                if (!resp.IsSuccessStatusCode) return false;

                // Actualización opcional del cache local
                var session = LoginSessionManager.CargarSesion();
                if (session != null)
                {
                    session.Nombre = dto.Nombre ?? session.Nombre;
                    if (!string.IsNullOrWhiteSpace(dto.ImagenBase64))
                        session.ImagenBase64 = dto.ImagenBase64;

                    LoginSessionManager.GuardarSesion(session);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> ExisteGamertagAsync(string gamertag)
        {
            if (string.IsNullOrWhiteSpace(gamertag)) return true;

            try
            {
                var url = $"https://launcher-api.example:5001/api/usuario/gamertag/existe?value={Uri.EscapeDataString(gamertag)}";
                var resp = await _client.GetAsync(url);
                if (!resp.IsSuccessStatusCode)
                    return true;

                return await resp.Content.ReadFromJsonAsync<bool>();
            }
            catch
            {
                return true; // En caso de error, se asume que ya existe
            }
        }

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

        // obtener la lista de usuarios con Gametag de comunidad para el combo de Game Station
        public async Task<List<UsuarioGamertagComunidadDto>> ObtenerGamertagComunidadAsync()
        {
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
