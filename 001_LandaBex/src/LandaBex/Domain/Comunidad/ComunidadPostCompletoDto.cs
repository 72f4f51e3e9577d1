/*
 * One post in full detail: type, text, shared link preview fields, comment and pin flags, the
 * author object and its comments.
 */
using System;
using System.Collections.Generic;

namespace LandaBex.Domain.Comunidad
{
    public class ComunidadPostCompletoDto
    {
        public long Id { get; set; }
        public string Tipo { get; set; }
        public string Titulo { get; set; }
        public string Contenido { get; set; }

        public string LinkUrl { get; set; }
        public string LinkTitulo { get; set; }
        public string LinkDescripcion { get; set; }
        public string LinkImagenUrl { get; set; }

        public bool PermiteComentarios { get; set; }
        public bool Fijado { get; set; }

        public DateTime CreadoEn { get; set; }
        public ComunidadAutorDto Autor { get; set; }

        /// <summary>
        /// Starts as an empty list, so enumerating it works when no comments are filled in; an
        /// explicit JSON null still replaces it with null.
        /// </summary>
        public List<ComunidadComentarioDto> Comentarios { get; set; } = new();
    }
}
