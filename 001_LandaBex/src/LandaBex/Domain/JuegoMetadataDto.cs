/*
 * Game metadata with a Spanish title and description, a fallback background image and a list of
 * screenshots, plus a timestamp for cache control.
 */
using System;
using System.Collections.Generic;

namespace LandaBex.Domain
{
    public class JuegoMetadataDto
    {
        /// <summary>
        /// Nullable, so metadata can exist without an id.
        /// </summary>
        public long? Id { get; set; }

        // Título SIEMPRE en Castellano
        public string Titulo { get; set; }

        // Descripción SIEMPRE en Castellano
        public string DescripcionEs { get; set; }

        // Imagen principal (fallback UI)
        public string BackgroundImage { get; set; }

        // Screenshots (0..N)
        public List<JuegoScreenshotDto> Screenshots { get; set; } = new();

        // Control de caché
        public DateTime? CachedAt { get; set; }
    }

    public class JuegoScreenshotDto
    {
        public string ImageUrl { get; set; }
        public int Orden { get; set; }
    }
}
