/*
 * Data shapes passed between the launcher and its backend: a file-tree node, game metadata, server
 * creation requests and status, and config-file records. Server summaries derive display text and
 * a row background from the integer `operativo`. `FileTreeNodeDto` computes a lower-cased
 * extension from `Name` and decides from it whether the file counts as editable config; its
 * children sit in an observable collection for tree binding. `ServidorSimpleDto` builds a remote
 * icon URL from `Servidorescol` and, through its two async loaders, fills `IconPath` and
 * `ImagePath` with whatever the image cache helper returns. Those two paths stay empty until the
 * loaders are awaited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace LandaBex.Domain
{
    public class FileTreeNodeDto
    {
        public string Name { get; set; }              // "admins.cfg" or "cfg"
        public string FullPath { get; set; }          // "/servers1/dayz/Dayz1/Dayz1/cfg/admins.cfg"
        public bool IsDirectory { get; set; }
        /// <summary>
        /// A plain settable flag; it is not computed from `Extension` and is separate from
        /// `EsArchivoConfigurable` below.
        /// </summary>
        public bool EsConfigurable { get; set; }
        // ✔ xxxx.xxxx → ".xxxx"
        public string Extension
        {
            // Directories and blank names give an empty string; otherwise `Path.GetExtension`
            // takes the last dot suffix, e.g. "Server.JSON" → ".json", "admins.cfg" → ".cfg", and
            // a name with no dot → "".
            get
            {
                if (IsDirectory || string.IsNullOrWhiteSpace(Name))
                    return string.Empty;

                return Path.GetExtension(Name).ToLowerInvariant();
            }
        }

        // ✔ Editable según tipo
        public bool EsArchivoConfigurable
        {
            get
            {
                // Compares against the already lower-cased extension, so "TYPES.XML" counts as
                // editable. Directories get "" and fall to `default`, so they are never
                // configurable.
                switch (Extension)
                {
                    case ".cfg":
                    case ".ini":
                    case ".json":
                    case ".xml":
                    case ".txt":
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// `ObservableCollection` raises change notifications, so a bound tree view picks up
        /// children added after binding.
        /// </summary>
        public ObservableCollection<FileTreeNodeDto> Children { get; set; } = new();
    }
    public class JuegoMetadataDto
    {
        public long? Id { get; set; }

        public string Titulo { get; set; }
        public string DescripcionEs { get; set; }

        public string BackgroundImage { get; set; }

        public DateTime? CachedAt { get; set; }

        /// <summary>
        /// Starts empty so callers can add screenshots without creating the list first.
        /// </summary>
        public List<JuegoScreenshotDto> Screenshots { get; set; } = new();
    }
    public class JuegoScreenshotDto
    {
        public string ImageUrl { get; set; }
        public int Orden { get; set; }
    }

    public class NewPathFileConfigServer
    {     
        public string ServidorId { get; set; } = string.Empty;       
        public string Nombre { get; set; } = string.Empty;       
        public string RutaArchivo { get; set; } = string.Empty;      
        /// <summary>
        /// A new record defaults to a text file that can be edited unless the caller overrides
        /// these.
        /// </summary>
        public string Tipo { get; set; } = "text";          
        public bool Editable { get; set; } = true;            
        public string? Descripcion { get; set; }
    }

    public class CrearServidorDto
    {
        /// <summary>
        /// `null!` silences the nullable warning only; a caller must set the name before the
        /// request is sent.
        /// </summary>
        public string NombreServidor { get; set; } = null!;
        public string UrlConexion { get; set; } = "dalletro.example";
        public string InfoServer { get; set; } = "Servidor creado. En fase de pruebas.";

        public int SteamAppId { get; set; }
        public string? SteamBeta { get; set; }
        /// <summary>
        /// A newly created server starts inactive and with `Operativo` 0.
        /// </summary>
        public bool EstaActivo { get; set; } = false;
        public string? UrlImagenServidor { get; set; }
        public int Operativo { get; set; } = 0;
        public string? ServidorIcono { get; set; }
        public string? UrlImagenLauncher { get; set; }

    }

    public sealed class CrearServidorResponseDto
    {
        public Guid ServerId { get; set; }
        public string Status { get; set; }
    }

    public sealed class ServerCreationStatusDto
    {
        /// <summary>
        /// Init-only, so these values can be set only in an object initializer or during
        /// deserialization, not changed afterwards.
        /// </summary>
        public Guid serverId { get; init; }
        public string status { get; init; }

        public string? message { get; init; } = string.Empty;
        public DateTime updatedAt { get; init; }


    }
    public class ServerResourceDto
    {
        public string? Nombre { get; set; } = null!;
        public string? Url { get; set; } = null!;
    }

    public class ServidorConfigArchivoDto
    {
        public int Id { get; set; }
        public string ServidorId { get; set; }
        public string Nombre { get; set; }
        public string Tipo { get; set; }
        public bool Editable { get; set; }
        public string? Descripcion { get; set; }
    }

    public class ServidorConfigContenidoDto
    {
        public int ArchivoId { get; set; }
        public string Nombre { get; set; }
        public string Tipo { get; set; }
        public string Contenido { get; set; }
    }

    public class ServidorDto
    {
        public string id { get; set; }
        public string nombre { get; set; }
        public string localpath { get; set; }
        public string rutaEjecutable { get; set; }
        public string rutaLog { get; set; }
        public bool estaActivo { get; set; }
        public string nombreEjecutable { get; set; }
        public string updatepath { get; set; }
        public string urlimage { get; set; }
        public string urlconection { get; set; }
        public string infoserver { get; set; }
        public string servidorescol { get; set; }
        public string claveArgs { get; set; }
        public string commandline { get; set; }
        public int operativo { get; set; }
        public string rutaStopServer { get; set; }

        /// <summary>
        /// Only the value 1 counts as operational; 0, 2 or any other value is treated as
        /// deactivated.
        /// </summary>
        public bool EsOperativo => operativo == 1;
        public string EstadoTexto => operativo == 1 ? "Operativo" : "Desactivado";
        /// <summary>
        /// A new brush is created on every read: transparent when operational, otherwise a partly
        /// transparent ARGB colour (alpha 102 of 255) that tints the row.
        /// </summary>
        public Microsoft.UI.Xaml.Media.Brush FondoFila =>
            operativo == 1
                ? new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent)
                : new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(102, 102, 34, 34));
    }

    public sealed class ServidorResumenDto
    {
        public string id { get; set; } = null!;
        public string nombre { get; set; } = null!;
        public string localpath { get; set; }=null;
        public string nombreEjecutable { get; set; } = null;
        public int operativo { get; set; }
        public string urlimage { get; set; }
        public string infoserver { get; set; }
        public string urlconection { get; set; }
        public string servidorescol { get; set; }

        /// <summary>
        /// Same rule as in `ServidorDto`: only `operativo == 1` reads as "Operativo".
        /// </summary>
        public string EstadoTexto => operativo == 1 ? "Operativo" : "Desactivado";
        public Microsoft.UI.Xaml.Media.Brush FondoFila =>
            operativo == 1
                ? new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent)
                : new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(102, 102, 34, 34));
    }

    public class ServidorSimpleDto
    {
        /// <summary>
        /// Prefix for icon URLs; `Servidorescol` is appended to it as a relative name.
        /// </summary>
        private const string BaseImageUrl =
            "https://dalletro.example/images/";
        public string Id { get; set; } = string.Empty;
        public string Nombre { get; set; } = string.Empty;
        public string Servidorescol { get; set; } = string.Empty;

        public bool EstaActivo { get; set; }
        public string UrlConection { get; set; }
        public string UrlImage { get; set; }
        public string InfoServer { get; set; }
        public string IconPath { get; private set; } = string.Empty;
        public string ImagePath { get; private set; } = string.Empty;


        /// <summary>
        /// With `Servidorescol` = "icons/a.ico" the URL is the base plus "icons/a.ico"; when it is
        /// blank, a fixed default icon URL is used.
        /// </summary>
        public string RemoteIconUrl =>
    string.IsNullOrWhiteSpace(Servidorescol)
        ? "https://dalletro.example/images/default.ico"
        : BaseImageUrl + Servidorescol;
        /// <summary>
        /// `Servidorescol` must be set before this is called. The local file name is its last path
        /// segment ("icons/a.ico" → "a.ico"), or "default.ico" when it is blank, matching the
        /// default remote URL.
        /// </summary>
        public async Task CargarIconoAsync()
        {
            string fileName = string.IsNullOrWhiteSpace(Servidorescol)
                ? "default.ico"
                : Path.GetFileName(Servidorescol);

            // `IconPath` is set from the helper's return value, so it stays empty until this await
            // completes.
            IconPath = await WinIU3_Dalletro_Launcher.Helpers.Cache.ImageCacheHelper.GetOrDownloadAsync(
                RemoteIconUrl, fileName
            );
        }
        public async Task CargarImagenAsync()
        {
            // With no image URL the method does nothing, and `ImagePath` keeps its previous value
            // (empty by default).
            if (string.IsNullOrWhiteSpace(UrlImage))
                return;

            // Uses the last segment of the URL as the cache file name, e.g. ".../img/map.png" →
            // "map.png". Two images with the same file name therefore share a name in the cache.
            string fileName = Path.GetFileName(UrlImage);

            ImagePath = await WinIU3_Dalletro_Launcher.Helpers.Cache.ImageCacheHelper.GetOrDownloadAsync(
                UrlImage, fileName, "games"
            );
        }
    }
}
