/*
 * Flat post for a feed. The author is referenced only by AutorId, and there is no comment list; it
 * has the shared link with its preview fields, the pin and comment flags, and the creation time.
 */
using System;

namespace LandaBex.Domain.Comunidad
{
    public class ComunidadPostFeedDto
    {
        public long Id { get; set; }
        public long AutorId { get; set; }
        public string Tipo { get; set; }
        public string Titulo { get; set; }
        public string Contenido { get; set; }

        // Link general compartido del post
        public string LinkUrl { get; set; }
        public string LinkTitulo { get; set; }
        public string LinkDescripcion { get; set; }
        public string LinkImagenUrl { get; set; }

        public bool PermiteComentarios { get; set; }
        public bool Fijado { get; set; }
        public DateTime CreadoEn { get; set; }
    }
}
