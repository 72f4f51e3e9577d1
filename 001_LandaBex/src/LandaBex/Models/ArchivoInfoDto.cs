/*
 * Carries one shared file's server record: id, title, original name, image name, share flag and
 * creation time.
 */
using System;

namespace LandaBex.Models
{
    public class ArchivoInfoDto
    {
        public long Id { get; set; }
        public string Titulo { get; set; } = string.Empty;
        public string NombreOriginal { get; set; }
        public string ImagenNombre { get; set; }
        public bool Compartir { get; set; }
        public DateTime CreadoEn { get; set; }
    }
}
