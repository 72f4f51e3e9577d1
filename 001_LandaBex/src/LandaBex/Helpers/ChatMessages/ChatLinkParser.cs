/*
 * Turns message text into one link item per URL found, in the order the URLs appear, for a new
 * chat message.
 */
using System.Text.RegularExpressions;
using System.Web;

namespace LandaBex.Helpers.ChatMessages;

public static class ChatLinkParser
{
    /// <summary>
    /// A URL runs from the scheme to the next whitespace character; Compiled suits a pattern that
    /// runs on every message.
    /// </summary>
    private static readonly Regex UrlRegex = new(
        @"(https?:\/\/[^\s]+)",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public static List<CreateChatMessageItemRequest> Extract(string content)
    {
        var items = new List<CreateChatMessageItemRequest>();

        // Null or blank content returns an empty list, never null.
        if (string.IsNullOrWhiteSpace(content))
            return items;

        var matches = UrlRegex.Matches(content);
        var pos = 0;

        foreach (Match m in matches)
        {
            items.Add(new CreateChatMessageItemRequest
            {
                ItemType = 1, // link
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
            var u = new Uri(url);

            if (u.Host.Contains("youtu.be"))
            {
                id = u.AbsolutePath.Trim('/').Split('/')[0];
                return !string.IsNullOrWhiteSpace(id);
            }

            if (u.Host.Contains("youtube.com"))
            {
                var query = HttpUtility.ParseQueryString(u.Query);
                var v = query.Get("v");
                if (!string.IsNullOrWhiteSpace(v))
                {
                    id = v;
                    return true;
                }

                if (u.AbsolutePath.StartsWith("/shorts/"))
                {
                    id = u.AbsolutePath.Replace("/shorts/", "").Split('/')[0];
                    return !string.IsNullOrWhiteSpace(id);
                }
            }
        }
        catch { }

        return false;
    }
}
