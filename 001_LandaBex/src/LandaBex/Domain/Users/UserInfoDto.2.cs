/*
 * Basic profile returned for the signed-in user. `RequiresGamertag` tells the client whether a
 * gamertag still has to be chosen.
 */
namespace LandaBex.Domain.Users
{
    public class UserInfoDto
    {
        public string ?Nombre { get; set; }
        public string ?Email { get; set; }
        public string ?Gamertag { get; set; } 
        public string? ImagenBase64 { get; set; } = null;
        public bool UsarImagenGoogle { get; set; } = false;
          public bool RequiresGamertag { get; set; } = false;
    }
}
