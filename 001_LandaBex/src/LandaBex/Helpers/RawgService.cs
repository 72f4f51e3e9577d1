/*
 * Queries the RAWG web API for game search results and per-game details, turning the JSON into
 * RawgGameBasic and RawgGameDetails objects. SearchGameAsync feeds GetImageUrlsAsync, which ranks
 * hits by how closely their normalized title matches the query (GetTitleScore via
 * NormalizeForCompare) and then by rating. GetGameDetailsAsync makes up to three requests for one
 * slug: the main record, then screenshots, then trailer. The screenshot and trailer requests are
 * guarded separately, so if they fail those fields keep their defaults. All requests share one
 * static HttpClient, and request or parse errors inside the try blocks come back as an empty list
 * or null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;
using System.Text.RegularExpressions;

namespace LandaBex.Helpers
{
    /// <summary>
    /// One search hit; Id holds the JSON numeric id as text through JsonElement.ToString.
    /// </summary>
    public class RawgGameBasic
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Slug { get; set; } = "";
        public string BackgroundImage { get; set; } = "";
        public string Released { get; set; } = "";
        public double Rating { get; set; }
    }

    /// <summary>
    /// Full record for one game filled by GetGameDetailsAsync; Screenshots and Trailer come from
    /// separate requests and keep their empty defaults when those requests fail.
    /// </summary>
    public class RawgGameDetails
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public string BackgroundImage { get; set; } = "";
        public string BackgroundImageAdditional { get; set; } = "";
        public List<string> Screenshots { get; set; } = new();
        public string Trailer { get; set; } = "";
        public string Released { get; set; } = "";
        public double Rating { get; set; }
    }

    public static class RAWGService
    {
        /// <summary>
        /// Sent as the key query parameter on every RAWG URL built below.
        /// </summary>
        private const string RAWG_KEY = "YOUR_RAWG_API_KEY";
        /// <summary>
        /// Shared by all calls; the 10-second timeout makes a slow response throw, which the
        /// surrounding catch blocks turn into an empty or null result.
        /// </summary>
        private static readonly HttpClient http = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(10)
        };

        private static readonly JsonSerializerOptions jsonOptions = new()
        {
            PropertyNameCaseInsensitive = true
        };

        public static async Task<List<RawgGameBasic>> SearchGameAsync(string query)
        {
            try
            {
                // Asks for at most 10 results with lang=es; the query is escaped so spaces and
                // symbols survive in the URL.
                var url =
                    $"https://api.rawg.io/api/games?search={Uri.EscapeDataString(query)}&page_size=10&key={RAWG_KEY}&lang=es";

                var json = await http.GetStringAsync(url);
                using var doc = JsonDocument.Parse(json);

                // id, name and slug are required, so if any result lacks one, GetProperty throws
                // and the whole search returns an empty list; background_image, released and
                // rating fall back when absent.
                var results = doc.RootElement.GetProperty("results")
                    .EnumerateArray()
                    .Select(game => new RawgGameBasic
                    {
                        Id = game.GetProperty("id").ToString(),
                        Name = game.GetProperty("name").GetString() ?? "",
                        Slug = game.GetProperty("slug").GetString() ?? "",
                        BackgroundImage = game.TryGetProperty("background_image", out var bg) ? bg.GetString() : "",
                        Released = game.TryGetProperty("released", out var rel) ? rel.GetString() : "",
                        Rating = game.TryGetProperty("rating", out var rate) ? rate.GetDouble() : 0
                    })
                    .ToList();

                return results;
            }
            catch
            {
                // Network, timeout and parse errors all end here, so callers cannot tell a failure
                // from a search with no matches.
                return new List<RawgGameBasic>();
            }
        }

        /// <summary>
        /// Keeps only results with a non-blank image and orders them by title score, then by
        /// rating. Duplicates are removed case-insensitively after ordering, so the best-ranked
        /// copy stays. max is clamped to 1..10, so max 0 still yields at most one URL.
        /// </summary>
        public static async Task<List<string>> GetImageUrlsAsync(string query, int max = 5)
        {
            var results = await SearchGameAsync(query);

            return results
                .Where(x => !string.IsNullOrWhiteSpace(x.BackgroundImage))
                .OrderByDescending(x => GetTitleScore(query, x.Name))
                .ThenByDescending(x => x.Rating)
                .Select(x => x.BackgroundImage)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Take(Math.Clamp(max, 1, 10))
                .ToList();
        }

        /// <summary>
        /// id and name are required: a missing one or a failed main request returns null, while the
        /// optional fields fall back when absent.
        /// </summary>
        public static async Task<RawgGameDetails?> GetGameDetailsAsync(string slug)
        {
            try
            {
                var url =
                    $"https://api.rawg.io/api/games/{slug}?key={RAWG_KEY}&lang=es";

                var json = await http.GetStringAsync(url);
                using var doc = JsonDocument.Parse(json);

                var root = doc.RootElement;

                var result = new RawgGameDetails
                {
                    Id = root.GetProperty("id").ToString(),
                    Name = root.GetProperty("name").GetString() ?? "",
                    Description = root.TryGetProperty("description_raw", out var desc)
                        ? desc.GetString() ?? ""
                        : "",

                    BackgroundImage = root.TryGetProperty("background_image", out var bg)
                        ? bg.GetString()
                        : "",

                    BackgroundImageAdditional = root.TryGetProperty("background_image_additional", out var bg2)
                        ? bg2.GetString()
                        : "",

                    Released = root.TryGetProperty("released", out var rel)
                        ? rel.GetString()
                        : "",

                    Rating = root.TryGetProperty("rating", out var rate)
                        ? rate.GetDouble()
                        : 0
                };

                // Screenshots
                try
                {
                    // A failure in this block only leaves Screenshots as its empty list; the main
                    // details are still returned.
                    var ssUrl =
                        $"https://api.rawg.io/api/games/{slug}/screenshots?key={RAWG_KEY}";

                    var ssJson = await http.GetStringAsync(ssUrl);
                    using var ssDoc = JsonDocument.Parse(ssJson);

                    // Entries whose image is null or empty are dropped.
                    var shots = ssDoc.RootElement.GetProperty("results")
                        .EnumerateArray()
                        .Select(x => x.GetProperty("image").GetString() ?? "")
                        .Where(x => !string.IsNullOrEmpty(x))
                        .ToList();

                    result.Screenshots = shots;
                }
                catch { }

                // Trailer
                try
                {
                    var moviesUrl =
                        $"https://api.rawg.io/api/games/{slug}/movies?key={RAWG_KEY}";

                    var moviesJson = await http.GetStringAsync(moviesUrl);
                    using var moviesDoc = JsonDocument.Parse(moviesJson);

                    // Only the first movie is used; on an empty array FirstOrDefault yields a
                    // default JsonElement whose ValueKind is Undefined, which the next check
                    // catches.
                    var first = moviesDoc.RootElement
                        .GetProperty("results")
                        .EnumerateArray()
                        .FirstOrDefault();

                    if (first.ValueKind != JsonValueKind.Undefined)
                    {
                        // The trailer URL is read from the "480" entry of that movie's data
                        // object; if either is missing, Trailer stays empty.
                        if (first.TryGetProperty("data", out var data) &&
                            data.TryGetProperty("480", out var vid))
                        {
                            result.Trailer = vid.GetString() ?? "";
                        }
                    }
                }
                catch { }

                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 if either side normalizes to blank, 100 for an exact match, 80 for a prefix
        /// and 60 for containment; otherwise it counts the query words found inside the result.
        /// Example with normalized query "dark souls": "dark souls iii" scores 80, "the dark souls
        /// trilogy" 60, and "souls of dark" 2.
        /// </summary>
        private static double GetTitleScore(string query, string? resultName)
        {
            var cleanQuery = NormalizeForCompare(query);
            var cleanResult = NormalizeForCompare(resultName);

            if (string.IsNullOrWhiteSpace(cleanQuery) || string.IsNullOrWhiteSpace(cleanResult))
                return 0;

            if (string.Equals(cleanQuery, cleanResult, StringComparison.OrdinalIgnoreCase))
                return 100;

            if (cleanResult.StartsWith(cleanQuery, StringComparison.OrdinalIgnoreCase))
                return 80;

            if (cleanResult.Contains(cleanQuery, StringComparison.OrdinalIgnoreCase))
                return 60;

            return cleanQuery
                .Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Count(token => cleanResult.Contains(token, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Lowercases the cleaned title, turns each run of characters outside a-z and 0-9 into one
        /// space, then trims, so a cleaned "Half-Life: 2" becomes "half life 2". Accented letters
        /// count as separators too, so "Pokémon" becomes "pok mon".
        /// </summary>
        private static string NormalizeForCompare(string? text)
        {
            var clean = ImageInternetHelper.CleanGameTitle(text).ToLowerInvariant();
            return Regex.Replace(clean, @"[^a-z0-9]+", " ").Trim();
        }
    }
}
