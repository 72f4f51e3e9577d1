/*
 * User name and gamertag, with a Base64 avatar or a flag to use the Google image instead.
 */
namespace LandaBex.Domain.Users
{
    public class GameTagDTO
    {
        public string nombre { get; set; }
        public string gamertag { get; set; }
        public string imagenBase64 { get; set; }
        public bool usarImagenGoogle { get; set; }
    }
}
