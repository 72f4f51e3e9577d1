/*
 * Translates text into Spanish through Google's public translate endpoint, letting the source
 * language be detected automatically, and joins the translated pieces from the JSON array it
 * returns. Blank input gives an empty string; a failed request or an unexpected response gives
 * back the original text.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace LandaBex.Helpers
{
    public static class TranslateHelper
    {
        /// <summary>
        /// One client is shared by every call, and a request that runs past 12 seconds throws and
        /// falls back to the original text.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(12)
        };

        public static async Task<string> TranslateToSpanishAsync(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "";

            try
            {
                var url = "https://translate.googleapis.com/translate_a/single?client=gtx&sl=auto&tl=es&dt=t&q=" + Uri.EscapeDataString(text);
                var json = await Http.GetStringAsync(url);

                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Array ||
                    doc.RootElement.GetArrayLength() == 0 ||
                    doc.RootElement[0].ValueKind != JsonValueKind.Array)
                {
                    return text;
                }

                // Each entry of the first array holds one translated segment as its first item, so
                // two input sentences come back as two entries that are joined in order.
                var segments = doc.RootElement[0]
                    .EnumerateArray()
                    .Where(x => x.ValueKind == JsonValueKind.Array && x.GetArrayLength() > 0)
                    .Select(x => x[0].GetString())
                    .Where(x => !string.IsNullOrWhiteSpace(x));

                var translated = string.Concat(segments);
                return string.IsNullOrWhiteSpace(translated) ? text : translated;
            }
            catch
            {
                return text;
            }
        }
    }
}
