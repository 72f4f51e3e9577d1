/*
 * Pairs a gamertag with a ComunidadAutonoma value.
 */
namespace LandaBex.Domain.Users
{
    public class UsuarioGamertagComunidadDto
    {
        public string gamertag { get; set; }
        public string ComunidadAutonoma { get; set; }
    }
}
