using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.DownloaderTorrent
{
    /// <summary>
    /// Trae un torrent compartido por la comunidad a la lista local: guarda su .torrent, su portada
    /// y su .json en la carpeta de torrents y lo registra en TorrentService.
    /// </summary>
    public class CommunityShareService
    {
        private readonly ArchivosApiClient _archivosApi = new ArchivosApiClient(new HttpClient());

        public async Task<TorrentDownload> ImportarATorrentsAsync(string id)
        {
            var info = await _archivosApi.ObtenerInfoAsync(id);
            byte[] torrentBytes = await _archivosApi.DescargarArchivoAsync(id);
            if (info == null || torrentBytes == null || torrentBytes.Length == 0)
                return null;

            string nuevoId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(TorrentPaths.RootFolder);
            string rutaTorrent = TorrentPaths.GetTorrentFile(nuevoId);
            await File.WriteAllBytesAsync(rutaTorrent, torrentBytes);

            string rutaImagen = "";
            byte[] imagen = await _archivosApi.DescargarImagenAsync(id);
            if (imagen != null && imagen.Length > 0)
            {
                string extension = Path.GetExtension(info.ImagenNombre ?? "");
                rutaImagen = TorrentPaths.GetTorrentImage(nuevoId, string.IsNullOrWhiteSpace(extension) ? ".jpg" : extension);
                Directory.CreateDirectory(TorrentPaths.ImagesRoot);
                await File.WriteAllBytesAsync(rutaImagen, imagen);
            }

            var meta = new TorrentMetadata
            {
                Id = nuevoId,
                Title = info.Titulo,
                Image = Path.GetFileName(rutaImagen),
                TorrentFile = Path.GetFileName(rutaTorrent),
                Category = ""
            };
            await File.WriteAllTextAsync(TorrentPaths.GetTorrentJson(nuevoId),
                JsonSerializer.Serialize(meta, new JsonSerializerOptions { WriteIndented = true }));

            var td = new TorrentDownload
            {
                Id = nuevoId,
                Title = info.Titulo,
                ImageUrl = rutaImagen,
                TorrentFilePath = rutaTorrent,
                ArchivoPadreId = id
            };
            TorrentService.RegistrarTorrent(td);
            return td;
        }
    }
}
