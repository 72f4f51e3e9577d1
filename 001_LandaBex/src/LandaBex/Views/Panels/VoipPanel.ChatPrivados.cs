/*
 * Drives the voice and chat panel: a channel tree where single-clicking a text channel opens an
 * overlay fed from a per-channel message cache, and double-clicking a voice channel fetches a room
 * token and connects. A private mode lists contacts built from voice presence plus chats stored on
 * disk, and keeps unread counters, a blinking button and toast notifications. Peer-to-peer file
 * transfers are tracked by transfer id and saved into the owner's private chat. Mute toggles run
 * scripts in the web view. _chatCache keeps a LastMessageId high-water mark per channel that
 * polling compares against, and _destinatarioPrivado decides whether an incoming private message
 * counts as read or triggers a notification.
 */
using LandaBex.Domain.DTOs.ChatMessages;
using LandaBex.Helpers;
using LandaBex.Helpers.MainWindow;
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using WinIU3_Dalletro_Launcher.Services.Info;
using Point = System.Drawing.Point;
using Session = WinIU3_Dalletro_Launcher.Services.Info.Session;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {

        /// <summary>
        /// Rebuilds the list from the current text channel's cache, sorted by ascending Id so the
        /// order follows ids and not dictionary insertion order. It does nothing if the channel has
        /// no cache yet. A new List is assigned each time, so the ItemsControl rebinds the whole
        /// list.
        /// </summary>
        private void RefreshMessagesUI()
        {
            if (!_chatCache.TryGetValue(_currentTextChannelId, out var cache))
                return;

            var messages = cache.Messages.Values
                .OrderBy(x => x.Id)
                .ToList();

            IC_Messages.ItemsSource = messages;

            // The scroll is queued with a short delay so the scroll viewer has laid out the new
            // items and ScrollableHeight includes them. Scrolling at once could stop short of the
            // newest message.
            DispatcherQueue.TryEnqueue(async () =>
            {
                await Task.Delay(50);
                SV_Messages.ChangeView(null, SV_Messages.ScrollableHeight, null);
            });
        }
        /// <summary>
        /// Same 50 ms wait-then-scroll, awaited after the initial history load so the caller
        /// resumes only once the view is at the bottom.
        /// </summary>
        private async Task ScrollToBottomAsync()
        {
            await Task.Delay(50);
            SV_Messages.ChangeView(null, SV_Messages.ScrollableHeight, null);
        }

        /// <summary>
        /// One polling step. It fetches only when the server head is past the cache's high-water
        /// mark: with the cache at 120 and a head of 127, it asks for up to 50 messages after 120.
        /// It returns without touching the UI if the channel has no cache or the head is null.
        /// </summary>
        private async Task CheckForNewMessagesAsync(CancellationToken ct)
        {
            if (!_chatCache.TryGetValue(_currentTextChannelId, out var cache))
                return;

            var head = await _chatService.GetHeadAsync(_currentTextChannelId, ct);
            if (head == null)
                return;

            if (head.LastMessageId <= cache.LastMessageId)
                return;

            // At most 50 messages come per check. If more arrived, later checks fetch the rest,
            // because LastMessageId has moved forward.
            var nuevos = await _chatService.GetAfterAsync(
                _currentTextChannelId,
                cache.LastMessageId,
                50,
                ct);

            // Keying by Id makes a message delivered twice overwrite itself instead of showing
            // twice. LastMessageId ends on the last item returned, which relies on results
            // arriving in ascending order.
            // After the awaits this code may not be on the UI thread, so the cache update and the
            // refresh are marshalled to the dispatcher.
            DispatcherQueue.TryEnqueue(() =>
            {
                foreach (var m in nuevos)
                {
                    cache.Messages[m.Id] = m;
                    cache.LastMessageId = m.Id;
                }

                RefreshMessagesUI();
            });
        }

        /// <summary>
        /// Replaces the channel's cache with the latest 50 messages and creates the cache entry on
        /// first visit. Unlike polling, it uses Math.Max, so the high-water mark is correct
        /// whatever order the messages come in.
        /// </summary>
        private async Task CargarHistoricoInicialAsync(long channelId)
        {
            var mensajes = await _chatService.GetMessagesAsync(channelId, limit: 50);

            if (!_chatCache.TryGetValue(channelId, out var cache))
            {
                cache = new ChatChannelCache { ChannelId = channelId };
                _chatCache[channelId] = cache;
            }

            // Clearing first drops stale messages from an earlier visit, and resetting
            // LastMessageId lets an empty channel start polling from zero.
            cache.Messages.Clear();
            cache.LastMessageId = 0;

            foreach (var m in mensajes)
            {
                cache.Messages[m.Id] = m;
                cache.LastMessageId = Math.Max(cache.LastMessageId, m.Id);
            }

            RefreshMessagesUI();
        }
        /// <summary>
        /// Visibility and hit testing are always set together, so the overlay is either shown and
        /// clickable or hidden and inert.
        /// </summary>
        private void MostrarChat()
        {
            ChatOverlay.Visibility = Visibility.Visible;
            ChatOverlay.IsHitTestVisible = true;
        }

        private void OcultarChat()
        {
            ChatOverlay.Visibility = Visibility.Collapsed;
            ChatOverlay.IsHitTestVisible = false;
        }
        /// <summary>
        /// Single-click handler. The invoked item may be a TreeViewNode wrapper or the CanalInfo
        /// itself, and both are unwrapped. Group nodes are ignored. A voice channel here only hides
        /// the chat and resets stream flags; joining happens on double tap.
        /// </summary>
        private async void TV_Canales_ItemInvoked(
    TreeView sender,
    TreeViewItemInvokedEventArgs args)
        {
            object invokedData = args.InvokedItem;

            CanalInfo info = invokedData is TreeViewNode node
                ? node.Content as CanalInfo
                : invokedData as CanalInfo;

            if (info == null)
                return;

            if (info.Tipo == CanalTipo.Grupo)
                return;

            if (info.Tipo == CanalTipo.Texto)
            {
                if (!info.Id.HasValue)
                    return;

                long newChannelId = info.Id.Value;

                // Clicking the channel that is already open returns early, so its history and
                // polling are not reset.
                if (_currentTextChannelId == newChannelId &&
                    ChatOverlay.Visibility == Visibility.Visible)
                    return;

                _currentTextChannelId = newChannelId;

                // Leaving private mode clears the recipient, so incoming private messages no
                // longer count as read or skip their toast (see CrearMensajePrivado and
                // NotificarSiCorresponde).
                _modoPrivado = false;
                _destinatarioPrivado = null;

                TB_Message.IsEnabled = true;
                BtnSend.IsEnabled = true;
                TB_Message.PlaceholderText = "Escribe un mensaje...";

                MostrarChat();

                // Polling is stopped before the history reload and restarted only after it, so it
                // resumes from the freshly loaded LastMessageId.
                StopPolling();
                await CargarHistoricoInicialAsync(_currentTextChannelId);
                await ScrollToBottomAsync();
                StartPolling();

                return;
            }

            if (info.Tipo == CanalTipo.Voz)
            {
                StopPolling();
                OcultarChat();

                // Stream flags are reset before SyncStreamButtonsUI so the icons and buttons
                // match.
                _isScreenSharing = false;
                _isWebcamActive = false;
                SyncStreamButtonsUI();
            }
        }

        /// <summary>
        /// Snapshots the users shown under each channel before any check, so the snapshot is taken
        /// even when the tap is then ignored. Only voice nodes with a grandparent qualify, and
        /// those under the top-level "🛡 STAFF" node are skipped. The channel Key is used as the
        /// room name.
        /// </summary>
        private async void TV_Canales_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            GuardarUsuariosActuales();
            var node = TV_Canales.SelectedItem as TreeViewNode;
            if (node?.Content is not CanalInfo info)
                return;

            if (info.Tipo != CanalTipo.Voz)
                return;

            if (node.Parent == null || node.Parent.Parent == null)
                return;

            if (node.Parent.Parent.Content is CanalInfo topInfo &&
                topInfo.Titulo == "🛡 STAFF")
                return;

            string roomName = info.Key;

            if (string.IsNullOrWhiteSpace(roomName))
                return;

            // Double-tapping the channel already connected does nothing. If it is the same channel
            // but disconnected, the connection is tried again.
            if (_canalSeleccionado?.Key == roomName && _isConnected)
                return;

            try
            {
                SetEstado($"Conectando a {info.Titulo}...", Colors.Orange);

                // A token is requested per room for the signed-in gamertag. An empty token aborts
                // before anything changes, so Token and _canalSeleccionado change only once a
                // valid token exists.
                string newToken = await _livekitApi.ObtenerTokenAsync(
        Session.Usuario.Gamertag,
        roomName);

                if (string.IsNullOrWhiteSpace(newToken))
                {
                    SetEstado("❌ Token inválido", Colors.Red);
                    return;
                }

                Token = newToken;
                _canalSeleccionado = info;

                await ConectarACanalAsync(roomName);
            }
            catch (Exception ex)
            {
                // This is an async void handler, so any failure in the token request or the
                // connection is shown in the status text instead of being thrown.
                SetEstado($"❌ Error conectando: {ex.Message}", Colors.Red);
            }
        }


        /// <summary>
        /// Records the transfer's item and its owner identity under the same transfer id, so later
        /// progress updates can find both. Blank ids are ignored, and a repeated id overwrites the
        /// earlier entry.
        /// </summary>
        private void RegistrarTransferenciaArchivo(string transferId, string identity, ChatMessageFileItemModel item)
        {
            if (string.IsNullOrWhiteSpace(transferId) || string.IsNullOrWhiteSpace(identity))
                return;

            _fileTransfers[transferId] = item;
            _fileTransferOwners[transferId] = identity;
        }

        /// <summary>
        /// Applies the update on the UI thread, then saves the owner's private chat and refreshes
        /// it if it is open. Unknown transfer ids are ignored. An item with no recorded owner is
        /// updated but not saved.
        /// </summary>
        private void ActualizarTransferenciaArchivo(string transferId, Action<ChatMessageFileItemModel> update)
        {
            if (string.IsNullOrWhiteSpace(transferId))
                return;

            if (!_fileTransfers.TryGetValue(transferId, out var item))
                return;

            DispatcherQueue.TryEnqueue(() =>
            {
                update(item);

                if (_fileTransferOwners.TryGetValue(transferId, out var identity))
                {
                    GuardarChatPrivadoEnDisco(identity);
                    ActualizarChatSiActivo(identity);
                }
            });
        }

        private bool IsUsuarioOnline(string identity)
        {
            // A user counts as online when the identity appears in any room's list in
            // _presenceCache. Every room is scanned.
            return _presenceCache.Any(r => r.Value.Contains(identity));
        }

        /// <summary>
        /// Sends the file through the web view. The cancellation source is stored under the
        /// transfer id so another handler can cancel it by id. With 3 of 10 MB sent, the state is
        /// "Enviando..." and it can be cancelled; when sent reaches total, the state is
        /// "Completado" and CanCancel turns false.
        /// </summary>
        private async Task EnviarArchivoPendienteAsync(string identity, string transferId, StorageFile file)
        {
            var cts = new CancellationTokenSource();
            _fileSendCancelTokens[transferId] = cts;

            try
            {
                await P2PFileSenderHelper.SendFileAsync(
                    LiveKitWebView,
                    identity,
                    transferId,
                    file,
                    (sent, total) =>
                    {
                        // Progress may be reported off the UI thread, so item changes and the chat
                        // refresh are queued on the dispatcher.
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
            catch (OperationCanceledException) { }
            finally
            {
                // Runs on success, cancel or error: the token source is disposed, the entry under
                // this id is removed, and the helper is told to drop the file for this transfer
                // id. Only cancellation is swallowed; other exceptions reach the caller.
                cts.Dispose();
                _fileSendCancelTokens.Remove(transferId);
                P2PFileSenderHelper.RemoveFile(transferId);
            }
        }

        /// <summary>
        /// In private mode, the text box and send button are enabled only while the recipient is in
        /// some voice room. Outside private mode nothing changes.
        /// </summary>
        private void ActualizarEstadoEnvioPrivado()
        {
            if (string.IsNullOrEmpty(_destinatarioPrivado))
                return;

            bool online = IsUsuarioOnline(_destinatarioPrivado);

            TB_Message.IsEnabled = online;
            BtnSend.IsEnabled = online;

            if (!online)
            {
                TB_Message.PlaceholderText = "Usuario desconectado...";
            }
            else
            {
                TB_Message.PlaceholderText = "Escribe un mensaje...";
            }
        }

        /// <summary>
        /// Same delayed scroll, used after binding a private conversation.
        /// </summary>
        private async Task ScrollPrivadoToBottom()
        {
            await Task.Delay(50);
            SV_Messages.ChangeView(null, SV_Messages.ScrollableHeight, null);
        }

        private void StartPrivateBlink()
        {
            // The null check means repeated calls start only one timer. Every 500 ms the
            // background flips between red and transparent.
            if (_blinkTimer != null) return;

            _blinkTimer = new Microsoft.UI.Xaml.DispatcherTimer();
            _blinkTimer.Interval = TimeSpan.FromMilliseconds(500);
            _blinkTimer.Tick += (s, e) =>
            {
                _blinkState = !_blinkState;
                BTN_Privado.Background =
                    _blinkState ? new SolidColorBrush(Colors.Red)
                                : new SolidColorBrush(Colors.Transparent);
            };
            _blinkTimer.Start();
        }

        private void StopPrivateBlink()
        {
            if (_blinkTimer == null) return;

            _blinkTimer.Stop();
            // The timer is dropped so the next StartPrivateBlink creates a new one. A null
            // Background returns the button to its default look.
            _blinkTimer = null;
            BTN_Privado.Background = null;
        }

        private async void BtnClearPrivateCache_Click(object sender, RoutedEventArgs e)
        {
            // Wipes the open private conversation from storage and memory, zeroes its badge,
            // empties the view, then rebuilds the contact list. The contact stays in the list if
            // it is still present in voice presence.
            if (string.IsNullOrWhiteSpace(_destinatarioPrivado))
                return;

            // borrado real
            PrivateChatStorageHelper.DeleteChat(_destinatarioPrivado);

            // RAM
            _privateChatCache.Remove(_destinatarioPrivado);

            // reset unread en lista actual
            if (LV_Privados.ItemsSource is IEnumerable<UsuarioCanal> usuarios)
            {
                var usuario = usuarios.FirstOrDefault(x => x.Identity == _destinatarioPrivado);
                if (usuario != null)
                    usuario.UnreadCount = 0;
            }

            // limpiar chat visible
            IC_Messages.ItemsSource = null;

            // fuerza refresh UI
            await CargarUsuariosPrivadosAsync();
        }
        private void BtnClearFileCache_Click(object sender, RoutedEventArgs e)
        {
           
        }
        private void BTN_EliminarPrivado_Click(object sender, RoutedEventArgs e)
        {
            // The row's delete button carries the identity in Tag. Its stored messages are cleared
            // whatever chat is open.
            if (sender is not Button btn)
                return;

            if (btn.Tag is not string identity)
                return;

            // 🔥 borra los mensajes del chat privado
            PrivateChatStorageHelper.ClearMessages(identity);
            _privateChatCache.Remove(identity);

            // 🔥 si estás dentro de ese chat, refresca
            if (_destinatarioPrivado == identity)
            {
                IC_Messages.ItemsSource = null;
            }
        }
        /// <summary>
        /// Opens the received file with the shell's default association. A blank path or missing
        /// file is silently ignored.
        /// </summary>
        private void AbrirArchivo_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn)
                return;

            if (btn.DataContext is not ChatMessageFileItemModel item)
                return;

            if (string.IsNullOrWhiteSpace(item.SavedPath))
                return;

            if (!File.Exists(item.SavedPath))
                return;

            Process.Start(new ProcessStartInfo
            {
                FileName = item.SavedPath,
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Opens the folder that holds the saved file in the shell. A blank path, empty directory
        /// name or missing folder does nothing.
        /// </summary>
        private void AbrirCarpeta_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn)
                return;

            if (btn.DataContext is not ChatMessageFileItemModel item)
                return;

            if (string.IsNullOrWhiteSpace(item.SavedPath))
                return;

            var folder = System.IO.Path.GetDirectoryName(item.SavedPath);

            if (string.IsNullOrWhiteSpace(folder))
                return;

            if (!Directory.Exists(folder))
                return;

            Process.Start(new ProcessStartInfo
            {
                FileName = folder,
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Switching to public hides the private list, stops polling and hides the chat.
        /// </summary>
        private async void BTN_Publico_Checked(object sender, RoutedEventArgs e)
        {
            BTN_Privado.IsChecked = false;

            TV_Canales.Visibility = Visibility.Visible;
            Grid_Privados.Visibility = Visibility.Collapsed;

            StopPolling();
            OcultarChat();

            // The script runs only once the web view is initialized and has a page loaded. The JS
            // guard makes it a no-op if the page lacks lkEnsureParticipantTiles.
            if (LiveKitWebView?.CoreWebView2 == null)
                return;

            if (LiveKitWebView.Source == null)
                return;

            await ExecJsAsync(@"
        window.lkEnsureParticipantTiles &&
        window.lkEnsureParticipantTiles();
    ");
        }
        /// <summary>
        /// Switching to private clears the tree selection and swaps the views. The blink stops
        /// because the user is now looking at the private list, and the list is rebuilt.
        /// </summary>
        private async void BTN_Privado_Checked(object sender, RoutedEventArgs e)
        {
            BTN_Publico.IsChecked = false;

            // DESACTIVAR SELECCIÓN EN CANALES

            TV_Canales.SelectedItem = null;

            // cambiar vistas
            TV_Canales.Visibility = Visibility.Collapsed;
            Grid_Privados.Visibility = Visibility.Visible;

            StopPrivateBlink();
            await CargarUsuariosPrivadosAsync();
        }

        /// <summary>
        /// Builds contacts as the union of identities in voice presence and identities with chats
        /// on disk, skipping blanks and the signed-in gamertag. The HashSet removes duplicates. It
        /// runs synchronously and returns a completed task.
        /// </summary>
        private Task CargarUsuariosPrivadosAsync()
        {
            // 1. Recopilar identidades únicas de usuarios en canales de voz
            HashSet<string> listaUsuarios = new HashSet<string>();
            string myIdentity = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag;

            foreach (var kvp in _presenceCache)
            {
                foreach (var identity in kvp.Value)
                {
                    if (string.IsNullOrWhiteSpace(identity) || identity == myIdentity)
                        continue;

                    listaUsuarios.Add(identity);
                }
            }

            // 2. LEER DISCO: Recuperar todos los chats privados guardados por el helper
            List<string> chatesEnDisco = PrivateChatStorageHelper.GetAllChatUsers();

            foreach (string identity in chatesEnDisco)
            {
                if (string.IsNullOrWhiteSpace(identity) || identity == myIdentity)
                    continue;

                listaUsuarios.Add(identity);
            }

            // Mapear los contadores actuales guardados antes de limpiar
            var currentUnreadMap = _usuariosPrivados.ToDictionary(
      x => x.Identity,
      x => x.UnreadCount,
      StringComparer.Ordinal);

            _usuariosPrivados.Clear();

            foreach (var identity in listaUsuarios)
            {
                var nuevoItem = new UsuarioCanal(identity, "💬");

                if (currentUnreadMap.TryGetValue(identity, out int count))
                    nuevoItem.UnreadCount = count;
                else
                    nuevoItem.UnreadCount = GetUnreadCount(identity);

                _usuariosPrivados.Add(nuevoItem);
            }

            // The same collection instance is assigned again after being refilled.
            LV_Privados.ItemsSource = _usuariosPrivados;

            return Task.CompletedTask;
        }

        private int GetUnreadCount(string identity)
        {
            // Counts only in-memory messages not yet read. A chat that exists only on disk counts
            // as zero until it is loaded.
            if (!_privateChatCache.ContainsKey(identity)) return 0;
            return _privateChatCache[identity].Count(m => !m.IsRead);
        }

        private async void LV_Privados_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is not UsuarioCanal usuario)
                return;

            // Mode and recipient are set first, so the send state, and any message arriving later,
            // treat this chat as the open one.
            _modoPrivado = true;
            _destinatarioPrivado = usuario.Identity;
            ActualizarEstadoEnvioPrivado();

            // Marcar como leídos en la interfaz
            usuario.UnreadCount = 0;
            ChatOverlay.Visibility = Visibility.Visible;
            ChatOverlay.IsHitTestVisible = true;

            // The conversation is loaded from disk lazily on first open, then kept in memory.
            if (!_privateChatCache.ContainsKey(_destinatarioPrivado))
            {
                // Si no está en RAM, se carga desde el disco
                _privateChatCache[_destinatarioPrivado] = new ObservableCollection<ChatMessageModel>(
                    PrivateChatStorageHelper.Load(_destinatarioPrivado)
                );
            }

            // Marcar visualmente los mensajes del disco como leídos
            foreach (var msg in _privateChatCache[_destinatarioPrivado])
            {
                msg.IsRead = true;
            }

            // Guardar silenciosamente el estado de leído en el disco
            PrivateChatStorageHelper.Save(_destinatarioPrivado, _privateChatCache[_destinatarioPrivado].ToList());

            IC_Messages.ItemsSource = _privateChatCache[_destinatarioPrivado];
            await ScrollPrivadoToBottom();
        }
        /// <summary>
        /// Writes the whole in-memory conversation. With no cache entry nothing is written, so an
        /// unseen identity never gets an empty file.
        /// </summary>
        private void GuardarChatPrivadoEnDisco(string identity)
        {
            if (string.IsNullOrWhiteSpace(identity))
                return;

            if (!_privateChatCache.TryGetValue(identity, out var chat))
                return;

            PrivateChatStorageHelper.Save(identity, chat.ToList());
        }
        /// <summary>
        /// A message from the sender whose chat is open starts as read, so GetUnreadCount never
        /// counts it.
        /// </summary>
        private ChatMessageModel CrearMensajePrivado(string from, string text)
        {
            return new ChatMessageModel
            {
                AuthorGamertag = from,
                Content = text,
                Items = new List<ChatMessageItemModel>(),
                CreatedAt = DateTimeOffset.Now,
                IsRead = (_destinatarioPrivado == from)
            };
        }

        /// <summary>
        /// Creates the conversation on demand and appends the message at the end.
        /// </summary>
        private void GuardarMensajeEnCache(string from, ChatMessageModel msg)
        {
            if (!_privateChatCache.ContainsKey(from))
                _privateChatCache[from] = new ObservableCollection<ChatMessageModel>();

            _privateChatCache[from].Add(msg);
        }

        /// <summary>
        /// Increments the sender's badge and moves the sender to the top of the list. A sender not
        /// in the list is left alone; no entry is created.
        /// </summary>
        private void GestionarNoLeidosYOrden(string from)
        {
            var u = _usuariosPrivados.FirstOrDefault(u => u.Identity == from);
            if (u == null) return;

            u.UnreadCount++;

            _usuariosPrivados.Remove(u);
            _usuariosPrivados.Insert(0, u);
        }

        /// <summary>
        /// Rebinds only when the chat with `from` is open. Setting null first forces a redraw even
        /// when the same collection is assigned again, such as after an item's properties changed.
        /// </summary>
        private void ActualizarChatSiActivo(string from)
        {
            if (_destinatarioPrivado != from)
                return;

            if (!_privateChatCache.TryGetValue(from, out var chat))
                return;

            // forzar refresh limpio
            IC_Messages.ItemsSource = null;
            IC_Messages.ItemsSource = chat;
        }

        private async Task NotificarSiCorresponde(string from, ChatMessageModel msg)
        {
            // No toast while the sender's chat is open, since the message is already visible.
            if (_destinatarioPrivado == from)
                return;

            await WindowsToastHelper.EnviarAsync(
                "Mensaje privado",
                $"{msg.AuthorGamertag}: {msg.Content}",
                msg.AvatarUrl
            );
        }

        /// <summary>
        /// Muting the output also mutes the mic and remembers whether the mic was already muted.
        /// Mic on, mute output: the mic turns off. Unmute output: the mic turns back on. If the mic
        /// was muted before, it stays muted.
        /// </summary>
        private async void MuteOutput_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _isOutputMuted = !_isOutputMuted;

                if (_isOutputMuted)
                {
                    _wasMicMutedBeforeOutput = _isMuted;

                    // mute outputs web
                    await ExecJsAsync(@"
                if (window.lkAudioElements) {
                    window.lkAudioElements.forEach(a => a.muted = true);
                }
            ");

                    // mute mic TAMBIÉN al quitar salida
                    if (!_isMuted)
                    {
                        _isMuted = true;
                        await SetMicEnabledAsync(false);
                    }
                }
                else
                {
                    // voz vuelve
                    await ExecJsAsync(@"
                if (window.lkAudioElements) {
                    window.lkAudioElements.forEach(a => a.muted = false);
                }
            ");

                    // restaurar mic SOLO si no estaba muteado
                    if (!_wasMicMutedBeforeOutput)
                    {
                        _isMuted = false;
                        await SetMicEnabledAsync(true);
                    }
                }

                ActualizarIconosVoip();
                ActualizarEstadoVisual();
            }
            catch (Exception ex)
            {
                SetEstado($"❌ Error salida: {ex.Message}", Colors.Red);
            }
        }
 
      private async void Mute_Click(object sender, RoutedEventArgs e)
{
    try
    {
        // The flag is flipped first, and the mic is enabled as its opposite. Icons and status text
        // then follow the new state.
        _isMuted = !_isMuted;

        await SetMicEnabledAsync(!_isMuted);

        ActualizarIconosVoip();
        ActualizarEstadoVisual();
    }
    catch (Exception ex)
    {
        SetEstado($"❌ Error mute: {ex.Message}", Colors.Red);
    }
}
        /// <summary>
        /// Output mute takes priority over mic mute, and mic mute over the connected message.
        /// </summary>
        private void ActualizarEstadoVisual()
        {
            if (_isOutputMuted)
            {
                SetEstado("🔇 Silencio total", Colors.OrangeRed);
            }
            else if (_isMuted)
            {
                SetEstado("🚫 Micrófono silenciado", Colors.Gold);
            }
            else
            {
                SetEstado($"Conectado a {_canalSeleccionado}", Colors.LimeGreen);
            }
        }

        private void SyncStreamButtonsUI()
        {
            // While disconnected, the stream flags are forced off. The share and webcam buttons
            // are enabled only while connected, and the ref fields hold the last applied value.
            if (!_isConnected)
            {
                _isScreenSharing = false;
                _isWebcamActive = false;
            }

            ActualizarIconosVoip();
            SetButtonEnabledIfChanged(BtnShareScreen, ref _currentShareScreenEnabled, _isConnected);
            SetButtonEnabledIfChanged(BtnWebcam, ref _currentWebcamEnabled, _isConnected);
        }

        private void GuardarUsuariosActuales()
        {
            // Clearing first drops channels that are no longer in the tree. Each channel Key maps
            // to the identities of its UsuarioCanal children.
            _uiPresenceCache.Clear();

            foreach (var (canalNode, canalInfo) in this.EnumerarNodosCanal())
            {
                var usuarios = canalNode.Children
                    .Where(child => child.Content is UsuarioCanal)
                    .Select(child => ((UsuarioCanal)child.Content).Identity)
                    .ToList();

                _uiPresenceCache[canalInfo.Key] = usuarios;
            }
        }

        private void QuitarMiUsuarioDelCache()
        {
            // Removes the signed-in gamertag from every snapshot list using ordinal comparison. It
            // does nothing when no one is signed in.
            string miIdentity = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag;
            if (string.IsNullOrWhiteSpace(miIdentity))
                return;

            foreach (var kvp in _uiPresenceCache)
            {
                kvp.Value.RemoveAll(x => string.Equals(x, miIdentity, StringComparison.Ordinal));
            }
        }

        private void RestaurarUsuariosCache()
        {
            // Puts each channel's saved users back in the tree with the mic icon. Channels missing
            // from the snapshot are left as they are.
            foreach (var (canalNode, canalInfo) in this.EnumerarNodosCanal())
            {
                if (!_uiPresenceCache.TryGetValue(canalInfo.Key, out var usuarios))
                    continue;

                SincronizarUsuariosCanal(canalNode, usuarios, "🎙\uFE0F");
            }
        }


    }
}
