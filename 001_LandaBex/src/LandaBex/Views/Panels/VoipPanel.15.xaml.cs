/*
 * Keeps the channel TreeView of a voice chat page in step with live presence, and drives the text
 * chat and file-transfer parts of the same panel. CargarCanales builds a three-level tree of
 * category, group and channel, and the other tree walks rely on that shape. Participant lists from
 * LiveKit JSON and from the rooms API are normalised and compared with per-key snapshots, and a
 * channel's child nodes are rebuilt only when its list changed. Selecting a text channel loads its
 * history into _chatCache and starts a 2-second background poll, which hands cache and UI changes
 * back to the DispatcherQueue. Double-tapping a voice channel fetches a token and connects through
 * the WebView, while _presenceCache, filled by the rooms update, decides whether the
 * private-message controls are enabled.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Domain.DTOs.ChatMessages;
using LandaBex.Helpers.p2p;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.ViewModels.Voip;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinIU3_Dalletro_Launcher.Views.Overlay;
using static LandaBex.Models.ServiceResults.VoipsService;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        /// <summary>
        /// Rebuilds the user list under the selected voice channel from a LiveKit participants
        /// array, or only refreshes icons when the identities have not changed. Identities are
        /// sorted ordinally so the comparison ignores arrival order. Example: identities "b","a"
        /// with local gamertag "c" give ["a","b","c"]; if the gamertag is "a", the list stays
        /// ["a","b"].
        /// </summary>
        private void ActualizarListaUsuarios(JsonElement participants)
        {
            // Anything but a JSON array, such as null or an object, leaves the tree untouched.
            if (participants.ValueKind != JsonValueKind.Array) return;

            var nuevasIds = participants
                .EnumerateArray()
                .Where(p => p.TryGetProperty("identity", out _))
                .Select(p => p.GetProperty("identity").GetString())
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .OrderBy(id => id, StringComparer.Ordinal)
                .ToList();

            // 🔥 Añadir siempre el usuario local
            var local = Session.Usuario?.Gamertag;
            // The local gamertag is appended after sorting, so when the array lacks it, it ends up
            // last rather than in sorted position.
            if (!string.IsNullOrWhiteSpace(local) &&
                !nuevasIds.Contains(local, StringComparer.Ordinal))
            {
                nuevasIds.Add(local);
            }

            // The previous list comes from _lastParticipantsSnapshot under the selected channel's
            // Key; with no selected channel or no entry it is empty, so any non-empty list
            // triggers a rebuild.
            List<string> anterioresTry = null;
            if (_canalSeleccionado?.Key != null)
                _lastParticipantsSnapshot.TryGetValue(_canalSeleccionado.Key, out anterioresTry);
            var anteriores = anterioresTry ?? new List<string>();

            // Equal means the same users in the same order, so the existing nodes are kept and
            // only their icons change.
            if (SequenceEqual(anteriores, nuevasIds))
            {
                // Solo actualizar iconos SIN destruir nodos
                ActualizarIconosSinReconstruir(participants);
                return;
            }

            // Solo aquí reconstruimos
            foreach (var cat in TV_Canales.RootNodes)
            {
                // Only third-level nodes are examined as channels, and only the one whose Key
                // matches the selected channel is rebuilt.
                foreach (var grupo in cat.Children)
                {
                    foreach (var canal in grupo.Children)
                    {
                        if (canal.Content is not CanalInfo info)
                            continue;

                        if (!string.Equals(info.Key, _canalSeleccionado?.Key, StringComparison.Ordinal))
                            continue;

                        // Rebuilt children all start with the plain microphone icon; speaking and
                        // muted flags are applied only by a later call whose list matches the
                        // snapshot.
                        canal.Children.Clear();

                        foreach (var id in nuevasIds)
                        {
                            canal.Children.Add(new TreeViewNode
                            {
                                Content = new UsuarioCanal(id, "🎙️")
                            });
                        }
                    }
                }
            }

            // actualizar snapshot
            if (_canalSeleccionado?.Key != null)
                _lastParticipantsSnapshot[_canalSeleccionado.Key] = nuevasIds;
        }

        /// <summary>
        /// Sets each listed user's icon from the muted and speaking flags without touching the tree
        /// structure. Identities must be unique and non-null, since ToDictionary rejects repeated
        /// and null keys, and a flag that is present must be a JSON boolean for GetBoolean.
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
                        bool speaking = p.TryGetProperty("speaking", out var s) && s.GetBoolean();
                        bool muted = p.TryGetProperty("muted", out var m) && m.GetBoolean();

                        // Muted wins over speaking: a muted participant who is speaking still
                        // shows the banned-microphone icon.
                        if (muted) return "🚫";          // microfono baneado
                        if (speaking) return "🟢";       // hablando
                        return "🎙️";                     // normal
                    },
                    StringComparer.Ordinal
                );

            foreach (var cat in TV_Canales.RootNodes)
            {
                foreach (var grupo in cat.Children)
                {
                    foreach (var canalNode in grupo.Children)
                    {
                        if (canalNode.Content is not CanalInfo canal)
                            continue;

                        if (_canalSeleccionado == null)
                            continue;

                        // Unlike the rebuild in ActualizarListaUsuarios, the channel is matched
                        // here by Titulo rather than Key.
                        if (!string.Equals(canal.Titulo, _canalSeleccionado.Titulo, StringComparison.Ordinal))
                            continue;

                        foreach (var child in canalNode.Children)
                        {
                            if (child.Content is not UsuarioCanal u)
                                continue;

                            // Users in the tree but absent from the array, such as a local user
                            // added only by ActualizarListaUsuarios, keep their current icon.
                            if (iconosActuales.TryGetValue(u.Identity, out var nuevoIcono))
                            {
                                u.Icono = nuevoIcono;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cambia el icono y color del nick de un usuario cuando empieza/deja de hablar.
        /// </summary>
        private void ActualizarIconoSpeaking(string identity, bool speaking)
        {
            // Every channel in the tree is searched, not just the selected one, so each entry with
            // this identity is updated.
            foreach (var cat in TV_Canales.RootNodes)
            {
                foreach (var grupo in cat.Children)
                {
                    foreach (var canalNode in grupo.Children)
                    {
                        foreach (var child in canalNode.Children)
                        {
                            if (child.Content is UsuarioCanal u && u.Identity == identity)
                            {
                                // A muted icon is kept so speaking cannot hide the muted state,
                                // but the name colour still follows speaking.
                                if (u.Icono != "🚫")
                                {
                                    u.Icono = speaking ? "🟢" : "🎙️";
                                }

                                u.NombreColor = speaking
                                    ? new SolidColorBrush(Colors.LimeGreen)
                                    : new SolidColorBrush(Colors.White);
                            }
                        }
                    }
                }
            }
        }

        // ══════════════════════════════════════════════════════════
        // 🔹 ACTUALIZAR SALAS VOZ (API /rooms)
        // ══════════════════════════════════════════════════════════
        private void PintarSalasDesdeApi(List<RoomDto> rooms)
        {
            // 🔥 DEFENSIVO: normalizar, filtrar nulos/sin key.
            var byKey = (rooms ?? new List<RoomDto>())
                .Where(r => !string.IsNullOrWhiteSpace(r?.Room))
                .ToDictionary(
                    r => r.Room,
                    r => r,
                    StringComparer.Ordinal);

            // This runs before the loop below refreshes _presenceCache, so the private-chat
            // controls reflect presence from the previous call.
            ActualizarEstadoEnvioPrivado();

            // Every third-level channel is synced with the rooms list; a channel whose Key has no
            // room gets an empty list, so its users are cleared and it collapses. Room keys must
            // be distinct, since ToDictionary throws on a repeated Room.
            foreach (var cat in TV_Canales.RootNodes)
            {
                foreach (var grupo in cat.Children)
                {
                    foreach (var canalNode in grupo.Children)
                    {
                        var canalInfo = canalNode.Content as CanalInfo;
                        if (canalInfo == null) continue;

                        var key = canalInfo.Key;
                        if (string.IsNullOrWhiteSpace(key)) continue;

                        // A missing room leaves room null, which becomes an empty participant
                        // list. Example: room "voz-cs2" with identities "b","a","a" yields
                        // ["a","b"].
                        byKey.TryGetValue(key, out var room);

                        // 🔥 Identidades: dedupe + filtro de vacíos + orden estable.
                        var ids = (room?.Participants ?? new List<ParticipantDto>())
                            .Select(p => p?.Identity)
                            .Where(id => !string.IsNullOrWhiteSpace(id))
                            .Distinct(StringComparer.Ordinal)
                            .OrderBy(id => id, StringComparer.Ordinal)
                            .ToList();

                        // comparamos contra snapshot
                        _lastRoomSnapshot.TryGetValue(key, out var anteriores);
                        // The first time a key is seen, it is compared against an empty list, so
                        // an empty room at that point counts as unchanged and is neither rebuilt
                        // nor collapsed.
                        if (anteriores == null) anteriores = new List<string>();

                        var idsLimpios = ids;

                        // cacheamos lista de presencia
                        _presenceCache[key] = idsLimpios;

                        // _presenceCache has already been updated, so it follows every call even
                        // when the tree is left alone; an unchanged non-empty channel is expanded
                        // again on each call.
                        if (SequenceEqual(anteriores, idsLimpios))
                        {
                            // nada cambió → mantener como está
                            if (idsLimpios.Count > 0)
                                ExpandChain(cat, grupo, canalNode);
                            continue;
                        }

                        // cambió → reconstruimos hijos
                        canalNode.Children.Clear();
                        // Rooms-API entries use the headphones icon, while ActualizarListaUsuarios
                        // uses the microphone; both write the same child collection, each keeping
                        // its own snapshot.
                        foreach (var id in idsLimpios)
                        {
                            canalNode.Children.Add(new TreeViewNode
                            {
                                Content = new UsuarioCanal(id, "🎧")
                            });
                        }

                        // guardamos snapshot normalizado por key
                        _lastRoomSnapshot[key] = idsLimpios;

                        if (idsLimpios.Count > 0)
                        {
                            ExpandChain(cat, grupo, canalNode);
                        }
                        else
                        {
                            // An emptied channel collapses, but its category and group keep their
                            // state.
                            canalNode.IsExpanded = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The comparison is ordinal and order-sensitive, so callers sort first; neither list may
        /// be null.
        /// </summary>
        private static bool SequenceEqual(List<string> a, List<string> b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a.Count != b.Count) return false;

            for (int i = 0; i < a.Count; i++)
            {
                if (!string.Equals(a[i], b[i], StringComparison.Ordinal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// All three levels are expanded because a collapsed ancestor would keep the channel's
        /// users hidden.
        /// </summary>
        private static void ExpandChain(TreeViewNode categoria, TreeViewNode grupo, TreeViewNode canal)
        {
            categoria.IsExpanded = true;
            grupo.IsExpanded = true;
            canal.IsExpanded = true;
        }

        // ══════════════════════════════════════════════════════════
        // 🔹 LIMPIAR ÁRBOL COMPLETO DE CANALES
        // ══════════════════════════════════════════════════════════
        private void LimpiarCanales()
        {
            // Clears users under every third-level channel and drops both snapshots, so the next
            // update compares against empty lists and rebuilds; _presenceCache is left as it is.
            foreach (var cat in TV_Canales.RootNodes)
            {
                foreach (var grupo in cat.Children)
                {
                    foreach (var canalNode in grupo.Children)
                    {
                        canalNode.Children.Clear();
                    }
                }
            }

            _lastParticipantsSnapshot.Clear();
            _lastRoomSnapshot.Clear();
        }

        // ══════════════════════════════════════════════════════════
        // 🔥 CONECTAR A CANAL
        // ══════════════════════════════════════════════════════════
        private async Task ConectarACanalAsync(string canal)
        {
            try
            {
                // The orange status is set before the checks, so returning on a missing user
                // leaves it showing.
                SetEstado($"Conectando a {canal}...", Colors.Orange);

                if (Session.Usuario is null)
                    return;

                if (string.IsNullOrWhiteSpace(Token))
                {
                    SetEstado("❌ No se pudo obtener token", Colors.Red);
                    return;
                }

                _pendingToken = Token;

                // When the WebView has no page yet, it is only pointed at voip.html and the token
                // stays in _pendingToken; this method starts nothing in that branch, and canal is
                // used only in the other branch and in the status text.
                if (LiveKitWebView.Source == null)
                {
                    LiveKitWebView.Source = new Uri("https://appassets/voip.html");
                }
                else
                {
                    // Configuration reaches the loaded page before StartLiveKitAsync, and the
                    // pending token is cleared only after that start returns.
                    await EnviarConfigAlHtmlAsync();
                    await StartLiveKitAsync(_pendingToken, canal);
                    _pendingToken = null;
                }

                // This is reached in both branches unless a check returned early or a call threw.
                _isMuted = false;// Resetear estado visual del mute al conectar
            }
            catch (Exception ex)
            {
                SetEstado($"❌ Error conectando: {ex.Message}", Colors.Red);
            }
        }

        private void ExpandirCanalSeleccionado()
        {
            foreach (var cat in TV_Canales.RootNodes)
            {
                cat.IsExpanded = true;

                foreach (var child in cat.Children)
                {
                    child.IsExpanded = true;

                    foreach (var grandchild in child.Children)
                    {
                        // A third-level node matches only when its Content.ToString() equals the
                        // selected Titulo; first- and second-level nodes are expanded regardless.
                        if (grandchild.Content?.ToString() == _canalSeleccionado?.Titulo)
                        {
                            grandchild.IsExpanded = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CARGAR CANALES
        /// </summary>
        private void CargarCanales()
        {
            // Clearing first makes a repeat call replace the tree instead of adding a copy; user
            // nodes go with it, but the snapshot dictionaries are not reset here.
            TV_Canales.RootNodes.Clear();

            // =======================
            // VOZ GENERAL
            // =======================
            _vozNode = new TreeViewNode()
            {
                Content = new CanalInfo("🎧 VOZ", CanalTipo.Grupo),
                IsExpanded = true
            };

            // Voice channels carry a room key as their third argument and sit at the third level,
            // under a group inside VOZ, which is the depth the tree walks inspect.
            var diversoNode = new TreeViewNode()
            {
                Content = new CanalInfo("💬 Discusión", CanalTipo.Grupo),
                IsExpanded = true
            };

            diversoNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("🍻 General", CanalTipo.Voz, "voz-general")
                });

            var juegosNode = new TreeViewNode()
            {
                Content = new CanalInfo("🎮 Juegos", CanalTipo.Grupo),
                IsExpanded = true
            };

            juegosNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("🔪 CS2", CanalTipo.Voz, "voz-cs2")
                });

            juegosNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("🚀 Icarus", CanalTipo.Voz, "voz-icarus")
                });

            juegosNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("🏹 Hytale", CanalTipo.Voz, "voz-hytale")
                });

            juegosNode.Children.Add(
               new TreeViewNode()
               {
                   Content = new CanalInfo("🎯 Rust", CanalTipo.Voz, "voz-rust")
               });

            juegosNode.Children.Add(
               new TreeViewNode()
               {
                   Content = new CanalInfo("🧟 7DaysToDie", CanalTipo.Voz, "voz-7dtd")
               });

            _vozNode.Children.Add(diversoNode);
            _vozNode.Children.Add(juegosNode);

            // =======================
            // STAFF
            // =======================
            _staffNode = new TreeViewNode()
            {
                Content = new CanalInfo("🛡 STAFF", CanalTipo.Grupo),
                IsExpanded = true
            };

            // Moderación is added directly under STAFF, so it sits at the second level.
            _staffNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("🧙 Moderación", CanalTipo.Voz, "voz-moderacion")
                });

            // =======================
            // TEXTO
            // =======================
            _textoNode = new TreeViewNode()
            {
                Content = new CanalInfo("📝 TEXTO", CanalTipo.Grupo),
                IsExpanded = true
            };

            // Text channels also sit at the second level and carry a numeric Id as their fourth
            // argument, which becomes _currentTextChannelId when chosen.
            _textoNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("💬 General", CanalTipo.Texto, "general", 1)
                });

            _textoNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("🎮 Juegos", CanalTipo.Texto, "juegos", 2)
                });

            _textoNode.Children.Add(
                new TreeViewNode()
                {
                    Content = new CanalInfo("📢 Anuncios", CanalTipo.Texto, "anuncios", 3)
                });


            _textoNode.Children.Add(
              new TreeViewNode()
              {
                  Content = new CanalInfo("🤪 Chorradas", CanalTipo.Texto, "chorradas", 4)
              });

            TV_Canales.RootNodes.Add(_vozNode);
            TV_Canales.RootNodes.Add(_staffNode);
            TV_Canales.RootNodes.Add(_textoNode);
        }

        private void StopPolling()
        {
            // With no poll running this does nothing, so it can precede every start.
            if (_pollingCts != null)
            {
                _pollingCts.Cancel();
                _pollingCts.Dispose();
                _pollingCts = null;
            }
        }

        /// <summary>
        /// Each call replaces _pollingCts without cancelling an earlier source, so callers run
        /// StopPolling first.
        /// </summary>
        private void StartPolling()
        {
            _pollingCts = new CancellationTokenSource();
            var token = _pollingCts.Token;

            // The loop runs on the thread pool, so CheckForNewMessagesAsync reads _chatCache and
            // _currentTextChannelId off the UI thread and applies changes through the
            // DispatcherQueue.
            _ = Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        // The wait comes first, so each check starts two seconds after the
                        // previous one finishes.
                        await Task.Delay(2000, token);
                        await CheckForNewMessagesAsync(token);
                    }
                    catch (TaskCanceledException)
                    {
                        // Cancellation during the delay ends the loop; other exceptions, including
                        // other cancellation types, go to the catch below and the loop condition
                        // then stops on a cancelled token.
                        break;
                    }
                    catch (Exception)
                    {
                        // error transitorio: se reintenta en el siguiente ciclo
                    }
                }
            }, token);
        }

        /// <summary>
        /// Must run on the UI thread since it sets ItemsSource; a channel with no cache leaves the
        /// display unchanged.
        /// </summary>
        private void RefreshMessagesUI()
        {
            if (!_chatCache.TryGetValue(_currentTextChannelId, out var cache))
                return;

            var ordered = cache.Messages.Values
                .OrderBy(x => x.Id)
                .ToList();

            // A fresh list in ascending Id order replaces ItemsSource on each refresh.
            IC_Messages.ItemsSource = ordered;

            // The scroll is queued and delayed 50 ms so ScrollableHeight can account for the newly
            // set items.
            DispatcherQueue.TryEnqueue(async () =>
            {
                await Task.Delay(50);
                SV_Messages.ChangeView(null, SV_Messages.ScrollableHeight, null);
            });
        }

        private async Task ScrollToBottomAsync()
        {
            // The continuation touches SV_Messages, so this must be awaited from the UI thread.
            await Task.Delay(50);
            SV_Messages.ChangeView(null, SV_Messages.ScrollableHeight, null);
        }

        /// <summary>
        /// INCREMENTAL
        /// </summary>
        private async Task CheckForNewMessagesAsync(CancellationToken ct)
        {
            // Returns early while the channel has no cache, which is the case until
            // CargarHistoricoInicialAsync creates it.
            if (!_chatCache.TryGetValue(_currentTextChannelId, out var cache))
                return;

            var head = await _chatService.GetHeadAsync(_currentTextChannelId, ct);
            if (head == null) return;

            // Comparing against the head skips the message fetch on idle cycles.
            if (head.LastMessageId <= cache.LastMessageId)
                return; // nada nuevo

            // Fetches messages after the cached LastMessageId with a count of 50. Example: cache
            // at 10 and head at 15 fetch 11 to 15; if more than 50 are newer, the rest comes on
            // later cycles because the head stays ahead.
            var nuevos = await _chatService.GetAfterAsync(
                _currentTextChannelId,
                cache.LastMessageId,
                50,
                ct);

            // The captured cache belongs to the channel current when the check began, so a channel
            // switch in between writes into the old channel's cache.
            DispatcherQueue.TryEnqueue(() =>
            {
                foreach (var m in nuevos)
                {
                    cache.Messages[m.Id] = m;
                    // LastMessageId ends as the Id of the last message in returned order, unlike
                    // the initial load, which keeps the maximum.
                    cache.LastMessageId = m.Id;
                }

                RefreshMessagesUI();
            });
        }

        /// <summary>
        /// An existing cache object is reused rather than replaced, so references captured by a
        /// running check still point at it.
        /// </summary>
        private async Task CargarHistoricoInicialAsync(long channelId)
        {
            // This call takes no cancellation token; the caller stops polling before it.
            var mensajes = await _chatService.GetMessagesAsync(channelId, 50);

            if (!_chatCache.TryGetValue(channelId, out var cache))
            {
                cache = new ChatChannelCache
                {
                    ChannelId = channelId
                };
                _chatCache[channelId] = cache;
            }

            cache.Messages.Clear();
            // An empty history leaves LastMessageId at 0, so the first poll fetches anything the
            // head reports above zero.
            cache.LastMessageId = 0;

            foreach (var m in mensajes)
            {
                cache.Messages[m.Id] = m;
                // Math.Max keeps the highest Id whatever the arrival order. Example: Ids 7, 9, 8
                // leave LastMessageId at 9.
                cache.LastMessageId = Math.Max(cache.LastMessageId, m.Id);
            }

            RefreshMessagesUI();
        }

        private void MostrarChat()
        {
            ChatOverlay.Visibility = Visibility.Visible;
            // IsHitTestVisible follows Visibility so a hidden overlay takes no input.
            ChatOverlay.IsHitTestVisible = true;
        }

        private void OcultarChat()
        {
            ChatOverlay.Visibility = Visibility.Collapsed;
            ChatOverlay.IsHitTestVisible = false;
        }

        private async void TV_Canales_ItemInvoked(TreeView sender, TreeViewItemInvokedEventArgs args)
        {
            // InvokedItem is accepted either as a TreeViewNode or directly as a CanalInfo.
            var node = args.InvokedItem as TreeViewNode;

            CanalInfo info = node?.Content as CanalInfo ?? args.InvokedItem as CanalInfo;
            if (info == null) return;

            // No hacemos nada si es Grupo (categoría)
            if (info.Tipo == CanalTipo.Grupo)
                return;

            // 🔥 CANAL DE TEXTO → UN SOLO CLICK
            if (info.Tipo == CanalTipo.Texto)
            {
                if (!info.Id.HasValue) return;

                long newChannelId = info.Id.Value;
                // Re-selecting the open channel does nothing, but selecting it after the chat was
                // hidden reloads it.
                if (_currentTextChannelId == newChannelId && ChatOverlay.Visibility == Visibility.Visible) return; // no repintar si ya estamos ahí

                // Choosing a public text channel ends private mode and re-enables input.
                _currentTextChannelId = newChannelId;
                _modoPrivado = false;
                _destinatarioPrivado = null;

                TB_Message.IsEnabled = true;
                BtnSend.IsEnabled = true;
                TB_Message.PlaceholderText = "Escribe un mensaje...";

                // Actualizar visibilidad y estado del UI
                MostrarChat();

                // Polling stops before the history load so no check runs while the cache is
                // cleared and refilled, and it restarts only after the load and scroll.
                StopPolling();

                // Cargar histórico inicial REAL
                await CargarHistoricoInicialAsync(_currentTextChannelId);

                await ScrollToBottomAsync();
                StartPolling();
                return;
            }

            // 🔊 CANAL DE VOZ → UN SOLO CLICK
            if (info.Tipo == CanalTipo.Voz)
            {
                // A single click on a voice channel only hides the chat and resets stream flags;
                // joining happens on double tap.
                StopPolling();
                OcultarChat();

                // Resetear UI de streams
                _isScreenSharing = false;
                _isWebcamActive = false;
                SyncStreamButtonsUI();
            }
        }

        /// <summary>
        /// GuardarUsuariosActuales runs before any check, so it happens even when the tap is then
        /// ignored.
        /// </summary>
        private async void TV_Canales_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Nos aseguramos de guardar el estado del canal al que vamos a abandonar
            GuardarUsuariosActuales();

            // The target is the TreeView's SelectedItem, not the tapped element.
            var node = TV_Canales.SelectedItem as TreeViewNode;
            if (node?.Content is not CanalInfo info) return;

            // Solo actuamos si es un canal de voz
            if (info.Tipo != CanalTipo.Voz) return;
            // A parent and a grandparent are required; the grandparent's title decides the STAFF
            // exclusion.
            if (node.Parent is null || node.Parent.Parent is null) return;

            var topInfo = node.Parent.Parent.Content as CanalInfo;
            if (topInfo?.Titulo == "🛡 STAFF") return;

            string roomName = info.Key;
            if (string.IsNullOrWhiteSpace(roomName)) return;

            // Si ya estamos ON en este canal y la sesión está activa
            if (_canalSeleccionado?.Key == roomName && _isConnected)
                return;

            try
            {
                // The token request dereferences Session.Usuario, so a missing user throws and
                // lands in the catch.
                SetEstado($"Conectando a {info.Titulo}...", Colors.Orange);

                // Obtenemos token siguiendo el estándar de tu servidor
                string newToken = await _livekitApi.ObtenerTokenAsync(
                    gamertag: Session.Usuario.Gamertag,
                    room: roomName
                );

                if (string.IsNullOrWhiteSpace(newToken))
                {
                    SetEstado("❌ Token inválido", Colors.Red);
                    return;
                }

                // Both are set before connecting because ConectarACanalAsync reads Token and the
                // participant updates read _canalSeleccionado.
                Token = newToken;
                _canalSeleccionado = info;

                // Ejecutamos el protocolo de conexión
                await ConectarACanalAsync(roomName);
            }
            catch (Exception ex)
            {
                SetEstado($"❌ Error conectando: {ex.Message}", Colors.Red);
            }
        }

        /// <summary>
        /// AYUDA FICHEROS
        /// </summary>
        private void RegistrarTransferenciaArchivo(
            string transferId,
            string identity,
            ChatMessageFileItemModel item)
        {
            // Blank ids are ignored; a repeated transferId overwrites both the item and its owner.
            if (string.IsNullOrWhiteSpace(transferId) || string.IsNullOrWhiteSpace(identity))
                return;

            _fileTransfers[transferId] = item;
            _fileTransferOwners[transferId] = identity;
        }

        private void ActualizarTransferenciaArchivo(
            string transferId,
            Action<ChatMessageFileItemModel> update)
        {
            if (string.IsNullOrWhiteSpace(transferId))
                return;

            // Unknown transfer ids are ignored.
            if (!_fileTransfers.TryGetValue(transferId, out var item))
                return;

            // On the UI thread the item changes first, then the owner's private chat is saved to
            // disk and refreshed if shown.
            DispatcherQueue.TryEnqueue(() =>
            {
                update(item);

                // 🔥 PROPAGAR CAMBIOS AL HISTORIAL Y UI
                if (_fileTransferOwners.TryGetValue(transferId, out var identity))
                {
                    GuardarChatPrivadoEnDisco(identity);
                    ActualizarChatSiActivo(identity);
                }
            });
        }

        /// <summary>
        /// 🔥 VALIDACIÓN ANTI-ULTIMO-SEG
        /// </summary>
        private bool IsUsuarioOnline(string identity)
        {
            // Online means listed in any room from the latest PintarSalasDesdeApi call, using
            // ordinal string equality.
            return _presenceCache.Any(r => r.Value.Contains(identity));
        }

        /// <summary>
        /// PENDIENTES
        /// </summary>
        private async Task EnviarArchivoPendienteAsync(
            string identity,
            string transferId,
            Windows.Storage.StorageFile file)
        {
            // The source is registered under transferId only while the send runs.
            var cts = new CancellationTokenSource();
            _fileSendCancelTokens[transferId] = cts;

            // ✅ ENVÍO POR WEBRTC DATACHANNEL (P2P DIRECTO)
            try
            {
                await P2PFileSenderHelper.SendFileAsync(
                    LiveKitWebView,
                    identity,
                    transferId,
                    file,
                    (sent, total) =>
                    {
                        // Progress is applied on the UI thread. Example: total 1000 and sent 400
                        // give "Enviando..." with CanCancel true; sent 1000 gives "Completado"
                        // with CanCancel false.
                        DispatcherQueue.TryEnqueue(() =>
                        {
                            if (_fileTransfers.TryGetValue(transferId, out var item))
                            {
                                item.TotalBytes = total;
                                item.CurrentBytes = sent;
                                item.Estado = sent >= total ? "Completado" : "Enviando...";
                                item.CanCancel = sent < total;
                            }

                            ActualizarChatSiActivo(identity);
                        });
                    },
                    cts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Cancellation ends quietly; other exceptions reach the caller after this cleanup,
                // which disposes the source, unregisters it and removes the file from
                // P2PFileSenderHelper.
                cts.Dispose();
                _fileSendCancelTokens.Remove(transferId);

                P2PFileSenderHelper.RemoveFile(transferId);
            }
        }

        private void ActualizarEstadoEnvioPrivado()
        {
            // Acts only in private mode, when a recipient is set.
            if (string.IsNullOrEmpty(_destinatarioPrivado)) return;

            bool estaOnline = IsUsuarioOnline(_destinatarioPrivado);

            // Solo cambiamos la propiedad IsEnabled del control nativo TextBox
            TB_Message.IsEnabled = estaOnline;
            BtnSend.IsEnabled = estaOnline;

            if (!estaOnline)
            {
                TB_Message.PlaceholderText = "Usuario desconectado...";
            }
            else
            {
                TB_Message.PlaceholderText = "Escribe un mensaje...";
            }
        }

        private async Task ScrollPrivadoToBottom()
        {
            await Task.Delay(50);
            SV_Messages.ChangeView(null, SV_Messages.ScrollableHeight, null);
        }

        /// <summary>
        /// PRIVADO - PARPADEO
        /// </summary>
        private void StartPrivateBlink()
        {
            // An existing timer is left running, so repeated calls do not stack timers.
            if (_blinkTimer != null) return;

            _blinkTimer = new DispatcherTimer();
            // Each 500 ms tick flips the colour, so one red-then-clear cycle takes one second.
            _blinkTimer.Interval = TimeSpan.FromMilliseconds(500);

            _blinkTimer.Tick += (s, e) =>
            {
                _blinkState = !_blinkState;
                BTN_Privado.Background = _blinkState
                    ? new SolidColorBrush(Microsoft.UI.Colors.Red)
                    : new SolidColorBrush(Microsoft.UI.Colors.Transparent);
            };

            _blinkTimer.Start();
        }

        private void StopPrivateBlink()
        {
            if (_blinkTimer == null) return;

            _blinkTimer.Stop();
            // Clearing the field lets a later StartPrivateBlink create a new timer.
            _blinkTimer = null;

            BTN_Privado.Background = null; // vuelve al color normal del acrylic
        }
    }
}
