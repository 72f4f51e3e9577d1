using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using LandaBex.Helpers;
using LandaBex.Models;

namespace LandaBex.Services
{
    public static class TorrentCategoryStore
    {
        private static string CategoriesFile => Path.Combine(TorrentPaths.RootFolder, "categories.json");

        public static List<TorrentCategory> Cargar()
        {
            try
            {
                Directory.CreateDirectory(TorrentPaths.RootFolder);
                if (!File.Exists(CategoriesFile)) return new List<TorrentCategory>();

                var json = File.ReadAllText(CategoriesFile);
                // A file holding the JSON literal null deserializes to null, which becomes an
                // empty list here.
                var cats = JsonSerializer.Deserialize<List<TorrentCategory>>(json) ?? new List<TorrentCategory>();
                cats = cats
                    .Where(c => !c.Name.Equals("Todos", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                // Name only breaks ties between equal Order values.
                return cats.OrderBy(c => c.Order).ThenBy(c => c.Name).ToList();
            }
            catch { return new List<TorrentCategory>(); }
        }

        public static void Guardar(IEnumerable<TorrentCategory> categorias)
        {
            try
            {
                Directory.CreateDirectory(TorrentPaths.RootFolder);
                var lista = categorias
                    .Where(c => !c.Name.Equals("Todos", StringComparison.OrdinalIgnoreCase))
                    .Select((c, index) => { c.Order = index; return c; })
                    .ToList();
                var json = JsonSerializer.Serialize(lista, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(CategoriesFile, json);
            }
            catch (Exception ex) { System.Diagnostics.Debug.WriteLine("Error guardando categorías: " + ex.Message); }
        }
    }
}
