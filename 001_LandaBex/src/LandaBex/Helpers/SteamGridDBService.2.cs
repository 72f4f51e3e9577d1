/*
 * Looks up a game in the online cover-art catalogue by name, then lists portrait cover image URLs
 * for the id it finds, so callers chain SearchGameIdAsync into GetCoversAsync. Both methods share
 * one HttpClient that the static constructor sets up once with the catalogue's base address and
 * request headers. Any request or parsing failure gives an empty result instead of an exception.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace LandaBex.Helpers
{
    public static class SteamGridDBService
    {
        private const string API_KEY = "YOUR_STEAMGRIDDB_API_KEY";

        /// <summary>
        /// Shared by every call; relative request paths resolve against its BaseAddress, and the
        /// trailing slash keeps the api/v2 segment in the path.
        /// </summary>
        private static readonly HttpClient http;

        static SteamGridDBService()
        {
            http = new HttpClient
            {
                BaseAddress = new Uri("https://www.steamgriddb.com/api/v2/")
            };

            http.DefaultRequestHeaders.Add("Authorization", $"Bearer {API_KEY}");
            http.DefaultRequestHeaders.Add("User-Agent", "InutilLauncher");
        }

        public static async Task<int?> SearchGameIdAsync(string name)
        {
            // A failed request, a non-success status (GetStringAsync throws) or malformed JSON is
            // swallowed and reported as null, exactly like finding no match.
            try
            {
                // Escaping the name stops spaces or slashes from changing the request path.
                var json = await http.GetStringAsync($"search/autocomplete/{Uri.EscapeDataString(name)}");
                using var doc = JsonDocument.Parse(json);

                if (!doc.RootElement.TryGetProperty("data", out var data) ||
                    data.ValueKind != JsonValueKind.Array)
                    return null;

                // The first entry with a numeric id wins, so the catalogue's ranking picks the
                // match; an empty array falls through to null.
                foreach (var item in data.EnumerateArray())
                {
                    if (item.TryGetProperty("id", out var idProp) &&
                        idProp.ValueKind == JsonValueKind.Number)
                    {
                        return idProp.GetInt32();
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        public static async Task<List<string>> GetCoversAsync(int gameId, int max = 10)
        {
            try
            {
                // The 600x900 filter asks only for portrait covers.
                var json = await http.GetStringAsync(
                    $"grids/game/{gameId}?dimensions=600x900"
                );

                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                // Only an explicit false success value short-circuits; a response without the
                // property is still read.
                if (root.TryGetProperty("success", out var successProp) &&
                    successProp.ValueKind == JsonValueKind.False)
                {
                    return new List<string>();
                }

                if (!root.TryGetProperty("data", out var dataProp) ||
                    dataProp.ValueKind != JsonValueKind.Array)
                {
                    return new List<string>();
                }

                var urls = new List<string>();

                foreach (var item in dataProp.EnumerateArray())
                {
                    if (!item.TryGetProperty("url", out var urlProp))
                        continue;

                    // GetString throws if url is not a string, which the catch turns into an empty
                    // list.
                    var url = urlProp.GetString();
                    if (string.IsNullOrWhiteSpace(url))
                        continue;

                    urls.Add(url);

                    // With max 10 the loop stops after the tenth URL; a max of 0 or less never
                    // equals Count after an Add, so every URL is returned.
                    if (urls.Count == max)
                        break;
                }

                return urls;
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
