/*
 * Fills a post's link preview fields from the first http or https URL in its text. The entry
 * method clears the preview when there is no text or no URL, and does nothing when that URL is
 * already stored. Otherwise it tries three sources in order: a fixed Instagram card, the noembed
 * JSON service, then the page's own Open Graph and title tags. Each source writes the same four
 * post fields, and network or parse failures are swallowed.
 */
using System.Text.RegularExpressions;
using System.Text.Json;
using HtmlAgilityPack;

namespace LandaBex.Helpers.Comunidad
{
    public static class LinkPreviewHelper
    {
        /// <summary>
        /// One shared client from the WinRT HTTP stack serves every request this helper makes.
        /// </summary>
        private static readonly Windows.Web.Http.HttpClient _http = new();
        /// <summary>
        /// A URL runs from the scheme through every non-whitespace character, so it ends at the
        /// first space or line break.
        /// </summary>
        private static readonly Regex UrlRegex =
            new(@"https?:\/\/[^\s]+", RegexOptions.IgnoreCase);

        public static string? ExtraerUrl(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;

            var match = UrlRegex.Match(texto);
            // Only the first match is used; later URLs in the same text get no preview.
            return match.Success ? match.Value : null;
        }

        public static async Task RellenarLinkEnPostAsync(PostViewModel post)
        {
            // 1️⃣ Limpiar si ya no hay contenido
            if (string.IsNullOrWhiteSpace(post.Contenido))
            {
                LimpiarLink(post);
                return;
            }

            // 2️⃣ Extraer URL
            var url = ExtraerUrl(post.Contenido);
            if (url == null)
            {
                LimpiarLink(post);
                return;
            }

            // 3️⃣ Evitar reprocesar la misma URL
            if (string.Equals(post.LinkUrl, url, StringComparison.OrdinalIgnoreCase))
                return;

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                LimpiarLink(post);
                return;
            }

            var host = uri.Host.ToLowerInvariant();

            // 4️⃣ Instagram → preview manual elegante
            if (host.Contains("instagram.com"))
            {
                await RellenarPreviewInstagramAsync(post, url);
                return;
            }

            // 5️⃣ Resto de plataformas → noembed
            var okNoEmbed = await RellenarPreviewNoEmbedAsync(post, url);
            // The noembed step returns false on an error reply, a missing title or author, or any
            // failure; only then is the page itself downloaded.
            if (okNoEmbed)
                return;

            // 6️⃣ Preview genérico OG
            await RellenarPreviewGenericoAsync(post, url);
        }

        // --------------------------------------------------
        // 🔹 Helpers internos (CLARIDAD Y CENTRALIZACIÓN)
        // --------------------------------------------------

        private static void LimpiarLink(PostViewModel post)
        {
            post.LinkUrl = null;
            post.LinkTitulo = null;
            post.LinkDescripcion = null;
            post.LinkImagenUrl = null;
        }

        /// <summary>
        /// Builds the Instagram card without a network call. The title depends on the path, so
        /// ".../reel/abc" gives "Instagram Reel", while the description and image are fixed.
        /// </summary>
        private static Task RellenarPreviewInstagramAsync(
            PostViewModel post,
            string url)
        {
            post.LinkUrl = url;

            if (url.Contains("/reel/"))
                post.LinkTitulo = "Instagram Reel";
            else if (url.Contains("/p/"))
                post.LinkTitulo = "Instagram Post";
            else if (url.Contains("/stories/"))
                post.LinkTitulo = "Instagram Story";
            else
                post.LinkTitulo = "Instagram";

            post.LinkDescripcion = "Ver contenido en Instagram";

            // Logo oficial fiable (no bloqueado)
            post.LinkImagenUrl =
                "https://cdn-icons-png.flaticon.com/256/1409/1409946.png";

            return Task.CompletedTask;
        }

        private static async Task RellenarPreviewGenericoAsync(
            PostViewModel post,
            string url)
        {
            try
            {
                // If the download or parse fails, the catch clears every preview field.
                var html = await _http.GetStringAsync(new Uri(url));
                var doc = new HtmlDocument();
                doc.LoadHtml(html);

                string? GetMeta(string prop) =>
                    doc.DocumentNode
                       .SelectSingleNode($"//meta[@property='{prop}']")
                       ?.GetAttributeValue("content", null);

                post.LinkUrl = url;
                // The title prefers og:title and falls back to the text of the title element; both
                // may be null.
                post.LinkTitulo =
                    GetMeta("og:title") ??
                    doc.DocumentNode.SelectSingleNode("//title")?.InnerText;

                post.LinkDescripcion =
                    GetMeta("og:description") ??
                    GetMeta("description");

                post.LinkImagenUrl = GetMeta("og:image");
            }
            catch
            {
                // silencioso a propósito
                LimpiarLink(post);
            }
        }

        private static async Task<bool> RellenarPreviewNoEmbedAsync(
            PostViewModel post,
            string url)
        {
            try
            {
                // The post URL is escaped so that its own query string stays inside the url
                // parameter.
                var json = await _http.GetStringAsync(
                    new Uri($"https://noembed.com/embed?url={Uri.EscapeDataString(url)}"));

                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                // The service reports unsupported or failed URLs as a JSON object with an error
                // property, which sends the caller on to the generic scrape.
                if (root.TryGetProperty("error", out _))
                    return false;

                post.LinkUrl = url;
                post.LinkTitulo = root.GetProperty("title").GetString();
                post.LinkDescripcion = root.GetProperty("author_name").GetString();
                post.LinkImagenUrl =
                    root.TryGetProperty("thumbnail_url", out var t)
                        ? t.GetString()
                        : null;

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
