/*
 * Runs a three-column community page. On Loaded it reads the session user and the cached last post
 * id, attaches a debounced link preview to the draft post, then loads, in order, the latest shared
 * download, the first feed page, active servers, Discord channels, voice presence and members by
 * region. The feed pages through Feed using _page, _hayMasPosts and the _cargandoFeed guard.
 * Initial load, infinite scroll, publishing and commenting all share that guard, and each either
 * appends the next page or resets to page zero. A three-second DispatcherTimer re-polls only
 * Discord and voice presence. Voice room keys resolve to community and channel names through
 * lookup tables built once.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Domain;
using LandaBex.Domain.Users;
using LandaBex.Helpers.Comunidad;
using LandaBex.Helpers.Converters;
using LandaBex.Models;
using LandaBex.Models.Comunidad;
using LandaBex.Models.Voip;
using LandaBex.Services.Api;
using LandaBex.Services.Comunidad;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Printing3D;
using Windows.Networking.NetworkOperators;
using Windows.System;
using WinIU3_Dalletro_Launcher.Domain.Entities;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using WinIU3_Dalletro_Launcher.Helpers.Discord;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Views.Panels
{
    public sealed partial class ComunidadView : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Cancelled and replaced on every draft text change, so only the last edit inside the
        /// debounce window reaches the link preview helper.
        /// </summary>
        private CancellationTokenSource? _linkCts;
        /// <summary>
        /// Created in the constructor and started near the end of Loaded. Each tick refreshes
        /// Discord and voice presence, never the feed or the servers.
        /// </summary>
        private readonly DispatcherTimer _refreshTimer;
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Also assigned as PostsList.ItemsSource, so clearing or adding items here updates the
        /// list through collection change notifications.
        /// </summary>
        public ObservableCollection<PostViewModel> Feed { get; } = new();
        /// <summary>
        /// The draft bound to the composer. It stays null until Loaded runs, which is why the
        /// publish and remove-link handlers check it first.
        /// </summary>
        public PostViewModel NuevoPost { get; private set; }
        public string UsuarioGamertag { get; private set; }
        private readonly ComunidadService _comunidadService = new();
        private readonly ArchivosApiClient _archivosApi = new(new HttpClient());
        private UsuarioApiClient _usuarioApiClient = new UsuarioApiClient(new HttpClient());
        private readonly DiscordHelper _discordHelper = new(new DiscordApiClient(new HttpClient()));
        private readonly LivekitApiClient _livekitApi = new(new HttpClient());
        private readonly VoipCommunitiesApiClient _voipCommunitiesApi = new(new HttpClient());
        private readonly ServidoresApiClient _api = new(new HttpClient());
        /// <summary>
        /// Maps a room key to its display community and channel, ignoring case, so "Voz-General"
        /// and "voz-general" resolve alike. While empty it means the lookups are not built yet.
        /// </summary>
        private Dictionary<string, (string CommunityName, string ChannelName)> _voipRoomNames =
            new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every known community name, including those with no active room, so they still get a
        /// card showing zero online.
        /// </summary>
        private HashSet<string> _voipCommunityNames =
            new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Community name to image URL. Values from the communities API overwrite the bundled
        /// defaults.
        /// </summary>
        private Dictionary<string, string> _voipCommunityImages =
            new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// A page that returns fewer posts than this marks the end of the feed.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Reentrancy guard shared by every path that loads the feed.
        /// </summary>
        private bool _cargandoFeed = false;
        /// <summary>
        /// Zero-based index of the next page to request.
        /// </summary>
        private int _page = 0;
        private bool _hayMasPosts = true;
        private ImageSource? _usuarioAvatarImage;
        private long _lastKnownPostId = 0;
        private bool _primeraCarga = true;
        /// <summary>
        /// Raises PropertyChanged so the composer's ElementName binding to RootView picks up the
        /// avatar when the asynchronous base64 decode finishes.
        /// </summary>
        public ImageSource? UsuarioAvatarImage
        {
            get => _usuarioAvatarImage;
            set
            {
                _usuarioAvatarImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// One card per voice community. OnlineCount counts the distinct participants gathered
        /// across all of its active rooms.
        /// </summary>
        public sealed class VoipCommunityPresenceViewModel
        {
            public string CommunityName { get; init; } = string.Empty;
            public string ImageUrl { get; init; } = string.Empty;
            /// <summary>
            /// Get-only without init, because CargarInutilVoipOnlineAsync fills it after the card
            /// is created.
            /// </summary>
            public List<string> ActiveChannels { get; } = new();
            public List<string> Participants { get; init; } = new();
            public int OnlineCount => Participants.Count;
            public string OnlineCountText => $"{OnlineCount} Online";
            /// <summary>
            /// Channels are listed alphabetically, or as "Sin salas activas" when none is active.
            /// </summary>
            public string ActiveChannelsText =>
                ActiveChannels.Count == 0
                    ? "Sin salas activas"
                    : string.Join(", ", ActiveChannels.OrderBy(x => x));
        }

        /// <summary>
        /// The property name comes from CallerMemberName, so setters call this with no argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Only builds the timer and hooks Loaded. All data loading waits until the page is loaded.
        /// </summary>
        public ComunidadView()
        {
            InitializeComponent();
            _refreshTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(3)
            };

            _refreshTimer.Tick += RefreshTimer_Tick;

            Loaded += ComunidadView_Loaded;
        }

        private async void ComunidadView_Loaded(object sender, RoutedEventArgs e)
        {
            LandaBex.Domain.Users.UserInfoDto? usuario = Session.Usuario;

            // Falls back to "Usuario" when there is no session user or it has no gamertag.
            UsuarioGamertag = usuario?.Gamertag ?? "Usuario";

            WinIU3_Dalletro_Launcher.Helpers.Cache.ComunidadPostCache cache = ComunidadPostCache.Load();
            _lastKnownPostId = cache.LastPostId;

            if (!string.IsNullOrWhiteSpace(usuario?.ImagenBase64))
            {
                UsuarioAvatarImage = await ImageConverter.ConvertirBase64AImagenAsync(usuario.ImagenBase64);
            }


            // The page becomes the DataContext before NuevoPost exists, so the composer needs its
            // own DataContext below.
            DataContext = this;

            NuevoPost = new PostViewModel
            {
                Gamertag = UsuarioGamertag
            };

            // Overrides the page DataContext for the composer, so its Titulo, Contenido and Link
            // bindings target the draft. The avatar still reaches the page through ElementName.
            NuevoPostContainer.DataContext = NuevoPost; 

            // Each change cancels the previous delay. Typing a URL in five quick keystrokes starts
            // five 450 ms delays, but only the last completes and fetches the preview. Cancelled
            // delays throw TaskCanceledException, which is ignored.
            NuevoPost.ContenidoCambiado += async (post, texto) =>
            {
                _linkCts?.Cancel();
                _linkCts = new CancellationTokenSource();

                try
                {
                    await Task.Delay(450, _linkCts.Token); // 👈 debounce real
                    await LinkPreviewHelper.RellenarLinkEnPostAsync(post);
                }
                catch (TaskCanceledException) { }
            };

            // The loads run one after another, so a slow call delays every section below it.
            await CargarUltimoTorrentAsync();
            await CargarFeedAsync(reset: true);            
            await CargarServidoresOnlineAsync();
            await LoadDiscordChannelsAsync();
            await CargarInutilVoipOnlineAsync();
            _refreshTimer.Start();
            await CargarUsuariosComunidad();
        }

        /// <summary>
        /// Requests the two most recent files and uses only the first. The title is shown before
        /// the image downloads, and any failure leaves the card as it was.
        /// </summary>
        private async Task CargarUltimoTorrentAsync()
        {
            try
            {
                List<CommunityDownloadItem> lista = await _archivosApi.GetLastFiles(2);
                if (lista == null || lista.Count == 0)
                    return;

                var ultimoTorrent = lista[0];
                if (ultimoTorrent == null)
                return;

                TB_LastTorrentTitle.Text = ultimoTorrent.Titulo;

                byte[]? imgBytes = await _archivosApi.DescargarImagenAsync(ultimoTorrent.Id.ToString());

                if (imgBytes != null)
                {
                    using var ms = new MemoryStream(imgBytes);
                    var bmp = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();
                    // The MemoryStream is wrapped as a random-access stream for the synchronous
                    // SetSource, which reads it before the using disposes it.
                    bmp.SetSource(ms.AsRandomAccessStream());
                    IMG_LastTorrent.Source = bmp;
                }
            }

            catch {}
        }

        /// <summary>
        /// Sorts by region, then gamertag, so members appear grouped by region. The region is shown
        /// in parentheses and mapped to a flag path. Failures are logged and leave the list as it
        /// was.
        /// </summary>
        private async Task CargarUsuariosComunidad()
        {
            try
            {
                List<UsuarioGamertagComunidadDto> usuarios = await _usuarioApiClient.ObtenerGamertagComunidadAsync();

                var usuariosVm = usuarios
                    .OrderBy(u => u.ComunidadAutonoma)
                    .ThenBy(u => u.gamertag)
                    .Select(u => new UsuarioComunidadViewModel
                    {
                        Gamertag = u.gamertag,
                        ComunidadAutonoma = $"({u.ComunidadAutonoma})",
                        BanderaUri = ComunidadFlagHelper.ObtenerRutaBandera(u.ComunidadAutonoma)

                    })
                    .ToList();

                UsersComunidadList.ItemsSource = usuariosVm;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar usuarios de la comunidad: " + ex.Message);
            }
        }

        /// <summary>
        /// Example with PageSize 10: page 0 returns 10 posts, _page becomes 1 and _hayMasPosts
        /// stays true. Page 1 returns 4, so _page becomes 2 and _hayMasPosts false, and later
        /// scroll calls return early. An empty page sets the flag false without advancing _page.
        /// </summary>
        private async Task CargarFeedAsync(bool reset = false)
        {
            // Returns before touching state when a load is already running. A reset requested
            // meanwhile is dropped, not queued.
            if (_cargandoFeed)
                return;

            _cargandoFeed = true;

            try
            {
                if (reset)
                {
                    _page = 0;
                    _hayMasPosts = true;
                    // The list is emptied before the request runs, so it shows nothing until the
                    // first page arrives.
                    Feed.Clear();
                }

                if (!_hayMasPosts)
                    return;

                List<PostViewModel> posts = await _comunidadService.ObtenerPostsAsync(_page, PageSize);

                if (posts.Count == 0)
                {
                    _hayMasPosts = false;
                    return;
                }

                foreach (var dto in posts)
                {
                    // Each returned item is copied into a fresh PostViewModel, so the rendered
                    // items are separate from the service's list.
                    var postVm = new PostViewModel
                    {
                        Id = dto.Id,
                        Gamertag = dto.Gamertag,
                        AvatarUrl = dto.AvatarUrl,
                        Rol = dto.Rol,
                        Titulo = dto.Titulo,
                        Contenido = dto.Contenido,


                        LinkUrl = dto.LinkUrl,
                        LinkTitulo = dto.LinkTitulo,
                        LinkDescripcion = dto.LinkDescripcion,
                        LinkImagenUrl = dto.LinkImagenUrl,

                        Fijado = dto.Fijado,
                        CreadoEn = dto.CreadoEn
                    };
                    if (dto.Comentarios != null)
                    {
                        // Comments are shown oldest first, whatever order the service returns.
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

                // Reassigning the same instance on every page keeps the binding pointed at Feed.
                PostsList.ItemsSource = Feed;

                _page++;
                // A short page means the server has nothing after it.
                _hayMasPosts = posts.Count >= PageSize;
            }
            finally
            {
                _cargandoFeed = false;
            }
        }

        /// <summary>
        /// A post needs body text or a link; a title alone is not enough. On success the draft is
        /// cleared and the feed reloads from page 0 so the new post appears. On failure the draft
        /// is kept.
        /// </summary>
        private async void PublicarPost_Click(object sender, RoutedEventArgs e)
        {
            if (NuevoPost == null)
                return;

            if (string.IsNullOrWhiteSpace(NuevoPost.Contenido) &&
                string.IsNullOrWhiteSpace(NuevoPost.LinkUrl))
                return;

            bool ok = await _comunidadService.EnviarPostAsync(NuevoPost);

            if (!ok)
                return;

            NuevoPost.Titulo = string.Empty;
            NuevoPost.Contenido = string.Empty;
            NuevoPost.LinkUrl = null;
            NuevoPost.LinkTitulo = null;
            NuevoPost.LinkDescripcion = null;
            NuevoPost.LinkImagenUrl = null;

            await CargarFeedAsync(reset: true);
        }

        private void QuitarLink_Click(object sender, RoutedEventArgs e)
        {
            if (NuevoPost == null)
                return;

            NuevoPost.LinkUrl = null;
            NuevoPost.LinkTitulo = null;
            NuevoPost.LinkDescripcion = null;
            NuevoPost.LinkImagenUrl = null;
        }

        /// <summary>
        /// Opens only absolute http or https link-preview URLs with the default handler. Malformed
        /// values and other schemes are ignored.
        /// </summary>
        private async void AbrirLink_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.DataContext is PostViewModel post &&
                !string.IsNullOrWhiteSpace(post.LinkUrl))
            {
                if (Uri.TryCreate(post.LinkUrl, UriKind.Absolute, out Uri? uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    await Windows.System.Launcher.LaunchUriAsync(uri);
                }
            }
        }

        /// <summary>
        /// The emoji is the clicked button's content. The post comes from the DataContext inherited
        /// from the post template.
        /// </summary>
        private void Emoji_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn &&
            btn.Content is string emoji &&
            btn.DataContext is PostViewModel post)
            {
                post.AddEmoji(emoji);
            }
        }

        /// <summary>
        /// Sends the trimmed comment. On success the whole feed reloads from page 0, so only the
        /// first page is shown again. On failure a Windows Forms message box appears and the typed
        /// text stays in the box.
        /// </summary>
        private async void EnviarComentario_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn)
                return;

            if (btn.DataContext is not PostViewModel vm)
                return;

            if (string.IsNullOrWhiteSpace(vm.ComentarioActual))
                return;

            var texto = vm.ComentarioActual.Trim();

            var ok = await _comunidadService.EnviarComentarioAsync(vm.Id, texto);
            if (ok)
            {
                await CargarFeedAsync(true);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Revise su correo si contiene alguna palabra malsonante.");
                return;                
            }
        }

        private void ToggleNuevoPost_Click(object sender, RoutedEventArgs e)
        {
            NuevoPostContainer.Visibility =
           NuevoPostContainer.Visibility == Visibility.Visible
               ? Visibility.Collapsed
               : Visibility.Visible;
        }

        private void ToggleContenidoPost_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn &&
                btn.DataContext is PostViewModel post)
            {
                post.ContenidoExpandido = !post.ContenidoExpandido;
            }
        }

        /// <summary>
        /// Ignores intermediate scroll events and loads the next page once the view is within 240
        /// pixels of the bottom. Example: ScrollableHeight 3000 and VerticalOffset 2800 give a
        /// remaining of 200, which triggers a load.
        /// </summary>
        private async void FeedScrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            if (e.IsIntermediate)
                return;

            if (sender is not ScrollViewer scrollViewer)
                return;

            if (!_hayMasPosts || _cargandoFeed)
                return;

            double remaining = scrollViewer.ScrollableHeight - scrollViewer.VerticalOffset;

            if (remaining <= 240)
            {
                await CargarFeedAsync(reset: false);
            }
        }

        /// <summary>
        /// Refreshes Discord, then voice, one after the other. Both methods catch their own errors,
        /// so a failed tick does not stop the timer.
        /// </summary>
        private async void RefreshTimer_Tick(object? sender, object e)
        {
            await LoadDiscordChannelsAsync();
            await CargarInutilVoipOnlineAsync();
        }
        private async Task LoadDiscordChannelsAsync()
        {
            try
            {
                // The helper reports whether anything changed. The list is rebound only then, so
                // it is not rebuilt every three seconds when nothing moved.
                var (changed, snapshot) =
                    await _discordHelper.FetchOpenChannelsAsync();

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
        /// Fetches the rooms, makes sure the lookups exist, and seeds a card for every known
        /// community. It then folds each occupied room into its community and sorts by online count
        /// descending, then name. On any failure the list is emptied.
        /// </summary>
        private async Task CargarInutilVoipOnlineAsync()
        {
            try
            {
                List<RoomDto> rooms = await _livekitApi.GetRoomsAsync();
                await EnsureVoipRoomNamesAsync();

                var communityPresence = _voipCommunityNames.ToDictionary(
                    name => name,
                    name => new VoipCommunityPresenceViewModel
                    {
                        CommunityName = name,
                        ImageUrl = ResolveVoipCommunityImage(name),
                    },
                    StringComparer.OrdinalIgnoreCase);

                // Example: room "voz-cs2" with identities "p1", "P1" and "" yields participants
                // ["p1"] (blank dropped, case-insensitive Distinct keeps the first), community
                // "Inutil Inside" and channel "CS2". Names resolve from the raw r.Room, not the
                // "Sala sin nombre" fallback.
                List<(string Room, string CommunityName, string ChannelName, List<string> Participants)> activeRooms = rooms
                    .Where(r => r.Participants?.Count > 0)
                    .OrderBy(r => r.Room)
                    .Select(r => (
                        Room: string.IsNullOrWhiteSpace(r.Room) ? "Sala sin nombre" : r.Room,
                        CommunityName: ResolveVoipCommunityName(r.Room),
                        ChannelName: ResolveVoipChannelName(r.Room),
                        Participants: (r.Participants ?? [])
                            .Select(p => p.Identity)
                            .Where(x => !string.IsNullOrWhiteSpace(x))
                            .Distinct(StringComparer.OrdinalIgnoreCase)
                            .OrderBy(x => x)
                            .ToList()
                    ))
                    .ToList();

                foreach (var room in activeRooms)
                {
                    // A room whose community is not in the known set, such as a prettified unknown
                    // key, gets a card created on the spot.
                    if (!communityPresence.TryGetValue(room.CommunityName, out var community))
                    {
                        community = new VoipCommunityPresenceViewModel
                        {
                            CommunityName = room.CommunityName,
                            ImageUrl = ResolveVoipCommunityImage(room.CommunityName),
                        };
                        communityPresence[room.CommunityName] = community;
                    }

                    // Channels and participants are added case-insensitively once each, so two
                    // rooms sharing a person count that person once.
                    if (!string.IsNullOrWhiteSpace(room.ChannelName) &&
                        !community.ActiveChannels.Contains(room.ChannelName, StringComparer.OrdinalIgnoreCase))
                    {
                        community.ActiveChannels.Add(room.ChannelName);
                    }

                    foreach (var participant in room.Participants)
                    {
                        if (!community.Participants.Contains(participant, StringComparer.OrdinalIgnoreCase))
                        {
                            community.Participants.Add(participant);
                        }
                    }
                }

                InutilVoipRoomsList.ItemsSource = communityPresence.Values
                    .OrderByDescending(c => c.OnlineCount)
                    .ThenBy(c => c.CommunityName)
                    .ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cargar InutilVoip online: " + ex.Message);
                InutilVoipRoomsList.ItemsSource = Array.Empty<VoipCommunityPresenceViewModel>();
            }
        }

        /// <summary>
        /// The non-empty room map is the done flag, so this runs once. Defaults are loaded first
        /// and API entries then add to or overwrite them. If the API fails partway, whatever was
        /// gathered is kept and never retried, because the defaults already make the count
        /// non-zero.
        /// </summary>
        private async Task EnsureVoipRoomNamesAsync()
        {
            if (_voipRoomNames.Count > 0)
                return;

            _voipRoomNames = GetDefaultVoipRoomNames();
            _voipCommunityNames = new HashSet<string>(_voipRoomNames.Values
                .Select(x => x.CommunityName), StringComparer.OrdinalIgnoreCase);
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

                    // Each community's detail is fetched in turn. A channel's community name falls
                    // back to the list entry's name, and its display name falls back to its room
                    // key.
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
                        _voipRoomNames[channel.RoomKey] =
                            (
                                string.IsNullOrWhiteSpace(detail.Name) ? community.Name : detail.Name,
                                string.IsNullOrWhiteSpace(channel.Name) ? channel.RoomKey : channel.Name
                            );
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error cargando nombres de comunidades VoIP: " + ex.Message);
            }
        }

        /// <summary>
        /// Unknown keys are prettified; for example, "sala-de-juegos" becomes "Sala De Juegos".
        /// </summary>
        private string ResolveVoipCommunityName(string room)
        {
            if (!string.IsNullOrWhiteSpace(room) && _voipRoomNames.TryGetValue(room, out var resolved))
                return resolved.CommunityName;

            return string.IsNullOrWhiteSpace(room) ? "Sala sin nombre" : PrettyRoomName(room);
        }

        /// <summary>
        /// Unknown or blank keys get the generic "Canal de voz".
        /// </summary>
        private string ResolveVoipChannelName(string room)
        {
            if (!string.IsNullOrWhiteSpace(room) && _voipRoomNames.TryGetValue(room, out var resolved))
                return resolved.ChannelName;

            return "Canal de voz";
        }

        /// <summary>
        /// Falls back to the bundled voice icon when no image is known or the URL is blank.
        /// </summary>
        private string ResolveVoipCommunityImage(string communityName)
        {
            if (!string.IsNullOrWhiteSpace(communityName) &&
                _voipCommunityImages.TryGetValue(communityName, out var imageUrl) &&
                !string.IsNullOrWhiteSpace(imageUrl))
                return imageUrl;

            return "ms-appx:///Assets/IconPng/voipwhite.png";
        }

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
        /// Splits on hyphens and drops empty and whitespace parts, so part[0] always exists. For
        /// example, "--a--b" becomes "A B".
        /// </summary>
        private static string PrettyRoomName(string room)
        {
            return string.Join(
                " ",
                room.Split('-', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(part => char.ToUpperInvariant(part[0]) + part[1..]));
        }

        /// <summary>
        /// Shows the overlay only while the list is empty, so the first load gets a spinner. The
        /// finally block hides it whether the load succeeds or fails.
        /// </summary>
        private async Task CargarServidoresOnlineAsync()
        {
          
            {
                try
                {
                    if (PlayersOnlineList.Items.Count <= 0)
                    {
                        LoadingOverlay.Visibility = Visibility.Visible;
                    }
                    
                    var servidores = await _api.ObtenerServidoresSimpleConCacheAsync();

                    // Icons load concurrently, one task per server, and each task returns its
                    // server.
                    var tareas = servidores
                           .Select(async s =>
                           {
                               await s.CargarIconoAsync();
                               return s;
                           });

                    // If any icon load throws, Task.WhenAll throws, and the catch block empties
                    // the whole list.
                    var servidoresConIcono = await Task.WhenAll(tareas);

                    // Only servers flagged active are listed.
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
                    LoadingOverlay.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
