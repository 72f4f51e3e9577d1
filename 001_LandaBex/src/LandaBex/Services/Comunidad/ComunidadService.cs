using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LandaBex.Domain.Comunidad;
using LandaBex.Models.Comunidad;
using LandaBex.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Services.Comunidad
{
    /// <summary>
    /// Lo que la página de la comunidad pide al servidor: los posts del feed ya como PostViewModel,
    /// publicar el borrador y comentar. Las llamadas van por ComunidadApiClient.
    /// </summary>
    public sealed class ComunidadService
    {
        private readonly ComunidadApiClient _api;

        public ComunidadService(ComunidadApiClient? api = null)
        {
            _api = api ?? new ComunidadApiClient(new HttpClient());
        }

        public async Task<List<PostViewModel>> ObtenerPostsAsync(int page, int pageSize)
        {
            List<ComunidadPostListDto> posts = await _api.ObtenerPostsAsync(page, pageSize);

            return posts.Select(p => new PostViewModel
            {
                Id = p.Id,
                Gamertag = p.Autor?.Gamertag ?? "",
                AvatarUrl = p.Autor?.AvatarUrl,
                Titulo = p.Titulo,
                Contenido = p.Contenido ?? "",
                LinkUrl = p.LinkUrl,
                LinkTitulo = p.LinkTitulo,
                LinkDescripcion = p.LinkDescripcion,
                LinkImagenUrl = p.LinkImagenUrl,
                Fijado = p.Fijado,
                CreadoEn = p.CreadoEn,
                Comentarios = p.Comentarios ?? new ObservableCollection<ComentarioViewModel>()
            }).ToList();
        }

        public Task<bool> EnviarPostAsync(PostViewModel post)
        {
            var dto = new ComunidadPostCompletoDto
            {
                Titulo = post.Titulo,
                Contenido = post.Contenido,
                LinkUrl = post.LinkUrl,
                LinkTitulo = post.LinkTitulo,
                LinkDescripcion = post.LinkDescripcion,
                LinkImagenUrl = post.LinkImagenUrl,
                PermiteComentarios = true
            };

            string gametag = Session.Usuario?.Gamertag ?? post.Gamertag ?? string.Empty;
            return _api.EnviarPostAsync(gametag, dto);
        }

        public Task<bool> EnviarComentarioAsync(long postId, string texto)
            => _api.EnviarComentarioAsync(postId, texto);
    }
}
