/*
 * Summary of the signed-in user; both flags default to false, so a field missing from the source
 * reads as false.
 */
namespace LandaBex.Domain.Users
{
    public class UserInfoDto
    {
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Gamertag { get; set; }
        public string ImagenBase64 { get; set; }
        public bool UsarImagenGoogle { get; set; } = false;
        public bool RequiresGamertag { get; set; } = false;
    }
}
