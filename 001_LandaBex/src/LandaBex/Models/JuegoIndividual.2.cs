using System;
using System.Drawing;
using System.IO;

namespace LandaBex.Models
{
    /// <summary>
    /// Representa un juego individual en la sección de Juegos de PC.
    /// Puede añadirse manualmente o mediante detección automática.
    /// </summary>
    public class JuegoIndividual
    {
        public string Nombre { get; set; }
        public string Seccion { get; set; }
        public string RutaEjecutable { get; set; }
        public string CarpetaInstalacion { get; set; }
        public string IconPath { get; set; }
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>Propiedad calculada: devuelve el nombre del archivo ejecutable sin extensión (por ejemplo, "Inutil").</summary>
        public string NombreEjecutable => Path.GetFileNameWithoutExtension(RutaEjecutable);

        /// <summary>Comprueba si el archivo ejecutable existe en disco. Devuelve true si el juego está disponible.</summary>
        public bool Existe => File.Exists(RutaEjecutable);

        /// <summary>Carga el icono del juego desde la ruta IconPath o extrae el icono del ejecutable principal.</summary>
        public Image Icono => CargarIcono();

        private Image CargarIcono()
        {
            try
            {
                if (!string.IsNullOrEmpty(IconPath) && File.Exists(IconPath))
                {
                    // Uso de FileStream para evitar bloqueos de archivo al usar Image.FromFile
                    using var stream = new FileStream(IconPath, FileMode.Open, FileAccess.Read);
                    using var imagen = Image.FromStream(stream);
                    return new Bitmap(imagen);
                }

                if (!string.IsNullOrEmpty(RutaEjecutable) && File.Exists(RutaEjecutable))
                {
                    using Icon icono = Icon.ExtractAssociatedIcon(RutaEjecutable);
                    if (icono != null)
                        return icono.ToBitmap();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠️ No se pudo cargar el icono de '{Nombre}': {ex.Message}");
            }

            // Icono por defecto vacío
            return new Bitmap(64, 64);
        }

        /// <summary>Fecha en la que el usuario añadió este juego (o se detectó).</summary>
        public DateTime FechaAñadido { get; set; } = DateTime.Now;

        public string SitioWeb { get; set; }
        public string Categoria { get; set; }

        public string Argumentos { get; set; }

        public JuegoBase ToJuegoBase()
        {
            return new JuegoBase
            {
                Nombre = Nombre ?? string.Empty,
                Ejecutable = RutaEjecutable ?? string.Empty,
                IconPath = IconPath ?? string.Empty,
                CarpetaInstalacion = CarpetaInstalacion ?? string.Empty,
                Plataforma = "PC Games",
                IdPlataforma = Id.ToString(),
                FechaInstalacion = FechaAñadido,
                ExtraInfo = Seccion ?? string.Empty,
                Version = string.Empty,
                Manual = true,
                LaunchArgs = Argumentos ?? string.Empty
            };
        }
    }
}
