/*
 * Builds the launcher's home page once it has loaded. It fills an Epic Games offers list filtered
 * by the settings, the three latest uploaded files with their images, an embedded web view whose
 * start page depends on the home mode, a Discord channel list and a server list. In "Torrent" mode
 * it hides the web view and shows one random torrent: CargarTorrentDestacadoAsync gets its details
 * through TorrentCacheService, and PintarTorrent draws them and restarts the screenshot carousel
 * and the description auto-scroll. The carousel timer and the prev/next buttons share _screenshots
 * and _currentScreenshotIndex. A 10-second timer, started at the end of loading, reloads the
 * Discord channels and the servers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;
using WinIU3_Dalletro_Launcher.Domain.Entities;
using WinIU3_Dalletro_Launcher.Helpers.Discord;
using WinIU3_Dalletro_Launcher.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.Web.WebView2.Core;
using LandaBex.Domain;
using LandaBex.Helpers;
using LandaBex.Models;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using LandaBex.Services.Torrents;
using System.IO;

namespace LandaBex.Views.Panels
{
    public sealed partial class VistaInicial : Page
    {
        /// <summary>
        /// Each API client gets its own HttpClient instance, created together with the page.
        /// </summary>
        private readonly DiscordHelper _discordHelper = new(new DiscordApiClient(new HttpClient()));
        private readonly ServidoresApiClient _api = new ServidoresApiClient(new HttpClient());
        private readonly ArchivosApiClient _archivosApi = new ArchivosApiClient(new HttpClient());
        /// <summary>
        /// Created in the constructor but started only at the end of VistaInicial_Loaded, after the
        /// first server load and the mode setup have been awaited.
        /// </summary>
        private readonly DispatcherTimer _refreshTimer;
        /// <summary>
        /// Items from GetLastFiles, bound to IR_UltimosTorrents; each item's Imagen is set before
        /// it is added.
        /// </summary>
        public ObservableCollection<CommunityDownloadItem> _torrents = new ObservableCollection<CommunityDownloadItem>();
        public ObservableCollection<CommunityDownloadItem> _archivos { get; } = new();
        private int _pageActual = 1;
        private const int PageSize = 20;
        private bool _cargando = false;
        private bool _hayMas = true;
        /// <summary>
        /// Replaced on every StartAutoScroll and set to null by StopAutoScroll, so null means no
        /// auto-scroll is running.
        /// </summary>
        private DispatcherTimer _autoScrollTimer;
        /// <summary>
        /// Id of the torrent chosen most recently; PintarTorrent draws nothing for any other id.
        /// </summary>
        private string _torrentActivoId;
        /// <summary>
        /// One timer reused for every torrent; StartCarousel detaches the handler before attaching
        /// it, so ticks never fire the handler twice.
        /// </summary>
        private readonly DispatcherTimer _carouselTimer = new DispatcherTimer();
        private List<string> _screenshots = new List<string>();
        private int _currentScreenshotIndex = 0;
        /// <summary>
        /// Current vertical offset of SV_TorrentDescripcion; it is reset to 0 each time auto-scroll
        /// starts.
        /// </summary>
        private double _scrollOffset = 0;
        public VistaInicial()
        {
            InitializeComponent();
            Loaded += VistaInicial_Loaded;

            _refreshTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(10)
            };
            _refreshTimer.Tick += RefreshTimer_Tick;
        }

        /// <summary>
        /// The steps run in order. GetLastFiles, the WebView setup and LoadDiscordChannels are
        /// started without being awaited, so they run alongside the rest, and WebView faults are
        /// only logged. The server load and the home mode are awaited before the refresh timer
        /// starts, which keeps the first tick from overlapping the first load.
        /// </summary>
        private async void VistaInicial_Loaded(object sender, RoutedEventArgs e)
        {
            var settings = SettingsManager.Settings;

            // Epic Games
            if (settings.EpicFilterMode != "hide")
            {
                var juegos = await EpicViewHelper.ObtenerJuegosAsync();
                juegos = FiltrarEpicGames(juegos, settings.EpicFilterMode).ToList();
                EpicGamesList_Activos.ItemsSource = juegos;
            }
            // Not awaited; exceptions are caught inside the method, so a failure does not stop the
            // rest of the loading.
            GetLastFiles();

            // WebView
            _ = InicializarWebView(settings).ContinueWith(
                t => Debug.WriteLine($"❌ Error al inicializar WebView: {t.Exception?.GetBaseException().Message}"),
                TaskContinuationOptions.OnlyOnFaulted);

            // Aplicar modo del panel de Epic
            await ApplyHomePageModeAsync(settings);

            // Discord
            LoadDiscordChannels();

            // Servidores
            await CargarServidoresOnlineAsync();

            // Modo visual steam o Torrent
            await AplicarModoSteamHomeAsync(settings);

            // Timer de refresco
            _refreshTimer.Start();
        }

        /// <summary>
        /// Asks for the 3 latest files, then downloads each image in turn, so there are three round
        /// trips one after another. It decodes each image into a BitmapImage before adding the
        /// item.
        /// </summary>
        private async Task GetLastFiles()
        {
            try
            {
                var archivos = await _archivosApi.GetLastFiles(3);
                // Clearing first keeps repeated calls from piling up items.
                _torrents.Clear();

                if (archivos != null)
                {
                    foreach (var item in archivos)
                    {
                        byte[] imgBytes = await _archivosApi.DescargarImagenAsync(item.Id.ToString());
                        if (imgBytes != null)
                        {
                            // SetSource reads the stream synchronously, so disposing the
                            // MemoryStream at the end of the block is fine.
                            using var ms = new MemoryStream(imgBytes);
                            var bmp = new BitmapImage();
                            bmp.SetSource(ms.AsRandomAccessStream());
                            item.Imagen = bmp; // este campo lo bindea el DataTemplate
                        }

                        _torrents.Add(item);
                    }
                    // ItemsSource is assigned only when the API returned a list; a null result
                    // leaves the control unbound.
                    IR_UltimosTorrents.ItemsSource = _torrents;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al cargar últimos archivos: {ex.Message}");
                // Items added before the failure are dropped, so the list is never partly filled.
                _torrents.Clear();
            }
        }
        private async Task AplicarModoSteamHomeAsync(LauncherSettings settings)
        {
            // Only the exact string "Torrent" selects the highlight view; every other mode shows
            // the Steam view.
            if (settings.HomePageMode == "Torrent")
            {
                SteamView.Visibility = Visibility.Collapsed;
                TorrentHighlightView.Visibility = Visibility.Visible;

                // Awaited so that the screenshots are loaded before StartCarousel runs. Calling
                // StartCarousel again after PintarTorrent is harmless because it re-subscribes the
                // handler only once.
                await CargarTorrentDestacadoAsync(); // 👈 Cargar un torrent aleatorio

                // iniciar carrusel de screenshots
                StartCarousel();


            }
            else
            {
                TorrentHighlightView.Visibility = Visibility.Collapsed;
                SteamView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns null when the random pick is null or the cache gives nothing back. The lambda
        /// passed to the cache builds the item from the RAWG info plus a Spanish translation of its
        /// description.
        /// </summary>
        private async Task<TorrentCacheItem> CargarTorrentDestacadoAsync()
        {
            var lista = await _archivosApi.ObtenerRandomAsync();
            var elegido = lista;
            if (elegido == null) return null;

            // The shared static client is created lazily, the first time any caller needs it.
            if (TorrentCacheService.ApiClient == null)
                TorrentCacheService.ApiClient = new GamesMetaDataApiClient(new HttpClient());

            string torrentId = elegido.Id.ToString();

            var cacheItem = await TorrentCacheService.GetOrLoadAsync(
                torrentId,
                elegido.Titulo,
                async () =>
                {
                    var info = await ObtenerInfoTorrentAsync(elegido);
                    // A null info turns into a null cache item.
                    if (info == null) return null;

                    string descripcionEs = await TranslateHelper.TranslateToSpanishAsync(info.Descripcion);

                    return new TorrentCacheItem
                    {
                        Id = torrentId,
                        Titulo = info.Titulo,
                        DescripcionEs = descripcionEs,
                        BackgroundImage = info.BackgroundImage,
                        Screenshots = info.Screenshots?.ToList() ?? new List<string>()
                    };
                },
                TorrentCacheService.ApiClient);

            if (cacheItem != null)
            {
                // Set before painting so that the id check at the start of PintarTorrent passes.
                _torrentActivoId = torrentId; // 👈 marcamos el torrent activo
                PintarTorrent(cacheItem, torrentId);
                return cacheItem;
            }

            return null;
        }

        /// <summary>
        /// Pinta en la vista un torrent concreto a partir de su cache item.
        /// No hace nada si el torrent indicado ya no es el activo.
        /// </summary>
        private async void PintarTorrent(TorrentCacheItem cacheItem, string torrentId)
        {
            // si otro Pintar se lanzó para un id distinto, salimos
            if (_torrentActivoId != torrentId) return;
            // Both animations stop before the screenshot state is reset, so no tick runs against
            // the previous torrent's list or index.
            StopAutoScroll();

            if (_carouselTimer.IsEnabled)
            {
                _carouselTimer.Stop();
                _carouselTimer.Tick -= CarouselTimer_Tick;
            }

            _screenshots.Clear();
            _currentScreenshotIndex = 0;


            // texto
            TB_TorrentTitulo.Text = cacheItem.Titulo;
            TB_TorrentDescripcion.Text = cacheItem.DescripcionEs;
            // GetTorrentImage returns null on any failure, which leaves the cover empty.
            IMG_TorrentCover.Source = await GetTorrentImage(cacheItem.Titulo);


            // 🔹 Cargar screenshots en el modelo
            LoadScreenshotsIntoCarousel(cacheItem.Screenshots);


            // fondo
            if (!string.IsNullOrWhiteSpace(cacheItem.BackgroundImage))
            {
                BG_TorrentBackground.Background = new ImageBrush
                {
                    ImageSource = new BitmapImage(new Uri(cacheItem.BackgroundImage)),
                    Stretch = Stretch.UniformToFill
                };
            }
            else
            {
                // Solid dark grey (RGB 20,20,20) is used when there is no background URL.
                BG_TorrentBackground.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 20, 20, 20));
            }
            // Does nothing when there are zero or one screenshots.
            StartCarousel();


            StartAutoScroll();

        }

        /// <summary>
        /// Looks up the cover by title; returns null for a null or empty download and for any
        /// exception.
        /// </summary>
        private async Task<ImageSource?> GetTorrentImage(string Titulo)
        {
            try
            {
                var imgBytes = await _archivosApi.DescargarImagenPorNombreAsync(Titulo);

                if (imgBytes == null || imgBytes.Length == 0)
                    return null;

                using var ms = new MemoryStream(imgBytes);
                var bitmap = new BitmapImage();
                // Awaited, so the stream has been read before the using block disposes it.
                await bitmap.SetSourceAsync(ms.AsRandomAccessStream());
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        private void LoadScreenshotsIntoCarousel(List<string> screenshots)
        {
            // A null list becomes an empty one, so the Count checks elsewhere do not need null
            // guards.
            _screenshots = screenshots ?? new List<string>();
            _currentScreenshotIndex = 0;

            if (_screenshots.Count > 0)
            {
                // The first screenshot appears at once; the timer then moves on from index 0.
                IMG_ScreenshotViewer.Source = new BitmapImage(new Uri(_screenshots[0]));
            }
            else
            {
                IMG_ScreenshotViewer.Source = null;
            }
        }

        private void StartCarousel()
        {
            // With one screenshot or none there is no timer; the buttons still work without it.
            if (_screenshots.Count <= 1) return; // no tiene sentido si solo hay una
            _carouselTimer.Interval = TimeSpan.FromSeconds(3); // cambiar cada 3s
            // Detaching first leaves exactly one subscription, even though both
            // AplicarModoSteamHomeAsync and PintarTorrent call this method.
            _carouselTimer.Tick -= CarouselTimer_Tick; // limpiar primero
            _carouselTimer.Tick += CarouselTimer_Tick;
            _carouselTimer.Start();
        }
        private void CarouselTimer_Tick(object sender, object e)
        {
            // Wraps around: with 3 screenshots the index goes 0, 1, 2, 0.
            _currentScreenshotIndex++;
            if (_currentScreenshotIndex >= _screenshots.Count)
                _currentScreenshotIndex = 0;

            MostrarScreenshotActual();
        }

        /// <summary>
        /// Muestra la screenshot actual en el control Image.
        /// </summary>
        private void MostrarScreenshotActual()
        {
            if (_screenshots.Count == 0) return;
            IMG_ScreenshotViewer.Source = new BitmapImage(new Uri(_screenshots[_currentScreenshotIndex]));
        }
        private void BTN_ScreenshotPrev_Click(object sender, RoutedEventArgs e)
        {
            if (_screenshots.Count == 0) return;

            // Wraps backwards: from index 0 with 4 screenshots it goes to 3.
            _currentScreenshotIndex--;
            if (_currentScreenshotIndex < 0)
                _currentScreenshotIndex = _screenshots.Count - 1;

            MostrarScreenshotActual();
            // After a manual change the next automatic step waits a full 3 seconds.
            RestartCarouselTimer();
        }

        private void BTN_ScreenshotNext_Click(object sender, RoutedEventArgs e)
        {
            if (_screenshots.Count == 0) return;

            _currentScreenshotIndex++;
            if (_currentScreenshotIndex >= _screenshots.Count)
                _currentScreenshotIndex = 0;

            MostrarScreenshotActual();
            RestartCarouselTimer();
        }

        /// <summary>
        /// Stop then Start resets the countdown; if the carousel is not running, for example with a
        /// single screenshot, it is not started.
        /// </summary>
        private void RestartCarouselTimer()
        {
            if (_carouselTimer.IsEnabled)
            {
                _carouselTimer.Stop();
                _carouselTimer.Start();
            }
        }

        private async void BTN_IrATorrents_Click(object sender, RoutedEventArgs e)
        {
            await MainWindow.Instance.IrATorrents();
        }

        /// <summary>
        /// Each call builds a new timer and starts again from the top of the description.
        /// </summary>
        private void StartAutoScroll()
        {
            // detener el timer anterior si existía
            StopAutoScroll();

            _scrollOffset = 0;

            _autoScrollTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(40) // ~25fps de scroll
            };
            _autoScrollTimer.Tick += AutoScroll_Tick;
            _autoScrollTimer.Start();
        }

        private void AutoScroll_Tick(object sender, object e)
        {
            // si no hay contenido scrolleable, nada
            if (SV_TorrentDescripcion.ScrollableHeight <= 0) return;

            _scrollOffset += 0.5; // velocidad

            // Jumps back to the top once the end is reached.
            if (_scrollOffset >= SV_TorrentDescripcion.ScrollableHeight)
            {
                _scrollOffset = 0;
            }

            // Passing null for the horizontal offset and the zoom changes only the vertical
            // position.
            SV_TorrentDescripcion.ChangeView(null, _scrollOffset, null);
        }

        private void StopAutoScroll()
        {
            if (_autoScrollTimer != null)
            {
                _autoScrollTimer.Stop();
                _autoScrollTimer.Tick -= AutoScroll_Tick;
                _autoScrollTimer = null;
            }
        }

        /// <summary>
        /// Always starts from the item's title. Description, background and screenshots are filled
        /// only when a RAWG match and its details are found, so a miss gives info that holds only
        /// the title. Null is returned only when an exception occurs.
        /// </summary>
        private async Task<TorrentHighlightInfo?> ObtenerInfoTorrentAsync(CommunityDownloadItem item)
        {
            try
            {

                var info = new TorrentHighlightInfo
                {
                    Titulo = item.Titulo
                };

                // 1) Buscar el juego en RAWG usando el título original
                var resultados = await RAWGService.SearchGameAsync(item.Titulo);

                var mejor = GetBestMatch(item.Titulo, resultados);

                if (mejor != null)
                {
                    var detalles = await RAWGService.GetGameDetailsAsync(mejor.Slug);

                    if (detalles != null)
                    {
                        // Keeps the uploaded title rather than the RAWG name.
                        info.Titulo = item.Titulo;
                        info.Descripcion = detalles.Description;
                        info.BackgroundImage = detalles.BackgroundImage;
                        info.Screenshots = detalles.Screenshots ?? new List<string>();

                    }
                }


                return info;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Error obteniendo info torrent: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// First pass is case-insensitive: the first result whose name contains the whole title
        /// wins. Otherwise the result with the highest word score wins. An empty result list gives
        /// null.
        /// </summary>
        private RawgGameBasic? GetBestMatch(string titulo, List<RawgGameBasic> resultados)
        {
            titulo = titulo.ToLower();

            // 🔍 1. Intentar coincidencia por contenido del título
            var exacto = resultados.FirstOrDefault(r => r.Name != null && r.Name.ToLower().Contains(titulo));
            if (exacto != null)
                return exacto;

            // 🔍 2. Intentar coincidencia parcial inteligente
            var mejor = resultados.FirstOrDefault();
            // Starting at -1 lets a result with score 0 still be chosen; ties keep the earlier
            // result because the comparison is strict.
            int mejorScore = -1;

            foreach (var r in resultados)
            {
                string nombre = r.Name?.ToLower() ?? "";

                int score = GetSimilarityScore(titulo, nombre);

                if (score > mejorScore)
                {
                    mejorScore = score;
                    mejor = r;
                }
            }

            return mejor;
        }


        /// <summary>
        /// Adds up the lengths of the words of a that appear inside b as substrings. Example: a
        /// "dark souls remastered" and b "dark souls iii" give 4 + 5 = 9, because "remastered" is
        /// not found.
        /// </summary>
        private int GetSimilarityScore(string a, string b)
        {
            int score = 0;

            foreach (var palabra in a.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (b.Contains(palabra))
                    score += palabra.Length;
            }

            return score;
        }

        /// <summary>
        /// Modes are case-sensitive; "free" keeps price 0 and not upcoming, and any unknown mode
        /// returns the full list.
        /// </summary>
        private IEnumerable<EpicFreeGame> FiltrarEpicGames(List<EpicFreeGame> juegos, string modo)
        {
            return modo switch
            {
                "free" => juegos.Where(j => j.PrecioFinal == 0 && !j.esProximamente),
                "upcoming" => juegos.Where(j => j.esProximamente),
                "all" => juegos,
                _ => juegos
            };
        }

        /// <summary>
        /// The view is registered with WebViewManager before its core is initialised. With
        /// "Personalizada" and a blank URL, or with a mode such as "Torrent", no Source is set.
        /// </summary>
        private async Task InicializarWebView(LauncherSettings settings)
        {
            // Usar el manager centralizado en lugar de inicializar directamente
            WebViewManager.Register(SteamWebView);

            await SteamWebView.EnsureCoreWebView2Async();

            if (settings.HomePageMode == "Steam (por defecto)")
            {
                SteamWebView.Source = new Uri("https://store.steampowered.com/genre/Early%20Access");
                await SteamViewHelper.InicializarAsync(SteamWebView);
            }
            else if (settings.HomePageMode == "Personalizada" && !string.IsNullOrWhiteSpace(settings.CustomHomePageUrl))
            {
                SteamWebView.Source = new Uri(settings.CustomHomePageUrl);
            }
            else if (settings.HomePageMode == "Epic Games")
            {
                SteamWebView.Source = new Uri("https://store.epicgames.com/es-ES/");
            }
        }

        /// <summary>
        /// Runs on the UI thread every 10 seconds; the Discord load is started without being
        /// awaited, and the server load is awaited.
        /// </summary>
        private async void RefreshTimer_Tick(object sender, object e)
        {
            LoadDiscordChannels();
            await CargarServidoresOnlineAsync();
        }

        /// <summary>
        /// Only "HIDE", in any letter case, changes the layout: Steam takes all the space and the
        /// Epic row collapses to 0. The method contains no await, so it completes synchronously.
        /// </summary>
        private async Task ApplyHomePageModeAsync(LauncherSettings settings)
        {
            switch (settings.EpicFilterMode.ToUpper())
            {
                case "FREE":
                    break;
                case "UPCOMING":
                    break;
                case "ALL":
                    break;
                case "HIDE":
                    // Ocultar Epic
                    SteamPanel.Height = new GridLength(1, GridUnitType.Star);
                    EpicGamesPanel.Height = new GridLength(0);
                    break;
            }
        }

        /// <summary>
        /// The list is replaced only when the helper reports a change, so an unchanged snapshot
        /// keeps the current binding. Errors are only logged.
        /// </summary>
        private async void LoadDiscordChannels()
        {
            try
            {
                var (changed, snapshot) = await _discordHelper.FetchOpenChannelsAsync();

                if (snapshot != null && changed)
                {
                    DiscordChannelsList.ItemsSource = snapshot.Channels;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al cargar canales de Discord: {ex.Message}");
            }
        }

        /// <summary>
        /// The overlay is shown only while the list is empty, which means on the first load or
        /// after an earlier failure. Icons load at the same time through Task.WhenAll; if any icon
        /// fails, the whole list is replaced by an empty one.
        /// </summary>
        private async Task CargarServidoresOnlineAsync()
        {
            try
            {
                var settings = SettingsManager.Settings;

                // 🔕 SOLO mostramos el LoadingOverlay la primera vez (cuando aún no hay servidores cargados)
                if (PlayersOnlineList.Items.Count == 0)
                {
                    LoadingOverlay.Visibility = Visibility.Visible;
                }

                var servidores = await _api.ObtenerServidoresSimpleConCacheAsync();

                // Precargar iconos de todos los servidores
                var tareas = servidores.Select(async s =>
                {
                    await s.CargarIconoAsync();
                    return s;
                });
                var servidoresConIcono = await Task.WhenAll(tareas);

                // The active-only filter is read from the settings on every refresh, so a change
                // to it applies at the next tick.
                if (settings.ShowOnlyActiveServers)
                {
                    PlayersOnlineList.ItemsSource = servidoresConIcono
                        .Where(s => s.EstaActivo)
                        .ToList();
                }
                else
                {
                    PlayersOnlineList.ItemsSource = servidoresConIcono;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al cargar servidores online: {ex.Message}");
                // An empty list makes the next call show the overlay again, because Items.Count is
                // then 0.
                PlayersOnlineList.ItemsSource = Array.Empty<ServidorSimpleDto>();
            }
            finally
            {
                // 🔕 IMPORTANTE: SIEMPRE se oculta, aunque entre por el catch
                try
                {
                    LoadingOverlay.Visibility = Visibility.Collapsed;
                }
                catch { /* por si acaso */ }
            }
        }



    }

}
