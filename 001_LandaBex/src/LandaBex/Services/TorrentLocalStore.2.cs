/*
 * Reads and updates the per-torrent JSON metadata files that sit directly in the torrents root
 * folder. Cargar turns each such file into a TorrentDownload with absolute image and .torrent
 * paths. It normalizes categories through NormalizarCategoria, which AsignarCategoriaTorrent also
 * uses when it rewrites a file's category in place. GuardarUno serializes a TorrentDownload to the
 * JSON path built from its Id. File and JSON errors are swallowed or only sent to debug output, so
 * callers never get exceptions from them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using LandaBex.Helpers;
using LandaBex.Models;

namespace LandaBex.Services
{
    public static class TorrentLocalStore
    {
        public static List<TorrentDownload> Cargar()
        {
            var lista = new List<TorrentDownload>();

            // Asegurar que las carpetas raíz existen sin tocar las subcarpetas por juego
            Directory.CreateDirectory(TorrentPaths.RootFolder);
            Directory.CreateDirectory(TorrentPaths.ImagesRoot);
            Directory.CreateDirectory(TorrentPaths.DownloadsRoot);

            // Leer todos los JSON
            string[] ficheros = Directory.GetFiles(TorrentPaths.RootFolder, "*.json");
            // total counts every file attempted, including ones that later fail to parse, and it
            // is not returned.
            int total = 0;

            foreach (var ruta in ficheros)
            {
                try
                {
                    total++;
                    string json = File.ReadAllText(ruta);
                    var meta = JsonSerializer.Deserialize<TorrentMetadata>(json);

                    // A file whose content is the JSON literal null deserializes to null and is
                    // skipped rather than added.
                    if (meta == null)
                        continue;

                    // A blank image name gives an empty ImageUrl instead of the images root folder
                    // itself.
                    string imageFullPath = string.IsNullOrWhiteSpace(meta.Image)
                        ? ""
                        : Path.Combine(TorrentPaths.ImagesRoot, meta.Image);

                    // TorrentFile is stored as a name relative to the root folder, so "x.torrent"
                    // becomes RootFolder\x.torrent.
                    string torrentFullPath = Path.Combine(TorrentPaths.RootFolder, meta.TorrentFile);

                    var item = new TorrentDownload
                    {
                        Id = meta.Id.ToString(),
                        Title = meta.Title,
                        ImageUrl = imageFullPath,
                        TorrentFilePath = torrentFullPath,
                        Progress = meta.Progress,
                        TimeRemaining = "--:--:--",
                        Category = NormalizarCategoria(meta.Category) ?? ""
                    };

                    lista.Add(item);
                }
                catch
                {
                    // No pasa nada si un json está corrupto
                }
            }

            return lista;
        }

        private static string NormalizarCategoria(string categoria)
        {
            if (string.IsNullOrWhiteSpace(categoria))
                return "";
            categoria = categoria.Trim();
            // Normalizar referencias a 'Todos' para tratarlas como sin categoría
            if (categoria.Equals("Todos", StringComparison.OrdinalIgnoreCase))
                return "";
            if (categoria.Length == 1)
                return categoria.ToUpper();
            return char.ToUpper(categoria[0]) + categoria.Substring(1).ToLower();
        }

        /// <summary>
        /// Writes the whole TorrentDownload object, indented, to the JSON file for its Id and
        /// overwrites any existing file. Errors only reach debug output.
        /// </summary>
        public static void GuardarUno(TorrentDownload t)
        {
            string json = TorrentPaths.GetTorrentJsonPath(t.Id);
            try
            {
                var options = new JsonSerializerOptions { WriteIndented = true };
                var jsonText = JsonSerializer.Serialize(t, options);
                File.WriteAllText(json, jsonText);
            }
            catch (Exception ex) { Debug.WriteLine($"Error guardando torrent {t.Id}: {ex.Message}"); }
        }

        public static void AsignarCategoriaTorrent(TorrentDownload t)
        {
            try
            {
                string jsonPath = TorrentPaths.GetTorrentJsonPath(t.Id);
                if (!File.Exists(jsonPath)) return;
                string json = File.ReadAllText(jsonPath);
                var meta = JsonSerializer.Deserialize<TorrentMetadata>(json);
                if (meta == null) return;
                meta.Category = NormalizarCategoria(t.Category);
                var options = new JsonSerializerOptions { WriteIndented = true };
                var outJson = JsonSerializer.Serialize(meta, options);
                File.WriteAllText(jsonPath, outJson);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error asignando categoría al torrent {t.Id}: {ex.Message}");
            }
        }
    }
}
