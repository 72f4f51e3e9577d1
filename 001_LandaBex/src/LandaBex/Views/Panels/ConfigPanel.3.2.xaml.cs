/*
 * Handles several sections of the settings panel: it lists cached Steam games with a
 * close-launcher toggle, scans a folder for PC games and adds the selected ones, stores folder
 * paths, imports, shares and generates .torrent files, loads and edits the user profile and avatar
 * against the API, and reacts to dock, startup and cache controls. Most handlers write into
 * SettingsManager.Settings and then call SettingsManager.Save so the change persists. A folder
 * scan fills _detectedPCGames, which then drives both the add button state and the add step.
 * Profile loading fills the _original* fields that the avatar and profile save paths fall back on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CmlLib.Core.Auth;
using CmlLib.Core.Events;
using CommunityToolkit.WinUI.UI.Controls;
using HtmlAgilityPack;
using InutilDock;
using InutilDockOverlayManager;
using LandaBex;
using LandaBex.Domain.Games;
using LandaBex.helpers;
using LandaBex.Helpers;
using LandaBex.Helpers.Fechas;
using LandaBex.Helpers.MainWindow;
using LandaBex.Helpers.Rutas;
using LandaBex.helpers.telegrambot;
using LandaBex.Helpers.Torrents;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Services.Api;
using LandaBex.Services.Info;
using LandaBex.Services.Managers;
using LandaBex.Services.Managers.Steam;
using MonoTorrent;
using MonoTorrent.Client;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using WinIU3_Dalletro_Launcher;
using WinIU3_Dalletro_Launcher.helpers;
using WinIU3_Dalletro_Launcher.Helpers.Apariencia;
using WinIU3_Dalletro_Launcher.Helpers.Auth;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using WinIU3_Dalletro_Launcher.Helpers.MainWindow;
using WinIU3_Dalletro_Launcher.Helpers.Modpack;
using WinIU3_Dalletro_Launcher.Helpers.Telegram;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinIU3_Dalletro_Launcher.Services.Integrations;
using WinIU3_Dalletro_Launcher.Services.Managers;
using WinIU3_Dalletro_Launcher.Services.Managers.Runtime;
using WinIU3_Dalletro_Launcher.Services.Managers.SteamLauncher;
using WinIU3_Dalletro_Launcher.Services.Torrents;
using WinIU3_Dalletro_Launcher.Services.UI;
using WinIU3_Dalletro_Launcher.Views;
using WinIU3_Dalletro_Launcher.Views.Modpacks;
using WinIU3_Dalletro_Launcher.Views.Modpacks.Core;
using Windows.Storage;
using Windows.Storage.Pickers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;
using WinUI3Localizer;
using WinUIEx;
using static LandaBex.Helpers.MainWindow.WindowsFileHelper;
using LandaBex.Helpers.Torrents;
using LandaBex.helpers.MainWindow;

namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel
{
    #region Steam

    /// <summary>
    /// Función LoadSteamGamesList
    /// </summary>
    private void LoadSteamGamesList()
    {
        // Drops entries marked ManualChecked and keeps one entry per AppId. GroupBy keeps
        // first-appearance order and First picks the earliest entry, so cached entries A(id 10),
        // B(id 10), C(id 20) give A, C.
        var gamesFiltrados = Inutil_Launcher.helpers.SteamHelper.ObtenerJuegosDesdeCache()
            .Where(j => !j.ManualChecked)
            .GroupBy(j => j.AppId)
            .Select(g => g.First())
            .ToList();

        // The saved list may be null; the empty set then marks every game as disabled. A HashSet
        // makes each per-game Contains a constant-time lookup instead of a list scan.
        var closeLauncherSet = SettingsManager.Settings.EnabledGameCloseLauncher?.ToHashSet()
                                ?? new HashSet<string>();
        // IsEnabled is true only when the game's AppId exactly matches a string in the saved
        // close-launcher list.
        var items = gamesFiltrados
            .Select(game => new SteamGameItem
            {
                AppId = game.AppId,
                Name = game.Name,
                IconPath = game.IconPath,
                IsEnabled = closeLauncherSet.Contains(game.AppId)
            })
            .ToList();

        // Assigning a new list replaces the repeater's items, so calling this method again
        // rebuilds all toggles from the current settings.
        IR_SteamGames.ItemsSource = items;
    }

    #endregion

    #region PCGames
    /// <summary>
    /// Función BTN_BrowseManualGamesFolder_Click
    /// </summary>
    private async void BTN_BrowseManualGamesFolder_Click(object sender, RoutedEventArgs e)
    {
        // The picker is parented with the HWND from GetWindowHandle; a null folder means the user
        // cancelled, and nothing changes.
        var folder = await SelectFolderHelper.SelectFolder(GetWindowHandle());
        if (folder != null)
        {
            // The path is stored, persisted, and mirrored into the text box, which
            // BTN_ScanCarpet_Click reads as the folder to scan.
            SettingsManager.Settings.ManualGamesFolderPath = folder.Path;
            SettingsManager.Save(SettingsManager.Settings);
            TB_ManualGamesFolder.Text = folder.Path;
        }
    }
    /// <summary>
    /// Función BTN_ScanPCGames_Click
    /// </summary>
    private async void BTN_ScanPCGames_Click(object sender, RoutedEventArgs e)
    {
        // Obtener ruta seleccionada por el usuario
        string folderPath = SettingsManager.Settings.ManualGamesFolderPath;

        // A prompt appears only when no folder is stored yet; with a saved path this handler
        // changes nothing.
        if (string.IsNullOrWhiteSpace(folderPath))
        {
            var folder = await SelectFolderHelper.SelectFolder(GetWindowHandle());
            // Cancelling here leaves the stored setting empty, so the next click prompts again.
            if (folder == null) return;

            folderPath = folder.Path;

            // Guardar ruta en ajustes
            SettingsManager.Settings.ManualGamesFolderPath = folderPath;
            SettingsManager.Save(SettingsManager.Settings);

            TB_ManualGamesFolder.Text = folderPath;
        }
    }

    /// <summary>
    /// Función BTN_ScanCarpet_Click
    /// </summary>
    private async void BTN_ScanCarpet_Click(object sender, RoutedEventArgs e)
    {
        // The scan uses the text box rather than the setting, so whatever path the box shows is
        // the folder searched.
        string ruta = TB_ManualGamesFolder.Text;
        if (!Directory.Exists(ruta))
        {
            // An invalid path only updates the status; the progress panel is never shown and the
            // previous results stay in place.
            TB_ScanStatus.Text = "❌ Ruta no válida";
            return;
        }

        ScanProgressPanel.Visibility = Visibility.Visible;
        TB_ScanStatus.Text = "Buscando juegos...";

        // The short delay yields to the UI loop so the progress panel and status text can render
        // before the scan starts.
        await Task.Delay(100); // deja que se pinte la UI

        // A fresh list per scan discards earlier results and their selections, so games from a
        // previously scanned folder cannot be added afterwards.
        _detectedPCGames = new List<PCGameDetected>();

        // The helper returns JuegosDetectados; each entry carries a name, an executable path and a
        // folder size.
        var resultado = await GameScannerHelper.EscanearRutaAsync(ruta);

        foreach (var game in resultado.JuegosDetectados)
        {
            // A temporary JuegoIndividual uses the executable as its icon source so PCGameHelper
            // can store an icon taken from it.
            var juegoTemp = new JuegoIndividual
            {
                Nombre = game.Nombre,
                RutaEjecutable = game.Executable,
                IconPath = game.Executable
            };

            string iconoFinal = LandaBex.Helpers.PCGameHelper.GuardarIconoJuego(juegoTemp);

            // Each detected game keeps its name, executable, folder size and an in-memory icon
            // from IconoDesdeExe, which may be null. IsSelected is not set here; the results list
            // toggles it.
            _detectedPCGames.Add(new PCGameDetected
            {
                Nombre = game.Nombre,
                RutaEjecutable = game.Executable,
                Icono = IconoDesdeExe(game.Executable),
                Tamano = game.TamanoCarpeta,
            });
        }

        // Right after a scan the button is enabled only if some new entry already reports
        // IsSelected.
        UpdateAddButtonState();

        // Assigned after the loop, because a plain List raises no change notifications and items
        // added later would not appear.
        IR_PCGamesResults.ItemsSource = _detectedPCGames;
        TB_ScanStatus.Text = $"Encontrados {_detectedPCGames.Count} juegos";
        ScanProgressPanel.Visibility = Visibility.Collapsed;
    }

    private void UpdateAddButtonState()
    {
        // Any returns false on an empty list, so a scan with zero games leaves the add button
        // disabled.
        BTN_AddPCGames.IsEnabled = _detectedPCGames.Any(g => g.IsSelected);
    }



    /// <summary>
    /// Turns the executable's associated icon into a WinUI BitmapImage by encoding it as PNG in
    /// memory. Any failure, such as a missing file or a bad path, returns null instead of throwing,
    /// so a game without an icon can still be listed.
    /// </summary>
    public BitmapImage? IconoDesdeExe(string exe)
    {
        try
        {
            using var icon = System.Drawing.Icon.ExtractAssociatedIcon(exe);
            if (icon == null) return null;

            using var bmp = icon.ToBitmap();
            using var ms = new MemoryStream();

            // Save leaves the stream position at the end; rewinding is needed so SetSource reads
            // the PNG from its first byte.
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Seek(0, SeekOrigin.Begin);

            var image = new BitmapImage();
            image.SetSource(ms.AsRandomAccessStream());

            return image;
        }
        catch
        {
            return null;
        }
    }



    /// <summary>
    /// Función BTN_AddPCGames_Click
    /// </summary>
    private void BTN_AddPCGames_Click(object sender, RoutedEventArgs e)
    {
        // Counts the games passed to AñadirJuego, for the final message.
        int añadidos = 0;

        // Only entries checked in the results list are added; each becomes a JuegoIndividual filed
        // under the "PC Games" category.
        foreach (var game in _detectedPCGames.Where(x => x.IsSelected))
        {

            // Crear JuegoIndividual desde el juego detectado
            var juego = new JuegoIndividual
            {
                Nombre = game.Nombre,
                RutaEjecutable = game.RutaEjecutable,
                IconPath = LandaBex.Helpers.PCGameHelper.GuardarBitmapComoPng(game.Icono, game.Nombre)
            };


            // The count is raised before the add call, so it counts every selected game that was
            // attempted.
            añadidos++;
            LandaBex.Helpers.PCGameHelper.AñadirJuego(juego, "PC Games");
        }

        // A WinForms message box reports the total; with nothing selected it reports 0.
        System.Windows.Forms.MessageBox.Show(añadidos + " Juegos añadidos ✔correctamente");

    }

    private async void PCGameItemSelectionChanged(object sender, RoutedEventArgs e)
    {
        // Deferring the re-check by one turn of the UI loop lets the toggle's change settle before
        // UpdateAddButtonState reads IsSelected.
        await Task.Yield();     // 💥 espera 1 ciclo de UI y evita el congelado
        UpdateAddButtonState();
    }
    #endregion

    #region Descargas

    /// <summary>
    /// Stores the download folder; it uses a different folder helper from the PC-games browse
    /// button but follows the same save-and-mirror steps.
    /// </summary>
    private async void BTN_SetDownloadFolder(object sender, RoutedEventArgs e)
    {
        // A null result means the picker was cancelled and the current setting is kept.
        var folder = await InutilFileHelper.SelectFolder(GetWindowHandle());

        if (folder != null)
        {
            SettingsManager.Settings.DownloadFolderPath = folder.Path;
            SettingsManager.Save(SettingsManager.Settings);
            TB_DownloadFolderPath.Text = folder.Path;
        }
    }

    #endregion

    #region Torrents

    /// <summary>
    /// Passes this instance to WindowNative.GetWindowHandle; the HWND it returns parents every
    /// folder and file picker opened from this panel.
    /// </summary>
    private nint GetWindowHandle()
    {
        // 💡 WinUI exige HWND de ventana principal
        return WinRT.Interop.WindowNative.GetWindowHandle(this);
    }
    private bool EsUrl(string s)
    {
        return Uri.TryCreate(s, UriKind.Absolute, out var uri)
               && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
    #endregion

    #region Desactualizados
    /// <summary>
    /// Lets the user pick a .torrent file and hands its path to AbrirAddTorrentDialogConRutaAsync,
    /// showing any exception from that step in an error dialog.
    /// </summary>
    private async void BTN_AñadirTorrentDesdeLista_Click(object sender, RoutedEventArgs e)
    {
        // Usamos WinUI FileOpenPicker porque funciona en WinUI3
        var picker = new FileOpenPicker();
        // A FileOpenPicker in a desktop WinUI 3 app needs an owner window set through
        // InitializeWithWindow before it can be shown.
        WinRT.Interop.InitializeWithWindow.Initialize(picker, GetWindowHandle());

        picker.FileTypeFilter.Add(".torrent");

        var file = await picker.PickSingleFileAsync();
        // A null file means the picker was cancelled.
        if (file == null) return;

        // Obtenemos la ruta REAL del .torrent para leer las trackers
        string torrentPath = file.Path;

        try
        {
            // A picked StorageFile can report an empty Path, for example when it comes from a
            // virtual location; that case falls to the else branch.
            if (!string.IsNullOrWhiteSpace(torrentPath))
            {
                await AbrirAddTorrentDialogConRutaAsync(torrentPath);
            }
            else
            {
                // Caso raro: crear un archivo vacío en cache para MonoTorrent
                string cacheTemp = TorrentPaths.GetTemp();
                // The fixed name means each such import overwrites the previous imported.torrent
                // in the temp folder.
                string tempTorrent = System.IO.Path.Combine(cacheTemp, "imported.torrent");
                System.IO.File.WriteAllText(tempTorrent, "");

                // The path passed here is not empty, so the dialog method takes its copy branch
                // for this placeholder file.
                await AbrirAddTorrentDialogConRutaAsync(tempTorrent);
            }
        }
        catch (Exception ex)
        {
            await MostrarError("❌ Error al añadir el torrent: " + ex.Message);
        }
    }


    /// <summary>
    /// Copies the chosen .torrent to a randomly named file in the torrent temp folder, shows the
    /// info dialog on that copy, and only after the user confirms copies it again to a GUID-named
    /// file in the torrent store, then opens the torrent overlay. Working on copies leaves the
    /// user's own file untouched.
    /// </summary>
    private async Task AbrirAddTorrentDialogConRutaAsync(string rutaTorrentOriginal)
    {
        string tempTorrent;

        // --- CASO ESPECIAL: rutaTorrentOriginal está VACÍA ---
        if (string.IsNullOrWhiteSpace(rutaTorrentOriginal))
        {
            // SIEMPRE copiamos a temp, ya que MonoTorrent necesita ruta válida

            string tempDir = TorrentPaths.GetTemp();
            // GetRandomFileName returns a random name such as "abcd1234.xyz", so the file becomes
            // "abcd1234.xyz.torrent" and cannot clash with an earlier import.
            string tempName = System.IO.Path.GetRandomFileName() + ".torrent";
            tempTorrent = System.IO.Path.Combine(tempDir, tempName);

            // archivo vacío válido
            System.IO.File.WriteAllText(tempTorrent, "");
        }
        else
        {
            // --- CASO NORMAL: archivo existente, copiamos a cache ---

            if (!System.IO.File.Exists(rutaTorrentOriginal))
            {
                // The error dialog is started without awaiting it, so the method returns at once
                // while the dialog is still open.
                _ = MostrarError("❌ El archivo .torrent no existe.");
                return;
            }

            // The copy keeps the source file's extension; a file without one gets ".torrent".
            string ext = System.IO.Path.GetExtension(rutaTorrentOriginal);
            if (string.IsNullOrWhiteSpace(ext))
                ext = ".torrent";

            string tempDir = TorrentPaths.GetTemp();
            string tempName = System.IO.Path.GetRandomFileName() + ext;
            tempTorrent = System.IO.Path.Combine(tempDir, tempName);

            // Overwrite is allowed because the random name should not already exist; the copy is
            // what the dialog reads from then on.
            System.IO.File.Copy(rutaTorrentOriginal, tempTorrent, overwrite: true);
        }

        // === CREAR EL DIÁLOGO ===
        var dialog = new WinIU3_Dalletro_Launcher.Services.Managers.Runtime.DownloadTorrentInfoDialog(
            tempTorrent,
            TorrentPaths.GetTemp()
        );

        // A ContentDialog in WinUI 3 needs a XamlRoot to know where to show; this panel's root is
        // used.
        dialog.XamlRoot = this.XamlRoot;

        // The dialog receives the temp copy and the temp folder; its Resultado is filled only when
        // the user confirms with valid data.
        var result = await dialog.ShowAsync();

        // Cancel, close, or a missing Resultado ends here and leaves only the temp copy behind.
        if (result != ContentDialogResult.Primary || dialog.Resultado is null)
            return;

        var resultado = dialog.Resultado;

        // === GUARDAR EL TORRENT FINAL ===
        string idTmp = Guid.NewGuid().ToString();
        // A new GUID per import gives each stored torrent its own id; GetTorrentFile maps an id to
        // a path, the same lookup Compartir does with a download's Id.
        string finalPath = TorrentPaths.GetTorrentFile(idTmp);
        // The confirmed temp copy becomes the stored .torrent under that id.
        System.IO.File.Copy(tempTorrent, finalPath, overwrite: true);

        // === ACTUALIZAR UI SI existe un control TB_RutaTorrentDescargasFinal ===
        try
        {
            (this.FindName("TB_RutaTorrentDescargasFinal") as TextBlock)!.Text = finalPath;
        }
        catch { }

        // === MOSTRAR OVERLAY ===
        MainWindow.TorrentOverlayOpen();
    }


    /// <summary>
    /// Función Compartir
    /// </summary>
    private async Task Compartir(TorrentDownload item)
    {
        // Uploads a download's stored .torrent and optional cover image as Base64 through
        // ArchivosApiClient, reporting the outcome in a dialog; any exception becomes an error
        // dialog too.
        try
        {
            // === 1) Obtener el .torrent ===
            string torrentPath = TorrentPaths.GetTorrentFile(item.Id);

            // The .torrent is looked up by the download's Id; without the file there is nothing to
            // share.
            if (!System.IO.File.Exists(torrentPath))
            {
                await MostrarError("❌ No se encontró el archivo .torrent.");
                return;
            }

            byte[] torrentBytes = await System.IO.File.ReadAllBytesAsync(torrentPath);
            // Base64 turns every 3 bytes into 4 characters, so a 300-byte .torrent becomes a
            // 400-character string.
            string torrentBase64 = Convert.ToBase64String(torrentBytes);

            // === 2) Imagen ===
            string imageBase64 = "";
            // Both image fields stay empty strings unless ImageUrl names an existing local file; a
            // remote URL fails File.Exists and is not attached.
            string imageName = "";

            if (!string.IsNullOrWhiteSpace(item.ImageUrl) && System.IO.File.Exists(item.ImageUrl))
            {
                imageBase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(item.ImageUrl));
                imageName = System.IO.Path.GetFileName(item.ImageUrl);
            }

            // === 3) Crear payload ===
            var payload = new LandaBex.Models.TorrentSharePayload
            {
                Title = item.Title,
                EncryptedTorrentBase64 = torrentBase64,
                TorrentFileName = System.IO.Path.GetFileName(torrentPath),

                ImageBase64 = imageBase64,
                ImageFileName = imageName,

                Categoria = item.Category,
                Compartir = true
            };

            // === 4) Enviar a API ===
            var api = new WinIU3_Dalletro_Launcher.Services.Api.ArchivosApiClient(new HttpClient());

            // A null return means the upload failed; any other value is the id the API assigned
            // and is shown to the user.
            long? result = await api.SubirAsync(payload);

            if (result == null)
            {
                await MostrarError("❌ Error al compartir el torrent en la API.");
                return;
            }

            await MostrarOk($"✔ Torrent compartido correctamente. ID: {result}");
        }
        catch (Exception ex)
        {
            await MostrarError("❌ Error al compartir torrent: " + ex.Message);
        }
    }
    /// <summary>
    /// Función MostrarError
    /// </summary>
    private async Task MostrarError(string msg)
    {
        // Shows a single-button error dialog on this panel's XamlRoot and waits until it is
        // closed.
        var d = new ContentDialog
        {
            Title = "Error",
            Content = msg,
            CloseButtonText = "Cerrar",
            XamlRoot = this.XamlRoot
        };
        await d.ShowAsync();
    }
    /// <summary>
    /// Función MostrarOk
    /// </summary>
    private async Task MostrarOk(string msg)
    {
        // Same dialog shape as MostrarError, with a success title.
        var d = new ContentDialog
        {
            Title = "Éxito",
            Content = msg,
            CloseButtonText = "Cerrar",
            XamlRoot = this.XamlRoot
        };
        await d.ShowAsync();
    }
    #endregion

    #region Ventana Crear Torrent

    private async void BTN_CrearTorrent_Click(object sender, RoutedEventArgs e)
    {
        // Both inputs are trimmed; the null-conditional keeps a null Text from throwing.
        var magnet = TB_MagnetNuevo.Text?.Trim();
        var nombre = TB_NombreTorrent.Text?.Trim();

        // The magnet text must start with "magnet:?" exactly; the check is case-sensitive, so
        // "MAGNET:?" is rejected, and invalid input simply returns with no message.
        if (string.IsNullOrWhiteSpace(magnet) || !magnet.StartsWith("magnet:?"))
            return;

        if (string.IsNullOrWhiteSpace(nombre))
            return;

        // Each character not allowed in file names becomes an underscore, so "Game: Part 1"
        // becomes "Game_ Part 1".
        foreach (var c in System.IO.Path.GetInvalidFileNameChars())
            nombre = nombre.Replace(c, '_');

        // The folder comes from the text box when it exists, otherwise from DownloadsRoot;
        // CreateDirectory does nothing if the folder already exists.
        var folder = GetTorrentOutputFolder();
        Directory.CreateDirectory(folder);

        var ruta = System.IO.Path.Combine(folder, nombre + ".torrent");

        var item = new TorrentGenerationItem
        {
            MagnetLink = magnet,
            NombreArchivo = nombre + ".torrent",
            RutaSalida = ruta,
            Estado = TorrentGenerationStatus.Generando
        };

        // The item is added before generation starts so the task list shows it in the Generando
        // state while the conversion runs.
        _torrentTasks.Add(item);

        await EjecutarGeneracionAsync(item);
    }

    /// <summary>
    /// Resets the item to Generando with no error, converts the magnet link into a .torrent at
    /// RutaSalida with a 60-second limit, and records Completado or, on any exception, Fallido with
    /// the exception message.
    /// </summary>
    private async Task EjecutarGeneracionAsync(TorrentGenerationItem item)
    {
        item.Estado = TorrentGenerationStatus.Generando;
        item.Error = "";

        try
        {
            // The using declaration disposes the converter when the method leaves, after success
            // or failure.
            using var converter = new MagnetToTorrentConverter();

            await converter.ConvertAsync(
                item.MagnetLink,
                item.RutaSalida,
                TimeSpan.FromSeconds(60) // ← TIMEOUT OPCIONAL
            );

            item.Estado = TorrentGenerationStatus.Completado;
        }
        catch (Exception ex)
        {
            item.Estado = TorrentGenerationStatus.Fallido;
            item.Error = ex.Message;
        }
    }


    /// <summary>
    /// Downloads an image and saves it as a 200x300 JPEG with a unique name in the system temp
    /// folder, returning that path. The download is awaited through .Result, so the method returns
    /// only after it completes or throws.
    /// </summary>
    public static string DescargarImagenTemporal(string url)
    {
        // carpeta temporal
        string tempFolder = Path.GetTempPath();

        // nombre único
        string fileName = $"cover_{Guid.NewGuid():N}.jpg";

        // The "N" format writes the GUID as 32 hex digits without dashes, giving names such as
        // cover_<32 digits>.jpg.
        string finalPath = Path.Combine(tempFolder, fileName);

        using HttpClient http = new();
        byte[] bytes = http.GetByteArrayAsync(url).Result;

        using var ms = new MemoryStream(bytes);
        using System.Drawing.Image src = System.Drawing.Image.FromStream(ms);

        using System.Drawing.Bitmap portada = new System.Drawing.Bitmap(200, 300);
        using System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(portada);

        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        // Drawing into the full 200x300 rectangle stretches the source without keeping its aspect
        // ratio; a 400x400 image is squeezed horizontally, unlike CrearPortada200x300, which
        // crops.
        g.DrawImage(src, 0, 0, 200, 300);

        portada.Save(finalPath, System.Drawing.Imaging.ImageFormat.Jpeg);

        return finalPath;
    }

    /// <summary>
    /// Función BTN_ReintentarTorrent_Click
    /// </summary>
    private async void BTN_ReintentarTorrent_Click(object sender, RoutedEventArgs e)
    {

    }



    /// <summary>
    /// Validates the path, throwing ArgumentException for an empty one and FileNotFoundException
    /// for a missing file, then writes a cropped 200x300 JPEG cover to the temp folder and returns
    /// its path.
    /// </summary>
    public static string CrearPortada200x300DesdeArchivo(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            throw new ArgumentException("Ruta vacía", nameof(filePath));

        if (!File.Exists(filePath))
            throw new FileNotFoundException("No existe la imagen", filePath);

        string tempFolder = Path.GetTempPath();
        string fileName = $"cover_{Guid.NewGuid():N}.jpg";
        string finalPath = Path.Combine(tempFolder, fileName);

        // Image.FromFile keeps the source file locked until the image is disposed at the end of
        // this method.
        using var src = System.Drawing.Image.FromFile(filePath);
        using var portada = CrearPortada200x300(src);

        portada.Save(finalPath, System.Drawing.Imaging.ImageFormat.Jpeg);

        return finalPath;
    }



    /// <summary>
    /// Función CrearPortada200x300
    /// </summary>
    private static System.Drawing.Bitmap CrearPortada200x300(System.Drawing.Image img)
    {
        // Returns a 200x300 bitmap filled with the image scaled to cover the whole area and
        // centred; the caller owns and must dispose it.
        var bmp = new System.Drawing.Bitmap(200, 300);

        using var g = System.Drawing.Graphics.FromImage(bmp);
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        // Black shows only where the scaled image leaves pixels uncovered, such as a one-pixel gap
        // from truncating newW or newH.
        g.Clear(System.Drawing.Color.Black);

        float ratioW = 200f / img.Width;
        float ratioH = 300f / img.Height;
        // Taking the larger ratio makes the image cover both dimensions. For 400x400: ratioW 0.5,
        // ratioH 0.75, ratio 0.75, giving 300x300.
        float ratio = Math.Max(ratioW, ratioH);

        // The casts truncate, so a scaled size such as 200.9 becomes 200.
        int newW = (int)(img.Width * ratio);
        int newH = (int)(img.Height * ratio);

        // Negative offsets centre the overflow: for the 300x300 example, left is (200-300)/2 = -50
        // and top is 0, cropping 50 pixels from each side.
        int left = (200 - newW) / 2;
        int top = (300 - newH) / 2;

        g.DrawImage(img, left, top, newW, newH);

        return bmp;
    }


    /// <summary>
    /// Función GetTorrentOutputFolder
    /// </summary>
    private string GetTorrentOutputFolder()
    {
        // Uses the text box folder only when it is non-empty and already exists; anything else
        // falls back to TorrentPaths.DownloadsRoot.
        var folder = TB_TorrentCreateFolder.Text?.Trim();

        if (!string.IsNullOrWhiteSpace(folder) &&
            Directory.Exists(folder))
            return folder;

        return TorrentPaths.DownloadsRoot;
    }

    #endregion

    #region Perfil Usuario

    /// <summary>
    /// Función BTN_CambiarAvatar_Click
    /// </summary>
    private async void BTN_CambiarAvatar_Click(object sender, RoutedEventArgs e)
    {
        // Avatar changes need a stored session whose TieneTorrent is true; otherwise an
        // information dialog is shown and nothing changes.
        var session = WinIU3_Dalletro_Launcher.Helpers.Auth.LoginSessionManager.CargarSesion();

        // ==========================================
        // 🔒 USUARIO SIN TORRENT
        // ==========================================
        if (session == null || !session.TieneTorrent)
        {
            var dlg = new ContentDialog
            {
                Title = "Función deshabilitada",
                Content = "No tienes Torrent, no puedes cambiar la foto de perfil.",
                CloseButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };

            await dlg.ShowAsync();
            return;
        }

        // 🔥 RECUPERAR EL UsuarioId Y OTROS DATOS
        var usuarioId = session.UsuarioId;
        // The editor starts from the avatar loaded from the session at profile load, not from any
        // unsaved change made since.
        var imagenActual = _originalAvatarBase64;

        // Abrir ventana de edición de avatar
        var win = new EditarAvatarWindow(imagenActual);
        // The editor opens in its own window; EsperarResultado completes when it closes, and null
        // means the user cancelled.
        win.Activate();
        win.CenterOnScreen();

        var resultado = await win.EsperarResultado();

        if (resultado == null)
            return;

        // Keeps the previous image source and Base64 so they can be restored if saving to the API
        // fails.
        var fuenteAnterior = IMG_UserAvatar.Source;
        var avatarAnterior = _avatarBase64;

        // Mostrar
        IMG_UserAvatar.Source = resultado.Preview;
        // The new avatar is shown and announced before the API call, so listeners update at once
        // and are rolled back on failure.
        _avatarBase64 = resultado.Base64;


        // The session helper is notified with the new Base64 so other parts of the app can refresh
        // their avatar.
        WinIU3_Dalletro_Launcher.Services.Info.Session.NotificarAvatarCambiado(resultado.Base64);

        // Guardar en API
        try
        {
            // 1️⃣ Crear cliente HTTP con BaseAddress ya configurada
            var http = ApiClientFactory.CreateWithAuth();

            // 2️⃣ Crear API client
            var api = new UsuarioApiClient(http);

            // 3️⃣ DTO
            var avatarDto = new
            {
                AvatarBase64 = _avatarBase64
            };

            // 4️⃣ Llamada a /api/usuarios/foto/{id}
            await api.ActualizarImagenAsync(usuarioId, avatarDto);

            // After a successful save, listeners are notified again with the stored value.
            if (!string.IsNullOrWhiteSpace(_avatarBase64))
                WinIU3_Dalletro_Launcher.Services.Info.Session.NotificarAvatarCambiado(_avatarBase64);

            // The local session is updated too, so the next CargarSesion returns the new avatar;
            // if _avatarBase64 were null, the original avatar is kept.
            var user = LoginSessionManager.CargarSesion();
            if (user != null)
            {
                user.ImagenBase64 = _avatarBase64 ?? _originalAvatarBase64;
                LoginSessionManager.GuardarSesion(user);
            }

        }

        catch (HttpRequestException ex)
        {
            // Only HttpRequestException is caught here; other exceptions from the save leave the
            // new avatar in place.
            System.Diagnostics.Debug.WriteLine("API Error: " + ex.Message);

            // The shown image and the stored Base64 return to their values from before the edit.
            IMG_UserAvatar.Source = fuenteAnterior;
            _avatarBase64 = avatarAnterior;

            // Listeners are told about the restored avatar only when there is one to show.
            var avatarRestaurado = avatarAnterior ?? _originalAvatarBase64;
            if (!string.IsNullOrWhiteSpace(avatarRestaurado))
                WinIU3_Dalletro_Launcher.Services.Info.Session.NotificarAvatarCambiado(avatarRestaurado);

            await MostrarError("❌ No se pudo guardar la foto de perfil: " + ex.Message);
            return;
        }
    }

    /// <summary>
    /// Función CargarPerfilUsuarioDesdeLogin
    /// </summary>
    public async Task CargarPerfilUsuarioDesdeLogin()
    {
        // Loads the profile through CargarPerfilUsuarioAsync.
        await CargarPerfilUsuarioAsync();
    }

    /// <summary>
    /// Función CargarPerfilUsuarioAsync
    /// </summary>
    public async Task CargarPerfilUsuarioAsync()
    {
        // Any exception during loading is written to the debug output only; fields filled before
        // the failure stay filled.
        try
        {
            // 🔥 0. Cargar sesión del login y pintar avatar inmediatamente
            var session = WinIU3_Dalletro_Launcher.Helpers.Auth.LoginSessionManager.CargarSesion();

            // Session values are shown first, without waiting for the network, so the form is not
            // blank while the API call runs.
            if (session != null)
            {
                TB_Nombre.Text = session.Nombre;
                TB_Email.Text = session.Email;
                TB_Gamertag.Text = session.Gamertag;

                if (!string.IsNullOrWhiteSpace(session.ImagenBase64))
                {
                    try
                    {
                        // A malformed Base64 string throws here, and the catch shows the default
                        // avatar; _originalAvatarBase64 is set only when decoding succeeds.
                        var bytes = Convert.FromBase64String(session.ImagenBase64);
                        using var ms = new MemoryStream(bytes);

                        var bmp = new BitmapImage();
                        bmp.SetSource(ms.AsRandomAccessStream());

                        _originalAvatarBase64 = session.ImagenBase64;
                        IMG_UserAvatar.Source = bmp;
                    }
                    catch
                    {
                        IMG_UserAvatar.Source = new BitmapImage(
                            new Uri("ms-appx:///Assets/default_avatar.png")
                        );
                    }
                }
            }

            // 1. Si no hay email, no consultamos a la API
            if (session == null || string.IsNullOrWhiteSpace(session.Email))
                return;

            // 2. Obtener datos actuales del usuario por email
            var api = new LandaBex.Services.Api.UsuarioApiClient(new HttpClient());
            // Fresh user data is fetched by the session's email; a null result keeps the session
            // values already shown.
            var usuario = await api.ObtenerUsuarioPorEmailAsync(session.Email);

            if (usuario == null)
                return;

            // 3. Rellenar campos del formulario
            TB_Nombre.Text = usuario.Nombre ?? TB_Nombre.Text;
            // Name, email and gamertag keep the session values when the server returns null, while
            // phone, region, country and city are cleared to empty.
            TB_Email.Text = usuario.Email ?? TB_Email.Text;
            TB_Gamertag.Text = usuario.GamerTag ?? TB_Gamertag.Text;
            TB_Telefono.Text = usuario.Telefono ?? "";
            TB_Provincia.Text = usuario.ComunidadAutonoma ?? "";
            TB_Pais.Text = usuario.Pais ?? "";
            TB_Ciudad.Text = usuario.Ciudad ?? "";

            // 🔥 Guardamos valores originales para comparar después
            _originalNombre = usuario.Nombre;
            // The server values, including nulls, become the originals that later edits are
            // compared against.
            _originalEmail = usuario.Email;
            _originalGamertag = usuario.GamerTag;
            _originalTelefono = usuario.Telefono;
            _originalCiudad = usuario.Ciudad;
            _originalProvincia = usuario.ComunidadAutonoma;
            _originalPais = usuario.Pais;

            // Rol is compared after lowering its case, so "Admin" counts as admin. A null Rol
            // throws here and the outer catch ends loading before the avatar step; EsAdmin is only
            // ever set to true.
            if (usuario.Rol.ToLower() == "admin")
            {
                // NO modifico ni toco nada del botón o del título
                WinIU3_Dalletro_Launcher.Services.Info.Session.EsAdmin = true;
            }

            // ============================================================
            // 🔥 4. Cargar avatar: SIEMPRE TIENE PRIORIDAD EL DEL SERVIDOR
            // ============================================================
            if (!string.IsNullOrWhiteSpace(usuario.ImagenBase64))
            {
                // A server avatar that fails to decode falls back to the default image, not to the
                // session image.
                try
                {
                    var bytes = Convert.FromBase64String(usuario.ImagenBase64);

                    using var ms = new MemoryStream(bytes);
                    var bmp = new BitmapImage();
                    bmp.SetSource(ms.AsRandomAccessStream());

                    IMG_UserAvatar.Source = bmp; // 👈 GANA el del servidor SIEMPRE
                }
                catch
                {
                    IMG_UserAvatar.Source = new BitmapImage(
                        new Uri("ms-appx:///Assets/default_avatar.png")
                    );
                }
            }
            else if (!string.IsNullOrWhiteSpace(session.ImagenBase64))
            {
                // Reached only when the server has no avatar; the session image is decoded again
                // here.
                try
                {
                    var bytes = Convert.FromBase64String(session.ImagenBase64);

                    using var ms = new MemoryStream(bytes);
                    var bmp = new BitmapImage();
                    bmp.SetSource(ms.AsRandomAccessStream());

                    IMG_UserAvatar.Source = bmp;   // 👈 Solo si el servidor no tiene nada
                }
                catch
                {
                    IMG_UserAvatar.Source = new BitmapImage(
                        new Uri("ms-appx:///Assets/default_avatar.png")
                    );
                }
            }
            else
            {
                // Avatar por defecto
                IMG_UserAvatar.Source = new BitmapImage(
                    new Uri("ms-appx:///Assets/default_avatar.png")
                );
            }
        }
        catch (Exception ex)
        {
            // Loading failures stay silent in the UI and are only logged.
            System.Diagnostics.Debug.WriteLine("❌ Error cargando perfil: " + ex.Message);
        }
    }

    /// <summary>
    /// Función GuardarPerfilUsuarioAsync
    /// </summary>
    private async Task GuardarPerfilUsuarioAsync()
    {
        // Sends the trimmed form fields, the machine name and the current or original avatar to
        // the API; the gamertag box is not part of the DTO.
        try
        {
            var api = new LandaBex.Services.Api.UsuarioApiClient(new HttpClient());

            var dto = new LandaBex.Domain.Users.UsuarioUpdateDto
            {
                nombre = TB_Nombre.Text.Trim(),
                telefono = TB_Telefono.Text.Trim(),
                ciudad = TB_Ciudad.Text.Trim(),
                email = TB_Email.Text.Trim(),
                MachineName = Environment.MachineName,
                avatarPersonalizado = _avatarBase64 ?? _originalAvatarBase64,
                comunidadAutonoma = TB_Provincia.Text.Trim(),
                pais = TB_Pais.Text.Trim()
            };

            // A false result is only logged; the form keeps the edited values either way.
            bool ok = await api.ActualizarDatosUsuarioAsync(dto);

            if (ok)
            {
                // On success, listeners receive the avatar only when it was edited in this
                // session.
                if (!string.IsNullOrWhiteSpace(_avatarBase64))
                    WinIU3_Dalletro_Launcher.Services.Info.Session.NotificarAvatarCambiado(_avatarBase64);

                // The saved name is announced so other views showing it can refresh.
                WinIU3_Dalletro_Launcher.Services.Info.Session.NotificarNombreCambiado(dto.nombre);   // 🔥 aquí

                System.Diagnostics.Debug.WriteLine("✔ Perfil actualizado correctamente");
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("❌ Error al actualizar usuario");
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine("❌ Error guardando perfil: " + ex.Message);
        }
    }

    #endregion

    #region Dock

    /// <summary>
    /// Until the dock panel is marked loaded, changes are ignored, so values assigned while the
    /// controls are populated do not trigger a read-back and dock refresh.
    /// </summary>
    private void OnDockSettingChanged(object sender, object e)
    {
        if (!_dockPanelIsLoaded) return;
        // Settings are read from the controls before the main window refreshes the dock, so the
        // refresh sees the new values.
        ReadSettingsFromUI();
        MainWindow.Instance?.ActualizarDockDesdeSettings();
    }

    private void TS_InutilDockCustom_Toggled(object sender, RoutedEventArgs e)
    {
        // Shows the custom dock games panel only while the toggle is on.
        Panel_CustomDockGames.Visibility = TS_InutilDockCustom.IsOn ? Visibility.Visible : Visibility.Collapsed;
    }

    private void OnDockColorChanged(ColorPicker sender, ColorChangedEventArgs args)
    {
        if (!_dockPanelIsLoaded) return;
        // Detectamos qué color se está editando
        var tipo = ((ComboBoxItem)CB_ColorTarget.SelectedItem).Tag.ToString();

        // The selected item's Tag picks the target: "iconos" sets the icon background and "fondo"
        // sets the dock background; any other tag saves the settings unchanged.
        LauncherSettings settings = SettingsManager.Settings;

        // The chosen color is stored as a hex string.
        string hex = LandaBex.Helpers.ColorHelper.ToHex(args.NewColor);

        if (tipo == "iconos")
        {
            settings.DockIconBackgroundHex = hex;
        }
        else if (tipo == "fondo")
        {
            // Fondo del dock normal
            settings.DockBackgroundHex = hex;

            // ⚠️ Si el usuario está cambiando el color, desactivamos transparente
            settings.DockBackgroundTransparent = false;
            // The checkbox is unchecked as well, so the control matches the setting that was just
            // turned off.
            CB_DockBackgroundTransparent.IsChecked = false;
        }

        // Settings are saved before the dock refresh so both use the same values.
        SettingsManager.Save(settings);

        MainWindow.Instance?.ActualizarDockDesdeSettings();
    }


    #endregion

    #region Toogles

    /// <summary>
    /// Función OnStartWindowsChanged
    /// </summary>
    private void OnStartWindowsChanged(object sender, RoutedEventArgs e)
    {
        // Only a ToggleSwitch sender is handled; any other sender is ignored.
        if (sender is ToggleSwitch ts)
        {
            if (ts.IsOn)
            {
                // Startup registration is changed first, then the toggle state is recorded in
                // settings and persisted.
                StartWithWindowsHelper.Enable();
            }
            else
            {
                StartWithWindowsHelper.Disable();
            }

            SettingsManager.Settings.StartWithWindows = ts.IsOn;
            SettingsManager.Save(SettingsManager.Settings);
        }
    }
    #endregion

    #region Cache

    private void BTN_ClearCacheJuegos_Click(object sender, RoutedEventArgs e)
    {
        // Clears the games cache and confirms with a Windows toast whose icon is resolved from the
        // app's base directory.
        CacheHelper.ClearCacheJuegos();
        WindowsToastHelper.Enviar("Inutil Launcher", "✅ Caché de juegos eliminada", Path.Combine(AppContext.BaseDirectory, "Assets/Icons/InutilInside.ico"));

    }

    private void BTN_ClearCacheTorrents_Click(object sender, RoutedEventArgs e)
    {
        // Same as the games cache button, for the torrent info cache.
        CacheHelper.ClearCacheInfoTorrents();
        WindowsToastHelper.Enviar("Inutil Launcher", "✅ Caché de torrents eliminada", Path.Combine(AppContext.BaseDirectory, "Assets/Icons/InutilInside.ico"));
    }


    #endregion
}
