/*
 * Post author identity: numeric id, gamertag and avatar URL.
 */
namespace LandaBex.Domain.Comunidad
{
    public class ComunidadAutorDto
    {
        public long Id { get; set; }
        public string Gamertag { get; set; }
        public string AvatarUrl { get; set; }
    }
}
