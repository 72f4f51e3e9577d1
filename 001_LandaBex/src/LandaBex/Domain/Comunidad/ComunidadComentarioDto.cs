/*
 * One comment on a post, with the author's id, gamertag and avatar inline; the text fields start
 * as null.
 */
using System;

namespace LandaBex.Domain.Comunidad
{
    public class ComunidadComentarioDto
    {
        public long AutorId { get; set; }
        public string AutorGamertag { get; set; } = null;
        public string AvatarUrl { get; set; } = null;
        public string Contenido { get; set; } = null;
        public DateTime CreadoEn { get; set; }
    }
}
