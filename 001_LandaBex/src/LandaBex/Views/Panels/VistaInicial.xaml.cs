/*
 * Drives the launcher home page from its Loaded handler. That handler fills the Epic list, the
 * latest-files strip and the embedded store view, sets the row layout, loads the live side panels
 * (game servers, VoIP communities, Discord channels), and then picks one of three header views
 * from HomePageMode. A DispatcherTimer repeats the side-panel loads every 10 seconds, starting
 * only after the first load has finished. The classic highlight paints a random file with its
 * cover, an auto-scrolling description and a timed screenshot carousel; these share _screenshots
 * and two timers. The V2 view tries IGDB info for many cleaned title variants, then falls back to
 * RAWG-based cached data. VoIP presence merges the room list with community names and images held
 * in three case-insensitive maps that are filled once.
 */
using LandaBex.Domain;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services.Api;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Domain;
using WinIU3_Dalletro_Launcher.Domain.Entities;
using WinIU3_Dalletro_Launcher.Helpers.Discord;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.Views.Panels
{
    public sealed partial class VistaInicial : Page
    {
        /// <summary>
        /// Each client below owns its own HttpClient and lives as long as the page, so every
        /// 10-second refresh reuses the same instances.
        /// </summary>
        DiscordHelper _discordHelper = new(new DiscordApiClient(new HttpClient()));
        LivekitApiClient _livekitApi = new(new HttpClient());
        VoipCommunitiesApiClient _voipCommunitiesApi = new(new HttpClient());

        ServidoresApiClient _api = new(new HttpClient());
        /// <summary>
        /// Maps a room key to its community and channel, ignoring case on the key. It starts empty;
        /// EnsureVoipRoomNamesAsync fills it once, and being non-empty is what marks that load as
        /// done.
        /// </summary>
        Dictionary<string, (string CommunityName, string ChannelName)> _voipRoomNames =
            new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every community that should appear in the VoIP list, even with nobody online.
        /// EnsureVoipRoomNamesAsync replaces the whole set.
        /// </summary>
        HashSet<string> _voipCommunityNames = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a community name to an image URL. Names missing here fall back to the bundled icon
        /// in ResolveVoipCommunityImage.
        /// </summary>
        Dictionary<string, string> _voipCommunityImages = new(StringComparer.OrdinalIgnoreCase);
        ArchivosApiClient _archivosApi = new(new HttpClient());
        /// <summary>
        /// Backs IR_UltimosTorrents. GetLastFiles clears and refills this same collection instance.
        /// </summary>
        public ObservableCollection<CommunityDownloadItem> _torrents = new();
        public ObservableCollection<CommunityDownloadItem> _archivos { get; } = new();

        private int _pageActual = 1;
        private bool _cargando = false;
        private bool _hayMas = true;
        /// <summary>
        /// Drives the periodic side-panel refresh. It is created in the constructor but started
        /// only at the very end of VistaInicial_Loaded.
        /// </summary>
        private readonly DispatcherTimer _refreshTimer;
        private const int PageSize = 20;
        /// <summary>
        /// Recreated by every StartAutoScroll and set back to null by StopAutoScroll, so null means
        /// no auto-scroll is running.
        /// </summary>
        private DispatcherTimer? _autoScrollTimer;
        /// <summary>
        /// Single carousel timer for the classic highlight. Its Tick handler is detached and
        /// reattached; the timer itself is never replaced.
        /// </summary>
        private readonly DispatcherTimer _carouselTimer = new();
        /// <summary>
        /// Screenshot URLs cycled by the classic carousel. _currentScreenshotIndex points into this
        /// list whenever it is non-empty.
        /// </summary>
        private List<string> _screenshots = new();
        private int _currentScreenshotIndex = 0;
        /// <summary>
        /// Vertical pixel offset that AutoScroll_Tick advances and passes to ChangeView.
        /// </summary>
        private double _scrollOffset = 0;
        /// <summary>
        /// Id of the file painted in the classic highlight. PintarTorrent ignores any call whose id
        /// no longer matches it.
        /// </summary>
        private string? _torrentActivoId;
        /// <summary>
        /// Position in the V2 image list. The buttons can push it one step out of range;
        /// MostrarImagenTorrentV2Actual wraps it back.
        /// </summary>
        private int _torrentV2ImageIndex = 0;
        /// <summary>
        /// Game info currently painted in the V2 view. It stays null until PintarTorrentV2 runs,
        /// which makes the V2 image buttons do nothing.
        /// </summary>
        private TorrentV2GameInfo? _torrentV2Activo;

        public VistaInicial()
        {
            InitializeComponent();
            Loaded += VistaInicial_Loaded;
            // The 10-second interval sets how often the three side panels call their APIs.
            _refreshTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(10)
            };
            _refreshTimer.Tick += RefreshTimer_Tick;
        }

        /// <summary>
        /// Runs its steps in order: Epic list, latest files, web view, layout, side panels, then
        /// the header. The refresh timer starts last, so no tick can overlap this first load.
        /// </summary>
        private async void VistaInicial_Loaded(object sender, RoutedEventArgs e)
        {
            var settings = SettingsManager.Settings;
            // With "hide" the Epic list is never fetched, and ApplyHomePageModeAsync collapses its
            // row.
            if (settings.EpicFilterMode != "hide")
            {
                var juegos = await Helpers.EpicViewHelper.ObtenerJuegosAsync();
                juegos = FiltrarEpicGames(juegos, settings.EpicFilterMode).ToList();
                EpicGamesList_Activos.ItemsSource = juegos;
            }
            // Not awaited, so thumbnail downloads run alongside the web view setup. GetLastFiles
            // catches its own exceptions, so the discarded task carries no error.
            _ = GetLastFiles();
            // Sets up the embedded store view in every mode, even when a highlight view will later
            // cover its place.
            try
            {
                await InicializarWebView(settings);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"❌ Error al inicializar WebView: {ex.Message}");
            }
            await ApplyHomePageModeAsync(settings);
            // LoadDiscordChannels is async void, so the next step does not wait for Discord.
            LoadDiscordChannels();
            await CargarServidoresOnlineAsync();
            await CargarInutilVoipOnlineAsync();
            // Chooses the visible header view. It runs after the side panels, so a slow game-info
            // lookup does not hold them back.
            await AplicarModoSteamHomeAsync(settings);
            _refreshTimer.Start();
        }
        /// <summary>
        /// Loads the three newest shared files with thumbnails into _torrents. Image requests go
        /// one after another, one per file. A file whose image request returns null is still
        /// listed, just without a picture.
        /// </summary>
        private async Task GetLastFiles()
        {
            try
            {
                var archivos = await _archivosApi.GetLastFiles(3);
                // Cleared before the null check, so a null response leaves the strip empty rather
                // than showing stale files.
                _torrents.Clear();

                if (archivos == null)
                    return;

                foreach (var item in archivos)
                {
                    var imgBytes = await _archivosApi.DescargarImagenAsync(item.Id.ToString());
                    if (imgBytes != null)
                    {
                        using var ms = new MemoryStream(imgBytes);
                        var bmp = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();
                        bmp.SetSource(ms.AsRandomAccessStream());
                        item.Imagen = bmp;
                    }
                    _torrents.Add(item);
                }

                // On the first run the strip stays empty until every thumbnail request has
                // finished, because binding happens after the loop.
                IR_UltimosTorrents.ItemsSource = _torrents;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar últimos archivos: " + ex.Message);
                _torrents.Clear();
            }
        }
        /// <summary>
        /// Picks the header view from HomePageMode, compared ignoring case: "Torrent" shows the
        /// classic highlight, "TorrentV2" the game-info view, and anything else the store web view.
        /// Every branch leaves exactly one of the three views visible.
        /// </summary>
        private async Task AplicarModoSteamHomeAsync(LauncherSettings settings)
        {
            var isTorrent = string.Equals(settings.HomePageMode, "Torrent", StringComparison.OrdinalIgnoreCase);
            var isTorrentV2 = string.Equals(settings.HomePageMode, "TorrentV2", StringComparison.OrdinalIgnoreCase);

            if (isTorrent || isTorrentV2)
            {
                SteamView.Visibility = Visibility.Collapsed;
                TorrentHighlightView.Visibility = isTorrent ? Visibility.Visible : Visibility.Collapsed;
                TorrentV2View.Visibility = isTorrentV2 ? Visibility.Visible : Visibility.Collapsed;

                // The V2 load stops any running trailer itself, at the start of
                // CargarTorrentV2DestacadoAsync.
                if (isTorrentV2)
                    await CargarTorrentV2DestacadoAsync();
                else
                {
                    // The classic branch also stops and blanks the V2 trailer, since its view is
                    // being collapsed.
                    DetenerTrailerTorrentV2();
                    await CargarTorrentDestacadoAsync();
                    // PintarTorrent starts the carousel as well. A second call cannot double the
                    // handler, because StartCarousel detaches it before attaching. With fewer than
                    // two screenshots loaded at this moment, it does nothing.
                    StartCarousel();
                }
                return;
            }

            // Store mode: silence the trailer and hide both highlight views.
            DetenerTrailerTorrentV2();
            TorrentHighlightView.Visibility = Visibility.Collapsed;
            TorrentV2View.Visibility = Visibility.Collapsed;
            SteamView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// V2 header load. It picks a random file, tries IGDB-backed info through a list of title
        /// variants, then falls back to the local cache path (TorrentCacheService plus RAWG), and
        /// paints the first result found. Each stage updates the overlay text. A failure leaves the
        /// overlay up with a message and no spinner.
        /// </summary>
        private async Task CargarTorrentV2DestacadoAsync()
        {
            DetenerTrailerTorrentV2();
            SetTorrentV2Loading(true, "Cargando info del juego...");
            try
            {
                var elegido = await _archivosApi.ObtenerRandomAsync();
                // A file without a title can't be looked up by either source, so the load ends
                // here.
                if (elegido == null || string.IsNullOrWhiteSpace(elegido.Titulo))
                {
                    SetTorrentV2Loading(false, "No hay torrents disponibles para mostrar.");
                    return;
                }

                SetTorrentV2Loading(true, $"Buscando info de {elegido.Titulo}...");
                var info =
                    await CargarInfoIgdbConTitulosAlternativosAsync(elegido);

                // No title candidate gave IGDB-backed info, so try the other source.
                if (info == null)
                {
                    SetTorrentV2Loading(true, "Buscando info en nuestra BBDD...");
                    info = await CargarTorrentV2DesdeBbddAsync(elegido);
                }

                if (info != null)
                {
                    PintarTorrentV2(info);
                    return;
                }

                // Both sources came back empty.
                SetTorrentV2Loading(false, "No se pudo cargar la info del juego.");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error cargando Torrent V2: {ex.Message}");
                SetTorrentV2Loading(false, "No se pudo cargar la info del juego.");
            }
        }

        /// <summary>
        /// Fills every V2 text block and image from info, then shows either the trailer or the
        /// image viewer. Resetting the image index makes each new game start at its first image.
        /// </summary>
        private void PintarTorrentV2(TorrentV2GameInfo info)
        {
            DetenerTrailerTorrentV2();
            _torrentV2Activo = info;

            _torrentV2ImageIndex = 0;
            TB_TorrentV2Title.Text = info.Title;
            TB_TorrentV2Description.Text = info.Description;
            TB_TorrentV2Genres.Text = $"Genre: {info.GenresText}";
            TB_TorrentV2Platforms.Text = $"Platforms: {info.PlatformsText}";
            TB_TorrentV2Developers.Text = $"Dev: {info.DevelopersText}";
            TB_TorrentV2Release.Text = $"Release: {info.ReleaseDateText}";
            TB_TorrentV2UserRating.Text = info.UserRatingText;
            TB_TorrentV2UserRatingCount.Text = info.RatingCountText;
            TB_TorrentV2CriticRating.Text = info.CriticRatingText;
            TB_TorrentV2CriticRatingCount.Text = info.CriticRatingCountText;
            // The fallback path always builds info with IgdbId 0, so any positive id marks IGDB as
            // the source.
            TB_TorrentV2Source.Text = info.IgdbId > 0 ? "IGDB" : "Nuestra BBDD";
            SetImageSource(IMG_TorrentV2Cover, info.CoverImage);
            SetTorrentV2Background(info.HeroImage);

            // A trailer URL takes the right-hand area; without one, the image viewer with
            // prev/next buttons shows instead.
            if (!string.IsNullOrWhiteSpace(info.YoutubeEmbedUrl))
            {
                WV_TorrentV2Trailer.Visibility = Visibility.Visible;
                Grid_TorrentV2ImageFallback.Visibility = Visibility.Collapsed;
                WV_TorrentV2Trailer.Source = new Uri(info.YoutubeEmbedUrl);
            }
            else
            {
                Grid_TorrentV2ImageFallback.Visibility = Visibility.Visible;
                MostrarImagenTorrentV2Actual();
            }

            // Painting is the only path that hides the loading overlay; SetTorrentV2Loading always
            // leaves it visible.
            Grid_TorrentV2Loading.Visibility = Visibility.Collapsed;
            PR_TorrentV2Loading.IsActive = false;
        }

        /// <summary>
        /// Silences the V2 trailer. With a live CoreWebView2 it stops the navigation and loads an
        /// empty page, which ends any playing video. Before the core exists it just points Source
        /// at about:blank. The finally block collapses the view even when those calls throw.
        /// </summary>
        private void DetenerTrailerTorrentV2()
        {
            try
            {
                WV_TorrentV2Trailer.CoreWebView2?.Stop();
                if (WV_TorrentV2Trailer.CoreWebView2 != null)
                {
                    WV_TorrentV2Trailer.NavigateToString("<!doctype html><html><head><meta charset=\"utf-8\"></head><body></body></html>");
                }
                else
                {
                    WV_TorrentV2Trailer.Source = new Uri("about:blank");
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"No se pudo detener trailer Torrent V2: {ex.Message}");
            }
            finally
            {
                WV_TorrentV2Trailer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the V2 overlay in both states. With isLoading true it shows the spinner and the
        /// subtext saying this may take a few seconds. With false, the text stays as a final
        /// message with neither.
        /// </summary>
        private void SetTorrentV2Loading(bool isLoading, string text)
        {
            Grid_TorrentV2Loading.Visibility = Visibility.Visible;
            PR_TorrentV2Loading.IsActive = isLoading;
            PR_TorrentV2Loading.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed;
            TB_TorrentV2LoadingText.Text = text;
            TB_TorrentV2LoadingSubText.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Tries each title candidate in order and returns the first non-null result from
        /// TorrentV2CacheService. Candidates are produced lazily, so later variants are never built
        /// once one succeeds. Each attempt puts the title being tried on the overlay.
        /// </summary>
        private async Task<TorrentV2GameInfo?> CargarInfoIgdbConTitulosAlternativosAsync(
            CommunityDownloadItem elegido)
        {
            foreach (var titulo in CrearCandidatosTituloIgdb(elegido))
            {
                SetTorrentV2Loading(true, $"Buscando info de {titulo}...");
                var info = await Services.Torrents.TorrentV2CacheService.GetOrLoadAsync(titulo);
                if (info != null)
                    return info;
            }

            return null;
        }

        /// <summary>
        /// Builds lookup titles from Titulo and, when it differs ignoring case, from
        /// NombreOriginal. All variants of Titulo come before any variant of NombreOriginal.
        /// </summary>
        private static IEnumerable<string> CrearCandidatosTituloIgdb(CommunityDownloadItem item)
        {
            var baseTitles = new List<string>();

            AddCandidate(baseTitles, item.Titulo);
            if (!string.IsNullOrWhiteSpace(item.NombreOriginal) &&
                !string.Equals(item.NombreOriginal, item.Titulo, StringComparison.OrdinalIgnoreCase))
            {
                AddCandidate(baseTitles, item.NombreOriginal);
            }

            foreach (var title in baseTitles)
            {
                foreach (var candidate in CrearVariantesTituloIgdb(title))
                    yield return candidate;
            }
        }

        /// <summary>
        /// Builds variants from most to least specific: the raw title, the cleaned title, the
        /// cleaned title without edition words, and the part before a separator. Then the
        /// edition-free words are cut one at a time down to two words. Duplicates (ignoring case)
        /// and one-character results are dropped, and order is kept.
        /// </summary>
        private static IEnumerable<string> CrearVariantesTituloIgdb(string title)
        {
            var limpio = LimpiarTituloParaIgdb(title);
            var candidates = new List<string>();

            AddCandidate(candidates, title);
            AddCandidate(candidates, limpio);

            // Removes edition wording, either as an "X Edition" pair or as a single word. For
            // example, "Skyrim Special Edition" becomes "Skyrim" and "Halo Collection" becomes
            // "Halo" once spaces are normalized. "Sport" is removed only as "Sport Edition".
            var sinEditions = Regex.Replace(
                limpio,
                @"\b(game\s+of\s+the\s+year|goty|definitive|ultimate|deluxe|complete|collector'?s?|special|sport|sports|anniversary|gold|premium|remastered|remake|collection)\s+edition\b|\b(game\s+of\s+the\s+year|goty|definitive|ultimate|deluxe|complete|collector'?s?|special|anniversary|gold|premium|edition|remastered|remake|collection)\b",
                " ",
                RegexOptions.IgnoreCase);
            AddCandidate(candidates, NormalizeSpaces(sinEditions));

            // Splits at a dash, colon, bar or slash that has spaces on both sides, or at any
            // colon. "Halo: Reach" adds "Halo" as a candidate, while "Half-Life" is not split.
            var partes = Regex.Split(limpio, @"\s+[-:|/\\]\s+|:\s*");
            if (partes.Length > 1)
                AddCandidate(candidates, partes[0]);

            var palabras = NormalizeSpaces(sinEditions).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Prefix truncation. For "Tom Clancys Rainbow Six" (four words) it adds "Tom Clancys
            // Rainbow" and then "Tom Clancys"; a two-word title adds nothing.
            for (var count = palabras.Length - 1; count >= 2; count--)
                AddCandidate(candidates, string.Join(" ", palabras.Take(count)));

            // Distinct keeps the first occurrence, so the most specific form is tried first.
            return candidates.Distinct(StringComparer.OrdinalIgnoreCase).Where(x => x.Length > 1);
        }

        /// <summary>
        /// Strips release noise before lookup. It runs the shared CleanGameTitle, then removes
        /// braced tags, spells out GTA numbering, and deletes release words, language tags, version
        /// or build numbers, and standalone years from 1900 to 2099. By these regex steps alone,
        /// "gta 4 v1.0.7 multi" becomes "Grand Theft Auto IV".
        /// </summary>
        private static string LimpiarTituloParaIgdb(string title)
        {
            var limpio = Helpers.ImageInternetHelper.CleanGameTitle(title);
            limpio = Regex.Replace(limpio, @"\{[^\}]*\}", " ");
            // Each numbered GTA form, written with a digit or a Roman numeral, becomes the full
            // name with the Roman numeral. Any remaining bare "gta" becomes the full name without
            // a number.
            limpio = Regex.Replace(limpio, @"\b(grand\s+theft\s+auto|gta)\s*(iii|3)\b", "Grand Theft Auto III", RegexOptions.IgnoreCase);
            limpio = Regex.Replace(limpio, @"\b(grand\s+theft\s+auto|gta)\s*(iv|4)\b", "Grand Theft Auto IV", RegexOptions.IgnoreCase);
            limpio = Regex.Replace(limpio, @"\b(grand\s+theft\s+auto|gta)\s*(v|5)\b", "Grand Theft Auto V", RegexOptions.IgnoreCase);
            limpio = Regex.Replace(limpio, @"\bgta\b", "Grand Theft Auto", RegexOptions.IgnoreCase);
            limpio = Regex.Replace(
                limpio,
                @"\b(repack|rip|portable|pre\s*installed|proper|cracked|crackfix|crack|keygen|no\s*dvd|nodvd)\b",
                " ",
                RegexOptions.IgnoreCase);
            limpio = Regex.Replace(
                limpio,
                @"\b(multi\d*|multi|language\s*pack|spanish|english|russian|polish|french|german|italian|espanol|castellano)\b",
                " ",
                RegexOptions.IgnoreCase);
            // Matches tokens such as "v1.2", "ver 3", "build 5021" or "v1.0.3a"; at most one
            // trailing letter is allowed.
            limpio = Regex.Replace(
                limpio,
                @"\b(v|ver|version|build)\s*\d+([\.\s]\d+)*[a-z]?\b",
                " ",
                RegexOptions.IgnoreCase);
            // Removes any standalone 19xx or 20xx number, wherever it appears in the title.
            limpio = Regex.Replace(limpio, @"\b(19|20)\d{2}\b", " ", RegexOptions.IgnoreCase);

            return NormalizeSpaces(limpio);
        }

        /// <summary>
        /// Adds the space-normalized title unless it is blank or already present ignoring case;
        /// null counts as blank.
        /// </summary>
        private static void AddCandidate(List<string> candidates, string? title)
        {
            var value = NormalizeSpaces(title ?? "");
            if (!string.IsNullOrWhiteSpace(value) &&
                !candidates.Contains(value, StringComparer.OrdinalIgnoreCase))
            {
                candidates.Add(value);
            }
        }

        /// <summary>
        /// Collapses every whitespace run to one space and trims; null gives an empty string.
        /// </summary>
        private static string NormalizeSpaces(string? text)
            => Regex.Replace(text ?? string.Empty, @"\s+", " ").Trim();

        /// <summary>
        /// Fallback info source. It takes the per-file TorrentCacheService entry and adapts it to
        /// TorrentV2GameInfo, with a cover saved to disk. It returns null when the title is blank
        /// or the cache yields nothing.
        /// </summary>
        private async Task<TorrentV2GameInfo?> CargarTorrentV2DesdeBbddAsync(CommunityDownloadItem elegido)
        {
            if (elegido == null || string.IsNullOrWhiteSpace(elegido.Titulo)) return null;

            // The cache service's client is a shared static; whichever of this method or
            // CargarTorrentDestacadoAsync runs first creates it.
            if (Services.Torrents.TorrentCacheService.ApiClient == null)
                Services.Torrents.TorrentCacheService.ApiClient = new WinIU3_Dalletro_Launcher.Services.Api.GamesMetaDataApiClient(new System.Net.Http.HttpClient());

            var torrentId = elegido.Id.ToString();
            // The loader handed to the cache builds RAWG info, translates its description to
            // Spanish, and returns null when no RAWG info could be built.
            var cacheItem = await Services.Torrents.TorrentCacheService.GetOrLoadAsync(
                torrentId,
                elegido.Titulo,
                async () =>
                {
                    var info = await ObtenerInfoTorrentAsync(elegido);
                    if (info == null) return null;

                    var descripcionEs = await TranslateHelper.TranslateToSpanishAsync(info.Descripcion);
                    return new TorrentCacheItem
                    {
                        Id = torrentId,
                        Titulo = info.Titulo,
                        DescripcionEs = descripcionEs,
                        BackgroundImage = info.BackgroundImage,
                        Screenshots = info.Screenshots?.ToList() ?? new List<string>()
                    };
                },
                Services.Torrents.TorrentCacheService.ApiClient);

            if (cacheItem == null) return null;

            // Returns a local file path, or an empty string when no image was found or saving
            // failed.
            var coverImage = await GuardarTorrentV2CoverLocalAsync(elegido);
            var screenshots = cacheItem.Screenshots.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

            // The hero image is the background, else the first screenshot, else the saved cover.
            // With none of these it ends as an empty string.
            var heroImage = string.IsNullOrWhiteSpace(cacheItem.BackgroundImage)
                ? screenshots.FirstOrDefault() ?? coverImage
                : cacheItem.BackgroundImage;

            // Only title, summary, images and genre are filled. IgdbId 0 makes PintarTorrentV2
            // label the source as the local database. Underscores in Categoria become spaces, so
            // "Mundo_Abierto" gives the genre "Mundo Abierto"; a blank category gives no genres.
            return new TorrentV2GameInfo
            {
                CacheKey = Services.Torrents.TorrentV2CacheService.BuildKey(elegido.Titulo),
                Title = string.IsNullOrWhiteSpace(cacheItem.Titulo) ? elegido.Titulo : cacheItem.Titulo,
                Summary = cacheItem.DescripcionEs,
                TextLanguage = "es",
                CoverImage = coverImage,
                HeroImage = heroImage ?? "",
                Screenshots = screenshots,
                Genres = !string.IsNullOrWhiteSpace(elegido.Categoria)
                    ? new List<string> { elegido.Categoria.Replace("_", " ") }
                    : new List<string>(),
                IgdbId = 0,
                CachedAt = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Gets the cover bytes by file id, or by title when the id lookup returns null. It writes
        /// them to fallback_cover_{Id}.jpg in the local app data cache folder, overwriting any
        /// earlier copy. Empty data or any exception yields an empty string.
        /// </summary>
        private async Task<string?> GuardarTorrentV2CoverLocalAsync(CommunityDownloadItem item)
        {
            try
            {
                // The ?? applies only to null, so an empty array from the id lookup skips the
                // title lookup and returns an empty string below.
                var bytes = await _archivosApi.DescargarImagenAsync(item.Id.ToString())
                    ?? await _archivosApi.DescargarImagenPorNombreAsync(item.Titulo);

                if (bytes == null || bytes.Length == 0) return "";

                var dir = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Inutil_Launcher",
                    "cache",
                    "torrents_v2_media");
                System.IO.Directory.CreateDirectory(dir);

                var path = System.IO.Path.Combine(dir, $"fallback_cover_{item.Id}.jpg");
                await System.IO.File.WriteAllBytesAsync(path, bytes);
                return path;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"No se pudo guardar cover fallback V2: {ex.Message}");
                return "";
            }
        }

        /// <summary>
        /// Shows the current V2 image: the screenshots when there are any, otherwise the single
        /// hero image, with blanks removed. Out-of-range indexes wrap: with 3 images, -1 becomes 2
        /// and 3 becomes 0.
        /// </summary>
        private void MostrarImagenTorrentV2Actual()
        {
            if (_torrentV2Activo == null) return;

            var images = _torrentV2Activo.Screenshots.Count > 0
                ? _torrentV2Activo.Screenshots
                : new List<string> { _torrentV2Activo.HeroImage };

            images = images.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            // Nothing to show, so the index is left unchanged.
            if (images.Count == 0) return;

            if (_torrentV2ImageIndex < 0) _torrentV2ImageIndex = images.Count - 1;
            if (_torrentV2ImageIndex >= images.Count) _torrentV2ImageIndex = 0;

            SetImageSource(IMG_TorrentV2Hero, images[_torrentV2ImageIndex]);
        }

        /// <summary>
        /// An opaque near-black fill when there is no image; otherwise the image, stretched to
        /// fill.
        /// </summary>
        private void SetTorrentV2Background(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                BG_TorrentV2Background.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Microsoft.UI.ColorHelper.FromArgb(255, 15, 15, 15));
                return;
            }

            BG_TorrentV2Background.Background = new Microsoft.UI.Xaml.Media.ImageBrush
            {
                ImageSource = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri(imagePath)),
                Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill
            };
        }

        /// <summary>
        /// Null or blank clears the image. Any other value goes through new Uri, so it must be an
        /// absolute URI or file path.
        /// </summary>
        private static void SetImageSource(Microsoft.UI.Xaml.Controls.Image image, string imagePath)
        {
            image.Source = string.IsNullOrWhiteSpace(imagePath)
                ? null
                : new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri(imagePath));
        }

        /// <summary>
        /// The index may leave range here; MostrarImagenTorrentV2Actual wraps it.
        /// </summary>
        private void BTN_TorrentV2Prev_Click(object sender, RoutedEventArgs e)
        {
            _torrentV2ImageIndex--;
            MostrarImagenTorrentV2Actual();
        }

        private void BTN_TorrentV2Next_Click(object sender, RoutedEventArgs e)
        {
            _torrentV2ImageIndex++;
            MostrarImagenTorrentV2Actual();
        }

        /// <summary>
        /// Classic header load: a random file, then the cached or RAWG-loaded info keyed by file
        /// id, then painting. It returns null when there is no file or no info; the header then
        /// keeps whatever it showed before.
        /// </summary>
        private async Task<TorrentCacheItem?> CargarTorrentDestacadoAsync()
        {
            var elegido = await _archivosApi.ObtenerRandomAsync();
            if (elegido == null) return null;

            if (Services.Torrents.TorrentCacheService.ApiClient == null)
                Services.Torrents.TorrentCacheService.ApiClient = new WinIU3_Dalletro_Launcher.Services.Api.GamesMetaDataApiClient(new System.Net.Http.HttpClient());

            var torrentId = elegido.Id.ToString();

            var cacheItem = await Services.Torrents.TorrentCacheService.GetOrLoadAsync(
                torrentId,
                elegido.Titulo,
                async () =>
                {
                    var info = await ObtenerInfoTorrentAsync(elegido);
                    if (info == null) return null;

                    var descripcionEs = await TranslateHelper.TranslateToSpanishAsync(info.Descripcion);

                    return new TorrentCacheItem
                    {
                        Id = torrentId,
                        Titulo = info.Titulo,
                        DescripcionEs = descripcionEs,
                        BackgroundImage = info.BackgroundImage,
                        Screenshots = info.Screenshots?.ToList() ?? new List<string>()
                    };
                },
                Services.Torrents.TorrentCacheService.ApiClient);

            if (cacheItem != null)
            {
                // Set before painting, so PintarTorrent's id check accepts this pick and rejects
                // earlier ones.
                _torrentActivoId = torrentId;
                PintarTorrent(cacheItem, torrentId);
                return cacheItem;
            }
            return null;
        }

        /// <summary>
        /// async void repaint of the classic highlight. It stops auto-scroll and the carousel,
        /// resets the screenshot state, sets the text and awaits the cover. Then it loads the
        /// screenshots and background and restarts both timers.
        /// </summary>
        private async void PintarTorrent(TorrentCacheItem cacheItem, string torrentId)
        {
            if (_torrentActivoId != torrentId)
                return;

            StopAutoScroll();

            // The handler is detached too, so a later StartCarousel attaches exactly one.
            if (_carouselTimer.IsEnabled)
            {
                _carouselTimer.Stop();
                _carouselTimer.Tick -= CarouselTimer_Tick;
            }

            _screenshots.Clear();
            _currentScreenshotIndex = 0;

            TB_TorrentTitulo.Text = cacheItem.Titulo;
            TB_TorrentDescripcion.Text = cacheItem.DescripcionEs;

            // The cover is fetched by title, not by id, and is null when the download fails.
            IMG_TorrentCover.Source = await GetTorrentImage(cacheItem.Titulo);
            LoadScreenshotsIntoCarousel(cacheItem.Screenshots);

            // The background URL goes through new Uri, so it must be absolute.
            if (!string.IsNullOrWhiteSpace(cacheItem.BackgroundImage))
            {
                BG_TorrentBackground.Background = new Microsoft.UI.Xaml.Media.ImageBrush
                {
                    ImageSource = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri(cacheItem.BackgroundImage)),
                    Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill
                };
            }
            else
            {
                BG_TorrentBackground.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Microsoft.UI.ColorHelper.FromArgb(255, 20, 20, 20));
            }

            StartCarousel();
            StartAutoScroll();
        }

        /// <summary>
        /// Downloads an image by title and decodes it into a BitmapImage. Empty data or any
        /// exception gives null.
        /// </summary>
        private async Task<Microsoft.UI.Xaml.Media.ImageSource?> GetTorrentImage(string titulo)
        {
            try
            {
                var bytes = await _archivosApi.DescargarImagenPorNombreAsync(titulo);
                if (bytes == null || bytes.Length == 0)
                    return null;

                using var ms = new MemoryStream(bytes);
                var bmp = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();
                await bmp.SetSourceAsync(ms.AsRandomAccessStream());
                return bmp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces the carousel list (null becomes empty) and shows the first screenshot, or
        /// clears the viewer. It does not touch the timer.
        /// </summary>
        private void LoadScreenshotsIntoCarousel(List<string> screenshots)
        {
            _screenshots = screenshots ?? new List<string>();
            _currentScreenshotIndex = 0;

            if (_screenshots.Count > 0)
            {
                IMG_ScreenshotViewer.Source = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri(_screenshots[0]));
            }
            else
            {
                IMG_ScreenshotViewer.Source = null;
            }
        }

        /// <summary>
        /// Rotates every 3 seconds, and only when there are at least two screenshots. Detaching
        /// before attaching keeps exactly one handler however often this is called.
        /// </summary>
        private void StartCarousel()
        {
            if (_screenshots.Count <= 1)
                return;

            _carouselTimer.Interval = TimeSpan.FromSeconds(3);
            _carouselTimer.Tick -= CarouselTimer_Tick;
            _carouselTimer.Tick += CarouselTimer_Tick;
            _carouselTimer.Start();
        }

        /// <summary>
        /// Advances with wraparound; with 4 screenshots, index 3 goes back to 0.
        /// </summary>
        private void CarouselTimer_Tick(object sender, object e)
        {
            _currentScreenshotIndex++;
            if (_currentScreenshotIndex >= _screenshots.Count)
                _currentScreenshotIndex = 0;

            MostrarScreenshotActual();
        }

        /// <summary>
        /// Guards the empty list; every caller keeps the index in range.
        /// </summary>
        private void MostrarScreenshotActual()
        {
            if (_screenshots.Count == 0)
                return;

            IMG_ScreenshotViewer.Source =
                new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri(_screenshots[_currentScreenshotIndex]));
        }

        /// <summary>
        /// Steps back, wrapping from the first screenshot to the last.
        /// </summary>
        private void BTN_ScreenshotPrev_Click(object sender, RoutedEventArgs e)
        {
            if (_screenshots.Count == 0) return;

            _currentScreenshotIndex--;
            if (_currentScreenshotIndex < 0)
                _currentScreenshotIndex = _screenshots.Count - 1;

            MostrarScreenshotActual();
            // Gives a full 3 seconds before the next automatic advance after a manual step.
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
        /// Restarts only a running timer. With a single screenshot the carousel never started, and
        /// the buttons don't start it.
        /// </summary>
        private void RestartCarouselTimer()
        {
            if (_carouselTimer.IsEnabled)
            {
                _carouselTimer.Stop();
                _carouselTimer.Start();
            }
        }

        /// <summary>
        /// Hands navigation to the main window's torrents view. Buttons in both highlight views use
        /// this handler.
        /// </summary>
        private async void BTN_IrATorrents_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = MainWindow.Instance;
            await mainWindow.IrATorrents();
        }


        /// <summary>
        /// Starts a fresh 40 ms timer from the top. At 0.5 px per tick that is 12.5 px per second.
        /// A description with 250 px of scrollable height takes 500 ticks, or 20 seconds, before
        /// jumping back to the top.
        /// </summary>
        private void StartAutoScroll()
        {
            StopAutoScroll();
            _scrollOffset = 0;

            _autoScrollTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(40)
            };

            _autoScrollTimer.Tick += AutoScroll_Tick;
            _autoScrollTimer.Start();
        }
        private void AutoScroll_Tick(object sender, object e)
        {
            // The description fits, so nothing scrolls, but the timer keeps ticking.
            if (SV_TorrentDescripcion.ScrollableHeight <= 0)
                return;

            _scrollOffset += 0.5;

            // Reaching the end restarts from the top instead of stopping.
            if (_scrollOffset >= SV_TorrentDescripcion.ScrollableHeight)
            {
                _scrollOffset = 0;
            }

            SV_TorrentDescripcion.ChangeView(null, _scrollOffset, null);
        }

        /// <summary>
        /// Stops, detaches and drops the timer, so no tick from an earlier highlight keeps
        /// scrolling.
        /// </summary>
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
        /// Builds highlight info from RAWG: it searches by title, picks the best match and fetches
        /// that game's details. The title always stays the file's own. With no match or no details,
        /// the result carries only that title. Any exception returns null.
        /// </summary>
        private async Task<TorrentHighlightInfo?> ObtenerInfoTorrentAsync(CommunityDownloadItem item)
        {
            try
            {
                var info = new TorrentHighlightInfo
                {
                    Titulo = item.Titulo
                };

                var resultados = await Helpers.RAWGService.SearchGameAsync(item.Titulo);
                var mejor = GetBestMatch(item.Titulo, resultados);
                if (mejor != null)
                {
                    var detalles = await Helpers.RAWGService.GetGameDetailsAsync(mejor.Slug);

                    if (detalles != null)
                    {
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
                System.Diagnostics.Debug.WriteLine($"❌ Error obteniendo info torrent: {ex.Message}");
                return null;
            }
        }
        /// <summary>
        /// Picks the first result whose lowercase name contains the whole lowercase title. Failing
        /// that, it picks the highest GetSimilarityScore, and ties keep the earlier result. An
        /// empty list gives null.
        /// </summary>
        private Helpers.RawgGameBasic? GetBestMatch(
            string titulo,
            List<Helpers.RawgGameBasic> resultados)
        {
            titulo = titulo.ToLower();

            var exacto = resultados.FirstOrDefault(r =>
                r.Name != null && r.Name.ToLower().Contains(titulo));

            if (exacto != null)
                return exacto;

            Helpers.RawgGameBasic? mejor = resultados.FirstOrDefault();
            int mejorScore = -1;

            foreach (var r in resultados)
            {
                var nombre = r.Name?.ToLower() ?? "";
                var score = GetSimilarityScore(titulo, nombre);

                if (score > mejorScore)
                {
                    mejorScore = score;
                    mejor = r;
                }
            }

            return mejor;
        }
        /// <summary>
        /// Sums the lengths of a's words found as substrings of b. For a = "dark souls iii" and b =
        /// "dark souls ii", "dark" adds 4 and "souls" adds 5, while "iii" is not found, giving 9.
        /// The check is case-sensitive; GetBestMatch lowercases both sides first.
        /// </summary>
        private int GetSimilarityScore(string a, string b)
        {
            var words = a.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int score = 0;

            foreach (var w in words)
            {
                if (b.Contains(w))
                    score += w.Length;
            }

            return score;
        }
        /// <summary>
        /// "free" keeps games priced 0 that aren't upcoming, "upcoming" keeps upcoming ones, and
        /// anything else keeps all. The match is exact and case-sensitive, unlike the uppercase
        /// switch in ApplyHomePageModeAsync.
        /// </summary>
        private IEnumerable<EpicFreeGame> FiltrarEpicGames(
            List<EpicFreeGame> juegos, string modo)
        {
            return modo switch
            {
                "free" => OrdenarEpicGames(juegos.Where(j => j.PrecioFinal == 0m && !j.esProximamente)),
                "upcoming" => OrdenarEpicGames(juegos.Where(j => j.esProximamente)),
                "all" => OrdenarEpicGames(juegos),
                _ => OrdenarEpicGames(juegos)
            };
        }

        /// <summary>
        /// Current games come first (false sorts before true). Current ones are ordered by soonest
        /// end date and upcoming ones by soonest start date, with missing dates last; ties go by
        /// title.
        /// </summary>
        private static IEnumerable<EpicFreeGame> OrdenarEpicGames(IEnumerable<EpicFreeGame> juegos)
        {
            return juegos
                .OrderBy(j => j.esProximamente)
                .ThenBy(j => j.esProximamente ? (j.StartDate ?? DateTimeOffset.MaxValue) : (j.EndDate ?? DateTimeOffset.MaxValue))
                .ThenBy(j => j.Title);
        }
        /// <summary>
        /// Refreshes only the three side panels; the Epic list, the latest files and the header
        /// keep their first load.
        /// </summary>
        private async void RefreshTimer_Tick(object sender, object e)
        {
            LoadDiscordChannels();
            await CargarServidoresOnlineAsync();
            await CargarInutilVoipOnlineAsync();
        }
        /// <summary>
        /// Reads EpicFilterMode in uppercase, and only "HIDE" changes anything. It gives all the
        /// height to the top row and shrinks the Epic row to zero. Other modes keep the XAML
        /// proportions of 3 to 2.
        /// </summary>
        private async Task ApplyHomePageModeAsync(LauncherSettings settings)
        {
            switch (settings.EpicFilterMode.ToUpper())
            {
                case "FREE":
                case "UPCOMING":
                case "ALL":
                    {
                        break;
                    }
                case "HIDE":
                    {
                        this.SteamPanel.Height = new GridLength(1, GridUnitType.Star);
                        this.EpicGamesPanel.Height = new GridLength(0);
                        break;
                    }
            }


        }
        /// <summary>
        /// Rebinds only when FetchOpenChannelsAsync reports a change, so an identical refresh
        /// leaves the list untouched. On error it logs and keeps the previous list.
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
                Console.WriteLine("❌ Error al cargar canales de Discord: " + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the VoIP list from the room list. Every known community starts with nobody
        /// online, so idle communities still show. Rooms that have participants are then merged
        /// into their community by resolved name. Someone in two rooms of the same community counts
        /// once. The result is sorted by online count, descending, then by name.
        /// </summary>
        private async Task CargarInutilVoipOnlineAsync()
        {
            try
            {
                var rooms = await _livekitApi.GetRoomsAsync();
                // Names must be loaded before the community and channel lookups below.
                await EnsureVoipRoomNamesAsync();
                var communityPresence = _voipCommunityNames.ToDictionary(
                    name => name,
                    name => new VoipCommunityPresenceViewModel
                    {
                        CommunityName = name,
                        ImageUrl = ResolveVoipCommunityImage(name)
                    },
                    StringComparer.OrdinalIgnoreCase);

                // Rooms with an empty or null participant list are skipped. Identities are
                // de-duplicated ignoring case and sorted.
                var activeRooms = rooms
                    .Where(r => r.Participants?.Count > 0)
                    .OrderBy(r => r.Room)
                    .Select(r => new
                        {
                            Room = string.IsNullOrWhiteSpace(r.Room) ? "Sala sin nombre" : r.Room,
                            CommunityName = ResolveVoipCommunityName(r.Room),
                            ChannelName = ResolveVoipChannelName(r.Room),
                            Participants = (r.Participants ?? [])
                                .Select(p => p.Identity)
                                .Where(x => !string.IsNullOrWhiteSpace(x))
                                .Distinct(StringComparer.OrdinalIgnoreCase)
                                .OrderBy(x => x)
                                .ToList()
                        })
                    .ToList();

                foreach (var room in activeRooms)
                {
                    // A room that maps to no known community becomes its own community, named from
                    // its key.
                    if (!communityPresence.TryGetValue(room.CommunityName, out var community))
                    {
                        community = new VoipCommunityPresenceViewModel
                        {
                            CommunityName = room.CommunityName,
                            ImageUrl = ResolveVoipCommunityImage(room.CommunityName)
                        };
                        communityPresence[room.CommunityName] = community;
                    }

                    if (!string.IsNullOrWhiteSpace(room.ChannelName) &&
                        !community.ActiveChannels.Contains(room.ChannelName, StringComparer.OrdinalIgnoreCase))
                        community.ActiveChannels.Add(room.ChannelName);

                    foreach (var participant in room.Participants)
                    {
                        if (!community.Participants.Contains(participant, StringComparer.OrdinalIgnoreCase))
                            community.Participants.Add(participant);
                    }
                }

                // Communities with 3, 0 and 3 people online end up as the two with 3 (by name),
                // then the one with 0.
                InutilVoipRoomsList.ItemsSource = communityPresence.Values
                    .OrderByDescending(c => c.OnlineCount)
                    .ThenBy(c => c.CommunityName)
                    .ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar Inutil VoIP: " + ex.Message);
                InutilVoipRoomsList.ItemsSource = Array.Empty<VoipCommunityPresenceViewModel>();
            }
        }
        /// <summary>
        /// Loads room and community names once per page. Defaults go in first, so the maps are
        /// usable even when the API fails. Because they are never empty afterwards, the load is
        /// never retried. Detail requests are awaited one community after another. An exception
        /// stops the loop but keeps whatever was already merged.
        /// </summary>
        private async Task EnsureVoipRoomNamesAsync()
        {
            if (_voipRoomNames.Count > 0)
                return;

            _voipRoomNames = GetDefaultVoipRoomNames();
            _voipCommunityNames = new HashSet<string>(
                _voipRoomNames.Values.Select(x => x.CommunityName),
                StringComparer.OrdinalIgnoreCase);
            _voipCommunityImages = GetDefaultVoipCommunityImages();

            try
            {
                var communities = await _voipCommunitiesApi.ObtenerComunidadesAsync();

                foreach (var community in communities)
                {
                    if (!string.IsNullOrWhiteSpace(community.Name))
                    {
                        _voipCommunityNames.Add(community.Name);
                        if (!string.IsNullOrWhiteSpace(community.ImageUrl))
                            _voipCommunityImages[community.Name] = community.ImageUrl;
                    }

                    // The list entry's name and image are kept even when this detail request
                    // brings no channels.
                    var detail = await _voipCommunitiesApi.ObtenerComunidadAsync(community.Id);
                    if (detail?.Channels == null)
                        continue;

                    if (!string.IsNullOrWhiteSpace(detail.Name))
                    {
                        _voipCommunityNames.Add(detail.Name);
                        if (!string.IsNullOrWhiteSpace(detail.ImageUrl))
                            _voipCommunityImages[detail.Name] = detail.ImageUrl;
                    }

                    foreach (var channel in detail.Channels.Where(c => !string.IsNullOrWhiteSpace(c.RoomKey)))
                    {
                        // The detail name wins over the list name, and a channel without a name
                        // shows its room key. An API entry with the same key replaces the default.
                        _voipRoomNames[channel.RoomKey] = (
                            string.IsNullOrWhiteSpace(detail.Name) ? community.Name : detail.Name,
                            string.IsNullOrWhiteSpace(channel.Name) ? channel.RoomKey : channel.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error cargando nombres de comunidades VoIP: " + ex.Message);
            }
        }

        /// <summary>
        /// A known room key gives its community. Any other key is prettified, and a blank key gives
        /// "Sala sin nombre".
        /// </summary>
        private string ResolveVoipCommunityName(string room)
        {
            if (!string.IsNullOrWhiteSpace(room) && _voipRoomNames.TryGetValue(room, out var names))
                return names.CommunityName;

            return string.IsNullOrWhiteSpace(room) ? "Sala sin nombre" : PrettyRoomName(room);
        }

        /// <summary>
        /// Unmapped rooms get the generic channel label.
        /// </summary>
        private string ResolveVoipChannelName(string room)
        {
            if (!string.IsNullOrWhiteSpace(room) && _voipRoomNames.TryGetValue(room, out var names))
                return names.ChannelName;

            return "Canal de voz";
        }

        /// <summary>
        /// Returns a known, non-blank image URL, otherwise the bundled VoIP icon.
        /// </summary>
        private string ResolveVoipCommunityImage(string communityName)
        {
            if (!string.IsNullOrWhiteSpace(communityName)
                && _voipCommunityImages.TryGetValue(communityName, out var imageUrl)
                && !string.IsNullOrWhiteSpace(imageUrl))
            {
                return imageUrl;
            }

            return "ms-appx:///Assets/IconPng/voipwhite.png";
        }

        /// <summary>
        /// Built-in room keys, all in one community, used as the base that API data adds to or
        /// overrides.
        /// </summary>
        private static Dictionary<string, (string CommunityName, string ChannelName)> GetDefaultVoipRoomNames()
        {
            return new Dictionary<string, (string CommunityName, string ChannelName)>(StringComparer.OrdinalIgnoreCase)
            {
                ["voz-general"] = ("Inutil Inside", "General"),
                ["voz-cs2"] = ("Inutil Inside", "CS2"),
                ["voz-escoba"] = ("Inutil Inside", "Escoba"),
                ["voz-damas"] = ("Inutil Inside", "Damas"),
                ["voz-mus"] = ("Inutil Inside", "Mus 4P"),
                ["voz-moderacion"] = ("Inutil Inside", "Moderacion")
            };
        }

        private static Dictionary<string, string> GetDefaultVoipCommunityImages()
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Inutil Inside"] = "ms-appx:///Assets/Square44x44Logo.scale-200.png"
            };
        }

        /// <summary>
        /// Capitalizes each dash-separated part, so "voz-cs2" becomes "Voz Cs2". Empty parts are
        /// removed and the rest trimmed, so part[0] always exists.
        /// </summary>
        private static string PrettyRoomName(string room)
        {
            var parts = room.Split('-', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return string.Join(" ", parts.Select(part => char.ToUpperInvariant(part[0]) + part[1..]));
        }

        /// <summary>
        /// Row model for the VoIP list, bound with classic Binding in the XAML. The counts come
        /// from Participants, so callers add each person only once.
        /// </summary>
        public sealed class VoipCommunityPresenceViewModel
        {
            public string CommunityName { get; init; } = string.Empty;
            public string ImageUrl { get; init; } = string.Empty;
            public List<string> ActiveChannels { get; } = new();
            public List<string> Participants { get; init; } = new();
            public int OnlineCount => Participants.Count;
            public string OnlineCountText => $"{OnlineCount} Online";
            /// <summary>
            /// Lists channel names sorted, or a placeholder when none are active.
            /// </summary>
            public string ActiveChannelsText => ActiveChannels.Count == 0
                ? "Sin salas activas"
                : string.Join(", ", ActiveChannels.OrderBy(x => x));
        }
        /// <summary>
        /// Loads the game servers, fetches their icons in parallel and binds only the active ones.
        /// The spinner shows only while the list is still empty, so periodic refreshes don't flash
        /// it. On error the list is emptied.
        /// </summary>
        private async Task CargarServidoresOnlineAsync()
        {
            try
            {
                if (PlayersOnlineList.Items.Count <= 0)
                {
                    LoadingOverlay.Visibility = Visibility.Visible;
                }

                var servidores = await _api.ObtenerServidoresSimpleConCacheAsync();

                // All icon loads start at once. WhenAll waits for every one and throws if any
                // fails, which sends control to the catch.
                var tareas = servidores.Select(async s =>
                {
                    await s.CargarIconoAsync();
                    return s;
                });

                var servidoresConIcono = await Task.WhenAll(tareas);

                PlayersOnlineList.ItemsSource = servidoresConIcono
                    .Where(s => s.EstaActivo)
                    .ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar servidores online: " + ex.Message);
                PlayersOnlineList.ItemsSource = Array.Empty<ServidorSimpleDto>();
            }
            finally
            {
                try
                {
                    // Wrapped on its own so an exception here does not leave the finally block.
                    LoadingOverlay.Visibility = Visibility.Collapsed;
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Registers the web view, ensures its core exists, then navigates by HomePageMode compared
        /// exactly. "steam" opens the Early Access page and runs the Steam helper; "custom" opens
        /// CustomHomePageUrl when one is set; "epic" opens the Epic store. Any other mode leaves
        /// Source unset.
        /// </summary>
        private async Task InicializarWebView(LauncherSettings settings)
        {
            WebViewManager.Register(SteamWebView);

            // The core must exist before SteamViewHelper or any CoreWebView2 call uses it.
            await SteamWebView.EnsureCoreWebView2Async();

            if (settings.HomePageMode == "steam")
            {
                // Cargar la página de Early Access de Steam
                SteamWebView.Source = new Uri("https://store.steampowered.com/genre/Early%20Access");

                await Helpers.SteamViewHelper.InicializarAsync(SteamWebView);
            }
            else if (settings.HomePageMode == "custom" && !string.IsNullOrWhiteSpace(settings.CustomHomePageUrl))
            {
                // new Uri throws for a URL that is not absolute.
                SteamWebView.Source = new Uri(settings.CustomHomePageUrl);
            }
            else if (settings.HomePageMode == "epic")
            {
                SteamWebView.Source = new Uri("https://store.epicgames.com/es-ES/");
            }
        }
    }
}
