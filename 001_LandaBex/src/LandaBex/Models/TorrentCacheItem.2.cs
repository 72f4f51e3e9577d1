/*
 * Cached torrent details: title, Spanish description, screenshots, background image and cache
 * time. FromApi is skipped by Newtonsoft serialization, so it reads false after deserializing.
 */
using System;

namespace LandaBex.Models
{
    public class TorrentCacheItem
    {
        public string Id { get; set; } = "";
        public string Titulo { get; set; } = "";
        public string DescripcionEs { get; set; } = "";
        public List<string> Screenshots { get; set; } = new();
        public string? BackgroundImage { get; set; }
        public DateTime CachedAt { get; set; }

        // Indica si realmente vino del API o del caché local
        [Newtonsoft.Json.JsonIgnore]
        public bool FromApi { get; set; } = false;  
    }
}
