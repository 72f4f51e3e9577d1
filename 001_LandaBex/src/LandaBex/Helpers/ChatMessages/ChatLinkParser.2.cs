/*
 * Turns message text into link items for a new chat message. `Extract` finds every http or https
 * run in the text and emits one item per match with type 1 and a sequential position. A private
 * helper pulls a video id out of youtu.be, youtube.com watch and shorts URLs. It never throws and
 * returns false when the URL does not parse.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace LandaBex.Helpers.ChatMessages
{
    public static class ChatLinkParser
    {
        /// <summary>
        /// A match runs from the scheme up to the next whitespace, so everything up to a space or
        /// line break, including trailing punctuation, becomes part of the URL.
        /// </summary>
        private static readonly Regex UrlRegex =
            new(@"(https?:\/\/[^\s]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static List<CreateChatMessageItemRequest> Extract(string content)
        {
            var items = new List<CreateChatMessageItemRequest>();

            if (string.IsNullOrWhiteSpace(content))
                return items;

            var matches = UrlRegex.Matches(content);
            int pos = 0;

            foreach (Match m in matches)
            {
                items.Add(new CreateChatMessageItemRequest
                {
                    ItemType = 1, // LINK
                    Position = pos++,
                    Url = m.Value
                });
            }

            return items;
        }

        private static bool TryGetYoutubeId(string url, out string id)
        {
            id = "";
            try
            {
                var uri = new Uri(url);

                if (uri.Host.Contains("youtu.be"))
                {
                    id = uri.AbsolutePath.Trim('/').Split('/')[0];
                    return !string.IsNullOrWhiteSpace(id);
                }

                if (uri.Host.Contains("youtube.com"))
                {
                    var query = HttpUtility.ParseQueryString(uri.Query);
                    var v = query.Get("v");
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        id = v;
                        return true;
                    }

                    // Reached only when there is no non-empty `v` query value.
                    if (uri.AbsolutePath.StartsWith("/shorts/"))
                    {
                        id = uri.AbsolutePath.Replace("/shorts/", "").Split('/')[0];
                        return !string.IsNullOrWhiteSpace(id);
                    }
                }
            }
            catch { }

            // Invalid URLs throw inside `new Uri` and end up here as false, as do other hosts and
            // paths.
            return false;
        }
    }
}
