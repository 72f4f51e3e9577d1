/*
 * Keeps the channel tree in sync with who is in each voice room, paints the microphone meter,
 * stores per-participant volumes and pushes them into the embedded page by script, sends chat
 * messages into a per-channel cache and builds the right-click channel menu. Room lists go through
 * PintarSalasDesdeApi and a participant JSON array goes through ActualizarListaUsuarios. Both end
 * in SincronizarUsuariosCanal, which rebuilds a channel's user nodes. Presence is kept in
 * dictionaries keyed by room key (_presenceCache, _lastRoomSnapshot, _lastParticipantsSnapshot),
 * and a rebuild is skipped when the new sorted list equals the stored one. _isConnected and
 * _localConnectedRoomKey decide whether the local gamertag is forced into a room's list.
 */
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.Services;
using LandaBex.Services.ChatMessages;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Media.Core;
using Windows.System;
using WinIU3_Dalletro_Launcher.Services.Info;
using System.Security.Cryptography;
using WinIU3_Dalletro_Launcher.Helpers;
using CheckBox = Microsoft.UI.Xaml.Controls.CheckBox;
using Clipboard = Windows.ApplicationModel.DataTransfer.Clipboard;
using ComboBox = Microsoft.UI.Xaml.Controls.ComboBox;
using DataPackage = Windows.ApplicationModel.DataTransfer.DataPackage;
using Slider = Microsoft.UI.Xaml.Controls.Slider;
using TextBox = Microsoft.UI.Xaml.Controls.TextBox;
using HttpClient = System.Net.Http.HttpClient;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        #region Variables privadas

        /// <summary>
        /// Lights one bar per 6 units of level using integer division. For example, 40 gives 6
        /// bars: indices 0–4 green and index 5 yellow. 45 gives 7 bars, so indices 5 and 6 are
        /// yellow. Any level below 6, including negative values, lights nothing, and a level past 6
        /// times the bar count lights every bar.
        /// </summary>
        private void ActualizarNivelVolumen(int level)
        {
            // No pintamos si no estamos conectados o estamos muteados localmente o ensordecidos
            if (!_isConnected || _isMuted || _isOutputMuted)
            {
                // All bars go dark gray when disconnected, muted or deafened, so a stale reading
                // never stays lit.
                foreach (var bar in _vuBars)
                    bar.Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 40, 40, 40));
                return;
            }

            // Dividimos entre 6 para obtener el número de barras encendidas
            int activeBars = level / 6;

            // Every bar is repainted on each call, so bars that were lit by a higher earlier level
            // are turned off again.
            for (int i = 0; i < _vuBars.Length; i++)
            {
                if (i < activeBars)
                {
                    // Colores según la barra
                    // Pintamos las primeras 5 en verde
                    if (i < 5)
                        _vuBars[i].Fill = new SolidColorBrush(Colors.LimeGreen);
                    // La 6 y la 7 en amarillo
                    else if (i < 7)
                        _vuBars[i].Fill = new SolidColorBrush(Colors.Yellow); 
                    // De la 8 en adelante en rojo
                    else
                        _vuBars[i].Fill = new SolidColorBrush(Colors.Red);    
                }
                else
                {
                    // Barras apagadas
                    _vuBars[i].Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 40, 40, 40));
                }
            }
        }

        /// <summary>
        /// Looks up the participant by exact identity. If no participant matches, nothing is saved
        /// and no script runs. The config is saved before the script call, so the stored values
        /// persist even if the page call fails.
        /// </summary>
        private async Task ActualizarVolumenParticipanteAsync(string identity, double micVolume, double screenVolume, bool muted)
        {
            var p = _voipConfig.Participants.FirstOrDefault(x => x.Identity == identity);
            if (p == null) return;

            p.MicVolume = micVolume;
            p.ScreenVolume = screenVolume;
            p.Muted = muted;

            VoipConfigHelper.Save(_voipConfig);

            // The identity is JSON-serialized so it becomes a quoted, escaped JS string. The
            // numbers use the invariant culture so 0.5 never becomes "0,5", which would split into
            // two arguments. The bool is lowercased because bool.ToString gives "True". The
            // leading && guard skips the call when the page has not defined the function.
            await ExecJsAsync(
                $"window.lkUpdateParticipantVolume && " +
                $"window.lkUpdateParticipantVolume({System.Text.Json.JsonSerializer.Serialize(identity)},{micVolume.ToString(System.Globalization.CultureInfo.InvariantCulture)},{screenVolume.ToString(System.Globalization.CultureInfo.InvariantCulture)},{muted.ToString().ToLowerInvariant()});"
            );
        }
        #endregion



        #region Metodos auxiliares

        private string ExtractYoutubeId(string url)
        {
            if (url.Contains("youtu.be/"))
            {
                var parts = url.Split('/');
                return parts.Last();
            }

            if (url.Contains("watch?v="))
            {
                var uri = new Uri(url);
                var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
                return query["v"];
            }

            return null;
        }

        /// <summary>
        /// Opens the message link only when it parses as an absolute http or https URI, so other
        /// schemes are ignored. UseShellExecute is needed so the URL is handed to the default
        /// browser rather than run as a program.
        /// </summary>
        private void OpenYoutubeExternally_Click(object sender, RoutedEventArgs e)
        {
            if (sender is HyperlinkButton btn &&
                btn.DataContext is ChatMessageItemModel msg &&
                !string.IsNullOrWhiteSpace(msg.Url) &&
                Uri.TryCreate(msg.Url, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = msg.Url,
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// Enter sends the message and Shift+Enter falls through so the box can take a newline.
        /// </summary>
        private async void TB_Message_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                var isShiftHeld = Microsoft.UI.Input.InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift).HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);

                if (!isShiftHeld)
                {
                    // Handled must be set before the await. An async void handler returns to the
                    // caller at its first await, so setting it later would let the TextBox insert
                    // the newline.
                    e.Handled = true;
                    await SendMessageAsync();
                }
            }
        }

        /// <summary>
        /// Trimmed blank input is ignored and the box is left as it is.
        /// </summary>
        private async Task SendMessageAsync()
        {
            var text = TB_Message.Text?.Trim();
            if (string.IsNullOrWhiteSpace(text))
                return;

            // The box is cleared before the send is awaited, so a second Enter during the send
            // finds it empty. If the service returns null, the box stays cleared and nothing is
            // cached.
            TB_Message.Text = "";

            var model = await _chatService.SendMessageAsync(
                _currentTextChannelId,
                text);

            if (model == null)
                return;

            // A message is only stored and shown when the current text channel already has a cache
            // entry.
            if (!_chatCache.TryGetValue(_currentTextChannelId, out var cache))
                return;

            cache.Messages[model.Id] = model;
            cache.LastMessageId = model.Id;

            RefreshMessagesUI();
        }


        /// <summary>
        /// Builds an ordinal-sorted list of identities from the JSON array, adds the local gamertag
        /// if absent, and rebuilds the selected channel only when that list differs from the
        /// channel's last snapshot. Otherwise only the icons are refreshed.
        /// </summary>
        private void ActualizarListaUsuarios(JsonElement participants)
        {
            if (participants.ValueKind != JsonValueKind.Array)
                return;

            var currentList = participants
                .EnumerateArray()
                .Where(p => p.TryGetProperty("identity", out _))
                .Select(p => p.GetProperty("identity").GetString())
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .OrderBy(id => id, StringComparer.Ordinal)
                .ToList();

            var localUser = Session.Usuario?.Gamertag;

            // ✅ Asegurarnos de que el usuario actual esté en la lista visualmente si soy yo
            if (!string.IsNullOrWhiteSpace(localUser) &&
                _isConnected &&
                !string.IsNullOrWhiteSpace(_localConnectedRoomKey) &&
                string.Equals(_canalSeleccionado?.Key, _localConnectedRoomKey, StringComparison.Ordinal) &&
                !currentList.Contains(localUser, StringComparer.Ordinal))
            {
                // The local user is only added for the connected room, and the list is re-sorted
                // so it stays comparable with other sorted lists.
                currentList.Add(localUser);
                currentList.Sort(StringComparer.Ordinal);
            }

            // A missing snapshot counts as an empty list, so the first non-empty call always
            // rebuilds.
            var lastList = _canalSeleccionado?.Key != null &&
                _lastParticipantsSnapshot.TryGetValue(_canalSeleccionado.Key, out var prevList)
                ? prevList
                : null;
            lastList ??= new List<string>();

            // ✅ 1) Si la lista de gente NO cambió, solo actualizar iconos
            if (SequenceEqual(lastList, currentList))
            {
                ActualizarIconosSinReconstruir(participants);
                return;
            }

            // ✅ 2) Si cambió, reconstruimos el canal en la TreeView
            var canalActual = EnumerarNodosCanal()
                .FirstOrDefault(x => string.Equals(x.canal.Key, _canalSeleccionado?.Key, StringComparison.Ordinal));

            // If the selected channel has no node in the tree, nothing is rebuilt, but the
            // snapshots below are still stored.
            if (canalActual.node != null)
            {
                SincronizarUsuariosCanal(canalActual.node, currentList, "🎙️");
                ExpandNodeChain(canalActual.node);
            }

            // ✅ 3) Guardar la nueva lista en los snapshots
            if (!string.IsNullOrWhiteSpace(_canalSeleccionado?.Key))
            {
                // The three dictionaries share one list instance, so an in-place change made
                // through one of them, such as AsegurarPresenciaLocalEnSala sorting it, shows in
                // all three.
                _presenceCache[_canalSeleccionado.Key] = currentList;
                _lastRoomSnapshot[_canalSeleccionado.Key] = currentList;
                _lastParticipantsSnapshot[_canalSeleccionado.Key] = currentList;
            }
        }


        /// <summary>
        /// Maps each identity to an icon with mute taking priority over speaking. For example,
        /// speaking=true and muted=true gives 🚫, and a missing flag counts as false. Only user
        /// nodes under the selected channel are touched, and users absent from the array keep their
        /// current icon.
        /// </summary>
        private void ActualizarIconosSinReconstruir(JsonElement participants)
        {
            var iconosActuales = participants
                .EnumerateArray()
                .Where(p => p.TryGetProperty("identity", out _))
                .ToDictionary(
                    p => p.GetProperty("identity").GetString(),
                    p =>
                    {
                        var speaking = p.TryGetProperty("speaking", out var sp) && sp.GetBoolean();
                        var muted = p.TryGetProperty("muted", out var m) && m.GetBoolean();
                        return muted ? "🚫" : speaking ? "🟢" : "🎙️";
                    },
                    StringComparer.Ordinal
                );

            foreach (var (node, canal) in EnumerarNodosCanal())
            {
                if (_canalSeleccionado == null || !string.Equals(canal.Key, _canalSeleccionado.Key, StringComparison.Ordinal))
                    continue;

                foreach (var userNode in node.Children)
                {
                    if (userNode.Content is not UsuarioCanal usuario)
                        continue;

                    if (iconosActuales.TryGetValue(usuario.Identity, out var icono))
                        usuario.Icono = icono;
                }
            }
        }


        /// <summary>
        /// Walks exactly root → group → channel → user, so user nodes at any other depth are not
        /// reached. A matching identity is updated in every channel where it appears.
        /// </summary>
        private void ActualizarIconoSpeaking(string identity, bool speaking)
        {
            foreach (TreeViewNode raiz in TV_Canales.RootNodes)
            {
                foreach (TreeViewNode grupo in raiz.Children)
                {
                    foreach (TreeViewNode canal in grupo.Children)
                    {
                        foreach (TreeViewNode userNode in canal.Children)
                        {
                            if (userNode.Content is UsuarioCanal usuario && usuario.Identity == identity)
                            {
                                // A muted icon is kept while speaking toggles, but the name colour
                                // below still switches between green and white.
                                if (usuario.Icono != "🚫")
                                {
                                    usuario.Icono = speaking ? "🟢" : "🎙️";
                                }

                                usuario.NombreColor = speaking ? new SolidColorBrush(Colors.LimeGreen) : new SolidColorBrush(Colors.White);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Redraws every channel from a room list. Rooms are indexed by key, and the first entry
        /// wins when a key repeats. A null list counts as empty, so every channel is emptied except
        /// for the local user's connected room.
        /// </summary>
        private void PintarSalasDesdeApi(List<RoomDto>? rooms)
        {
            InyectarPresenciaLocal();

            var roomsByKey = rooms?
                .Where(r => !string.IsNullOrWhiteSpace(r?.Room))
                .GroupBy(r => r.Room, StringComparer.Ordinal)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.Ordinal)
                ?? new Dictionary<string, RoomDto>(StringComparer.Ordinal);

            ActualizarEstadoEnvioPrivado();

            var visibleRoomKeys = new HashSet<string>(StringComparer.Ordinal);

            // Each channel's presence entry is overwritten with the freshly built, sorted list,
            // after the local user has been added for the connected room.
            foreach (var (node, canal) in EnumerarNodosCanal())
            {
                var roomKey = canal.Key;
                if (string.IsNullOrWhiteSpace(roomKey))
                    continue;

                visibleRoomKeys.Add(roomKey);

                roomsByKey.TryGetValue(roomKey, out var room);
                var currentUsers = ObtenerIdentitiesOrdenadas(room?.Participants);

                AsegurarPresenciaLocalEnSala(roomKey, currentUsers);

                _presenceCache[roomKey] = currentUsers;

                _lastRoomSnapshot.TryGetValue(roomKey, out var lastUsers);
                lastUsers ??= new List<string>();

                var renderedUsers = ObtenerUsuariosNodo(node);

                // Both checks are needed. LimpiarCanales clears the user nodes but not
                // _lastRoomSnapshot, so an equal snapshot alone would leave an emptied tree
                // unrepaired.
                if (SequenceEqual(lastUsers, currentUsers) && SequenceEqual(renderedUsers, currentUsers))
                {
                    if (currentUsers.Count > 0)
                        ExpandNodeChain(node);

                    continue;
                }

                // New user nodes get the 🎧 icon. Existing nodes are reused, so their speaking and
                // mute icons survive.
                SincronizarUsuariosCanal(node, currentUsers, "🎧");

                _lastRoomSnapshot[roomKey] = currentUsers;

                if (currentUsers.Count > 0)
                    ExpandNodeChain(node);
                else
                    node.IsExpanded = false;
            }

            // 🔥 Limpieza después del recorrido
            foreach (var k in _presenceCache.Keys.Where(k => !visibleRoomKeys.Contains(k)).ToList())
                _presenceCache.Remove(k);
        }

        private IEnumerable<(TreeViewNode node, CanalInfo canal)> EnumerarNodosCanal()
        {
            foreach (TreeViewNode root in TV_Canales.RootNodes)
            {
                foreach (var item in EnumerarNodosCanal(root))
                    yield return item;
            }
        }

        /// <summary>
        /// Depth-first and lazy across the whole tree. Categories and nodes without a key are not
        /// yielded, but their children are still searched. A node is yielded before its Children
        /// loop starts, so a caller can replace that node's children during iteration without
        /// breaking the enumeration.
        /// </summary>
        private static IEnumerable<(TreeViewNode node, CanalInfo canal)> EnumerarNodosCanal(TreeViewNode node)
        {
            if (node.Content is CanalInfo info &&
                info.Tipo != CanalTipo.Grupo &&
                !string.IsNullOrWhiteSpace(info.Key))
            {
                yield return (node, info);
            }

            foreach (var child in node.Children)
            {
                foreach (var item in EnumerarNodosCanal(child))
                    yield return item;
            }
        }

        /// <summary>
        /// Trims, drops blanks, removes duplicates and sorts ordinally. For example, ["
        /// bob","Ann","bob",null] becomes ["Ann","bob"], because uppercase sorts before lowercase.
        /// </summary>
        private static List<string> ObtenerIdentitiesOrdenadas(IEnumerable<ParticipantDto>? participants)
        {
            return (participants ?? Enumerable.Empty<ParticipantDto>())
                .Select(p => p?.Identity?.Trim())
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .Distinct(StringComparer.Ordinal)
                .OrderBy(id => id, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// The rendered identities are sorted so that comparing them with a sorted list ignores the
        /// order of nodes in the tree.
        /// </summary>
        private static List<string> ObtenerUsuariosNodo(TreeViewNode canal)
        {
            return canal.Children
                .Where(x => x.Content is UsuarioCanal)
                .Select(x => ((UsuarioCanal)x.Content).Identity)
                .OrderBy(x => x, StringComparer.Ordinal)
                .ToList();
        }


        private void RepintarPresenciaActual()
        {
            // Replays the last stored room list, so the local user's presence can be redrawn
            // without new room data.
            PintarSalasDesdeApi(_latestRoomsSnapshot);
        }
        /// <summary>
        /// Creates the cache entry for the connected room if needed, so the local user is listed
        /// before any room data arrives.
        /// </summary>
        private void InyectarPresenciaLocal()
        {
            if (!_isConnected || string.IsNullOrWhiteSpace(_localConnectedRoomKey))
                return;

            if (string.IsNullOrWhiteSpace(Session.Usuario?.Gamertag))
                return;

            if (!_presenceCache.TryGetValue(_localConnectedRoomKey, out var users))
            {
                users = new List<string>();
                _presenceCache[_localConnectedRoomKey] = users;
            }

            AsegurarPresenciaLocalEnSala(_localConnectedRoomKey, users);
        }


        /// <summary>
        /// Only acts for the room the local user is connected to. The caller's list is changed in
        /// place: the gamertag is added if absent and the list is re-sorted ordinally, so it stays
        /// comparable with other sorted lists.
        /// </summary>
        private void AsegurarPresenciaLocalEnSala(string roomKey, List<string> users)
        {
            if (!_isConnected || string.IsNullOrWhiteSpace(_localConnectedRoomKey) ||
                !string.Equals(roomKey, _localConnectedRoomKey, StringComparison.Ordinal))
                return;

            if (string.IsNullOrWhiteSpace(Session.Usuario?.Gamertag))
                return;

            if (!users.Contains(Session.Usuario.Gamertag, StringComparer.Ordinal))
                users.Add(Session.Usuario.Gamertag);

            users.Sort(StringComparer.Ordinal);
        }

        /// <summary>
        /// Reuses existing nodes keyed by identity, so their icon and colour state carry over. Only
        /// identities with no existing node get a new node with defaultIcon. Children are cleared
        /// and re-added in the order of identities.
        /// </summary>
        private static void SincronizarUsuariosCanal(TreeViewNode canal, List<string> identities, string defaultIcon)
        {
            var existing = canal.Children
                .Where(x => x.Content is UsuarioCanal)
                .ToDictionary(x => ((UsuarioCanal)x.Content).Identity, x => x, StringComparer.Ordinal);

            canal.Children.Clear();

            foreach (var id in identities)
            {
                if (existing.TryGetValue(id, out var node))
                {
                    canal.Children.Add(node);
                    continue;
                }

                canal.Children.Add(new TreeViewNode
                {
                    Content = new UsuarioCanal(id, defaultIcon)
                });
            }
        }

        /// <summary>
        /// The comparison is ordinal and order-sensitive, so ["a","b"] and ["b","a"] are unequal.
        /// This is why callers sort before comparing.
        /// </summary>
        private static bool SequenceEqual(List<string> a, List<string> b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (a.Count != b.Count)
                return false;

            for (int i = 0; i < a.Count; i++)
            {
                if (!string.Equals(a[i], b[i], StringComparison.Ordinal))
                    return false;
            }

            return true;
        }

        private static void ExpandChain(
            TreeViewNode categoria,
            TreeViewNode grupo,
            TreeViewNode canal)
        {
            categoria.IsExpanded = true;
            grupo.IsExpanded = true;
            canal.IsExpanded = true;
        }

        /// <summary>
        /// Walks Parent links up to the root, so a channel becomes visible whatever its depth.
        /// </summary>
        private static void ExpandNodeChain(TreeViewNode node)
        {
            for (var current = node; current != null; current = current.Parent)
            {
                current.IsExpanded = true;
            }
        }

        /// <summary>
        /// Removes children only at the third level (root → group → channel), which strips user
        /// nodes from channels. Only _lastParticipantsSnapshot is reset.
        /// </summary>
        private void LimpiarCanales()
        {
            foreach (TreeViewNode raiz in TV_Canales.RootNodes)
            {
                foreach (TreeViewNode grupo in raiz.Children)
                {
                    foreach (TreeViewNode canal in grupo.Children)
                    {
                        // 🔥 SOLO limpiar contenido de canales
                        canal.Children.Clear();
                    }
                }
            }

            _lastParticipantsSnapshot.Clear();
        }

        #endregion


        #region Conectar a LiveKit

        /// <summary>
        /// The local room key is set and presence repainted before the session and token checks, so
        /// the local user appears under the channel right away. If Session.Usuario is null, the
        /// method returns with the "Conectando" status left in place.
        /// </summary>
        private async Task ConectarACanalAsync(string canal)
        {
            try
            {
                SetEstado($"Conectando a {canal}...", Colors.Orange);
                _localConnectedRoomKey = canal;

                InyectarPresenciaLocal();
                RepintarPresenciaActual();

                if (Session.Usuario == null)
                    return;

                if (!string.IsNullOrWhiteSpace(Token))
                {
                    _pendingToken = Token;

                    var voipHtml = GetVoipHtmlForChannel(canal);

                    // The page is chosen per channel. If the WebView shows no page or another
                    // page, only Source is set and the token is left in _pendingToken. If the same
                    // page is already loaded, the config is sent and LiveKit is started directly.
                    if (LiveKitWebView.Source == null ||
                        !LiveKitWebView.Source.AbsolutePath.EndsWith(
                            voipHtml,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        LiveKitWebView.Source =
                            new Uri($"https://appassets/{voipHtml}");
                    }
                    else
                    {
                        await EnviarConfigAlHtmlAsync();
                        await StartLiveKitAsync(_pendingToken, canal);
                        _pendingToken = null;
                    }

                    // Local mute is reset on every attempt that had a token, whichever path was
                    // taken.
                    _isMuted = false;
                }
                else
                {
                    SetEstado("❌ No se pudo obtener token", Colors.Red);
                }
            }
            catch (Exception ex)
            {
                // Any exception is caught here and shown in the status line, so it is not thrown
                // from this method.
                SetEstado($"❌ Error conectando: {ex.Message}", Colors.Red);
            }
        }
        /// <summary>
        /// Builds the menu from up to three actions: add channel when allowed, invite for voice
        /// channels that have a key, and delete only for channels with an Id that CanManage. When
        /// no item applies, no flyout is shown and the event stays unhandled.
        /// </summary>
        private void TV_Canales_RightTapped(object sender, RightTappedRoutedEventArgs e)
        {
            if (!TryGetCanalNodeFromRightTap(e, out var rightTappedNode, out var canal))
                return;

            var flyout = new MenuFlyout();

            if (CanCreateChannelFromNode(rightTappedNode, canal, out var newChannelType))
            {
                var addChannelItem = new MenuFlyoutItem { Text = "Añadir canal" };
                // The handlers capture the node and channel found at tap time, not whatever is
                // selected when the item is clicked.
                addChannelItem.Click += async (_, _) => await MostrarCrearCanalDialogAsync(newChannelType);
                flyout.Items.Add(addChannelItem);
            }

            if (canal.Tipo == CanalTipo.Voz && !string.IsNullOrWhiteSpace(canal.Key))
            {
                var createInviteItem = new MenuFlyoutItem { Text = "Crear invite" };
                createInviteItem.Click += async (_, _) => await MostrarInviteDialogAsync(canal);
                flyout.Items.Add(createInviteItem);
            }

            if (!canal.Id.HasValue)
            {
                if (flyout.Items.Count == 0)
                    return;

                flyout.ShowAt(TV_Canales, e.GetPosition(TV_Canales));
                e.Handled = true;
                return;
            }

            if (canal.CanManage)
            {
                var deleteItem = new MenuFlyoutItem { Text = "Eliminar canal" };
                deleteItem.Click += async (_, _) => await EliminarCanalAsync(canal);

                // The separator is added only when other items come before delete, so the menu
                // never starts with a separator.
                if (flyout.Items.Count > 0)
                    flyout.Items.Add(new MenuFlyoutSeparator());

                flyout.Items.Add(deleteItem);
            }

            if (flyout.Items.Count == 0)
                return;

            flyout.ShowAt(TV_Canales, e.GetPosition(TV_Canales));
            e.Handled = true;
        }

        private bool TryGetCanalInfoFromRightTap(RightTappedRoutedEventArgs e, out CanalInfo canal)
        {
            return TryGetCanalNodeFromRightTap(e, out _, out canal);
        }

        /// <summary>
        /// Walks up the visual tree from the tapped element. The first FrameworkElement whose
        /// DataContext is a TreeViewNode holding a CanalInfo yields both node and channel. A bare
        /// CanalInfo DataContext yields the channel with a null node. Reaching the top of the
        /// visual tree returns false.
        /// </summary>
        private bool TryGetCanalNodeFromRightTap(RightTappedRoutedEventArgs e, out TreeViewNode node, out CanalInfo canal)
        {
            canal = null;
            node = null;

            DependencyObject current = e.OriginalSource as DependencyObject;

            while (current != null)
            {
                if (current is FrameworkElement fe)
                {
                    if (fe.DataContext is TreeViewNode hitNode && hitNode.Content is CanalInfo value)
                    {
                        node = hitNode;
                        canal = value;
                        return true;
                    }

                    if (fe.DataContext is CanalInfo canalFromData)
                    {
                        canal = canalFromData;
                        return true;
                    }
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return false;
        }
        #endregion

        private async void VideoThumbnail_Tapped(object sender, PointerRoutedEventArgs e)
        {
            // Marking the tap handled keeps it from reaching parent elements, such as the message item
            // underneath.
            e.Handled = true;

            // Once the thumbnail has been replaced by a player, later taps on it do nothing.
            if (sender is not Border border || border.Child is WebView2)
                return;

            if (border.DataContext is not ChatMessageItemModel item || string.IsNullOrWhiteSpace(item.EmbedUrl))
                return;

            var webView = new WebView2
            {
                Width = border.Width,
                Height = border.Height,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // The WebView2 is attached to the tree before it is initialized, and its Source is set
            // only after initialization finishes.
            border.Child = webView;
            await webView.EnsureCoreWebView2Async();
            // The id is the text after the last "/embed/", cut at the first '?'. For example,
            // ".../embed/abc123?start=5" gives "abc123". It is escaped before being placed in the
            // query string.
            var videoId = item.EmbedUrl.Split("/embed/").Last().Split('?')[0];
            webView.Source = new Uri($"https://video-embed.example/ytb/ytplayer.html?id={Uri.EscapeDataString(videoId)}");
        }
    }
}
