/*
 * Lists the emulator systems the service has ROMs for, and the ROMs of one system. Both methods
 * throw on a non-success status inside their try blocks. Any failure or cancellation therefore
 * becomes null after a console message.
 */
using LandaBex.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public class RomsApiClient
    {
        private readonly HttpClient _httpClient;
        private const string BaseUrl = "https://api.launcher.example:5001/api/Roms";

        public RomsApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

        }


        //Sistemas que tenemos roms
        public async Task<List<string>?> ObtenerSistemasAsync(CancellationToken ct = default)
        {
            try
            {
                // The body is expected to be a plain JSON array of names.
                var response = await _httpClient.GetAsync($"{BaseUrl}/systems", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                return System.Text.Json.JsonSerializer.Deserialize<List<string>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener sistemas: " + ex.Message);
                return null;
            }
        }


        //ROMS FOR SYSTEM
        public async Task<List<EmulatorRomItem>?> ObtenerRomsPorSistemaAsync(string system, CancellationToken ct = default)
        {
            try
            {
                // The system name is escaped, so "Game Boy" is sent as Game%20Boy, and a '/' in
                // the name cannot add a path segment.
                var response = await _httpClient.GetAsync($"{BaseUrl}/{Uri.EscapeDataString(system)}", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                // Case-insensitive matching binds camelCase JSON names to the item's properties.
                return System.Text.Json.JsonSerializer.Deserialize<List<EmulatorRomItem>>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
            }
            catch (Exception ex)
            {
                // A null result here cannot tell an unknown system apart from a network failure.
                Console.WriteLine($"❌ Error al obtener roms de {system}: {ex.Message}");
                return null;
            }
        }

    }
}
