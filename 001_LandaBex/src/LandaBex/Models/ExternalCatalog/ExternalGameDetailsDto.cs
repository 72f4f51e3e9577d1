/*
 * Full record of an external catalog item. Every string defaults to "" and Files to an empty list,
 * so fields absent from a response need no null checks.
 */
using System.Collections.Generic;

namespace LandaBex.Models.ExternalCatalog
{
    /// <summary>
    /// Ficha completa de un elemento de un catálogo externo.
    /// </summary>
    public class ExternalGameDetailsDto
    {
        public string ExternalId { get; set; } = "";
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string Year { get; set; } = "";
        public string LicenseUrl { get; set; } = "";
        public string ExternalUrl { get; set; } = "";
        public string TorrentUrl { get; set; } = "";
        public List<string> Files { get; set; } = new();
    }
}
