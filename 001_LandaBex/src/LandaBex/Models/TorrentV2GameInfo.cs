/*
 * Holds cached game details keyed by CacheKey, with a CachedAt timestamp. It keeps the raw values,
 * such as an IGDB id, summaries, ratings, lists of names, release date, images and a video id.
 * Computed text properties turn those raw values into display strings and use placeholders when
 * data is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LandaBex.Models
{
    public class TorrentV2GameInfo
    {
        public string CacheKey { get; set; } = "";

        public int IgdbId { get; set; }

        public string Title { get; set; } = "";

        /// <summary>
        /// Prefers Storyline over Summary. If both are blank or whitespace, it returns a fixed
        /// Spanish fallback.
        /// </summary>
        public string Description
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Storyline))
                    return Storyline;

                if (!string.IsNullOrWhiteSpace(Summary))
                    return Summary;

                return "Sin descripcion disponible.";
            }
        }

        public string Summary { get; set; } = "";

        public string Storyline { get; set; } = "";

        public double? Rating { get; set; }

        public int? RatingCount { get; set; }

        public double? CriticRating { get; set; }

        public int? CriticRatingCount { get; set; }

        public List<string> Genres { get; set; } = new();

        public List<string> Platforms { get; set; } = new();

        public List<string> Developers { get; set; } = new();

        public List<string> Publishers { get; set; } = new();

        /// <summary>
        /// Each list is joined with ", " or shown as "-" when empty. For example, Genres ["RPG",
        /// "Action"] gives "RPG, Action".
        /// </summary>
        public string GenresText => Genres.Count == 0 ? "-" : string.Join(", ", Genres);

        public string PlatformsText => Platforms.Count == 0 ? "-" : string.Join(", ", Platforms);

        public string DevelopersText => Developers.Count == 0 ? "-" : string.Join(", ", Developers);

        public string PublishersText => Publishers.Count == 0 ? "-" : string.Join(", ", Publishers);

        public DateTime? ReleaseDate { get; set; }

        /// <summary>
        /// Missing dates show "-". In a .NET custom format, "/" is replaced by the current
        /// culture's date separator.
        /// </summary>
        public string ReleaseDateText => ReleaseDate?.ToString("dd/MM/yyyy") ?? "-";

        public string TextLanguage { get; set; } = "";

        /// <summary>
        /// The rating is divided by 10 and shown with one decimal place. For example, 85.3 gives
        /// "8.5". The decimal separator follows the current culture.
        /// </summary>
        public string UserRatingText => Rating.HasValue ? (Rating.Value / 10.0).ToString("0.0") : "-";

        public string CriticRatingText => CriticRating.HasValue ? (CriticRating.Value / 10.0).ToString("0.0") : "-";

        /// <summary>
        /// Only a null count gives "Sin votos". A count of 0 still reads "0 user ratings".
        /// </summary>
        public string RatingCountText => RatingCount.HasValue ? $"{RatingCount.Value} user ratings" : "Sin votos";

        public string CriticRatingCountText => CriticRatingCount.HasValue ? $"{CriticRatingCount.Value} critic ratings" : "Sin critica";

        public string CoverImage { get; set; } = "";

        public string HeroImage { get; set; } = "";

        public List<string> Screenshots { get; set; } = new();

        public string YoutubeVideoId { get; set; } = "";

        public string YoutubeTitle { get; set; } = "";

        /// <summary>
        /// The video id is escaped with Uri.EscapeDataString before it is appended to the player
        /// URL. A blank id gives an empty string.
        /// </summary>
        public string YoutubeEmbedUrl => string.IsNullOrWhiteSpace(YoutubeVideoId)
            ? ""
            : "https://portal.example/ytb/ytplayer.html?id=" + Uri.EscapeDataString(YoutubeVideoId);

        public DateTime CachedAt { get; set; }
    }

}
