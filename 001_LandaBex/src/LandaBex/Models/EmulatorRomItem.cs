/*
 * Describes one ROM: its title, owning system, description, and the URLs of the ROM file and its
 * image.
 */
namespace LandaBex.Models
{
    public class EmulatorRomItem
    {
        public string Title { get; set; }
        public string System { get; set; } // esta clave debe venir con el valor del DisplayMemberPath del select para cuadrar y se añaden bien las roms
        public string Description { get; set; }
        public string FileUrl { get; set; }
        public string ImageUrl { get; set; }
    }
}
