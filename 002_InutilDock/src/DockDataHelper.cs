using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;

namespace InutilDock
{
    /// <summary>
    /// Lee los json del launcher (plataformas y caches de juegos) y los iconos que nombran.
    /// </summary>
    public class DockDataHelper
    {
        private static readonly JsonSerializerOptions _opciones = new()
        {
            PropertyNameCaseInsensitive = true
        };

        public List<T> CargarLista<T>(string path)
        {
            try
            {
                if (File.Exists(path))
                    return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(path), _opciones) ?? new List<T>();

                Console.WriteLine($"⚠️ No existe el archivo: {path}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error leyendo {path}: {ex.Message}");
            }

            return new List<T>();
        }

        /// <summary>
        /// Carga un icono por su ruta completa o, si no existe, relativa a la carpeta "icons" del launcher.
        /// Si no se puede cargar devuelve un bitmap vacío.
        /// </summary>
        public Image CargarIcono(string root, string relativePath)
        {
            try
            {
                string ruta = (relativePath ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar);

                if (!File.Exists(ruta))
                    ruta = Path.Combine(root, "icons", ruta.TrimStart(Path.DirectorySeparatorChar, '/'));

                if (File.Exists(ruta))
                {
                    using var stream = new FileStream(ruta, FileMode.Open, FileAccess.Read);
                    using var imagen = Image.FromStream(stream);
                    return new Bitmap(imagen);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠️ No se pudo cargar el icono '{relativePath}': {ex.Message}");
            }

            return new Bitmap(48, 48);
        }
    }
}
