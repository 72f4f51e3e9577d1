/*
 * Runs the chat side of the panel that sits on the embedded WebView. When the page finishes
 * loading, it reads the user's passcode and color from page fields, marks the WebView ready and
 * pushes a contact list to the page. That list merges in-memory profiles with contacts that have a
 * saved private history, removes duplicates by gamertag and is skipped when nothing changed.
 * Private messages are kept per passcode in _privateChatCache, a case-insensitive map of
 * observable collections. GuardarMensajeEnCache appends to it, and ActualizarChatSiActivo rebinds
 * the message list only while that passcode's chat is open. Cancelling a file transfer clears send
 * tokens, partial receive buffers and pending entries, tells the peer, then saves and refreshes.
 */
using LandaBex.Core.Comandos;
using LandaBex.Helpers.ImGui;
using LandaBex.Helpers.Json;
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Profile;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Profile;
using LandaBex.Models.Voip;
using LandaBex.Services.Notificaciones;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Storage;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinIU3_Dalletro_Launcher.Views.Main;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    //=====================================================
    // CACHÉ DE FUSE - Cargado una vez al entrar al panel
    //=====================================================
    private CommandNode? _cachedFuse;
    private async void BTN_SendMessage_Click(object sender, RoutedEventArgs e)
    {
        // In private mode the private handler does its own blank-text check. In the main chat,
        // blank text is dropped here before SendMessageAsync.
        if (_modoPrivado)
            BTN_SendPrivateMessage_Click(sender, e);
        else
        {
            if (string.IsNullOrWhiteSpace(TB_Message.Text)) return;
            await SendMessageAsync();
        }
    }

    private async void LiveKitWebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        DrawToast("LandaBex", "🌐 WebView LiveKit cargado", "Notification_Systemonline");

        InicializarCache();

        //query passcode, color y nombre
        var passcodeResult = await LiveKitWebView.ExecuteScriptAsync(@"
                (function() {
                    const el = document.querySelector('#lk-passcode-txt');
                    return el ? el.value.slice(-8) : '';
                })();
            ");
        var colorResult = await LiveKitWebView.ExecuteScriptAsync(@"
                    (function() {
                        const el = document.querySelector('#lk-color-txt');
                        return el ? el.value : '';
                    })();
                ");

        // ExecuteScriptAsync returns the script result JSON-encoded, so a string comes back
        // wrapped in double quotes and Trim('"') removes them before upper-casing. If the page
        // element is missing, the script returns '' and the stored value becomes empty. The
        // passcode script keeps only the last 8 characters of the field.
        _currentColor = colorResult.Trim('"').ToUpperInvariant();

        _currentGamertag = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag;
        _currentPasscode = passcodeResult.Trim('"').ToUpperInvariant();

        // The ready flag is set before the cache cleanup and the first contact push. The contact
        // list is sent only after the passcode, color and gamertag are stored.
        _chatWebViewReady = true;

        EliminarTodosArchivosCache();

        await CargarUsuariosEnWebView();
    }

    //=====================================================
    // PRIVATE CHAT
    //=====================================================
    /// <summary>
    /// Hacer scroll a lo mas abajo.
    /// </summary>
    private async Task ScrollPrivadoToBottom()
    {
        // Returns at once when the list is not bound to a ChatMessageModel collection or is empty.
        // Otherwise it only awaits a 30 ms delay, so the caller resumes after the new items have
        // had time to render.
        if (IC_Messages.ItemsSource is not ObservableCollection<ChatMessageModel> messages || messages.Count == 0)
            return;

        // Esperar a que los mensajes se rendericen
        await Task.Delay(30); 
    }

    private async void BTN_RefreshFileState_Click(object sender, RoutedEventArgs e)
    {
        // The button's DataContext must be the file item. The peer is taken from the open private
        // chat, not from the item, so with no open chat nothing is cancelled.
        var button = sender as Button;
        if (button == null) return;

        // El DataContext es el ChatMessageFileItemModel
        if (button.DataContext is not ChatMessageFileItemModel fileItem)
            return;

        var passcode = _destinatarioPrivado;
        if (string.IsNullOrWhiteSpace(passcode))
            return;

        //=====================================================
        // CANCELAR TRANSFERENCIA EN CURSO (si existe)
        //=====================================================
        _cancelledFileTransfers.Add(fileItem.TransferId);

        // The id goes into _cancelledFileTransfers first, so any chunk that still arrives for it
        // is dropped by the chatFileChunk handler. After that, the pending send is cancelled and
        // any partially received buffer is disposed.
        if (_fileSendCancelTokens.TryGetValue(fileItem.TransferId, out var cancelToken))
        {
            cancelToken.Cancel();
            _fileSendCancelTokens.Remove(fileItem.TransferId);
        }

        if (_incomingFiles.TryGetValue(fileItem.TransferId, out var stream))
        {
            stream.Dispose();
            _incomingFiles.Remove(fileItem.TransferId);
        }

        //=====================================================
        // REMOVER DE PENDIENTES
        //=====================================================
        _pendingFileSends.Remove(passcode);

        // The pending-send entry is keyed by the peer's passcode, while the sender registration is
        // keyed by transfer id. Both are released so the file is no longer offered.
        P2PFileSenderHelper.RemoveFile(fileItem.TransferId);

        //=====================================================
        // MARCAR COMO CANCELADO
        //=====================================================
        fileItem.Estado = "Cancelado";
        // Byte counts are reset to zero and every flag is cleared, so the item shows as a
        // finished, cancelled outgoing entry with no cancel button.
        fileItem.IsIncoming = false;
        fileItem.IsAccepted = false;
        fileItem.CanCancel = false;
        fileItem.CurrentBytes = 0;
        fileItem.TotalBytes = 0;

        //=====================================================
        // AVISAR AL OTRO EXTREMO
        //=====================================================
        await LiveKitWebView.ExecuteScriptAsync($@"
        window.p2pSendFileCancel('{passcode}', '{fileItem.TransferId}');
    ");

        // Progress is hidden only after the peer has been told. The thread is then saved and, if
        // it is on screen, rebound.
        fileItem.ShowProgress = false;

        GuardarChatPrivadoEnDisco(passcode);
        ActualizarChatSiActivo(passcode);
    }

    //=====================================================
    // CHAT PRIVADO
    //=====================================================
    public void GuardarMensajeEnCache(string passcode, ChatMessageModel mensaje)
    {
        // The first message for a passcode creates its collection. Because the keys are
        // case-insensitive, "AB12" and "ab12" share one thread.
        if (!_privateChatCache.ContainsKey(passcode))
            _privateChatCache[passcode] = new ObservableCollection<ChatMessageModel>();

        _privateChatCache[passcode].Add(mensaje);
    }

    public void ActualizarChatSiActivo(string passcode)
    {
        // Does nothing unless private mode is on and this exact passcode is the open chat.
        if (!_modoPrivado || _destinatarioPrivado != passcode)
            return;

        // The rebind runs on the UI dispatcher queue. The indexer needs the passcode to be in
        // _privateChatCache already, so callers store a message for it first.
        DispatcherQueue.TryEnqueue(async () =>
        {
            IC_Messages.ItemsSource =
                _privateChatCache[passcode];

            // Si la conexión ya terminó y ahora hay solicitud pendiente → mostrar aceptar/rechazar
            if (P2PConnectionPendingCard.Visibility == Visibility.Visible
                && _p2pPendingRequest != null)
            {
                // If the "connecting" card is up and a request is waiting, the card is swapped for
                // the accept/reject prompt of that sender. Scrolling is skipped in that case.
                P2PConnectionPendingCard.Visibility = Visibility.Collapsed;
                ShowP2PPendingRequest(_p2pPendingRequest.Remitente);
                return;
            }

            // Waits 60 ms after rebinding, then adds the scroll helper's own 30 ms wait.
            await Task.Delay(60);

            await ScrollPrivadoToBottom();
        });
    }

    private async Task CargarUsuariosEnWebView()
    {
        try
        {
            //=====================================================
            // Recolectar contactos válidos
            // (usuarios con los que realmente hay mensajes).
            //=====================================================
            var contactosValidos = new List<RemoteUserProfile>();
            // This case-insensitive gamertag set is shared by both passes, so a contact already
            // listed from memory is not added again from disk.
            var vistos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var usuario in _gamertagCache.Values)
            {
                // Profiles with a blank gamertag are skipped. For repeats, the first occurrence in
                // the dictionary's enumeration order wins.
                if (string.IsNullOrWhiteSpace(usuario.Gamertag)) continue;

                if (vistos.Contains(usuario.Gamertag))
                    continue;

                vistos.Add(usuario.Gamertag);
                contactosValidos.Add(usuario);
            }

            //=====================================================
            // CARGAR USUARIOS OFFLINE DESDE CACHÉ PERSISTENTE
            //
            // Solo añadimos chats privados con los que realmente
            // haya historial guardado.
            //=====================================================
            var todosLosPasscodes = P2PCacheHelper.GetAllUserPasscodes();
            var profiles = P2PCacheHelper.GetAllUserProfiles();

            foreach (var passcode in todosLosPasscodes)
            {
                //=====================================================
                // Si no hay historial, no mostramos contacto.
                //=====================================================
                var mensajes = PrivateChatStorageHelper.Load(passcode);
                // A passcode with no saved messages produces no contact and loads nothing into
                // memory.
                if (mensajes == null || mensajes.Count == 0)
                    continue;

                //=====================================================
                // Cargar mensajes al cache privado en memoria.
                //=====================================================
                if (!_privateChatCache.ContainsKey(passcode))
                    _privateChatCache[passcode] = new ObservableCollection<ChatMessageModel>(mensajes);

                //=====================================================
                // Buscar el perfil asociado al passcode.
                //=====================================================
                var profileEntry = profiles.FirstOrDefault(p => p["passcode"]?.ToString() == passcode);
                // The history is already in memory at this point, even when no stored profile
                // matches the passcode; such a contact just isn't listed.
                if (profileEntry == null)
                    continue;

                var gamertag = profileEntry["gamertag"]?.ToString();

                // Si ya apareció en la lista web desde el origen, no duplicar
                if (string.IsNullOrWhiteSpace(gamertag) || vistos.Contains(gamertag))
                    continue;

                //=====================================================
                // Construir perfil offline visible en la lista.
                //=====================================================
                var profile = new RemoteUserProfile
                {
                    Passcode = passcode,
                    Gamertag = gamertag,
                    PlayerHead = profileEntry["uuidMc"]?.ToString(),
                    IsConnected = false,
                    IsOffline = true
                };

                // Contacts added from disk are marked offline and not connected, with PlayerHead
                // taken from the stored uuidMc field.
                vistos.Add(gamertag);
                contactosValidos.Add(profile);
            }

            //=====================================================
            // DIFERENCIAL — comparar antes de tocar el WebView.
            // Solo llamamos a CargarUsuarios si la lista realmente
            // cambió, evitando re-renderizado innecesario y
            // parpadeo de los iconos (símbolos vs. cabezas).
            //=====================================================
            var firmaNueva = string.Join("|",
                contactosValidos.OrderBy(c => c.Passcode).Select(c =>
                    (c.Passcode ?? "") + ":" +
                    (c.Gamertag ?? "") + ":" +
                    (c.IsConnected ? "1" : "0") + ":" +
                    (c.IsOffline ? "1" : "0")));

            // The signature is each contact as passcode:gamertag:connected:offline, sorted by
            // passcode and joined with "|". For example, two contacts give
            // "A1:Ana:0:1|B2:Zed:1:0". An unchanged signature leaves the page untouched, and the
            // field starts empty.
            if (firmaNueva == _ultimaFirmaContactos)
                return; // nada cambió, salimos sin tocar el DOM

            _ultimaFirmaContactos = firmaNueva;

            //=====================================================
            // Serializar módulo nativo y enviar al WebView.
            //=====================================================
            var json = System.Text.Json.JsonSerializer.Serialize(contactosValidos);

            // The serialized list is placed directly into the script as a JavaScript array literal
            // for window.cargarModulo.
            await LiveKitWebView.ExecuteScriptAsync($"window.cargarModulo({json});");
        }
        catch (Exception ex)
        {
            // Any failure while building or sending the list is only written to the console. The
            // stored signature may already have been updated by then.
            Console.WriteLine("ERROR cargando módulo internet: " + ex.Message);
        }
    }

    /// <summary>
    /// Consulta el estado en caché de p2pState, nombre y solicitud pendiente.
    /// </summary>
    private async Task<(string estado, string nombre, string remitente)> LeerP2PEstadoAsync()
    {
        const string js = @"
(function() {
    return JSON.stringify({
        estado:    window.p2pState    || 'conectado',
        nombre:    window.p2pName     || '',
        remitente: window.p2pPending  || ''
    });
})();
";
        // The page defaults p2pState to 'conectado' and the other two values to empty when its
        // globals are unset.
        var raw = await LiveKitWebView.ExecuteScriptAsync(js);
        // ExecuteScriptAsync devuelve el string con comillas dobles externas y
        // escapadas; hay que desescaparlas antes de parsear.
        raw = JsonSerializer.Deserialize<string>(raw) ?? "";

        try
        {
            // A missing property, a non-string value or unparsable text falls back to
            // ("conectado", "", ""), the same defaults the page script uses.
            using var doc = JsonDocument.Parse(raw);
            var estado    = doc.RootElement.GetProperty("estado").GetString()    ?? "conectado";
            var nombre    = doc.RootElement.GetProperty("nombre").GetString()    ?? "";
            var remitente = doc.RootElement.GetProperty("remitente").GetString() ?? "";
            return (estado, nombre, remitente);
        }
        catch
        {
            return ("conectado", "", "");
        }
    }

    //=====================================================
    // GESTION DE USUARIOS
    //=====================================================
    private sealed record CallerProfile(
        string Gamertag,
        string ColorHex,
        string Avatar,
        string? CloakId
    );

    /// <summary>
    /// Only its values are read here. Keys use the default case-sensitive comparer, so duplicates
    /// are removed later by gamertag.
    /// </summary>
    private readonly Dictionary<string, RemoteUserProfile> _gamertagCache = [];

    // Guarda cuál es el destinatario activo del chat privado.
    private string? _destinatarioPrivado = null;

    //Guarda los mensajes en su hilo de Chat Privado respectivo
    public readonly Dictionary<string, ObservableCollection<ChatMessageModel>> _privateChatCache
        = new(StringComparer.OrdinalIgnoreCase);

    // Diferencial usuarios
    private string _ultimaFirmaContactos = "";

    /// <summary>
    /// Handler del evento NavigationCompleted del WebView de VoIP.
    /// </summary>
    private void OnChatWebViewNavigationCompleted(
        WebView2 sender,
        CoreWebView2NavigationCompletedEventArgs e)
    {
        // This handler only sets the ready flag. It does not load settings, clear the cache or
        // push contacts.
        _chatWebViewReady = true;
    }
}
