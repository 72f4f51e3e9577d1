/*
 * Immutable record of one free-game offer: title, texts, image, store link, offer window, final
 * price and an upcoming flag.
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
        public bool esProximamente { get; init; } = false;

        /// <summary>
        /// Null when StartDate is null; otherwise converts to local time and prints the day, the
        /// full Spanish month name and a 24-hour time.
        /// </summary>
        public string? StartDateFormatted =>
            StartDate?.ToLocalTime().ToString("dd MMMM 'a las' HH:mm", new CultureInfo("es-ES"));
        public decimal PrecioFinal { get; init; }
    }
}
