/*
 * Fills a post's link preview fields (URL, title, description, image) from the first http or https
 * URL in its text. `RellenarLinkEnPostAsync` picks a strategy: a fixed local preview for
 * Instagram, then the public noembed.com oEmbed service, and if that fails, direct HTML download
 * and Open Graph tag scraping. The preview fields are cleared when no usable URL exists or the
 * generic scrape fails. The call is skipped when the same URL is already stored in `LinkUrl`. All
 * network calls share one static Windows.Web.Http client.
 */
using HtmlAgilityPack;
using LandaBex.Helpers.ChatMessages;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.Web.Http;
using System.Text.Json;

namespace LandaBex.Helpers.Comunidad
{
    public static class LinkPreviewHelper
    {
        /// <summary>
        /// One client for the whole process, shared by the noembed and HTML requests.
        /// </summary>
        private static readonly Windows.Web.Http.HttpClient _http = new();
        /// <summary>
        /// Same pattern as the chat parser without capture group: a URL ends at the first
        /// whitespace.
        /// </summary>
        private static readonly Regex UrlRegex = new Regex(@"https?:\/\/[^\s]+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Only the first match is returned; any later URLs in the text are ignored.
        /// </summary>
        public static string ExtraerUrl(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;

            var match = UrlRegex.Match(texto);
            return match.Success ? match.Value : null;
        }

        /// <summary>
        /// Strategy order matters: Instagram is handled before noembed, and the generic scrape runs
        /// only when noembed returns false.
        /// </summary>
        public static async Task RellenarLinkEnPostAsync(PostViewModel post)
        {
            if (string.IsNullOrWhiteSpace(post.Contenido))
            {
                LimpiarLink(post);
                return;
            }

            var url = ExtraerUrl(post.Contenido);
            if (url is null)
            {
                LimpiarLink(post);
                return;
            }

            // Ya preview cargado
            if (string.Equals(post.LinkUrl, url, StringComparison.OrdinalIgnoreCase))
                return;

            // The regex can match text that `Uri` rejects; such posts lose any previous preview.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                LimpiarLink(post);
                return;
            }

            var host = uri.Host.ToLowerInvariant();

            // Instagram → chapucero
            if (host.Contains("instagram.com"))
            {
                // No network request is made for Instagram; the preview is built from the URL
                // alone.
                await RellenarPreviewInstagramAsync(post, url);
                return;
            }

            // False covers both an "error" reply and any exception, including a missing title.
            bool ok = await RellenarPreviewNoEmbedAsync(post, url);
            if (ok) return;

            await RellenarPreviewGenericoAsync(post, url);
        }

        private static void LimpiarLink(PostViewModel post)
        {
            post.LinkUrl = null;
            post.LinkTitulo = null;
            post.LinkDescripcion = null;
            post.LinkImagenUrl = null;
        }

        // -------------------------------
        // Método genérico (OG tags)
        // -------------------------------
        private static async Task RellenarPreviewGenericoAsync(PostViewModel post, string url)
        {
            try
            {
                // Downloads the whole page as a string; a network or HTTP failure throws and lands
                // in the catch.
                var html = await _http.GetStringAsync(new Uri(url));
                var doc = new HtmlDocument();
                doc.LoadHtml(html);

                post.LinkUrl = url;

                // Prefers the og:title meta content and falls back to the raw `<title>` text.
                post.LinkTitulo =
                    GetOg("og:title") ??
                    doc.DocumentNode.SelectSingleNode("//title")?.InnerText;

                // Both lookups use the `property` attribute; the fallback reads a meta element
                // whose property is "description".
                post.LinkDescripcion =
                    GetOg("og:description") ??
                    GetOg("description");

                // Null when the page has no og:image; earlier fields stay set in that case.
                post.LinkImagenUrl = GetOg("og:image");

                // Declared after its uses, which C# allows for local functions; it returns the
                // first matching meta element's `content` or null.
                string GetOg(string prop) =>
                    doc.DocumentNode
                        .SelectSingleNode($"//meta[@property='{prop}']")
                        ?.GetAttributeValue("content", null);
            }
            catch
            {
                // Any failure, including malformed HTML handling, wipes all four fields, so a
                // stale preview from a previous URL does not remain.
                LimpiarLink(post);
            }
        }

        // -------------------------------
        // Instagram fake
        // -------------------------------
        private static Task RellenarPreviewInstagramAsync(PostViewModel post, string url)
        {
            post.LinkUrl = url;

            // Checked in this order, so ".../reel/..." is titled "Instagram Reel" even if the path
            // also contains "/p/".
            if (url.Contains("/reel/")) post.LinkTitulo = "Instagram Reel";
            else if (url.Contains("/p/")) post.LinkTitulo = "Instagram Post";
            else if (url.Contains("/stories/")) post.LinkTitulo = "Instagram Story";
            else post.LinkTitulo = "Instagram";

            post.LinkDescripcion = "Ver contenido en Instagram";
            post.LinkImagenUrl = "https://cdn-icons-png.flaticon.com/256/1409/1409946.png";

            // Synchronous work wrapped in a completed task so it fits the async call site.
            return Task.CompletedTask;
        }

        // -------------------------------
        // NoEmbed (YouTube, Twitter, Reddit, TikTok…)
        // -------------------------------
        private static async Task<bool> RellenarPreviewNoEmbedAsync(PostViewModel post, string url)
        {
            try
            {
                // The post URL is escaped as a query value, so its own `?`, `&` and `=` do not
                // break the request.
                var endpoint = "https://noembed.com/embed?url=" + Uri.EscapeDataString(url);
                var json = await _http.GetStringAsync(new Uri(endpoint));

                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                // noembed reports unsupported or unknown URLs through an "error" property, which
                // sends control to the generic scrape.
                if (root.TryGetProperty("error", out _))
                    return false;

                post.LinkUrl = url;
                // `GetProperty` throws if "title" or "author_name" is missing; the catch turns
                // that into false. `LinkUrl` may already be set by then.
                post.LinkTitulo = root.GetProperty("title").GetString();
                post.LinkDescripcion = root.GetProperty("author_name").GetString();
                // The thumbnail is optional; without it the preview has no image.
                post.LinkImagenUrl = root.TryGetProperty("thumbnail_url", out var th)
                    ? th.GetString()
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
