/*
 * Gathers game info from public web sources and returns only strings, never exceptions. Buscar
 * first asks the RAWG API for a Spanish description, then asks the YouTube Data API for a video
 * that passes a status check. The public Bing and YouTube scraping methods need no API key: each
 * pulls watch links or video ids out of the raw HTML with a regex. Each of those picks the first
 * link whose surrounding text names the game and a trailer keyword, else the first link found.
 * Every method catches all exceptions and returns a fixed fallback value.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Web;
namespace LandaBex.Helpers
{
    public static class GameInfoHelper
    {
        private const string YOUTUBE_KEY = "YOUR_YOUTUBE_API_KEY";
        private const string RAWG_KEY = "YOUR_RAWG_API_KEY"; // Reemplaza con tu key si tienes
        /// <summary>
        /// Shared by the RAWG and Data API calls; the scraping methods create and dispose their own
        /// client instead.
        /// </summary>
        private static readonly HttpClient http = new();

        /// <summary>
        /// Busca descripción y gameplay de YouTube para un juego.
        /// </summary>
        public static async Task<GameInfoResult> Buscar(string nombreJuego)
        {
            // The two lookups run one after the other. Both helpers swallow their own errors, so
            // the result always has a Descripcion, which may be a Spanish status message, and a
            // GameplayUrl, which may be empty.
            var result = new GameInfoResult();

            // 1. RAWG para la descripción
            result.Descripcion = await ObtenerDescripcionRAWG(nombreJuego);

            // 2. YouTube para gameplay
            result.GameplayUrl = await ObtenerGameplayYoutubeEmbeddable(nombreJuego);

            return result;
        }
        
        // RAWG - Descripción
        private static async Task<string> ObtenerDescripcionRAWG(string nombreJuego)
        {
            try
            {
                // page_size=1 asks only for the best search hit, whose slug is then used to
                // request the full record.
                string url = $"https://api.rawg.io/api/games?search={Uri.EscapeDataString(nombreJuego)}&page_size=1&lang=es&key={RAWG_KEY}";
                var json = await http.GetStringAsync(url);
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                var results = root.GetProperty("results");
                var game = results.EnumerateArray().FirstOrDefault();
                // FirstOrDefault on an empty JsonElement array yields default(JsonElement), whose
                // ValueKind is Undefined, so this is the no-results check.
                if (game.ValueKind == JsonValueKind.Undefined)
                    return "No se encontró información del juego.";

                // Obtener el slug del juego y pedir detalles completos
                if (game.TryGetProperty("slug", out var slugProp))
                {
                    string slug = slugProp.GetString();
                    string urlGame = $"https://api.rawg.io/api/games/{slug}?lang=es&key={RAWG_KEY}";
                    string jsonGame = await http.GetStringAsync(urlGame);
                    using var doc2 = JsonDocument.Parse(jsonGame);
                    // The text is read before doc2 is disposed at the end of the if block, so root
                    // is never used after its document is gone.
                    root = doc2.RootElement;
                    // Usar description_raw o description
                    if (root.TryGetProperty("description_raw", out var desc))
                    {
                        string texto = desc.GetString();
                        // Caps the text for display: a 1000-character description becomes its
                        // first 400 characters plus "...", 403 in all.
                        if (texto.Length > 400) texto = texto.Substring(0, 400) + "...";
                        return texto;
                    }
                }
                // Reached when the hit has no slug or the detail record lacks description_raw.
                return "Descripción no disponible.";
            }
            catch
            {
                // Any HTTP, parse or missing-property error lands here as a fixed Spanish message.
                return "Error obteniendo descripción.";
            }
        }

        // YouTube - primer resultado de gameplay
        private static async Task<string> ObtenerGameplayYoutube(string nombreJuego)
        {
            try
            {
                string query = nombreJuego + " gameplay español";
                string url = $"https://www.googleapis.com/youtube/v3/search?part=snippet&type=video&maxResults=1&q={Uri.EscapeDataString(query)}&key={YOUTUBE_KEY}";
                var json = await http.GetStringAsync(url);
                using var doc = JsonDocument.Parse(json);
                var items = doc.RootElement.GetProperty("items");
                var item = items.EnumerateArray().FirstOrDefault();
                if (item.ValueKind == JsonValueKind.Undefined)
                    return "";

                // Search results of type=video carry the id under id.videoId; a missing property
                // throws and yields "".
                string videoId = item.GetProperty("id").GetProperty("videoId").GetString();
                return "https://www.youtube.com/watch?v=" + videoId;
            }
            catch
            {
                return "";
            }
        }

        // YouTube - primer video público, insertable y sin restricción de edad
        private static async Task<string> ObtenerGameplayYoutubeEmbeddable(string nombreJuego)
        {
            try
            {
                string query = nombreJuego + " gameplay trailer";
                string searchUrl = $"https://www.googleapis.com/youtube/v3/search" +
                                   $"?part=snippet&type=video&maxResults=10&q={Uri.EscapeDataString(query)}&key={YOUTUBE_KEY}";
                string searchJson = await http.GetStringAsync(searchUrl);
                using var searchDoc = JsonDocument.Parse(searchJson);
                // Up to ten candidates are checked in the API's ranking order, and the first that
                // passes wins.
                var items = searchDoc.RootElement.GetProperty("items").EnumerateArray();

                foreach (var item in items)
                {
                    // Entries without id.videoId are skipped rather than failing the whole search.
                    if (!item.TryGetProperty("id", out var idObj)) continue;
                    if (!idObj.TryGetProperty("videoId", out var vidProp)) continue;

                    string videoId = vidProp.GetString();
                    if (string.IsNullOrWhiteSpace(videoId)) continue;

                    // Comprobar estado del video
                    string checkUrl = $"https://www.googleapis.com/youtube/v3/videos" +
                                      $"?part=status&id={videoId}&key={YOUTUBE_KEY}";
                    // Each candidate costs a second request to the videos endpoint, so a full miss
                    // means eleven calls.
                    string checkJson = await http.GetStringAsync(checkUrl);
                    using var checkDoc = JsonDocument.Parse(checkJson);
                    var status = checkDoc.RootElement.GetProperty("items")[0].GetProperty("status");

                    bool embeddable = status.GetProperty("embeddable").GetBoolean();
                    string privacy = status.GetProperty("privacyStatus").GetString();
                    // Only an explicit ytRating of "ytAgeRestricted" marks a video as restricted;
                    // a missing contentRating or ytRating counts as unrestricted.
                    bool ageRestricted =
                        status.TryGetProperty("contentRating", out var rating) &&
                        rating.TryGetProperty("ytRating", out var yt) &&
                        yt.GetString() == "ytAgeRestricted";

                    // A video must be embeddable, public and unrestricted at once; otherwise the
                    // loop moves on to the next candidate.
                    if (embeddable && privacy == "public" && !ageRestricted)
                        return "https://www.youtube.com/watch?v=" + videoId;
                }

                // Empty string, not null, when no candidate qualifies, matching the catch path.
                return "";
            }
            catch
            {
                return "";
            }
        }
        
        /// <summary>
        /// Returns the first YouTube watch URL found in the Bing video results page, or null when
        /// none is found or the request fails.
        /// </summary>
        public static async Task<string> BuscarVideoAsync(string titulo)
        {
            try
            {
                string query = Uri.EscapeDataString(titulo + " Game gameplay");
                string url = $"https://www.bing.com/videos/search?q={query}&form=HDRSC2";

                using var http = new HttpClient();
                string html = await http.GetStringAsync(url);

                // The character class stops the match at the first character outside an id, such
                // as & or a quote, so trailing query parameters are dropped.
                var match = Regex.Match(html, @"https:\/\/www\.youtube\.com\/watch\?v=[A-Za-z0-9_\-]+");

                if (match.Success)
                {
                    return match.Value;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
        // ================= VIDEO REAL (SIN API KEY) =================

        public static async Task<string> BuscarVideoJuegoAsync(string tituloJuego)
        {
            try
            {
                string query = Uri.EscapeDataString(tituloJuego + " official trailer gameplay");
                string url = $"https://www.bing.com/videos/search?q={query}&form=HDRSC2";

                using var http = new HttpClient();
                string html = await http.GetStringAsync(url);

                // 🔥 capturar videos
                var matches = Regex.Matches(html, @"https:\/\/www\.youtube\.com\/watch\?v=[A-Za-z0-9_\-]+");

                if (matches.Count == 0)
                    return null;

                // Lowercased once here because the context window is lowercased too, so matching
                // ignores case.
                string tituloLower = tituloJuego.ToLower();

                // 🔥 palabras típicas de trailer oficial
                string[] palabrasValidas = {
            "trailer", "gameplay", "launch", "official", "reveal", "ps5", "xbox", "pc", "nintendo"
        };

                foreach (Match m in matches)
                {
                    string urlVideo = m.Value;

                    // IndexOf finds the first occurrence, so a URL that repeats in the page is
                    // always judged by the text around its first appearance.
                    int index = html.IndexOf(urlVideo);
                    if (index < 0) continue;

                    // Takes up to 150 characters before the URL and 300 from that start. With
                    // index 1000 in a 5000-character page this reads characters 850 to 1149; with
                    // index 100 the start clamps to 0 and it reads 0 to 299.
                    string contexto = html.Substring(Math.Max(0, index - 150), Math.Min(300, html.Length - index)).ToLower();

                    // 🔥 FILTRO REAL
                    bool contieneTitulo =
                        contexto.Contains(tituloLower) ||
                        Similar(contexto, tituloLower) > 0.6;

                    // Any one keyword is enough, and plain substring checks mean "pc" also matches
                    // inside longer words.
                    bool contieneKey =
                        palabrasValidas.Any(p => contexto.Contains(p));

                    // 🚨 SOLO devolver si ES TRAILER REAL
                    if (contieneTitulo && contieneKey)
                        return urlVideo;
                }

                // No link passed both checks, so the page's first link is returned unfiltered.
                return matches[0].Value; // fallback
            }
            catch
            {
                return null;
            }
        }

        public static async Task<string> BuscarVideoYoutubeShortAsync(string titulo)
        {
            try
            {
                string query = Uri.EscapeDataString(titulo + " official trailer gameplay");
                string url = $"https://www.youtube.com/results?search_query={query}";

                using var http = new HttpClient();
                http.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");

                string html = await http.GetStringAsync(url);

                // The pattern matches the literal text "videoId":"…" and lazily captures up to the
                // next quote, so it collects every video id anywhere in the page's embedded JSON.
                var matches = Regex.Matches(html, "\\\"videoId\\\":\\\"(.*?)\\\"");

                if (matches.Count == 0)
                    return null;

                // Distinct keeps the first occurrence of each id in page order, so the fallback
                // below is still the page's first video.
                var ids = matches.Select(m => m.Groups[1].Value).Distinct().ToList();

                // 🔥 FILTRO: solo los que tengan contexto de trailer/gameplay
                string[] clavesBuenas = { "trailer", "gameplay", "official", "launch", "reveal" };

                foreach (var id in ids)
                {
                    int index = html.IndexOf(id);
                    if (index < 0) continue;

                    // The window runs from 180 characters before the id's first occurrence, up to
                    // 350 characters long, clamped at both ends of the page.
                    string contexto = html.Substring(Math.Max(0, index - 180), Math.Min(350, html.Length - index));
                    string ctxLower = contexto.ToLower();

                    string tituloLower = titulo.ToLower();

                    bool contieneTitulo = ctxLower.Contains(tituloLower);
                    bool contieneClave = clavesBuenas.Any(c => ctxLower.Contains(c));

                    if (contieneTitulo && contieneClave)
                    {
                        return "https://www.youtube.com/watch?v=" + id;
                    }
                }

                // fallback (primero)
                return "https://www.youtube.com/watch?v=" + ids[0];
            }
            catch
            {
                return null;
            }
        }
        
        public static async Task<string> BuscarVideoYoutubeAsync(string titulo)
        {
            try
            {
                string query = Uri.EscapeDataString(titulo + " official trailer gameplay");
                string url = $"https://www.youtube.com/results?search_query={query}";

                using var http = new HttpClient();

                // 👇 IMPORTANTE para que YouTube no bloquee
                http.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0");

                string html = await http.GetStringAsync(url);

                // Singleline lets .*? span line breaks; each match takes the first videoId after a
                // "videoRenderer" key, so only ids found after that key are collected.
                var matches = Regex.Matches(html, "\"videoRenderer\":{.*?\"videoId\":\"(.*?)\"", RegexOptions.Singleline);

                if (matches.Count == 0)
                    return null;

                // 🔥 quitar duplicados
                var ids = matches.Select(m => m.Groups[1].Value).Distinct().ToList();

                // 🔥 FILTRO: priorizar trailers
                string[] clavesBuenas =
                {
                    "trailer", "gameplay", "official", "launch", "reveal"
                };

                // Same selection as the Bing variant: title plus keyword in the window wins, else
                // the first id.
                foreach (var id in ids)
                {
                    int index = html.IndexOf(id);
                    if (index < 0) continue;

                    string contexto = html.Substring(Math.Max(0, index - 180), Math.Min(350, html.Length - index));
                    string ctxLower = contexto.ToLower();

                    string tituloLower = titulo.ToLower();

                    // Unlike BuscarVideoJuegoAsync there is no similarity fallback here, so the
                    // exact lowercased title must appear in the window.
                    bool contieneTitulo = ctxLower.Contains(tituloLower);
                    bool contieneClave = clavesBuenas.Any(c => ctxLower.Contains(c));

                    if (contieneTitulo && contieneClave)
                    {
                        return "https://www.youtube.com/watch?v=" + id;
                    }
                }

                // fallback (el primero si no encontró ningún trailer real)
                return "https://www.youtube.com/watch?v=" + ids[0];
            }
            catch
            {
                return null;
            }
        }
        // Filtros
        
        private static bool EsShort(string videoId)
        {
            try
            {
                string thumb = $"https://img.youtube.com/vi/{videoId}/maxresdefault.jpg";

                using var http = new HttpClient();
                // maxresdefault is a high-resolution thumbnail; its shape is used to tell vertical
                // videos apart.
                var bytes = http.GetByteArrayAsync(thumb).Result;

                using var ms = new System.IO.MemoryStream(bytes);
                using var img = System.Drawing.Image.FromStream(ms);

                // A portrait thumbnail counts as a Short. Any download or decode failure returns
                // false, so the video is treated as not a Short.
                return img.Height > img.Width; // 🔥 vertical = Short
            }
            catch
            {
                return false;
            }
        }
        // 🔥 similitud simple
        private static double Similar(string a, string b)
        {
            a = a.ToLower();
            b = b.ToLower();

            int match = 0;
            // Measures the longest run of b that appears unbroken in a, as a share of b's length.
            int len = b.Length;
            if (len == 0) return 0;

            for (int i = 0; i < len; i++)
                for (int j = len; j > i + match; j--)
                    if (a.Contains(b.Substring(i, j - i))) { match = j - i; break; }

            return (double)match / len;
        }

        }
    }
