/*
 * Data shapes for the community feed. They cover a count of new posts and comments, a paged post
 * list, list rows with author and comments, a feed row that carries only the author id, and a full
 * post with plain comment DTOs. The list row adds computed flags for showing a link and its
 * preview, and holds its comments as observable view models. The full post keeps its comments as a
 * plain list.
 */
using LandaBex.Models.Comunidad;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LandaBex.Domain.Comunidad
{
    public sealed class ComunidadNovedadesDto
    {
        public int PostsNuevos { get; set; }
        public int ComentariosNuevos { get; set; }

        public long UltimoPostId { get; set; }
        public long UltimoComentarioId { get; set; }

        /// <summary>
        /// Computed on each read, never stored; for example, 3 new posts and 2 new comments give 5.
        /// </summary>
        public int TotalNuevos => PostsNuevos + ComentariosNuevos;

        public string? UltimoAutorGamertag { get; set; }
        public string? UltimoAutorAvatarUrl { get; set; }
    }
    public class ComunidadPostsResponseDto
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int TotalPosts { get; set; }
        public int TotalPages { get; set; }
        /// <summary>
        /// Starts as an empty list, so a response with no posts still gives an empty collection.
        /// </summary>
        public List<ComunidadPostListDto> Posts { get; set; } = new();
    }
    public class ComunidadPostListDto
    {
        public long Id { get; set; }
        public string? Tipo { get; set; }
        public string? Titulo { get; set; }
        public string? Contenido { get; set; }

        public string? LinkUrl { get; set; }
        public string? LinkTitulo { get; set; }
        public string? LinkDescripcion { get; set; }
        public string? LinkImagenUrl { get; set; }

        public bool PermiteComentarios { get; set; }
        public bool Fijado { get; set; }
        public DateTime CreadoEn { get; set; }

        /// <summary>
        /// True only when LinkUrl has non-whitespace text; empty or blank URLs count as no link.
        /// </summary>
        public bool TieneLink => !string.IsNullOrWhiteSpace(LinkUrl);

        /// <summary>
        /// True if any one of the three preview fields has non-whitespace text. It is checked apart
        /// from TieneLink, so a row can report a preview while having no URL.
        /// </summary>
        public bool TienePreview =>
            !string.IsNullOrWhiteSpace(LinkTitulo)
            || !string.IsNullOrWhiteSpace(LinkDescripcion)
            || !string.IsNullOrWhiteSpace(LinkImagenUrl);

        public ComunidadAutorDto? Autor { get; set; }
        /// <summary>
        /// An ObservableCollection raises change notifications, so bound UI sees comments added
        /// after load. It is initialized empty rather than null.
        /// </summary>
        public ObservableCollection<ComentarioViewModel> Comentarios { get; set; } = new ObservableCollection<ComentarioViewModel>();
    }
    public class ComunidadPostFeedDto
    {
        public long Id { get; set; }
        public long AutorId { get; set; }

        public string? Tipo { get; set; }
        public string? Titulo { get; set; }
        public string? Contenido { get; set; }

        public string? LinkUrl { get; set; }
        public string? LinkTitulo { get; set; }
        public string? LinkDescripcion { get; set; }
        public string? LinkImagenUrl { get; set; }

        public bool PermiteComentarios { get; set; }
        public bool Fijado { get; set; }
        public DateTime CreadoEn { get; set; }
    }


    public class ComunidadAutorDto
    {
        public long Id { get; set; }
        public string? Gamertag { get; set; }
        public string? AvatarUrl { get; set; }
    }

    public class ComunidadComentarioDto
    {
        public long AutorId { get; set; }
        public DateTime CreadoEn { get; set; }

        public string? AutorGamertag { get; set; }
        public string? AvatarUrl { get; set; }
        public string? Contenido { get; set; }
    }


    public class ComunidadPostCompletoDto
    {
        public long Id { get; set; }
        public string? Tipo { get; set; }
        public string? Titulo { get; set; }
        public string? Contenido { get; set; }

        public string? LinkUrl { get; set; }
        public string? LinkTitulo { get; set; }
        public string? LinkDescripcion { get; set; }
        public string? LinkImagenUrl { get; set; }

        public bool PermiteComentarios { get; set; }
        public bool Fijado { get; set; }
        public DateTime CreadoEn { get; set; }

        public ComunidadAutorDto? Autor { get; set; }
        /// <summary>
        /// Plain comment DTOs here, unlike the observable view models on the list row; it defaults
        /// to empty.
        /// </summary>
        public List<ComunidadComentarioDto> Comentarios { get; set; } = new();
    }
}
