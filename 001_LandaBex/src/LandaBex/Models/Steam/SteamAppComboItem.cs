/*
 * Models a Steam app list response nested as Applist then Apps, plus flat id-and-name shapes, one
 * with a display label for combo boxes.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LandaBex.Models.Steam
{
    public sealed class SteamAppComboItem
    {
        public int AppId { get; set; }
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// A name "Foo" with id 10 shows as "Foo (10)".
        /// </summary>
        public string Display => $"{Name} ({AppId})";
    }

    public sealed class SteamAppInfo
    {
        public int AppId { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    public sealed class SteamAppListResponse
    {
        public SteamAppList Applist { get; set; } = new();
    }

    public sealed class SteamAppList
    {
        public List<SteamAppRaw> Apps { get; set; } = new();
    }

    public sealed class SteamAppRaw
    {
        public int AppId { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
