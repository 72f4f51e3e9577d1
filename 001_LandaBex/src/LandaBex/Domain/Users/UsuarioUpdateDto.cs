/*
 * Profile fields sent on update: contact and location data, the machine name and a custom avatar
 * value.
 */
namespace LandaBex.Domain.Users
{
    public class UsuarioUpdateDto
    {
        public string nombre { get; set; }
        public string telefono { get; set; }

        public string ciudad { get; set; }
        public string comunidadAutonoma { get; set; }
        public string pais { get; set; }

        public string MachineName { get; set; }

        public string email { get; set; }

        public string avatarPersonalizado { get; set; }
    }
}
