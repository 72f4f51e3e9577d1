/*
 * Looks up a game on the SteamGridDB v2 API and fetches grid image URLs for it. SearchGameIdAsync
 * turns a name into a numeric game id, which GetCoversAsync then uses to list cover URLs. Both
 * share one preconfigured HttpClient and return null or an empty list instead of throwing on
 * request or parse errors.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;

namespace LandaBex.Helpers
{
    public static class SteamGridDBService
    {
        private const string API_KEY = "YOUR_STEAMGRIDDB_API_KEY";

        private static readonly HttpClient http;

        /// <summary>
        /// Runs once before first use. Headers added here go out with every request. The relative
        /// endpoints below resolve against the base address, which needs its trailing slash to keep
        /// the api/v2 segment.
        /// </summary>
        static SteamGridDBService()
        {
            http = new HttpClient
            {
                BaseAddress = new Uri("https://www.steamgriddb.com/api/v2/")
            };

            http.DefaultRequestHeaders.Add(
                "Authorization",
                "Bearer " + API_KEY
            );

            http.DefaultRequestHeaders.Add(
                "User-Agent",
                "InutilLauncher"
            );
        }

        public static async Task<int?> SearchGameIdAsync(string name)
        {
            try
            {
                var endpoint =
                    "search/autocomplete/" + Uri.EscapeDataString(name);

                var json = await http.GetStringAsync(endpoint);

                using var doc = JsonDocument.Parse(json);

                if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Array)
                    return null;

                // Takes the first entry with a numeric id, so the top autocomplete hit wins; if
                // none has one, the result is null.
                foreach (var item in data.EnumerateArray())
                {
                    if (item.TryGetProperty("id", out var idProp) && idProp.ValueKind == JsonValueKind.Number)
                    {
                        return idProp.GetInt32();
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<List<string>> GetCoversAsync(
            int gameId,
            int max = 10)
        {
            try
            {
                // Requests only grids in the listed dimensions.
                var endpoint =
                    $"grids/game/{gameId}?dimensions=600x900,342x482,660x930,512x768";

                var json = await http.GetStringAsync(endpoint);

                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                // An explicit success:false and a missing data array both give an empty list.
                if (root.TryGetProperty("success", out var successProp) && successProp.ValueKind == JsonValueKind.False)
                {
                    return [];
                }

                if (!root.TryGetProperty("data", out var dataProp) || dataProp.ValueKind != JsonValueKind.Array)
                {
                    return [];
                }

                List<string> urls = [];
                foreach (var item in dataProp.EnumerateArray())
                {
                    if (!item.TryGetProperty("url", out var urlProp))
                    {
                        continue;
                    }

                    var url = urlProp.GetString();
                    if (string.IsNullOrWhiteSpace(url))
                    {
                        continue;
                    }

                    urls.Add(url);
                    // Stops once max URLs are collected; the equality check runs after adding, so
                    // a max of 0 or less never triggers it and every URL is returned.
                    if (urls.Count == max)
                    {
                        break;
                    }
                }

                return urls;
            }
            catch (Exception)
            {
                return [];
            }
        }
    }
}
