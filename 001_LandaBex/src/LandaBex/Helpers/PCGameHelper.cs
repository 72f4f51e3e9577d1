using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using LandaBex.Models;
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Juegos de PC añadidos a mano, agrupados en secciones. Las secciones (con todos los datos de
    /// cada juego) se guardan en pcgame_secciones.json; la lista plana de JuegoBase que lee el dock
    /// se escribe a la vez en pcgame_cache.json. Los iconos se guardan como PNG en icons/pcgames.
    /// </summary>
    public static class PCGameHelper
    {
        private static readonly string BaseDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher");
        private static readonly string SeccionesPath = Path.Combine(BaseDir, "pcgame_secciones.json");
        private static readonly string CachePath = Path.Combine(BaseDir, "pcgame_cache.json");
        private static readonly string IconosDir = Path.Combine(BaseDir, "icons", "pcgames");

        private static readonly object _lock = new();
        private static bool _cargado;

        // Solo propiedades con setter: Icono, Existe, EstaVacia... no se guardan
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true,
            IgnoreReadOnlyProperties = true,
            PropertyNameCaseInsensitive = true
        };

        public static ObservableCollection<SeccionJuegos> Secciones { get; } = new();

        public static ObservableCollection<SeccionJuegos> CargarSeccionesJuegos()
        {
            var secciones = Secciones;
            lock (_lock)
            {
                secciones.Clear();
                try
                {
                    if (File.Exists(SeccionesPath))
                    {
                        var guardadas = JsonSerializer.Deserialize<List<SeccionJuegos>>(File.ReadAllText(SeccionesPath), JsonOptions);
                        foreach (var s in guardadas ?? new List<SeccionJuegos>())
                        {
                            if (string.IsNullOrWhiteSpace(s.Nombre)) continue;
                            foreach (var j in s.Juegos) j.Seccion = s.Nombre;
                            secciones.Add(s);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"⚠️ No se pudieron cargar los juegos de PC: {ex.Message}");
                }
            }

            _cargado = true;
            return secciones;
        }

        public static void AñadirSeccionJuegos(string nombre)
        {
            if (string.IsNullOrWhiteSpace(nombre)) return;
            ObtenerOCrearSeccion(nombre.Trim());
            GuardarCambiosPublico();
        }

        public static void AñadirJuego(JuegoIndividual juego, string seccion)
        {
            if (juego == null) return;
            var destino = ObtenerOCrearSeccion(string.IsNullOrWhiteSpace(seccion) ? "Juegos locales" : seccion.Trim());
            juego.Seccion = destino.Nombre;
            destino.Juegos.Add(juego);
            GuardarCambiosPublico();
        }

        public static void EliminarJuego(string nombre)
        {
            AsegurarCargado();
            foreach (var seccion in Secciones)
            {
                var juego = seccion.Juegos.FirstOrDefault(j => string.Equals(j.Nombre, nombre, StringComparison.OrdinalIgnoreCase));
                if (juego == null) continue;

                seccion.Juegos.Remove(juego);
                GuardarCambiosPublico();
                return;
            }
        }

        public static void EliminarCategoria(string nombre)
        {
            AsegurarCargado();
            var seccion = Secciones.FirstOrDefault(s => string.Equals(s.Nombre, nombre, StringComparison.OrdinalIgnoreCase));
            if (seccion == null) return;

            Secciones.Remove(seccion);
            GuardarCambiosPublico();
        }

        public static void GuardarCambiosPublico()
        {
            // Un juego cuya Seccion se ha cambiado (diálogo de edición) pasa a esa sección
            foreach (var seccion in Secciones.ToList())
                foreach (var juego in seccion.Juegos.Where(j => !string.IsNullOrWhiteSpace(j.Seccion) && !string.Equals(j.Seccion.Trim(), seccion.Nombre, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    seccion.Juegos.Remove(juego);
                    ObtenerOCrearSeccion(juego.Seccion.Trim()).Juegos.Add(juego);
                }

            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(BaseDir);
                    File.WriteAllText(SeccionesPath, JsonSerializer.Serialize(Secciones.ToList(), JsonOptions));

                    // Lista plana para el dock (misma forma que steam_cache.json y epic_cache.json)
                    var juegosBase = Secciones.SelectMany(s => s.Juegos).Select(j => j.ToJuegoBase()).ToList();
                    File.WriteAllText(CachePath, JsonSerializer.Serialize(juegosBase, new JsonSerializerOptions { WriteIndented = true }));
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"⚠️ No se pudieron guardar los juegos de PC: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Extrae el icono del ejecutable (IconPath si apunta a un .exe, si no RutaEjecutable), lo
        /// guarda como PNG con el nombre del juego y deja esa ruta en IconPath.
        /// </summary>
        public static string GuardarIconoJuego(JuegoIndividual juego)
        {
            if (juego == null) return string.Empty;

            string origen = !string.IsNullOrEmpty(juego.IconPath) && juego.IconPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                ? juego.IconPath
                : juego.RutaEjecutable;

            try
            {
                if (!string.IsNullOrEmpty(origen) && File.Exists(origen))
                {
                    using var icono = System.Drawing.Icon.ExtractAssociatedIcon(origen);
                    if (icono != null)
                    {
                        using var bmp = icono.ToBitmap();
                        string destino = RutaIcono(juego.Nombre ?? Path.GetFileNameWithoutExtension(origen));
                        bmp.Save(destino, System.Drawing.Imaging.ImageFormat.Png);
                        juego.IconPath = destino;
                        return destino;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠️ No se pudo guardar el icono de '{juego.Nombre}': {ex.Message}");
            }

            return juego.IconPath ?? string.Empty;
        }

        /// <summary>
        /// Guarda como PNG, con el nombre del juego, la imagen mostrada en la lista. Una imagen
        /// cargada desde archivo se copia; una cargada desde memoria no deja leer sus píxeles, y se
        /// usa el PNG que GuardarIconoJuego guardó con ese nombre durante el escaneo.
        /// </summary>
        public static string GuardarBitmapComoPng(BitmapImage icono, string nombre)
        {
            string destino = RutaIcono(nombre);
            try
            {
                var uri = icono?.UriSource;
                if (uri != null && uri.IsFile && File.Exists(uri.LocalPath))
                {
                    if (!string.Equals(Path.GetFullPath(uri.LocalPath), destino, StringComparison.OrdinalIgnoreCase))
                        File.Copy(uri.LocalPath, destino, true);
                    return destino;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠️ No se pudo guardar el icono de '{nombre}': {ex.Message}");
            }

            return File.Exists(destino) ? destino : string.Empty;
        }

        private static SeccionJuegos ObtenerOCrearSeccion(string nombre)
        {
            AsegurarCargado();
            var seccion = Secciones.FirstOrDefault(s => string.Equals(s.Nombre, nombre, StringComparison.OrdinalIgnoreCase));
            if (seccion == null)
            {
                seccion = new SeccionJuegos { Nombre = nombre };
                Secciones.Add(seccion);
            }
            return seccion;
        }

        // Sin cargar antes, guardar sobrescribiría el archivo solo con lo añadido ahora
        private static void AsegurarCargado()
        {
            if (!_cargado) CargarSeccionesJuegos();
        }

        private static string RutaIcono(string nombre)
        {
            Directory.CreateDirectory(IconosDir);
            var invalidos = Path.GetInvalidFileNameChars();
            var seguro = new string((nombre ?? "juego").Where(c => !invalidos.Contains(c)).ToArray()).Trim();
            return Path.Combine(IconosDir, (string.IsNullOrEmpty(seguro) ? "juego" : seguro) + ".png");
        }
    }
}
