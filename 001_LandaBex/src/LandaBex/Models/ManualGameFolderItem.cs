/*
 * Stores one folder path with its auto-scan flag and derives a short display name from the path
 * without touching the disk.
 */
namespace LandaBex.Models
{
    // Item para el gestor de carpetas de juegos manuales.
    // Permite distinguir carpetas auto-escaneables (onboarding) de las añadidas a mano por el usuario.
    public class ManualGameFolderItem
    {
        public string Path { get; set; } = string.Empty;

        // true si esta carpeta fue añadida por ImportationsPage durante el onboarding
        public bool AutoScan { get; set; }

        // Nombre corto para mostrar en UI (último segmento de la ruta)
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Path))
                {
                    // DirectoryInfo.Name yields the last path segment, e.g. D:\Juegos\Steam gives
                    // Steam; the directory need not exist.
                    string? leaf = new System.IO.DirectoryInfo(Path).Name;
                    // Falls back to the full path if the segment comes out empty.
                    return !string.IsNullOrEmpty(leaf) ? leaf : Path;
                }
                // A blank or whitespace path shows this generic label.
                return "Carpeta";
            }
        }
    }
}
