/*
 * A WinUI page that builds the community panel for the signed-in session user: a composer post, a
 * paged feed of posts with their comments, the latest shared file with its image, the server list
 * with icons, the community user list, and Discord channels polled every three seconds. Loaded
 * runs its steps in sequence: avatar and composer setup, last file, feed reset, servers, timer
 * start, then users. Feed loads share a busy flag and a page counter, and publishing or commenting
 * reloads the feed from page zero. The page is its own DataContext and raises PropertyChanged for
 * the avatar.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using LandaBex.Domain;                  // ServidorSimpleDto
using LandaBex.Helpers.Comunidad;
using LandaBex.Helpers.Converters;
using LandaBex.Models;
using LandaBex.Models.Comunidad;
using LandaBex.Services.Api;
using LandaBex.Services.Comunidad;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using WinIU3_Dalletro_Launcher.Helpers.Discord;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using static System.Net.Mime.MediaTypeNames;

namespace LandaBex.Views.Panels
{
    public sealed partial class ComunidadView : Page, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the debounce token for the composer's link preview; each text change cancels the
        /// previous token and replaces it.
        /// </summary>
        private CancellationTokenSource? _linkCts;
        public PostViewModel? NuevoPost { get; private set; }
        public string UsuarioGamertag { get; private set; } = string.Empty;
        /// <summary>
        /// Single collection for every feed load: a reset clears it and later pages are appended to
        /// it.
        /// </summary>
        public ObservableCollection<PostViewModel> Feed { get; } = new ObservableCollection<PostViewModel>();
        private readonly ArchivosApiClient _archivosApi = new ArchivosApiClient(new HttpClient());
        private readonly ComunidadService _comunidadService = new ComunidadService();
        private LandaBex.Services.Api.UsuarioApiClient _usuarioApiClient = new LandaBex.Services.Api.UsuarioApiClient(new HttpClient());
        private readonly DiscordHelper _discordHelper = new DiscordHelper(new DiscordApiClient(new HttpClient()));
        /// <summary>
        /// Created in the constructor but started only near the end of Loaded, after the feed and
        /// servers have loaded.
        /// </summary>
        private readonly DispatcherTimer _refreshTimer;

        // ✔ Servidores
        private readonly ServidoresApiClient _api = new ServidoresApiClient(new HttpClient());

        /// <summary>
        /// Passed to the service together with _page on each feed request.
        /// </summary>
        private const int PageSize = 20;
        private bool _cargandoFeed = false;
        /// <summary>
        /// Counts the pages already appended; it advances only after a non-empty page, so an empty
        /// result leaves it unchanged and the next call asks for the same page again.
        /// </summary>
        private int _page = 0;
        /// <summary>
        /// Seeded from ComunidadPostCache's LastPostId when the page loads.
        /// </summary>
        private long _lastKnownPostId = 0;
        private bool _primeraCarga = true;
        private Microsoft.UI.Xaml.Media.ImageSource? _usuarioAvatarImage;
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        public ImageSource? UsuarioAvatarImage
        {
            get => _usuarioAvatarImage;
            // Raises PropertyChanged on every set, even when the same value is assigned, so the
            // bound avatar always refreshes.
            set
            {
                _usuarioAvatarImage = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// CallerMemberName fills in the caller's name, so the avatar setter reports
        /// "UsuarioAvatarImage" without passing it.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        // ========================================================================
        // CONSTRUCTOR
        // ========================================================================
        public ComunidadView()
        {
            // Must run first so that named controls such as NuevoPostContainer exist before they
            // are used.
            this.InitializeComponent();

            _refreshTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(3)
            };
            _refreshTimer.Tick += RefreshTimer_Tick;

            // All network loading waits for Loaded, because it awaits remote calls and writes to
            // named controls.
            this.Loaded += ComunidadView_Loaded;
        }

        // ========================================================================
        // LOADED
        // ========================================================================
        private async void ComunidadView_Loaded(object sender, RoutedEventArgs e)
        {
            var usuario = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario;
            // Falls back to "Usuario" when there is no session user or the user has no gamertag.
            UsuarioGamertag = usuario?.Gamertag ?? "Usuario";
            var cache = ComunidadPostCache.Load();
            _lastKnownPostId = cache.LastPostId;

            // The avatar is decoded only when base64 data is present; otherwise UsuarioAvatarImage
            // stays null.
            if (!string.IsNullOrWhiteSpace(usuario?.ImagenBase64)) {
                this.UsuarioAvatarImage = await ImageConverter.ConvertirBase64AImagenAsync(usuario.ImagenBase64);
            }

            this.DataContext = this;
            // The composer post starts with the user's gamertag and gets its own DataContext
            // below, separate from the page's.
            this.NuevoPost = new PostViewModel
            {
                Gamertag = UsuarioGamertag
            };

            // 🔥 Asigno el DataContext del card del nuevo post
            NuevoPostContainer.DataContext = this.NuevoPost;


            // ----------------------------------------------------
            // EVENTO iOS-STYLE → esperar 450 ms y cancelar si vuelve a escribir
            // ----------------------------------------------------
            NuevoPost.ContenidoCambiado += async (post, texto) =>
            {
                // Debounce: every change cancels the pending wait. For example, typing a character
                // every 200 ms keeps cancelling it, so the preview lookup runs only 450 ms after
                // the last change.
                _linkCts?.Cancel();
                _linkCts = new CancellationTokenSource();

                try
                {
                    // A cancelled token makes the delay throw TaskCanceledException, which skips
                    // the lookup and is caught below.
                    await Task.Delay(450, _linkCts.Token);

                    // Si no ha escrito nada más → buscar link
                    await LinkPreviewHelper.RellenarLinkEnPostAsync(post);
                }
                catch (TaskCanceledException)
                {
                    // El usuario siguió escribiendo → cancelar
                }
            };

            // These calls are awaited one after another, so each load finishes before the next
            // starts. Discord polling begins only after the servers have loaded, and users load
            // last.
            await CargarUltimoTorrentAsync();
            await CargarFeedAsync(reset: true);
            await CargarServidoresOnlineAsync();

            _refreshTimer.Start();

            await CargarUsuariosComunidad();
        }

        async Task CargarUltimoTorrentAsync()
        {
            try
            {
                // Asks for the two most recent files, but only the first entry is shown.
                var lista = await _archivosApi.GetLastFiles(2);
                if (lista == null) return;

                var item = lista[0];
                if (item == null) return;

                // The title is set before the image download, so it stays visible even when no
                // image bytes come back.
                TB_LastTorrentTitle.Text = item.Titulo;

                // Descargar imagen
                var imgBytes = await _archivosApi.DescargarImagenAsync(item.Id.ToString());
                if (imgBytes == null) return;

                // The bytes are wrapped in a MemoryStream and exposed as a random-access stream,
                // because BitmapImage.SetSource needs that form.
                using var ms = new System.IO.MemoryStream(imgBytes);
                var bmp = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();
                bmp.SetSource(ms.AsRandomAccessStream());

                IMG_LastTorrent.Source = bmp;
            }
            catch { }
        }


        async Task CargarUsuariosComunidad()
        {
            try
            {
                var usuarios = await _usuarioApiClient.ObtenerGamertagComunidadAsync();

                // Users are sorted by region, then by gamertag. The region is shown in
                // parentheses, for example "Galicia" becomes "(Galicia)", and the flag path is
                // derived from the raw region value.
                var usuariosVm = usuarios
                    .OrderBy(u => u.ComunidadAutonoma)
                    .ThenBy(u => u.gamertag)
                    .Select(u => new UsuarioComunidadViewModel
                    {
                        Gamertag = u.gamertag,
                        ComunidadAutonoma = "(" + u.ComunidadAutonoma + ")",
                        BanderaUri = ComunidadFlagHelper.ObtenerRutaBandera(u.ComunidadAutonoma)
                    })
                    .ToList();

                UsersComunidadList.ItemsSource = usuariosVm;

            }
            catch (Exception ex) {
                Console.WriteLine("❌ Error al cargar usuarios de la comunidad: " + ex.Message);
            }
        }

        // ========================================================================
        // SECCIÓN SERVIDORES
        // ========================================================================
        private async Task CargarServidoresOnlineAsync()
        {
            try
            {
                var settings = SettingsManager.Settings;

                // The loading overlay appears only while the list is still empty, so it shows on
                // the first load.
                if (PlayersOnlineList.Items.Count == 0)
                    LoadingOverlay.Visibility = Visibility.Visible;

                var servidores = await _api.ObtenerServidoresSimpleConCacheAsync();

                // Icons are loaded concurrently. WhenAll waits for all of them, and if any one
                // fails the whole call throws into the catch, which shows an empty list.
                var tareas = servidores.Select(async s =>
                {
                    await s.CargarIconoAsync();
                    return s;
                });

                var servidoresConIcono = await Task.WhenAll(tareas);

                // With ShowOnlyActiveServers enabled, only servers whose EstaActivo is true are
                // listed.
                if (settings.ShowOnlyActiveServers)
                    PlayersOnlineList.ItemsSource = servidoresConIcono.Where(s => s.EstaActivo).ToList();
                else
                    PlayersOnlineList.ItemsSource = servidoresConIcono;

            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar servidores online: " + ex.Message);
                PlayersOnlineList.ItemsSource = Array.Empty<ServidorSimpleDto>();
            }
            finally
            {
                // The overlay is hidden on success and on failure alike.
                LoadingOverlay.Visibility = Visibility.Collapsed;
            }
        }

        // ========================================================================
        // COMUNIDAD – FEED
        // ========================================================================
        private async Task CargarFeedAsync(bool reset = false)
        {
            // Reentrancy guard: a call made while a load is running returns at once and loads
            // nothing, so a reset requested during an in-progress load is dropped.
            if (_cargandoFeed) return;
            _cargandoFeed = true;

            try
            {
                if (reset)
                {
                    _page = 0;
                    // On reset the feed is cleared before the fetch, so the list stays empty until
                    // the first page arrives.
                    Feed.Clear();
                }

                var posts = await _comunidadService.ObtenerPostsAsync(_page, PageSize);
                // An empty page returns without advancing _page; the finally block still clears
                // the busy flag.
                if (posts.Count == 0)
                    return;

                foreach (var dto in posts)
                {
                    var postVm = new PostViewModel
                    {
                        Id = dto.Id,
                        Gamertag = dto.Gamertag,
                        AvatarUrl = dto.AvatarUrl,
                        Rol = dto.Rol,
                        Titulo = dto.Titulo,
                        Contenido = dto.Contenido,

                        // DATOS DE LINK PREVIEW
                        LinkUrl = dto.LinkUrl,
                        LinkTitulo = dto.LinkTitulo,
                        LinkDescripcion = dto.LinkDescripcion,
                        LinkImagenUrl = dto.LinkImagenUrl,

                        Fijado = dto.Fijado,
                        CreadoEn = dto.CreadoEn
                    };

                    if (dto.Comentarios != null)
                    {
                        // Comments are added oldest first, ordered by CreadoEn.
                        foreach (var c in dto.Comentarios.OrderBy(c => c.CreadoEn))
                        {
                            postVm.Comentarios.Add(new ComentarioViewModel
                            {
                                AutorId = c.AutorId,
                                AutorGamertag = c.AutorGamertag,
                                AvatarUrl = c.AvatarUrl,
                                Contenido = c.Contenido,
                                CreadoEn = c.CreadoEn
                            });
                        }
                    }

                    Feed.Add(postVm);
                }

                // Assigns the same Feed instance on every load; later additions then reach the
                // list through ObservableCollection notifications.
                PostsList.ItemsSource = Feed;
                _page++;
            }
            finally
            {
                _cargandoFeed = false;
            }
        }

        // ========================================================================
        // MÉTODOS ORIGINALES COMUNIDAD
        // ========================================================================
        private async void PublicarPost_Click(object sender, RoutedEventArgs e)
        {
            if (NuevoPost == null) return;
            // A post needs either text or a link; a post with only a title is not sent.
            if (string.IsNullOrWhiteSpace(NuevoPost.Contenido) &&
                string.IsNullOrWhiteSpace(NuevoPost.LinkUrl)) return;

            var ok = await _comunidadService.EnviarPostAsync(NuevoPost);
            // If sending fails, the composer keeps its text and link so the user can try again.
            if (!ok) return;

            // After a successful send the composer is emptied and the feed is reloaded from page
            // zero, so the new post can appear.
            NuevoPost.Titulo = string.Empty;
            NuevoPost.Contenido = string.Empty;

            NuevoPost.LinkUrl = null;
            NuevoPost.LinkTitulo = null;
            NuevoPost.LinkDescripcion = null;
            NuevoPost.LinkImagenUrl = null;

            await CargarFeedAsync(reset: true);
        }

        /// <summary>
        /// Removes only the link preview; the typed text stays in place.
        /// </summary>
        private void QuitarLink_Click(object sender, RoutedEventArgs e)
        {
            if (NuevoPost == null) return;

            NuevoPost.LinkUrl = null;
            NuevoPost.LinkTitulo = null;
            NuevoPost.LinkDescripcion = null;
            NuevoPost.LinkImagenUrl = null;
        }

        private void Emoji_Click(object sender, RoutedEventArgs e)
        {
            // The emoji comes from the button's Content and the target post from its DataContext,
            // so one handler serves every emoji button.
            if (sender is Button button
                && button.Content is string emoji
                && button.DataContext is PostViewModel post)
            {
                post.AddEmoji(emoji);
            }
        }

        private async void EnviarComentario_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn ||
                btn.DataContext is not PostViewModel vm)
                return;

            if (string.IsNullOrWhiteSpace(vm.ComentarioActual))
                return;

            // The trimmed text is sent. The reload after success rebuilds every post view model,
            // which also replaces the comment box state.
            var texto = vm.ComentarioActual.Trim();

            var ok = await _comunidadService.EnviarComentarioAsync(vm.Id, texto);
            if (ok)
            {
                await CargarFeedAsync(reset: true);
            }
            else
            {
                // On rejection a message box is shown and the feed is not reloaded, so the typed
                // comment stays in place.
                System.Windows.Forms.MessageBox
                    .Show("Revise su correo si contiene alguna palabra malsonante.");
                return;
            }
        }

        private async void AbrirLink_Click(object sender, RoutedEventArgs e)
        {
            // Only absolute http or https addresses are opened; any other scheme or a malformed
            // URL is ignored without a message.
            if (sender is Button btn &&
                btn.DataContext is PostViewModel vm &&
                !string.IsNullOrWhiteSpace(vm.LinkUrl) &&
                Uri.TryCreate(vm.LinkUrl, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                await Windows.System.Launcher.LaunchUriAsync(uri);
            }
        }

        private void ToggleNuevoPost_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the composer between shown and collapsed.
            NuevoPostContainer.Visibility =
                NuevoPostContainer.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        


        private async void RefreshTimer_Tick(object? sender, object e)
        {
            // LoadDiscordChannels returns without being awaited, so a fetch slower than the
            // three-second interval can overlap the next tick.
            LoadDiscordChannels();
        }

        private async void LoadDiscordChannels()
        {
            try
            {
                var (changed, snapshot) = await _discordHelper.FetchOpenChannelsAsync();
                // The list is replaced only when the helper reports a change and returns a
                // snapshot, which avoids resetting the bound list every tick.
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

    }
}
