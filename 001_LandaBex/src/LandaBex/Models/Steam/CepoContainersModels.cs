/*
 * Models Steam app data. The raw response is nested as Applist then Apps, holding id-and-name
 * records. SteamAppInfo is a flat id-and-name record, and SteamAppComboItem adds a display label
 * for pick lists.
 */
namespace LandaBex.Models.Steam
{
    public sealed class SteamAppComboItem
    {
        public int AppId { get; set; }
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// For example, Name "Portal" with AppId 400 displays as "Portal (400)".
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
