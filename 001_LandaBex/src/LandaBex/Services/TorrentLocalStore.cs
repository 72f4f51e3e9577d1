/*
 * Reads and writes the per-download JSON metadata files kept in the torrents root folder. Cargar
 * scans every *.json there and turns each one into a TorrentDownload with full image and .torrent
 * paths. GuardarUno and AsignarCategoriaTorrent write back to the file that
 * TorrentPaths.GetTorrentJsonPath returns for an Id. NormalizarCategoria is shared by loading and
 * by category assignment, so both sides store the same casing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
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

            // The folders are created before the scan so GetFiles cannot fail on a first run with
            // no root folder.
            Directory.CreateDirectory(TorrentPaths.RootFolder);
            Directory.CreateDirectory(TorrentPaths.ImagesRoot);
            Directory.CreateDirectory(TorrentPaths.DownloadsRoot);

            var archivos = Directory.GetFiles(TorrentPaths.RootFolder, "*.json");

            int contador = 0;

            foreach (var archivo in archivos)
            {
                // Each file is parsed in its own try block. A file that cannot be read or is not
                // valid metadata is skipped silently, so one bad JSON does not stop the rest from
                // loading.
                try
                {
                    contador++;

                    var json = File.ReadAllText(archivo);
                    var meta = JsonSerializer.Deserialize<TorrentMetadata>(json);

                    // A file holding JSON null yields null and is skipped. Otherwise the stored
                    // names become full paths: http or https image values stay as URLs, other
                    // image values are joined to ImagesRoot, and a blank field stays an empty
                    // string.
                    if (meta == null)
                    {
                        continue;
                    }

                    // Imagen
                    string imagenCompleta =
                        string.IsNullOrWhiteSpace(meta.Image)
                            ? ""
                            : (EsUrl(meta.Image)
                                ? meta.Image!
                                : Path.Combine(TorrentPaths.ImagesRoot, meta.Image));

                    // Torrent
                    string torrentCompleto =
                        string.IsNullOrWhiteSpace(meta.TorrentFile)
                            ? ""
                            : Path.Combine(TorrentPaths.RootFolder, meta.TorrentFile);

                    // Crear objeto
                    var t = new TorrentDownload
                    {
                        Id = meta.Id.ToString(),
                        Title = meta.Title,
                        ImageUrl = imagenCompleta,
                        TorrentFilePath = torrentCompleto,
                        MagnetUri = meta.MagnetUri,
                        Progress = meta.Progress,
                        TimeRemaining = "--:--:--",
                        // <-- Normalizar la categoría al cargar
                        Category = NormalizarCategoria(meta.Category) ?? ""
                    };


                    lista.Add(t);
                }
                catch
                {

                }
            }

            return lista;
        }


        private static string? NormalizarCategoria(string? categoria)
        {
            if (string.IsNullOrWhiteSpace(categoria))
                return "";

            // limpia espacios extra
            categoria = categoria.Trim();

            if (categoria.Equals("Todos", StringComparison.OrdinalIgnoreCase))
                return "";

            // Si es 1 letra → mayúscula
            if (categoria.Length == 1)
                return categoria.ToUpper();

            // Si tiene más de una letra → primera letra mayúscula y resto minúscula
            return char.ToUpper(categoria[0]) + categoria.Substring(1).ToLower();
        }



        /// <summary>
        /// Only absolute URIs with the http or https scheme count. A Windows path such as
        /// C:\img\a.png parses as a file URI, so it is treated as a local name.
        /// </summary>
        private static bool EsUrl(string value)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }


        /// <summary>
        /// Serializes the TorrentDownload object itself, indented, into the JSON file for its Id
        /// and overwrites any existing content. Failures are only written to the debug output.
        /// </summary>
        public static void GuardarUno(TorrentDownload t)
        {
            string ruta = Helpers.TorrentPaths.GetTorrentJsonPath(t.Id);

            try
            {
                var opciones = new JsonSerializerOptions { WriteIndented = true };
                string jsonActualizado = System.Text.Json.JsonSerializer.Serialize(t, opciones);

                File.WriteAllText(ruta, jsonActualizado);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error guardando torrent {t.Id}: {ex.Message}");
            }
        }


        /// <summary>
        /// Reads the existing metadata, replaces only Category with the normalized t.Category, and
        /// writes the file back, so all other stored fields keep their values. Nothing happens when
        /// the file is missing or holds null, and errors are only logged to the debug output.
        /// </summary>
        public static void AsignarCategoriaTorrent(TorrentDownload t)
        {
            try
            {
                string rutaJson = TorrentPaths.GetTorrentJsonPath(t.Id);

                if (!File.Exists(rutaJson))
                    return;

                // Leer el json actual
                string jsonActual = File.ReadAllText(rutaJson);
                var meta = JsonSerializer.Deserialize<TorrentMetadata>(jsonActual);

                if (meta == null)
                    return;

                // Usar la normalizada
                meta.Category = NormalizarCategoria(t.Category);


                // Guardar cambios
                var opciones = new JsonSerializerOptions { WriteIndented = true };
                string jsonNuevo = JsonSerializer.Serialize(meta, opciones);

                File.WriteAllText(rutaJson, jsonNuevo);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error asignando categoría al torrent {t.Id}: {ex.Message}");
            }
        }
    }
}
