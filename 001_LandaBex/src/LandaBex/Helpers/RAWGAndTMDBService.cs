/*
 * Queries the RAWG web API and maps its JSON into RawgGameBasic and RawgGameDetails.
 * SearchGameAsync returns up to ten matches for a search text. GetGameDetailsAsync takes a slug,
 * such as one from RawgGameBasic.Slug, and makes up to three requests in order: the game itself,
 * then its screenshots, then its movies. Both methods share one static HttpClient and one key.
 * Errors come back as an empty list or null instead of exceptions, and a failed screenshot or
 * trailer request leaves only that part at its default.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;



namespace LandaBex.Helpers
    {
        // Modelos base de RAWG
        public class RawgGameBasic
        {
            /// <summary>
            /// Filled from the JSON id's raw text, so a numeric id 42 becomes "42".
            /// </summary>
            public string Id { get; set; } = "";
            public string Name { get; set; } = "";
            public string Slug { get; set; } = "";
            /// <summary>
            /// Assigned from GetString when the property exists, so a JSON null here yields null
            /// despite the empty default; Released behaves the same way.
            /// </summary>
            public string BackgroundImage { get; set; } = "";
            public string Released { get; set; } = "";
            public double Rating { get; set; }
        }

        public class RawgGameDetails
        {
            public string Id { get; set; } = "";
            public string Name { get; set; } = "";
            public string Description { get; set; } = "";
            public string BackgroundImage { get; set; } = "";
            public string BackgroundImageAdditional { get; set; } = "";
            /// <summary>
            /// Stays empty unless the screenshots request succeeds.
            /// </summary>
            public List<string> Screenshots { get; set; } = new();
            /// <summary>
            /// Holds the URL of the "480" entry of the first movie, or stays empty.
            /// </summary>
            public string Trailer { get; set; } = "";
            public string Released { get; set; } = "";
            public double Rating { get; set; }
        }


        // SERVICIO RAWG
        public static class RAWGService
        {
            private const string RAWG_KEY = "YOUR_RAWG_API_KEY";
            /// <summary>
            /// Shared across all calls; a request that runs past 10 seconds throws and is caught by
            /// the calling method.
            /// </summary>
            private static readonly HttpClient http = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            // --- BUSCADOR PRINCIPAL ---
            public static async Task<List<RawgGameBasic>> SearchGameAsync(string query)
            {
                try
                {
                    // page_size=10 caps the number of results; the query text is escaped and the
                    // key is appended as a parameter.
                    string url =
                        $"https://api.rawg.io/api/games?search={Uri.EscapeDataString(query)}&page_size=10&key={RAWG_KEY}&lang=es";
                    string json = await http.GetStringAsync(url);

                    using var doc = JsonDocument.Parse(json);
                    // A response without "results" throws here, and the catch returns an empty
                    // list.
                    var results = doc.RootElement.GetProperty("results")
                        .EnumerateArray()
                        .Select(game =>
                        {
                            var g = new RawgGameBasic();

                            g.Id = game.GetProperty("id").ToString();
                            g.Name = game.GetProperty("name").GetString() ?? "";
                            g.Slug = game.GetProperty("slug").GetString() ?? "";
                            // TryGetProperty checks only that the property is present: an absent
                            // one gives "", while one that is present but null gives null.
                            g.BackgroundImage = game.TryGetProperty("background_image", out var bg)
                                ? bg.GetString()
                                : "";
                            g.Released = game.TryGetProperty("released", out var rel) ? rel.GetString() : "";
                            // A rating that is present but not numeric throws, and the catch below
                            // then returns an empty list for the whole search.
                            g.Rating = game.TryGetProperty("rating", out var rate) ? rate.GetDouble() : 0;

                            return g;
                        })
                        .ToList();

                    return results;
                }
                catch
                {
                    // Network errors, timeouts and malformed JSON all end up as an empty list.
                    return new List<RawgGameBasic>();
                }
            }


            // --- DETALLES COMPLETOS ---
            public static async Task<RawgGameDetails?> GetGameDetailsAsync(string slug)
            {
                try
                {
                    string url = $"https://api.rawg.io/api/games/{slug}?key={RAWG_KEY}&lang=es";
                    string json = await http.GetStringAsync(url);

                    using var doc = JsonDocument.Parse(json);
                    var root = doc.RootElement;

                    var result = new RawgGameDetails();

                    // id and name are required: if either is missing, this throws and the method
                    // returns null.
                    result.Id = root.GetProperty("id").ToString();
                    result.Name = root.GetProperty("name").GetString() ?? "";
                    result.Description = root.TryGetProperty("description_raw", out var desc)
                        ? desc.GetString() ?? ""
                        : "";

                    result.BackgroundImage = root.TryGetProperty("background_image", out var bg) ? bg.GetString() : "";
                    result.BackgroundImageAdditional = root.TryGetProperty("background_image_additional", out var bg2)
                        ? bg2.GetString()
                        : "";

                    result.Released = root.TryGetProperty("released", out var rel) ? rel.GetString() : "";
                    result.Rating = root.TryGetProperty("rating", out var rate) ? rate.GetDouble() : 0;

                    // --- SCREENSHOTS ---
                    try
                    {
                        // A separate request sent without lang. Any failure here is swallowed, and
                        // Screenshots stays the empty list.
                        string ssUrl =
                            $"https://api.rawg.io/api/games/" + slug + "/screenshots?key=" + RAWG_KEY;
                        string ssJson = await http.GetStringAsync(ssUrl);

                        using var ssDoc = JsonDocument.Parse(ssJson);
                        // An entry without "image" throws and drops all screenshots, while a null
                        // image becomes "" and is filtered out.
                        var shots = ssDoc.RootElement.GetProperty("results")
                            .EnumerateArray()
                            .Select(x => x.GetProperty("image").GetString() ?? "")
                            .Where(x => !string.IsNullOrEmpty(x))
                            .ToList();

                        result.Screenshots = shots;
                    }
                    catch
                    {
                    }

                    // --- TRAILERS ---
                    try
                    {
                        // A failure here is swallowed too, leaving Trailer empty.
                        string moviesUrl =
                            $"https://api.rawg.io/api/games/" + slug +
                            "/movies?key=" + RAWG_KEY;
                        string moviesJson = await http.GetStringAsync(moviesUrl);

                        using var moviesDoc = JsonDocument.Parse(moviesJson);
                        // On an empty array, FirstOrDefault returns default(JsonElement), whose
                        // ValueKind is Undefined; the check below tests for this.
                        var first = moviesDoc.RootElement.GetProperty("results")
                            .EnumerateArray()
                            .FirstOrDefault();

                        if (first.ValueKind != JsonValueKind.Undefined &&
                            first.TryGetProperty("data", out var data) &&
                            data.TryGetProperty("480", out var vid))
                        {
                            result.Trailer = vid.GetString() ?? "";
                        }
                    }
                    catch
                    {
                    }

                    // Reached whenever the main request parsed, whatever happened with the two
                    // extra requests.
                    return result;
                }
                catch
                {
                    // Any failure of the main request or of its required fields yields null.
                    return null;
                }
            }
        }
    }
