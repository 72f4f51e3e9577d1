using LandaBex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Almacén de las plataformas de TV agrupadas por sección. Secciones es la única colección
    /// (la que pinta el panel y la que cambian sus manejadores) y se guarda en tv_plataformas.json
    /// dentro de Carpeta.
    /// </summary>
    public static class TvHelper
    {
        private const string SeccionPorDefecto = "General";

        private static readonly string Carpeta = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher");

        private static readonly string RutaArchivo = Path.Combine(Carpeta, "tv_plataformas.json");

        public static ObservableCollection<SeccionTv> Secciones { get; } = new();

        /// <summary>
        /// Rellena Secciones con lo guardado y la devuelve (misma instancia).
        /// </summary>
        public static ObservableCollection<SeccionTv> CargarSecciones()
        {
            Secciones.Clear();
            try
            {
                if (File.Exists(RutaArchivo))
                {
                    var guardadas = JsonSerializer.Deserialize<List<SeccionTv>>(File.ReadAllText(RutaArchivo));
                    foreach (var seccion in guardadas ?? new List<SeccionTv>())
                        Secciones.Add(seccion);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar plataformas de TV: " + ex.Message);
            }
            return Secciones;
        }

        public static void GuardarCambios()
        {
            try
            {
                Directory.CreateDirectory(Carpeta);
                var json = JsonSerializer.Serialize(Secciones.ToList(), new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(RutaArchivo, json);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al guardar plataformas de TV: " + ex.Message);
            }
        }

        public static void AñadirSeccion(string nombre)
        {
            if (string.IsNullOrWhiteSpace(nombre) || Secciones.Any(s => s.Nombre == nombre))
                return;

            Secciones.Add(new SeccionTv { Nombre = nombre });
            GuardarCambios();
        }

        public static void EliminarSeccion(string nombre)
        {
            var seccion = Secciones.FirstOrDefault(s => s.Nombre == nombre);
            if (seccion == null)
                return;

            Secciones.Remove(seccion);
            GuardarCambios();
        }

        /// <summary>
        /// Añade la plataforma a la sección indicada (General si viene vacía), creándola si no existe.
        /// </summary>
        public static void AñadirPlataforma(TvPlataforma plataforma, string seccion)
        {
            var nombreSeccion = string.IsNullOrWhiteSpace(seccion) ? SeccionPorDefecto : seccion;
            var destino = Secciones.FirstOrDefault(s => s.Nombre == nombreSeccion);
            if (destino == null)
            {
                destino = new SeccionTv { Nombre = nombreSeccion };
                Secciones.Add(destino);
            }

            plataforma.Seccion = nombreSeccion;
            destino.Plataformas.Add(plataforma);
            GuardarCambios();
        }

        public static void EliminarPlataforma(string nombre)
        {
            foreach (var seccion in Secciones)
            {
                var plataforma = seccion.Plataformas.FirstOrDefault(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase));
                if (plataforma != null)
                {
                    seccion.Plataformas.Remove(plataforma);
                    GuardarCambios();
                    return;
                }
            }
        }
    }
}
