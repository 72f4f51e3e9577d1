/*
 * Counts of new posts and comments, the id of the latest of each, and the last author; TotalNuevos
 * adds the two counts, e.g. 3 posts and 5 comments give 8.
 */
namespace LandaBex.Domain.Comunidad
{
    public sealed class ComunidadNovedadesDto
    {
        public int PostsNuevos { get; set; }
        public int ComentariosNuevos { get; set; }
        public long UltimoPostId { get; set; }
        public long UltimoComentarioId { get; set; }

        public int TotalNuevos => PostsNuevos + ComentariosNuevos;

        public string UltimoAutorGamertag { get; set; }
        public string UltimoAutorAvatarUrl { get; set; }
    }
}
