/*
 * One search hit from an external catalog, with display text derived from two fields.
 */
namespace LandaBex.Models.ExternalCatalog
{
    /// <summary>
    /// Un resultado de búsqueda de un catálogo externo (archive.org).
    /// </summary>
    public class ExternalGameSearchResultDto
    {
        public string ExternalId { get; set; } = "";
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string MediaType { get; set; } = "";
        public string Collection { get; set; } = "";
        public string Year { get; set; } = "";
        public string ThumbnailUrl { get; set; } = "";
        public string ExternalUrl { get; set; } = "";
        public string TorrentUrl { get; set; } = "";
        /// <summary>
        /// True only when TorrentUrl has non-whitespace text; an empty default means nothing to
        /// download.
        /// </summary>
        public bool CanDownload => !string.IsNullOrWhiteSpace(TorrentUrl);
        public bool IsSafeCandidate { get; set; }
        /// <summary>
        /// The label comes entirely from IsSafeCandidate, which whoever builds the result sets.
        /// </summary>
        public string SafeCandidateText => IsSafeCandidate ? "Licencia libre" : "Revisar derechos";
    }
}
