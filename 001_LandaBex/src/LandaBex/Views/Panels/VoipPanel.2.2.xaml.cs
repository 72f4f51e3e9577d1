/*
 * Handles the VoIP page's chat and call controls: sending public and private messages and files,
 * answering file transfers, keeping the private-chat user list and message cache, muting, and
 * showing channel presence in a three-level TreeView. Most actions end in a JavaScript call
 * through ExecJsAsync to window.lk* functions. The code shares state through _modoPrivado and
 * _destinatarioPrivado, which LV_Privados_ItemClick sets and the send, cache and unread helpers
 * read. It also shares the in-memory _privateChatCache, which is backed by
 * PrivateChatStorageHelper, and the presence dictionaries. The `window.lkX && window.lkX(...)`
 * pattern calls a script function only if the page has defined it.
 */
using CommunityToolkit.WinUI.UI.Controls;
using CommunityToolkit.WinUI.UI.Animations.Media;
using LandaBex.Helpers.MainWindow;
using LandaBex.Handlers.Voip;
using LandaBex.Helpers.UI;
using LandaBex.Models.Voip;
using InutilDock;
using InutilDock.Uwp.PopupControl;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using System.Diagnostics;
using Microsoft.Web.WebView2.Core;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using NAudio.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text.Json;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.MainWindow.AppsPanel;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinIU3_Dalletro_Launcher.Services.Social;
using WinIU3_Dalletro_Launcher.Services.Voip;
using Button = Microsoft.UI.Xaml.Controls.Button;
using Color = Windows.UI.Color;
using Path = System.IO.Path;
using CommunityToolkit.WinUI.Helpers;
using LandaBex.Helpers.Voip;
using Windows.Storage.Provider;
using LandaBex.Models.ChatMessages;
using MonoTorrent;
using Visibility = Microsoft.UI.Xaml.Visibility;
using FontFamily = Microsoft.UI.Xaml.Media.FontFamily;
using HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment;
using Rectangle = Microsoft.UI.Xaml.Shapes.Rectangle;


namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    /// <summary>
    /// Private mode needs a selected recipient and non-blank text. Public mode passes the trimmed
    /// text straight to ProcesarEnvio with no emptiness check here.
    /// </summary>
    private async void BtnSend_Click(object sender, RoutedEventArgs e)
    {
        if (_modoPrivado)
        {
            // Text?.Trim() gives null when Text is null, and IsNullOrWhiteSpace below treats that
            // as blank.
            string texto = InputMessage.Text?.Trim();

            // While an upload is running, the send button acts as cancel. This check comes before
            // the text check, so cancelling works with an empty input box.
            if (_uploadActivo)
            {
                await ExecJsAsync("window.lkCancelUpload && window.lkCancelUpload();");
                return;
            }

            if (string.IsNullOrWhiteSpace(texto))
                return;

            // _destinatarioPrivado is set by LV_Privados_ItemClick. Until a user is clicked there,
            // private sending stops here.
            if (string.IsNullOrWhiteSpace(_destinatarioPrivado))
            {
                MostrarError("MENSAJE PRIVADO", "Selecciona un usuario.");
                return;
            }
            await ProcesarEnvioPrivado(texto, false);
            return;
        }
        else
        {
            string texto = InputMessage.Text?.Trim();
            await ProcesarEnvio(texto);
        }
    }
    /// <summary>
    /// Reads the whole chosen file into memory and Base64-encodes it, which adds about a third to
    /// its size: a 3 MB file becomes a 4 MB string. It then embeds the serialized payload directly
    /// in a script call.
    /// </summary>
    private async void BtnSendFile_Click(object sender, RoutedEventArgs e)
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        // In a WinUI 3 desktop app the picker must be tied to a window handle before it is shown,
        // or the call fails.
        WinRT.Interop.InitializeWithWindow.Initialize( picker, WinIU3_Dalletro_Launcher.Handlers.Mouse.MouseState.TargetWindowHandle);

        // The "*" filter lets the user pick any file type.
        picker.FileTypeFilter.Add("*");

        var file = await picker.PickSingleFileAsync();
        if (file == null)
            return;

        byte[] bytes;
        try
        {
            // Only I/O and permission failures are caught and shown to the user.
            bytes = await File.ReadAllBytesAsync(file.Path);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            MostrarError("ARCHIVO", ex.Message);
            return;
        }
        // The MIME type is always the generic binary type, whatever the file extension.
        string mime = "application/octet-stream";

        // Encoding runs on the thread pool so a large file does not freeze the UI thread.
        string base64 = await Task.Run(() => Convert.ToBase64String(bytes));

        // A blank input box is sent as ".", so the payload's text field is never empty.
        string prompt = string.IsNullOrWhiteSpace(InputMessage.Text) ? "." : InputMessage.Text;

        var payload = new VoipChatPayload
        {
            type = VoipMessageTypes.File,
            from = Session.Usuario?.Gamertag,
            file_name = Path.GetFileName(file.Path),
            image_base64 = null,
            file_base64 = base64,
            mime = mime,
            text = prompt,
            playerpicUrl = Session.Usuario?.Playerpic,
        };
        // JSON is a valid JavaScript object literal, so the serialized payload is inlined as the
        // function argument without quoting.
        string json = JsonSerializer.Serialize(payload);
        await ExecJsAsync("window.lkSendChatData(" + json + ");");
        // The status is set after the script call returns, so it reports that sending started, not
        // that it finished.
        SetEstado("Enviando archivo...", Colors.LightGray);
    }
    /// <summary>
    /// Each branch expects a different DataContext: ChatMessageFileItemModel in private mode and
    /// ChatItemViewModel in public mode. A button with the other type silently does nothing.
    /// </summary>
    private async void AceptarArchivo_Click(object sender, RoutedEventArgs e)
    {
        if (_modoPrivado)
        {
            if (sender is not Button btn)
                return;

            if (btn.DataContext is not ChatMessageFileItemModel file)
                return;

            string requestId = file.RequestId;
            string filePath = file.FilePath;
            if (string.IsNullOrWhiteSpace(requestId))
                return;

            // JsonSerializer.Serialize turns each value into an escaped JavaScript string literal:
            // a path like C:\a becomes "C:\\a", and a null path becomes null.
            await ExecJsAsync(
                $"window.lkAcceptFileTransfer && window.lkAcceptFileTransfer({JsonSerializer.Serialize(requestId)}, {JsonSerializer.Serialize(filePath)});"
            );

            return;
        } else
        {
            if (sender is not FrameworkElement fe) return;

            if (fe.DataContext is not ChatItemViewModel vm)
                return;

            var file = vm.File;

            // The anonymous type's member names become the JSON keys exactly as written
            // (request_id, decision), because the default serializer options keep names unchanged.
            object msg = new
            {
                type = VoipMessageTypes.FileResponse,
                from = Session.Usuario?.Gamertag,
                to = vm.AuthorIdentity,
                request_id = file.RequestId,       
                decision = "accept"
            };

            await ExecJsAsync("window.lkSendChatData && window.lkSendChatData(" + JsonSerializer.Serialize(msg) + ");");
        }
    }
    /// <summary>
    /// Removes the open conversation from disk and memory and zeroes its badge, then rebuilds the
    /// list. The zero survives the rebuild because CargarUsuariosPrivadosAsync copies unread counts
    /// from the existing list entries.
    /// </summary>
    private async void BtnClearPrivateCache_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(_destinatarioPrivado))
            return;

        PrivateChatStorageHelper.DeleteChat(_destinatarioPrivado);
        _privateChatCache.Remove(_destinatarioPrivado);
        var itemSource = LV_Privados.ItemsSource;
        // The pattern check skips the badge reset if the list has not been bound yet.
        if (itemSource is IEnumerable<UsuarioCanal> usuarios)
        {
            var usuario = usuarios.FirstOrDefault(x => x.Identity == _destinatarioPrivado);
            if (usuario != null)
                usuario.UnreadCount = 0;
        }

        IC_Messages.ItemsSource = null;

        // After the rebuild, the user stays listed only if they still appear in _presenceCache or
        // in stored chats.
        await CargarUsuariosPrivadosAsync();
    }
    private void BtnClearFileCache_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The identity comes from the button's Tag. Messages are cleared through ClearMessages, unlike
    /// the DeleteChat call above, and the list entry and its unread count are left unchanged.
    /// </summary>
    private void BTN_EliminarPrivado_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn)
            return;

        if (btn.Tag is not string identity)
            return;

        PrivateChatStorageHelper.ClearMessages(identity);
        _privateChatCache.Remove(identity);

        // The message view is emptied only when the cleared chat is the one currently open.
        if (_destinatarioPrivado == identity)
        {
            IC_Messages.ItemsSource = null;
        }
    }

    /// <summary>
    /// Sends a "cancel" response to the message author first, and only then deletes the stored file
    /// for that request id.
    /// </summary>
    private async void CancelarArchivo_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe) return;
        if (fe.DataContext is not ChatItemViewModel vm) return;
        var file = vm.File;

        object msg = new
        {
            type = VoipMessageTypes.FileResponse,
            from = Session.Usuario?.Gamertag,
            to = vm.AuthorIdentity,
            request_id = file.RequestId,
            decision = "cancel"
        };

        await ExecJsAsync("window.lkSendChatData && window.lkSendChatData(" + JsonSerializer.Serialize(msg) + ");");

        PrivateChatStorageHelper.DeleteFile(file.RequestId);
    }

    /// <summary>
    /// Opens a received file with its default application, but only when a saved path exists on
    /// disk.
    /// </summary>
    private void AbrirArchivo_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn)
            return;

        var file = btn.DataContext as ChatMessageFileItemModel;
        if (file == null)
            return;

        if (string.IsNullOrWhiteSpace(file.SavedPath))
            return;

        if (!File.Exists(file.SavedPath))
            return;

        // UseShellExecute must be true to open a document by association; with false,
        // Process.Start can only launch executables.
        Process.Start(new ProcessStartInfo
        {
            FileName = file.SavedPath,
            UseShellExecute = true
        });
    }

    /// <summary>
    /// Opens the folder that holds a received file in the shell. Each missing piece along the way
    /// makes it do nothing.
    /// </summary>
    private void AbrirCarpeta_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn)
            return;

        var file = btn.DataContext as ChatMessageFileItemModel;
        if (file == null)
            return;

        if (string.IsNullOrWhiteSpace(file.SavedPath))
            return;

        // GetDirectoryName returns null for a root path, which the blank check below catches.
        string folder = Path.GetDirectoryName(file.SavedPath);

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
    /// Unchecking the private toggle makes the two toggles act as a pair. Polling stops and the
    /// chat is hidden before the participant tiles are restored.
    /// </summary>
    private async void BTN_Publico_Checked(object sender, RoutedEventArgs e)
    {
        BTN_Privado.IsChecked = false;

        TV_Canales.Visibility = Visibility.Visible;
        Grid_Privados.Visibility = Visibility.Collapsed;

        StopPolling();
        OcultarChat();

        // The script runs only once the WebView core exists and a page has been loaded. Before
        // that there is nothing to run it against.
        if (LiveKitWebView?.CoreWebView2 == null)
            return;

        if (LiveKitWebView.Source == null)
            return;

        await ExecJsAsync("""
        window.lkEnsureParticipantTiles &&
        window.lkEnsureParticipantTiles();
    """);
    }
    /// <summary>
    /// Clearing the channel selection before hiding the tree means no channel stays selected while
    /// the private list is shown.
    /// </summary>
    private async void BTN_Privado_Checked(object sender, RoutedEventArgs e)
    {
        BTN_Publico.IsChecked = false;

        TV_Canales.SelectedItem = null;
        TV_Canales.Visibility = Visibility.Collapsed;

        Grid_Privados.Visibility = Visibility.Visible;

        StopPrivateBlink();

        await CargarUsuariosPrivadosAsync();
    }

    /// <summary>
    /// Builds the private list from the union of users seen in any channel in _presenceCache and
    /// users with stored chats, leaving out blanks and the local user. It runs synchronously and
    /// returns a completed task.
    /// </summary>
    private Task CargarUsuariosPrivadosAsync()
    {
        // The ordinal set removes duplicates but is case-sensitive, so "Ana" and "ana" become two
        // entries.
        var todos = new HashSet<string>(StringComparer.Ordinal);

        string miIdentity = Session.Usuario?.Gamertag;

        foreach (var canal in _presenceCache)
        {
            foreach (var user in canal.Value)
            {
                if (string.IsNullOrWhiteSpace(user))
                    continue;

                if (user == miIdentity)
                    continue;

                todos.Add(user);
            }
        }

        var chatsPrivados = PrivateChatStorageHelper.GetAllChatUsers();

        foreach (var user in chatsPrivados)
        {
            if (string.IsNullOrWhiteSpace(user))
                continue;

            if (user == miIdentity)
                continue;

            todos.Add(user);
        }

        // Unread counts are copied before Clear empties the list. Otherwise every existing badge
        // would be recalculated from the memory cache and could reset.
        var unreadCache = _usuariosPrivados
            .ToDictionary(
                x => x.Identity,
                x => x.UnreadCount,
                StringComparer.Ordinal
            );

        _usuariosPrivados.Clear();

        // The list order follows the set's enumeration order, not alphabetical or last-activity
        // order.
        foreach (var user in todos)
        {
            var vm = new UsuarioCanal(user, "💬");

            if (unreadCache.TryGetValue(user, out int unread))
                vm.UnreadCount = unread;
            else
                vm.UnreadCount = GetUnreadCount(user);

            _usuariosPrivados.Add(vm);
        }

        LV_Privados.ItemsSource = _usuariosPrivados;

        return Task.CompletedTask;
    }
    /// <summary>
    /// Counts cached messages with IsRead false: 5 cached messages with 2 unread gives 2. A chat
    /// that is only on disk and never opened reports 0.
    /// </summary>
    private int GetUnreadCount(string identity)
    {
        if (!_privateChatCache.ContainsKey(identity))
            return 0;

        return _privateChatCache[identity]
            .Count(m => !m.IsRead);
    }
    /// <summary>
    /// Switches to private mode for the clicked user, loads their history from disk the first time,
    /// marks every message read and saves it, then shows it and scrolls down.
    /// </summary>
    private async void LV_Privados_ItemClick(object sender, ItemClickEventArgs e)
    {
        var clicked = e.ClickedItem;

        if (clicked is not UsuarioCanal usuario)
            return;

        _modoPrivado = true;
        _destinatarioPrivado = usuario.Identity;

        ActualizarEstadoEnvioPrivado();

        // The badge is cleared at once, and the IsRead flags are updated below to match.
        usuario.UnreadCount = 0;

        ChatOverlay.Visibility = Visibility.Visible;
        ChatOverlay.IsHitTestVisible = true;


        // The disk is read only when there is no cache entry yet. Once an entry exists, including
        // an empty one made by GuardarMensajeEnCache, that collection is used and the storage is
        // not read again.
        if (!_privateChatCache.ContainsKey(_destinatarioPrivado))
        {
            _privateChatCache[_destinatarioPrivado] =
                new ObservableCollection<ChatMessageModel>(
                    PrivateChatStorageHelper.Load(_destinatarioPrivado)
                );
        }

        foreach (var msg in _privateChatCache[_destinatarioPrivado])
        {
            msg.IsRead = true;
        }

        // The whole conversation is rewritten to storage on every open so the read flags are
        // saved.
        PrivateChatStorageHelper.Save(
            _destinatarioPrivado,
            _privateChatCache[_destinatarioPrivado].ToList()
        );

        IC_Messages.ItemsSource = _privateChatCache[_destinatarioPrivado];

        await ScrollPrivadoToBottom();
    }
    /// <summary>
    /// Writes one cached conversation to storage. It does nothing for a blank identity or one with
    /// no cache entry.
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
    /// A message is marked read only when its author is the open chat partner. With "Bob" open, a
    /// message from "Bob" is read and one from "Ann" is unread.
    /// </summary>
    private ChatMessageModel CrearMensajePrivado(string from, string text)
    {
        return new ChatMessageModel
        {
            AuthorGamertag = from,
            Content = text,
            Items = new List<ChatMessageItemModel>(),
            CreatedAt = DateTimeOffset.Now,
            IsRead = _destinatarioPrivado == from
        };
    }
    /// <summary>
    /// Keyed by the sender's identity. The collection is created empty on first use, so later
    /// additions go into the same instance that IC_Messages may already be bound to.
    /// </summary>
    private void GuardarMensajeEnCache(string from, ChatMessageModel msg)
    {
        if (!_privateChatCache.ContainsKey(from))
            _privateChatCache[from] = new ObservableCollection<ChatMessageModel>();

        _privateChatCache[from].Add(msg);

    }
    /// <summary>
    /// Raises the sender's badge by one and moves them to the top of the list. A sender who is not
    /// in _usuariosPrivados is ignored.
    /// </summary>
    private void GestionarNoLeidosYOrden(string from)
    {
        var usuario = _usuariosPrivados.FirstOrDefault(u => u.Identity == from);

        if (usuario == null)
            return;

        usuario.UnreadCount++;

        // Remove and then Insert at 0 makes the ObservableCollection raise remove and add
        // notifications, so the bound list redraws with the sender first.
        _usuariosPrivados.Remove(usuario);
        _usuariosPrivados.Insert(0, usuario);
    }
    /// <summary>
    /// Setting ItemsSource to null and then back forces a full rebind. Assigning the same instance
    /// again would not raise a change.
    /// </summary>
    private void ActualizarChatSiActivo(string from)
    {
        if (_destinatarioPrivado != from)
            return;

        if (!_privateChatCache.TryGetValue(from, out var chat))
            return;

        IC_Messages.ItemsSource = null;
        IC_Messages.ItemsSource = chat;
    }
    /// <summary>
    /// A toast is shown only for messages from someone other than the open chat partner.
    /// </summary>
    private async Task NotificarSiCorresponde(string from, ChatMessageModel msg)
    {
        if (_destinatarioPrivado == from)
            return;

        await WindowsToastHelper.EnviarAsync(
            "Mensaje privado",
            $"{msg.AuthorGamertag}: {msg.Content}",
            msg.AvatarUrl
        );
    }
    /// <summary>
    /// Muting output also turns off the mic and first records whether the mic was already muted.
    /// Unmuting turns the mic back on only if it was on before. Example: mic on, mute output,
    /// unmute output gives mic on; mic muted, same steps, mic stays muted.
    /// </summary>
    private async void MuteOutput_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The flag flips before any await, so if a script call throws, the flag and the real
            // audio state can differ and only the error status is shown.
            _isOutputMuted = !_isOutputMuted;

            if (_isOutputMuted)
            {
                // recuerda si el micro ya estaba muteado antes
                _wasMicMutedBeforeOutput = _isMuted;

                // mute salida (todos los audios remotos)
                await ExecJsAsync(@"
                if (window.lkAudioElements) {
                    window.lkAudioElements.forEach(a => a.muted = true);
                }
            ");

                // mute micro también
                if (!_isMuted)
                {
                    _isMuted = true;
                    await SetMicEnabledAsync(false);
                }

                BtnMuteOutput.Content = "🔈"; // icono activado
            }
            else
            {
                // desmute salida
                await ExecJsAsync(@"
                if (window.lkAudioElements) {
                    window.lkAudioElements.forEach(a => a.muted = false);
                }
            ");

                // restaurar micro SOLO si estaba activo
                if (!_wasMicMutedBeforeOutput)
                {
                    _isMuted = false;
                    await SetMicEnabledAsync(true);
                }

                BtnMuteOutput.Content = "🔇";
            }

            // actualizar botón mic
            BtnMuteMic.Content = _isMuted ? "🚫🎙️" : "🎙️";
        }
        catch (Exception ex)
        {
            // Any failure in the script or mic calls ends up here as a red status message.
            SetEstado("❌ Error salida: " + ex.Message, Colors.Red);
        }
    }
    /// <summary>
    /// Flips the mic flag, applies it to the real microphone, then updates the icon and the status
    /// text.
    /// </summary>
    private async void Mute_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            _isMuted = !_isMuted;

            // silencia el micro real
            await SetMicEnabledAsync(!_isMuted);

            BtnMuteMic.Content = _isMuted ? "🚫🎙️" : "🎙️";

            ActualizarEstadoVisual();
        }
        catch (Exception ex)
        {
            SetEstado("❌ Error mute: " + ex.Message, Colors.Red);
        }
    }
    /// <summary>
    /// Output mute takes priority over mic mute, which takes priority over the connected message.
    /// </summary>
    void ActualizarEstadoVisual()
    {
        if (_isOutputMuted)
        {
            SetEstado("🔇 Silencio total", Colors.OrangeRed);
            return;
        }

        if (_isMuted)
        {
            SetEstado("🚫 Micrófono silenciado", Colors.Gold);
        }
        else
        {
            SetEstado($"Conectado a {_canalSeleccionado}", Colors.LimeGreen);
        }
    }
    /// <summary>
    /// The labels are set from the flags first. When disconnected, both flags are reset and the
    /// labels overwritten, so a later connection starts with sharing and webcam off.
    /// </summary>
    void SyncStreamButtonsUI()
    {
        BtnShareScreen.Content = _isScreenSharing ? "🛑" : "🖥";
        BtnWebcam.Content = _isWebcamActive ? "🛑" : "📷";

        // si se desconecta → reset estado
        if (!_isConnected)
        {
            _isScreenSharing = false;
            _isWebcamActive = false;

            BtnShareScreen.Content = "🖥";
            BtnWebcam.Content = "📷";
        }

        // habilitar/deshabilitar botones
        BtnShareScreen.IsEnabled = _isConnected;
        BtnWebcam.IsEnabled = _isConnected;
    }
    /// <summary>
    /// Walks the tree at a fixed depth of region, sub-group, channel and user. For each channel
    /// with a key, it saves the identities of its user nodes in _uiPresenceCache.
    /// </summary>
    void GuardarUsuariosActuales()
    {
        // Clearing first means channels that have left the tree do not keep stale entries.
        _uiPresenceCache.Clear();

        foreach (TreeViewNode nodeRegion in TV_Canales.RootNodes)
        {
            foreach (TreeViewNode nodeSub in nodeRegion.Children)
            {
                foreach (TreeViewNode nodeCanal in nodeSub.Children)
                {
                    if (nodeCanal.Content is not CanalInfo canal)
                        continue;

                    if (string.IsNullOrWhiteSpace(canal.Key))
                        continue;

                    List<string> usuarios = new();

                    foreach (TreeViewNode nodeUsuario in nodeCanal.Children)
                    {
                        if (nodeUsuario.Content is UsuarioCanal user)
                            usuarios.Add(user.Identity);
                    }

                    _uiPresenceCache[canal.Key] = usuarios;
                }
            }
        }
    }
    /// <summary>
    /// Removes the local user from every saved list in place, using exact ordinal matching.
    /// </summary>
    void QuitarMiUsuarioDelCache()
    {
        string miIdentity = Session.Usuario?.Gamertag;
        if (string.IsNullOrWhiteSpace(miIdentity)) return;

        foreach (var kvp in _uiPresenceCache)
        {
            kvp.Value.RemoveAll(x => string.Equals(x, miIdentity, StringComparison.Ordinal));
        }
    }
    /// <summary>
    /// Rebuilds a channel's user nodes from the _uiPresenceCache snapshot. Channels with no saved
    /// entry keep their current children.
    /// </summary>
    void RestaurarUsuariosCache()
    {
        foreach (TreeViewNode nodeRegion in TV_Canales.RootNodes)
        {
            foreach (TreeViewNode nodeSub in nodeRegion.Children)
            {
                foreach (TreeViewNode nodeCanal in nodeSub.Children)
                {
                    if (nodeCanal.Content is not CanalInfo canal)
                        continue;

                    if (!_uiPresenceCache.TryGetValue(canal.Key, out var usuarios))
                        continue;

                    nodeCanal.Children.Clear();

                    foreach (string usuario in usuarios)
                    {
                        nodeCanal.Children.Add(new TreeViewNode
                        {
                            Content = new UsuarioCanal(usuario, "🎙️")
                        });
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fills a channel's nodes from _presenceCache instead of the UI snapshot, using the headset
    /// icon. It then expands the parents so the users are visible.
    /// </summary>
    void MostrarUsuariosDesdeCache(string canalKey)
    {
        if (!_presenceCache.TryGetValue(canalKey, out var usuarios))
            return;

        foreach (TreeViewNode nodeRegion in TV_Canales.RootNodes)
        {
            foreach (TreeViewNode nodeSub in nodeRegion.Children)
            {
                foreach (TreeViewNode nodeCanal in nodeSub.Children)
                {
                    var canal = nodeCanal.Content as CanalInfo;
                    if (canal == null) continue;
                    // The loop keeps going after a match, so every node with this key is refilled.
                    if (!string.Equals(canal.Key, canalKey, StringComparison.Ordinal))
                        continue;

                    nodeCanal.Children.Clear();

                    foreach (string usuario in usuarios)
                    {
                        nodeCanal.Children.Add(new TreeViewNode
                        {
                            Content = new UsuarioCanal(usuario, "🎧")
                        });
                    }

                    ExpandChain(nodeRegion, nodeSub, nodeCanal);
                }
            }
        }
    }
    /// <summary>
    /// Builds a per-participant menu from _voipConfig. An unknown identity gets an empty Flyout.
    /// Each control first updates the participant object and then sends its full mic, screen and
    /// mute state.
    /// </summary>
    Flyout CrearMenuUsuario(string identity)
    {
        var participante = _voipConfig.Participants.FirstOrDefault(x => x.Identity == identity);
        if (participante == null) return new Flyout();

        var panel = new StackPanel
        {
            Padding = new Thickness(12),
            Width = 240,
            Orientation = Orientation.Vertical,
            Spacing = 10
        };

        var chkMute = new CheckBox { Content = "Silenciar", IsChecked = participante.Muted };
        chkMute.Checked += async (_, __) => { participante.Muted = true; await ActualizarVolumenParticipanteAsync(identity, participante.MicVolume, participante.ScreenVolume, participante.Muted); };
        chkMute.Unchecked += async (_, __) => { participante.Muted = false; await ActualizarVolumenParticipanteAsync(identity, participante.MicVolume, participante.ScreenVolume, participante.Muted); };

        panel.Children.Add(chkMute);
        // The label truncates rather than rounds: a MicVolume of 0.756 shows as 75%.
        var tbVol = new TextBlock
        {
            Text = $"Volumen: {(int)(participante.MicVolume * 100)}%",
            Opacity = 0.9
        };

        panel.Children.Add(tbVol);

        var slider = new Slider
        {
            Minimum = 0,
            Maximum = 100,
            Value = participante.MicVolume * 100,
            Width = 220
        };

        // The slider's 0–100 range maps to a 0–1 volume, so 75 becomes 0.75. ValueChanged fires on
        // each drag step, and each step sends an update.
        slider.ValueChanged += async (_, e) =>
        {
            double nuevoVol = e.NewValue / 100.0;
            participante.MicVolume = nuevoVol;
            tbVol.Text = $"Volumen: {(int)e.NewValue}%";
            await ActualizarVolumenParticipanteAsync(identity, participante.MicVolume, participante.ScreenVolume, participante.Muted);
        };

        panel.Children.Add(slider);
        var btnNudge = new Button
        {
            Content = "Dar un toque 🔔",
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        btnNudge.Click += async (_, __) =>
        {
            // The identity is serialized so it reaches the script as a quoted, escaped string
            // literal.
            await ExecJsAsync($"window.lkSendNudge && window.lkSendNudge({JsonSerializer.Serialize(identity)});");
        };

        panel.Children.Add(btnNudge);

        return new Flyout { Content = panel, Placement = Microsoft.UI.Xaml.Controls.Primitives.FlyoutPlacementMode.Right };
    }
    public Task GetParticipantsAsync() => ExecJsAsync("window.lkGetParticipants && window.lkGetParticipants();");

    /// <summary>
    /// The event is marked handled before any check, so it never bubbles even when no menu opens.
    /// The identity is the first space-separated word of the text: "Bob 🎙️" gives "Bob".
    /// </summary>
    private void TV_User_RightTapped(object sender, Microsoft.UI.Xaml.Input.RightTappedRoutedEventArgs e)
    {
        e.Handled = true;

        if (sender is not TextBlock tb) return;

        string txt = tb.Text ?? "";

        string identity = txt.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

        if (string.IsNullOrWhiteSpace(identity)) return;

        MostrarFlyoutUsuario(tb, identity);
    }
}
