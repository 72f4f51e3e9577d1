/*
 * Holds one search result as a numeric app id and a name that defaults to empty.
 */
using System.Net.Http;
using System.Text.Json;
using System.Web;


namespace Inutil_Launcher.helpers
{
    public sealed class SteamSearchResult
    {
        public int AppId { get; set; }
        public string Name { get; set; } = string.Empty;
    }

}
