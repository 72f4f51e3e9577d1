using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models;

namespace LandaBex.Services.TorrentAPI
{
    /// <summary>
    /// Cliente del servidor de torrents del lanzador: la lista de los más vistos de The Pirate Bay.
    /// </summary>
    public class TorrentsApiClient
    {
        private const string BaseUrl = "https://api.launcher.example:5001/api/torrents";
        private readonly HttpClient _httpClient;

        public TorrentsApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Pide los primeros "limite" torrents del modo dado ("current" o "weekly"). Un error devuelve
        /// una lista vacía; una cancelación se propaga.
        /// </summary>
        public async Task<List<ServerTorrentItem>> GetPirateBayTopAsync(int limite, string modo, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/piratebay/top?limit={limite}&mode={Uri.EscapeDataString(modo ?? "current")}", ct);
                response.EnsureSuccessStatusCode();
                var json = await response.Content.ReadAsStringAsync(ct);
                return JsonSerializer.Deserialize<List<ServerTorrentItem>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                    ?? new List<ServerTorrentItem>();
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener el top de torrents: {ex.Message}");
                return new List<ServerTorrentItem>();
            }
        }
    }
}
