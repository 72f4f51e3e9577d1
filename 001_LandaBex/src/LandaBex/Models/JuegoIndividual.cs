/*
 * Represents a game the user added by hand, identified by its own GUID, with an executable path,
 * section, category, launch arguments and an optional saved icon. Icono and Existe read the disk
 * on each access. ToJuegoBase converts the entry into the shared JuegoBase record marked as
 * manual.
 */
using System;
using System.IO;

namespace LandaBex.Models
{
    public class JuegoIndividual
    {
        /// <summary>
        /// Generated when the object is constructed; a deserializer that sets Id replaces it with
        /// the stored value.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid(); // ✅ ID único sin depender de folderPath
        public string Nombre { get; set; }
        public string Seccion { get; set; } // Ej: PC-Games, Emuladores, etc
        public string RutaEjecutable { get; set; }
        public string CarpetaInstalacion { get; set; }
        /// <summary>
        /// File name without extension, e.g. C:\Games\Foo\foo.exe gives foo; null when
        /// RutaEjecutable is null.
        /// </summary>
        public string NombreEjecutable => Path.GetFileNameWithoutExtension(RutaEjecutable);
        public string IconPath { get; set; } // ruta del icono si ya fue extraído
        /// <summary>
        /// Runs CargarIcono on every read, so each access touches the disk and creates a new Image.
        /// </summary>
        public System.Drawing.Image Icono => CargarIcono();
        public string SitioWeb { get; set; }
        public string Categoria { get; set; }
        /// <summary>
        /// File.Exists returns false for a null or empty path, so an entry without an executable
        /// reports as missing.
        /// </summary>
        public bool Existe => File.Exists(RutaEjecutable); // Validación rápida
        /// <summary>
        /// Defaults to local time at construction, not UTC.
        /// </summary>
        public DateTime FechaAñadido { get; set; } = DateTime.Now;
        public string Argumentos { get; set; }
        /// <summary>
        /// Tries the saved PNG at IconPath first, then the icon associated with the executable. Any
        /// exception is written to the console and falls through to a blank 64x64 bitmap, so
        /// callers get a non-null image.
        /// </summary>
        private System.Drawing.Image CargarIcono()
        {
            try
            {
                // Si hay IconPath, carga el PNG
                if (!string.IsNullOrEmpty(IconPath) && File.Exists(IconPath))
                {
                    using var stream = new FileStream(IconPath, FileMode.Open, FileAccess.Read);
                    using var imagen = System.Drawing.Image.FromStream(stream);
                    return new System.Drawing.Bitmap(imagen);
                }

                // Si no hay icono en PNG, extrae del exe
                if (!string.IsNullOrEmpty(RutaEjecutable) && File.Exists(RutaEjecutable))
                {
                    using var icon = System.Drawing.Icon.ExtractAssociatedIcon(RutaEjecutable);
                    if (icon != null)
                        return icon.ToBitmap();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and execution continues to the blank-bitmap fallback
                // below.
                Console.WriteLine($"⚠️ No se pudo cargar el icono de '{Nombre}': {ex.Message}");
            }

            // Si todo falla, devuelve un icono vacío para no romper la UI
            return new System.Drawing.Bitmap(64, 64);
        }
        /// <summary>
        /// Sets the platform to PC Games and uses the GUID string as the platform id. The section
        /// goes to ExtraInfo, the add date becomes the install date, the arguments become
        /// LaunchArgs, and Version stays empty.
        /// </summary>
        public JuegoBase ToJuegoBase()
        {
            return new JuegoBase
            {
                Nombre = this.Nombre ?? string.Empty,
                Ejecutable = this.RutaEjecutable ?? string.Empty,
                IconPath = this.IconPath ?? string.Empty,
                CarpetaInstalacion = this.CarpetaInstalacion ?? string.Empty,
                Plataforma = "PC Games",
                IdPlataforma = this.Id.ToString(),
                FechaInstalacion = this.FechaAñadido,
                ExtraInfo = this.Seccion ?? string.Empty,
                Version = string.Empty,
                Manual =true, // ✅ SIEMPRE
                LaunchArgs = this.Argumentos ?? string.Empty
            };
        }
    }
}
