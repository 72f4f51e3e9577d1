/*
 * Post shape for list display that holds comments as ComentarioViewModel items in an
 * ObservableCollection, so adding or removing a comment notifies bound views. It also has two
 * derived flags that decide whether the link and its preview are shown.
 */
using LandaBex.Models.Comunidad;
using System;
using System.Collections.ObjectModel;

namespace LandaBex.Domain.Comunidad
{
    public class ComunidadPostListDto
    {
        public long Id { get; set; }
        public string Tipo { get; set; } = null;
        public string Titulo { get; set; }
        public string Contenido { get; set; } = null;
        public ComunidadAutorDto Autor { get; set; } = null;
        public ObservableCollection<ComentarioViewModel> Comentarios { get; set; } = new ObservableCollection<ComentarioViewModel>();

        public string LinkUrl { get; set; } = null;
        public string LinkTitulo { get; set; } = null;
        public string LinkDescripcion { get; set; } = null;
        public string LinkImagenUrl { get; set; } = null;

        public bool PermiteComentarios { get; set; } = false;
        public bool Fijado { get; set; } = false;

        public DateTime CreadoEn { get; set; }

        // Helpers UI
        public bool TieneLink => !string.IsNullOrWhiteSpace(LinkUrl);

        /// <summary>
        /// True when there is a link title or description, or an image URL; e.g. an image alone
        /// gives true, while LinkUrl alone gives false.
        /// </summary>
        public bool TienePreview =>
            !(string.IsNullOrWhiteSpace(LinkTitulo) && string.IsNullOrWhiteSpace(LinkDescripcion)) ||
            !string.IsNullOrWhiteSpace(LinkImagenUrl);
    }
}
