/*
 * Immutable description of a free Epic store game, where Title must be set at creation.
 * StartDateFormatted converts StartDate to local time and formats it with Spanish month names,
 * giving null when there is no start date.
 */
using System;
using System.Globalization;

namespace LandaBex.Models
{
    public sealed class EpicFreeGame
    {
        public required string Title { get; init; }
        public string? Description { get; init; }
        public string? ImageUrl { get; init; }
        public DateTimeOffset? StartDate { get; init; }
        public DateTimeOffset? EndDate { get; init; }
        public string? StoreUrl { get; init; }
        public bool esProximamente { get; init; }
        public decimal PrecioFinal { get; init; }

        // Propiedad con formato
        public string? StartDateFormatted => StartDate?
            .ToLocalTime()
            .ToString("dd MMMM 'a las' HH:mm", new CultureInfo("es-ES"));
    }
}
