/*
 * Caches a list of simple server DTOs together with the time of their last update. The list starts
 * empty.
 */
using LandaBex.Domain;

namespace LandaBex.Models.Servidores
{
    public class ServidoresSimpleCache
    {
        public DateTime UltimaActualizacion { get; set; }
        public List<ServidorSimpleDto> Servidores { get; set; } = new();
    }
}
