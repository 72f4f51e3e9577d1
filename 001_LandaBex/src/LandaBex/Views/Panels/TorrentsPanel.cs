/*
 * Handles three actions on the downloads page: removing a download from the list, deleting a
 * download's files and resetting its saved progress, and a dialog for picking among a release's
 * variants to download or share. The click handlers read the TorrentDownload from the sender's
 * DataContext. Any failure is caught and shown through MostrarError, which, like MostrarOk, hosts
 * its ContentDialog on this page's XamlRoot. The variant picker ranks the options, awaits
 * AplicarEstadoTopPersistenteAsync on each, builds a selectable list, and acts on the chosen row
 * only after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using MonoTorrent.Client;
using System.Diagnostics;
using System.Threading;
using LandaBex.Helpers.Cache;
using LandaBex.Models.ExternalCatalog;
using LandaBex.Services.Http;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using ColorHelper = Microsoft.UI.ColorHelper;
namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged
{
    private async void MI_EliminarDeLista_Click(object sender, RoutedEventArgs e)
    {
        // Menu items share the row's DataContext; if the sender has no DataContext of this type,
        // the handler returns without showing any error.
        if ((sender as FrameworkElement)?.DataContext is not TorrentDownload torrent)
            return;

        try
        {
            // The service call runs first, so if it throws, the item stays in both collections and
            // the error is shown instead.
            await TorrentService.EliminarDescargaAsync(torrent);
            _torrents.Remove(torrent);
            _torrentsMaster.Remove(torrent);
        }
        catch (Exception ex)
        {
            await MostrarError("Error eliminando torrent: " + ex.Message);
        }
    }

    private async void MI_EliminarDescarga_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.DataContext is not TorrentDownload torrent)
            return;

        try
        {
            // Stopping comes before the folder is deleted, so the engine is not working on files
            // as they are removed.
            if (torrent.Manager != null && torrent.Manager.State != TorrentState.Stopped)
                await torrent.Manager.StopAsync();

            string carpeta = TorrentPaths.GetTorrentDownloadFolder(torrent.Id);
            // The delete is recursive, and a folder that is already gone is skipped rather than
            // treated as an error.
            if (Directory.Exists(carpeta))
                Directory.Delete(carpeta, true);

            // These values put the item back into the blank display state of a download that never
            // started.
            torrent.Progress = 0;
            torrent.TimeRemaining = "--:--:--";
            torrent.State = TorrentState.Stopped;
            torrent.Seeds = 0;
            torrent.Peers = 0;

            try
            {
                // The JSON file is rebuilt with bare file names rather than full paths: for
                // example, an ImageUrl ending in "\img\a.png" is stored as "a.png". Progress is
                // written as 0.
                string jsonPath = TorrentPaths.GetTorrentJson(torrent.Id);
                var metadata = new TorrentMetadata
                {
                    Id = torrent.Id,
                    Title = torrent.Title,
                    Image = Path.GetFileName(torrent.ImageUrl),
                    TorrentFile = Path.GetFileName(torrent.TorrentFilePath),
                    Progress = 0
                };
                string json = JsonSerializer.Serialize(metadata, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(jsonPath, json);
            }
            catch
            {
            }

            // This save runs even if the JSON write failed, because the inner catch swallows that
            // failure.
            TorrentLocalStore.GuardarUno(torrent);
        }
        catch (Exception ex)
        {
            await MostrarError("Error al limpiar la descarga: " + ex.Message);
        }
    }

    private async Task MostrarError(string msg)
    {
        var dialog = new ContentDialog
        {
            Title = "Error",
            Content = msg,
            CloseButtonText = "Cerrar",
            XamlRoot = XamlRoot
        };
        await dialog.ShowAsync();
    }

    private async Task MostrarOk(string msg)
    {
        var dialog = new ContentDialog
        {
            Title = "Información",
            Content = msg,
            CloseButtonText = "OK",
            XamlRoot = XamlRoot
        };
        await dialog.ShowAsync();
    }

    private async Task MostrarOpcionesPirateBayAsync(ServerTorrentItem groupItem)
    {
        // A group with no variants is offered as its own single option.
        var variantes = groupItem.Variants.Count > 0
            ? groupItem.Variants
            : new List<ServerTorrentItem> { groupItem };

        // Options are sorted by score; seeders break ties, then leechers. For two options with the
        // same score and 50 versus 20 seeders, the 50-seeder option is listed first.
        var opciones = variantes
            .OrderByDescending(CalcularPuntuacionVariantePirateBay)
            .ThenByDescending(x => x.Seeders)
            .ThenByDescending(x => x.Leechers)
            .ToList();

        // These calls are awaited one at a time, and all finish before the flags below are read.
        foreach (var opcion in opciones)
            await AplicarEstadoTopPersistenteAsync(opcion);

        var lista = new ListView
        {
            SelectionMode = ListViewSelectionMode.Single,
            MaxHeight = 520,
            MinWidth = 680
        };

        foreach (var opcion in opciones)
        {
            // Tag keeps the item, so the selected row maps back to it. A row is disabled when
            // neither flag is set.
            lista.Items.Add(new ListViewItem
            {
                Tag = opcion,
                Content = CrearVistaOpcionPirateBay(opcion),
                IsEnabled = opcion.IsDownloadActionEnabled || opcion.IsNotProcessing
            });
        }

        // FindIndex returns -1 when no option allows download, so the fallback selects the first
        // row, even if that row is disabled.
        lista.SelectedIndex = opciones.FindIndex(x => x.IsDownloadActionEnabled);
        if (lista.SelectedIndex < 0 && lista.Items.Count > 0)
            lista.SelectedIndex = 0;

        var panel = new StackPanel { Spacing = 12 };
        panel.Children.Add(new TextBlock
        {
            Text = groupItem.DisplayName,
            Foreground = new SolidColorBrush(Colors.White),
            FontSize = 18,
            FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap
        });
        panel.Children.Add(new TextBlock
        {
            Text = "Elige la variante que quieres usar.",
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 180, 180, 180)),
            FontSize = 13
        });
        panel.Children.Add(lista);

        var dialog = new ContentDialog
        {
            Title = "Opciones de descarga",
            Content = panel,
            PrimaryButtonText = "Descargar",
            SecondaryButtonText = "Compartir",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = XamlRoot
        };

        var resultado = await dialog.ShowAsync();

        // The selection is read after the dialog closes. With no selected row, every button does
        // nothing, and Cancel falls through both branches.
        if ((lista.SelectedItem as ListViewItem)?.Tag is not ServerTorrentItem seleccion)
            return;

        if (resultado == ContentDialogResult.Primary)
            await DescargarTopPirateBayAsync(seleccion);
        else if (resultado == ContentDialogResult.Secondary)
            await CompartirTopPirateBayAsync(seleccion);
    }
    // ---- Top PirateBay: estado compartido entre páginas ----

    /// <summary>
    /// Clave de un item del top: su InfoHash en minúsculas o, sin él, su Id. Es también el Id del
    /// torrent local que se crea desde ese item.
    /// </summary>
    static string ClaveTop(ServerTorrentItem item)
        => (string.IsNullOrWhiteSpace(item.InfoHash) ? item.Id.ToString() : item.InfoHash).ToLowerInvariant();

    private void SetTopProcessing(ServerTorrentItem item, bool procesando, string texto = "")
    {
        lock (TopStateLock)
        {
            if (procesando)
                TopProcessingStates[ClaveTop(item)] = texto ?? "";
            else
                TopProcessingStates.Remove(ClaveTop(item));
        }
        item.ProcessingText = procesando ? texto ?? "" : "";
        item.IsProcessing = procesando;
    }

    private void SetTopDownloading(ServerTorrentItem item, bool descargando)
    {
        lock (TopStateLock)
        {
            if (descargando)
                TopDownloadingIds.Add(ClaveTop(item));
            else
                TopDownloadingIds.Remove(ClaveTop(item));
        }
        item.IsDownloading = descargando;
    }

    /// <summary>
    /// Pone en el item el estado guardado en los conjuntos estáticos, así una tarjeta nueva muestra
    /// lo que otra página ya estaba procesando o descargando.
    /// </summary>
    private Task AplicarEstadoTopPersistenteAsync(ServerTorrentItem item)
    {
        lock (TopStateLock)
        {
            item.ProcessingText = TopProcessingStates.TryGetValue(ClaveTop(item), out var texto) ? texto : "";
            item.IsProcessing = texto != null;
            item.IsDownloading = TopDownloadingIds.Contains(ClaveTop(item));
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Un torrent local guardado con la clave de un item del top marca ese item como descargando.
    /// </summary>
    private Task SincronizarEstadoLocalDescargadoAsync(TorrentDownload torrent)
    {
        lock (TopStateLock)
            TopDownloadingIds.Add(torrent.Id.ToLowerInvariant());
        return Task.CompletedTask;
    }

    /// <summary>
    /// Genera el .torrent del item desde su magnet (con trackers públicos) y crea el torrent local
    /// con la portada en caché. Solo una descarga se guarda en la lista local; para compartir basta
    /// el .torrent. Devuelve null si falla.
    /// </summary>
    private async Task<TorrentDownload> CrearTorrentLocalDesdeTopAsync(ServerTorrentItem item, bool compartir)
    {
        try
        {
            string magnet = item.MagnetToOpen;
            if (string.IsNullOrWhiteSpace(magnet))
            {
                await MostrarError("❌ Este torrent no tiene magnet.");
                return null;
            }
            magnet = TorrentMagnetHelper.EnsurePublicTrackers(magnet);

            string id = ClaveTop(item);
            string torrentPath = TorrentPaths.GetTorrentFile(id);
            if (!File.Exists(torrentPath))
            {
                using var conversor = new MagnetToTorrentConverter();
                await conversor.ConvertAsync(magnet, torrentPath, TimeSpan.FromMinutes(2));
            }

            string imagen = string.IsNullOrWhiteSpace(item.CoverUrl)
                ? PirateBayCoverCacheHelper.TryGetCachedPath(id)
                : await PirateBayCoverCacheHelper.GetOrDownloadAsync(id, item.CoverUrl);

            var torrent = new TorrentDownload
            {
                Id = id,
                Title = item.DisplayName,
                ImageUrl = imagen ?? "",
                TorrentFilePath = torrentPath,
                MagnetUri = magnet,
                TimeRemaining = "--:--:--",
                Category = ""
            };

            if (!compartir)
            {
                var meta = new TorrentMetadata
                {
                    Id = id,
                    Title = torrent.Title,
                    Image = torrent.ImageUrl,
                    TorrentFile = Path.GetFileName(torrentPath),
                    MagnetUri = magnet,
                    Category = ""
                };
                File.WriteAllText(TorrentPaths.GetTorrentJson(id),
                    JsonSerializer.Serialize(meta, new JsonSerializerOptions { WriteIndented = true }));
            }
            return torrent;
        }
        catch (Exception ex)
        {
            await MostrarError("❌ Error generando el torrent: " + ex.Message);
            return null;
        }
    }

    private async Task IniciarTopTorrentEnSegundoPlanoAsync(TorrentDownload torrent)
    {
        try
        {
            await TorrentService.IniciarDescargaAsync(torrent);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"Error iniciando {torrent.Title}: {ex.Message}");
        }
    }

    private async Task CompartirTopGeneradoEnSegundoPlanoAsync(TorrentDownload torrent)
    {
        try
        {
            await Compartir(torrent);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"Error compartiendo {torrent.Title}: {ex.Message}");
        }
    }

    private async Task CargarPortadaTopAsync(ServerTorrentItem item)
    {
        if (string.IsNullOrWhiteSpace(item.CoverUrl))
            return;
        try
        {
            var ruta = await PirateBayCoverCacheHelper.GetOrDownloadAsync(ClaveTop(item), item.CoverUrl);
            if (!string.IsNullOrWhiteSpace(ruta))
                item.CoverImage = new BitmapImage(new Uri(ruta)) { DecodePixelWidth = 200, DecodePixelHeight = 300 };
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"Error portada top {item.DisplayName}: {ex.Message}");
        }
    }

    private void MostrarPanelTop()
    {
        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Collapsed;
        GRD_ArchiveOrg.Visibility = Visibility.Collapsed;
        GRD_TopTorrents.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Junta los torrents del mismo juego (mismo nombre limpio) en un solo item, el de mejor
    /// puntuación, cuyas variantes son todo el grupo. Los grupos siguen el orden de llegada.
    /// </summary>
    private List<ServerTorrentItem> AgruparPirateBayPorJuego(List<ServerTorrentItem> items)
    {
        var grupos = new List<ServerTorrentItem>();
        foreach (var grupo in items.GroupBy(x => x.DisplayName.Trim(), StringComparer.OrdinalIgnoreCase))
        {
            var variantes = grupo.OrderByDescending(CalcularPuntuacionVariantePirateBay).ToList();
            var principal = variantes[0];
            principal.Variants = variantes.Count > 1 ? variantes : new List<ServerTorrentItem>();
            grupos.Add(principal);
        }
        return grupos;
    }

    /// <summary>
    /// Confianza y actividad suben la nota; un posible fake la hunde.
    /// </summary>
    private double CalcularPuntuacionVariantePirateBay(ServerTorrentItem item)
    {
        double puntos = item.TrustScore + item.Seeders * 2 + item.Leechers + item.PriorityScore;
        if (item.IsVip) puntos += 50;
        if (item.IsTrusted) puntos += 25;
        if (item.IsPossibleFake) puntos -= 1000;
        return puntos;
    }

    private async Task CargarPaginaTopActualAsync(CancellationToken ct = default)
    {
        int version = ++_topPageVersion;
        UpdateTopPageInfoText();
        var pagina = _topAllItems.Skip(_topPaginaActual * TopPageSize).Take(TopPageSize).ToList();
        foreach (var item in pagina)
            await AplicarEstadoTopPersistenteAsync(item);

        if (ct.IsCancellationRequested || version != _topPageVersion)
            return;

        TopTorrents.Clear();
        foreach (var item in pagina)
            TopTorrents.Add(item);
        TopEmptyState.Visibility = pagina.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        SV_TopTorrents.ChangeView(null, 0, null, true);
    }

    private async void BTN_TopPrevPage_Click(object sender, RoutedEventArgs e)
    {
        if (_topPaginaActual <= 0) return;
        _topPaginaActual--;
        await CargarPaginaTopActualAsync(_topTorrentsCts?.Token ?? default);
    }

    private async void BTN_TopNextPage_Click(object sender, RoutedEventArgs e)
    {
        if (_topPaginaActual + 1 >= _topTotalPages) return;
        _topPaginaActual++;
        await CargarPaginaTopActualAsync(_topTorrentsCts?.Token ?? default);
    }

    /// <summary>
    /// Títulos con los que buscar la ficha del juego: el nombre limpio primero y luego los nombres
    /// en bruto, sin repetir ni vacíos.
    /// </summary>
    private static IEnumerable<string> CrearCandidatosBusquedaPortada(ServerTorrentItem item)
        => new[] { item.DisplayName, ImageInternetHelper.CleanGameTitle(item.Title), item.NormalizedName, item.SearchableName, item.OriginalName, item.Name }
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(x => x.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase);

    // ---- Archive.org ----

    private static bool IsUrl(string texto) => IsHttpUrl(texto);

    private static void AbrirUrl(string url)
    {
        if (!IsUrl(url)) return;
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    private void BTN_ArchiveOrg_Click(object sender, RoutedEventArgs e)
    {
        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Collapsed;
        GRD_TopTorrents.Visibility = Visibility.Collapsed;
        GRD_ArchiveOrg.Visibility = Visibility.Visible;
    }

    private async void BTN_ArchiveSearch_Click(object sender, RoutedEventArgs e)
    {
        _archivePage = 1;
        await BuscarArchiveOrgAsync();
    }

    private async void TB_ArchiveQuery_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key != Windows.System.VirtualKey.Enter) return;
        e.Handled = true;
        _archivePage = 1;
        await BuscarArchiveOrgAsync();
    }

    private async void BTN_ArchivePrevPage_Click(object sender, RoutedEventArgs e)
    {
        if (_archivePage <= 1) return;
        _archivePage--;
        await BuscarArchiveOrgAsync();
    }

    private async void BTN_ArchiveNextPage_Click(object sender, RoutedEventArgs e)
    {
        // Una página incompleta es la última.
        if (ArchiveOrgResults.Count < ArchivePageSize) return;
        _archivePage++;
        await BuscarArchiveOrgAsync();
    }

    private void BTN_ArchiveOpen_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is ExternalGameSearchResultDto result)
            AbrirUrl(result.ExternalUrl);
    }

    /// <summary>
    /// Busca la página actual en Archive.org; una búsqueda nueva cancela la anterior.
    /// </summary>
    private async Task BuscarArchiveOrgAsync()
    {
        string consulta = TB_ArchiveQuery.Text?.Trim() ?? "";
        if (consulta.Length == 0)
        {
            ArchiveStatusText = "Escribe qué buscar.";
            return;
        }

        _archiveSearchCts?.Cancel();
        _archiveSearchCts = new CancellationTokenSource();
        var ct = _archiveSearchCts.Token;
        PR_ArchiveSearch.IsActive = true;
        ArchiveStatusText = "Buscando...";
        try
        {
            var resultados = await _archiveOrgSource.SearchAsync(consulta, _archivePage, ArchivePageSize, ct);
            if (ct.IsCancellationRequested) return;
            ArchiveOrgResults.Clear();
            foreach (var r in resultados)
                ArchiveOrgResults.Add(r);
            ArchiveStatusText = resultados.Count == 0
                ? "Sin resultados."
                : $"Página {_archivePage}: {resultados.Count} resultados.";
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            ArchiveStatusText = "Error buscando en Archive.org: " + ex.Message;
        }
        finally
        {
            if (!ct.IsCancellationRequested)
                PR_ArchiveSearch.IsActive = false;
        }
    }

    /// <summary>
    /// Descarga el .torrent del resultado, lo añade a la lista local y empieza la descarga.
    /// </summary>
    private async Task DescargarArchiveOrgTorrentAsync(ExternalGameSearchResultDto result)
    {
        try
        {
            string id = "archive_" + result.ExternalId;
            string torrentPath = TorrentPaths.GetTorrentFile(id);
            var client = LauncherHttpClientFactory.Instance.CreateClient(LauncherHttpClientFactory.ArchiveOrgClientName);
            Directory.CreateDirectory(Path.GetDirectoryName(torrentPath)!);
            await File.WriteAllBytesAsync(torrentPath, await client.GetByteArrayAsync(result.TorrentUrl));

            var meta = new TorrentMetadata { Id = id, Title = result.Title, TorrentFile = Path.GetFileName(torrentPath), Category = "" };
            File.WriteAllText(TorrentPaths.GetTorrentJson(id),
                JsonSerializer.Serialize(meta, new JsonSerializerOptions { WriteIndented = true }));

            var torrent = new TorrentDownload
            {
                Id = id,
                Title = result.Title,
                TorrentFilePath = torrentPath,
                TimeRemaining = "--:--:--",
                Category = ""
            };
            if (!_torrentsMaster.Any(x => x.Id == id))
            {
                _torrents.Add(torrent);
                _torrentsMaster.Add(torrent);
            }
            TorrentService.RegistrarTorrent(torrent);
            _ = IniciarTopTorrentEnSegundoPlanoAsync(torrent);
            ArchiveStatusText = $"Descargando \"{result.Title}\".";
        }
        catch (Exception ex)
        {
            await MostrarError("❌ Error descargando el .torrent de Archive.org: " + ex.Message);
        }
    }

    /// <summary>
    /// Pulsar una categoría, aunque ya esté seleccionada, vuelve a la lista local filtrada.
    /// </summary>
    private void LV_Categorias_Tapped(object sender, TappedRoutedEventArgs e)
    {
        GRD_Compartidos.Visibility = Visibility.Collapsed;
        GRD_TopTorrents.Visibility = Visibility.Collapsed;
        GRD_ArchiveOrg.Visibility = Visibility.Collapsed;
        SV_Torrents.Visibility = Visibility.Visible;
        AplicarFiltroCategoria((LV_Categorias.SelectedItem as TorrentCategory)?.Name);
    }
}
