/*
 * Caches a torrent's title, Spanish description, background image and screenshots together with
 * the time it was cached.
 */
using System;
using System.Collections.Generic;

namespace LandaBex.Models
{
    public class TorrentCacheItem
    {
        public string Id { get; set; } = "";
        public string Titulo { get; set; } = "";
        public string DescripcionEs { get; set; } = "";
        public string BackgroundImage { get; set; }
        public List<string> Screenshots { get; set; } = new();
        public DateTime CachedAt { get; set; }
        /// <summary>
        /// Newtonsoft skips FromApi, so it stays false after loading from the cache;
        /// System.Text.Json does not honour this attribute.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool FromApi { get; set; }
    }
}
