/*
 * Sends chat messages, builds community icons and cancels file transfers for the panel. Private
 * messages go through scripts run in the embedded web view, which check the peer connection,
 * request one if needed, and send. Each message is also stored in a per-recipient history in
 * _privateChatCache, written to disk and bound to IC_Messages. Cancelling clears the shared
 * transfer maps keyed by TransferId, tells the script side, then saves the chat.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.UI.Controls;
using HtmlAgilityPack;
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using Windows.ApplicationModel.DataTransfer;
using WinIU3_Dalletro_Launcher.Services;
using WinRT.Interop;
using WinUIEx;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
private async void BtnSend_Click(object sender, RoutedEventArgs e)
    {
        // Blank or whitespace-only text sends nothing and leaves the box as it is.
        if (string.IsNullOrWhiteSpace(TB_Message.Text))
            return;

        string mensaje = TB_Message.Text.Trim();

        // ======================================
        // 🟣 MODO P2P PRIVADO
        // ======================================

        if (_modoPrivado)
        {
            // In private mode with no recipient chosen, nothing is sent and the text stays in the
            // box.
            if (string.IsNullOrEmpty(_destinatarioPrivado))
                return;

            // ExecuteScriptAsync returns the script's result as JSON text, so this is "true" or
            // "false". Serializing the recipient as a JSON string keeps its quotes escaped inside
            // the script.
            string p2pReady =
                await LiveKitWebView.ExecuteScriptAsync($@"
(function() {{
    const conn = window.p2pConnections[{JsonSerializer.Serialize(_destinatarioPrivado)}];

    if (!conn || !conn.pc || !conn.channel)
        return false;

    return conn.channel.readyState === 'open'
        && conn.pc.connectionState === 'connected';
}})();
");

            // When the channel is not open, a connection is requested. The message is still sent
            // right after, without waiting for that connection.
            if (!p2pReady.Contains("true"))
            {
                await LiveKitWebView.ExecuteScriptAsync($@"
window.p2pRequest({JsonSerializer.Serialize(_destinatarioPrivado)});
");
            }

            // 🔥 ENVÍO OPTIMISTA
            await LiveKitWebView.ExecuteScriptAsync(
                $@"
window.p2pSendMessage({JsonSerializer.Serialize(_destinatarioPrivado)}, {JsonSerializer.Serialize(mensaje)});
");

            // The sender's own message is marked read and added to local history, whether or not
            // it was delivered.
            var nuevoMensaje = new ChatMessageModel
            {
                AuthorGamertag = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag,
                Content = mensaje,
                CreatedAt = DateTimeOffset.Now,
                IsRead = true
            };

            // The first message to a recipient creates that recipient's history list.
            if (!_privateChatCache.ContainsKey(_destinatarioPrivado))
                _privateChatCache[_destinatarioPrivado] =
                    new ObservableCollection<ChatMessageModel>();

            _privateChatCache[_destinatarioPrivado]
                .Add(nuevoMensaje);

            // The whole history is saved each time, from a ToList copy of the bound collection.
            PrivateChatStorageHelper.Save(
                _destinatarioPrivado,
                _privateChatCache[_destinatarioPrivado].ToList()
            );

            // Rebinding makes the message list show this recipient's history.
            IC_Messages.ItemsSource =
                _privateChatCache[_destinatarioPrivado];

            await ScrollPrivadoToBottom();

            TB_Message.Text = "";
            return;
        }

        // Outside private mode, sending is handed to SendMessageAsync.
        await SendMessageAsync();
    }
    
private static async Task<ImageSource?> BuildCommunityIconSourceAsync(
    VoipCommunityListDto community)
{
    try
    {
        // Embedded base64 data takes priority. If decoding fails, the empty catch lets the code
        // fall back to ImageUrl.
        if (!string.IsNullOrWhiteSpace(community.IconBase64))
        {
            var iconBytes = Convert.FromBase64String(
                community.IconBase64);

            using var memory = new MemoryStream(iconBytes);

            var image = new BitmapImage();

            await image.SetSourceAsync(
                memory.AsRandomAccessStream());

            return image;
        }
    }
    catch
    {
    }

    // Only an absolute URI is used. A null or relative ImageUrl returns null.
    if (Uri.TryCreate(
            community.ImageUrl,
            UriKind.Absolute,
            out var uri))
    {
        return new BitmapImage(uri);
    }

    return null;
}
    
private async void CancelarArchivo_Click(
    object sender,
    RoutedEventArgs e)
{
    if (sender is not Button btn)
        return;

    if (btn.DataContext is not ChatMessageFileItemModel archivo)
        return;

    // The peer comes from the open private chat. With none selected, the click returns early and
    // no transfer state is cleared.
    var gamertag = _destinatarioPrivado;

    if (string.IsNullOrWhiteSpace(gamertag))
        return;

    // 🔥 evitar reintento
    _cancelledFileTransfers.Add(archivo.TransferId);

    // 🔥 cancelar token si está enviando
    if (_fileSendCancelTokens.TryGetValue(
            archivo.TransferId,
            out var cts))
    {
        // The token is cancelled before it is removed, so a send that holds it sees the
        // cancellation.
        cts.Cancel();

        _fileSendCancelTokens.Remove(
            archivo.TransferId);
    }

    // 🔥 cerrar stream receptor si existe
    if (_incomingFiles.TryGetValue(
            archivo.TransferId,
            out var stream))
    {
        // The receiving stream is disposed and its entry removed, so the map holds no disposed
        // streams.
        stream.Dispose();

        _incomingFiles.Remove(
            archivo.TransferId);
    }

    // 🔥 eliminar pendiente
    _pendingFileSends.Remove(
        gamertag);

    // 🔥 eliminar buffer sender
    P2PFileSenderHelper.RemoveFile(
        archivo.TransferId);

    // 🔥 UI
    archivo.Estado = "Cancelado";
    // Clearing these flags and zeroing both byte counts resets the item's progress display.
    archivo.IsIncoming = false;
    archivo.IsAccepted = false;
    archivo.CanCancel = false;
    archivo.CurrentBytes = 0;
    archivo.TotalBytes = 0;

    // 🔥 avisar a JS
    await LiveKitWebView.ExecuteScriptAsync($@"
        window.p2pSendFileCancel({JsonSerializer.Serialize(gamertag)}, {JsonSerializer.Serialize(Convert.ToString(archivo.TransferId))});
    ");

    archivo.ShowProgress = false;
    // 🔥 persistencia
    GuardarChatPrivadoEnDisco(gamertag);

    ActualizarChatSiActivo(gamertag);
}
}
