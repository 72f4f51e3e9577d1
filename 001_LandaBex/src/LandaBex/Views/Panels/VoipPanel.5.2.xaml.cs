/*
 * Handles JSON messages posted from the WebView2 voice page. Each message's "type" picks a branch
 * that refreshes private chat caches, relays P2P signaling back into page script, or drives
 * peer-to-peer file transfers. Those transfers go through the shared maps _fileTransfers,
 * _pendingFileSends, _incomingFiles, _fileSendCancelTokens and the _cancelledFileTransfers set. A
 * transfer runs request, then accept, then channel open (which starts the send), then chunks
 * buffered in a MemoryStream, then end (which writes the file to disk); cancel clears each stage.
 * After the switch, values gathered by the branch are handed to the UI dispatcher to update
 * join/leave state and the user count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Windows.Storage;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using WinIU3_Dalletro_Launcher.Helpers;
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    private async void WebView_WebMessageReceived(WebView2 sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        // These locals carry branch results into the dispatcher callback at the end; a branch that
        // does not set one leaves level at 0, room null and externalUrl null.
        int level = 0;
        string? room = null;
        string? p2pFrom = null;
        string? from = null;
        string? externalUrl = null;
        string? privateFrom = null;
        string? privateText = null;

        // A message with no "type" property makes GetProperty throw KeyNotFoundException, so the
        // handler ends before the UI update.
        string raw = e.WebMessageAsJson;

        // The document is disposed when the method returns, which is why the participants array is
        // cloned before the queued lambda can read it.
        using var doc = JsonDocument.Parse(raw);
        JsonElement root = doc.RootElement;

        string? type = root.GetProperty("type").GetString();

        var myGamertag = Session.Usuario?.Gamertag;
        long privateFileReceived = 0;
        long sent = 0;
       
        // Messages carrying "to" are dropped unless it matches the signed-in gamertag exactly
        // (ordinal, so "Bob" and "bob" differ); messages without "to" are handled by everyone.
        if (root.TryGetProperty("to", out var toProp))
        {
            var to = toProp.GetString();

            if (!string.Equals(to, myGamertag, StringComparison.Ordinal))
            {
                return;
            }
        }
        // A default JsonElement has ValueKind Undefined; every branch except voip-participants
        // passes it unchanged to the UI update.
        JsonElement participants = default;
        switch (type)
        {
            case "voip-participants":
                // The whole avatar map is pushed to the page again each time a participant list
                // arrives, before the list itself is read.
                await EnviarAvataresAlWebView();

                if (root.TryGetProperty("participants", out JsonElement participantsElement) &&
                    participantsElement.ValueKind == JsonValueKind.Array)
                {
                    participants = participantsElement.Clone();
                }

                break;

            case "voip-volume":
                level = root.GetProperty("level").GetInt32();
                break;
                
            case "open-external":
                if (root.TryGetProperty("url", out var urlElement))
                    externalUrl = urlElement.GetString();
                break;
            case "voip-speaking":

                // Both properties are read without checks, so a message missing either one throws
                // here.
                var identity = root.GetProperty("identity").GetString();
                var speaking = root.GetProperty("speaking").GetBoolean();

                ActualizarIconoSpeaking(identity, speaking);

             
                break;
            case "private-message":
                privateFrom = root.GetProperty("from").GetString();
                privateText = root.GetProperty("text").GetString();
                break;
            case "p2p-incoming-request":

                var from1 = root.GetProperty("from").GetString();

                Debug.WriteLine($"📨 REQUEST P2P de {from1}");

                // Stored messages for a peer are loaded from disk only the first time; later
                // requests reuse the in-memory collection.
                if (!_privateChatCache.ContainsKey(from1))
                {
                    _privateChatCache[from1] =
                        new ObservableCollection<ChatMessageModel>(
                            PrivateChatStorageHelper.Load(from1));
                }

                await ScrollPrivadoToBottom();

                break;
            case "p2p-connected":

                var fromConn = root.GetProperty("from").GetString();

                Debug.WriteLine($"🔥 P2P CONECTADO con {fromConn}");

                MarcarConexionActiva(fromConn);

                break;

            case "p2p-offer":
            case "p2p-answer":
            case "p2p-ice":
                try
                {
                    // GetRawText gives the message's original JSON object text, which is spliced
                    // directly into the script call, so the page receives an object literal rather
                    // than a quoted string.
                    var raw1 = root.GetRawText();

                    // 🔑 GUARDAR CONTEXTO CLAVE
                    p2pFrom = root.GetProperty("from").GetString();

                    if (root.TryGetProperty("sdp", out var sdpElement))
                        from = sdpElement.GetString();

                    await LiveKitWebView.ExecuteScriptAsync($"window.p2pHandleSignal({raw1});");
                    Debug.WriteLine($"📡 Señal P2P enviada al JS: {type}");
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"❌ Error reenviando señal P2P: {ex.Message}");
                }

                break;

            case "file-p2p-request":

                var payload = root.GetProperty("data");
                var fromFile = payload.GetProperty("from").GetString();
                var fileName = payload.GetProperty("fileName").GetString();
                var size = payload.GetProperty("size").GetInt64();
                var transferId = payload.GetProperty("transferId").GetString();
                Debug.WriteLine($"📩 FILE REQUEST de {fromFile}: {fileName} ({size} bytes)");
                
                // A repeated request for a transferId already registered is ignored, so the chat
                // does not get a second file bubble.
                if (_fileTransfers.ContainsKey(transferId))
                    break;
                // The item starts incoming and not accepted; the chunk branch drops data for it
                // until IsAccepted becomes true.
                var model = new ChatMessageFileItemModel
                {
                    FileName = fileName,
                    TotalBytes = size,
                    CurrentBytes = 0,
                    IsIncoming = true,
                    IsAccepted = false,
                    TransferId = transferId
                };

                RegistrarTransferenciaArchivo(transferId, fromFile, model);
                var fileMsg = new ChatMessageModel
                {
                    AuthorGamertag = fromFile,
                    CreatedAt = DateTimeOffset.Now,
                    IsRead = false,

                    Items = new List<ChatMessageItemModel>
                    {
                        model
                    }
                };
                // Order: store in the cache, refresh the view if this peer's chat is open, then
                // persist the chat to disk.
                GuardarMensajeEnCache(fromFile, fileMsg);
                ActualizarChatSiActivo(fromFile);
                GuardarChatPrivadoEnDisco(fromFile);
                break;
            case "file-p2p-accept":

                var acceptData = root.GetProperty("data");

                var fromAccept = acceptData.GetProperty("from").GetString();
                var tId = acceptData.GetProperty("transferId").GetString();

                Debug.WriteLine($"🔥 FILE ACCEPT de {fromAccept} ({tId})");

                var file = P2PFileSenderHelper.GetFile(tId);

                if (file is null)
                {
                    Debug.WriteLine("❌ Archivo no encontrado");
                    break;
                }

                // The pending send is keyed by peer rather than by transfer, so a second accept
                // from the same peer before its channel opens replaces the first entry.
                _pendingFileSends[fromAccept] = (tId, file);

                // Mostrar en el cliente pero esperar a que se abra el canal antes de empezar a enviar datos
                ActualizarTransferenciaArchivo(tId, model =>
                {
                    model.Estado = "Esperando canal...";
                });

                break;
            case "file-p2p-cancel":
                var cancelData = root.GetProperty("data");
                var fromCancel = cancelData.GetProperty("from").GetString();
                var t = cancelData.GetProperty("transferId").GetString();

                Debug.WriteLine($"❌ CANCEL de {fromCancel} ({t})");

                // =========================
                // 🔒 BLOQUEO GLOBAL
                // =========================
                _cancelledFileTransfers.Add(t);

                // =========================
                // 🛑 CANCELAR SENDER (CTS)
                // =========================
                if (_fileSendCancelTokens.TryGetValue(t, out var cts))
                {
                    // Cancelling the token first stops a running sender before its entry is
                    // discarded.
                    cts.Cancel();
                    _fileSendCancelTokens.Remove(t);
                }

                // =========================
                // 🧠 LIMPIAR RECEIVER
                // =========================
                if (_incomingFiles.TryGetValue(t, out var stream))
                {
                    stream.Dispose();
                    _incomingFiles.Remove(t);
                }

                // =========================
                // 🧼 LIMPIAR PENDING
                // =========================
                _pendingFileSends.Remove(fromCancel);

                // =========================
                // 🧹 LIMPIAR ARCHIVO DISK
                // =========================
                P2PFileSenderHelper.RemoveFile(t);

                // =========================
                // 🎨 ACTUALIZAR UI
                // =========================
                if (_fileTransfers.TryGetValue(t, out var currentModel))
                {
                    currentModel.Estado = "Cancelado";
                    currentModel.IsIncoming = false;
                    currentModel.IsAccepted = false;
                    currentModel.CanCancel = false;
                    currentModel.CanOpenActions = false;
                    currentModel.ShowProgress = false;

                    currentModel.CurrentBytes = 0;
                    currentModel.TotalBytes = 0;
                }
                ActualizarChatSiActivo(fromCancel);
                
                break;
            case "file-p2p-start":

                // Unlike request, accept, cancel and channel open, the start, chunk and end
                // messages carry their fields at the top level rather than under "data".
                var startData = root.GetProperty("transferId").GetString();
                var fileNameStart = root.GetProperty("fileName").GetString();
                var sizeStart = root.GetProperty("size").GetInt64();

                Debug.WriteLine($"📦 START recibido: {fileNameStart} ({sizeStart})");

                // An existing buffer is kept, so a repeated start does not discard bytes already
                // received.
                if (!_incomingFiles.ContainsKey(startData))
                    _incomingFiles[startData] = new MemoryStream();

                ActualizarTransferenciaArchivo(startData, model =>
                {
                    model.TotalBytes = sizeStart;
                    model.Estado = "Recibiendo...";
                });

                break;
            case "file-p2p-openchannel":

                var openData = root.GetProperty("data");

                var fromChannelIdentity = openData.GetProperty("identity").GetString();
                var transferIdOpen = openData.GetProperty("transferId").GetString();

                Debug.WriteLine($"🎉 FILE CHANNEL OPEN con {fromChannelIdentity} ({transferIdOpen})");

                if (string.IsNullOrWhiteSpace(fromChannelIdentity) || string.IsNullOrWhiteSpace(transferIdOpen))
                    break;

                // Only the sending side has a pending entry for this peer; on the receiving side
                // the message just falls through to the UI update.
                if (_pendingFileSends.TryGetValue(fromChannelIdentity, out var pending))
                {
                    var (expectedId, fileToSend) = pending;

                    // On a mismatch the pending entry is kept, so a later open with the expected
                    // id can still start the send.
                    if (!string.Equals(expectedId, transferIdOpen, StringComparison.Ordinal))
                    {
                        Debug.WriteLine($"⚠ TransferId no coincide. Esperado: {expectedId}, recibido: {transferIdOpen}");
                        break;
                    }

                    // A transfer cancelled while it waited for the channel is cleaned up here
                    // instead of being sent.
                    if (_cancelledFileTransfers.Contains(transferIdOpen))
                    {
                        _pendingFileSends.Remove(fromChannelIdentity);
                        P2PFileSenderHelper.RemoveFile(transferIdOpen);
                        break;
                    }

                    if (_fileTransfers.TryGetValue(transferIdOpen, out var senderModel))
                    {
                        senderModel.Estado = "Enviando...";
                        senderModel.ShowProgress = true;
                    }

                    // The send is not awaited; the handler goes on at once and clears the pending
                    // entry while the send runs alongside later messages.
                    EnviarArchivoPendienteAsync(
                        fromChannelIdentity,
                        transferIdOpen,
                        fileToSend);

                    _pendingFileSends.Remove(fromChannelIdentity);
                }

                break;
            case "file-p2p-chunk":

                var chunkData = root.GetProperty("transferId").GetString();
                var chunkBase64 = root.GetProperty("data").GetString();

                // Chunks are dropped for cancelled or unknown transfers and for transfers the user
                // has not accepted.
                if (_cancelledFileTransfers.Contains(chunkData) ||
                    !_fileTransfers.TryGetValue(chunkData, out var chunkModel) ||
                    !chunkModel.IsAccepted)
                    break;

                var bytes = Convert.FromBase64String(chunkBase64);

                if (!_incomingFiles.TryGetValue(chunkData, out var chunkStream))
                {
                    chunkStream = new MemoryStream();
                    _incomingFiles[chunkData] = chunkStream;
                }

                // The buffer may not grow past the declared size: with TotalBytes 1000, 900 bytes
                // buffered and a 200-byte chunk, 1100 > 1000, so the chunk is discarded and
                // progress does not advance.
                if (chunkStream.Length + bytes.Length > chunkModel.TotalBytes)
                {
                    Debug.WriteLine($"⚠ Chunk excede el tamaño declarado ({chunkData})");
                    break;
                }

                chunkStream.Write(bytes, 0, bytes.Length);

                ActualizarTransferenciaArchivo(chunkData, model =>
                {
                    // Progress counts decoded bytes, not Base64 characters: a 4-character chunk
                    // adds 3 bytes.
                    model.CurrentBytes += bytes.Length;
                    model.Estado = "Recibiendo...";
                });

                break;
            case "file-p2p-end":

                var endData = root.GetProperty("transferId").GetString();

                // An end with no buffered data, or for a transfer not accepted, is ignored.
                if (!_incomingFiles.TryGetValue(endData, out var ms))
                    break;

                if (!_fileTransfers.TryGetValue(endData, out var fileModel) || !fileModel.IsAccepted)
                    break;

                var fileName1 = fileModel.FileName;

                string path = P2PFileSenderHelper.BuildReceivePath(fileName1);

                try
                {
                    // The buffer is disposed and removed only after a successful write; if the
                    // write fails, the stream stays in _incomingFiles and the item shows "Error".
                    File.WriteAllBytes(path, ms.ToArray());
                    ms.Dispose();
                    _incomingFiles.Remove(endData);

                    ActualizarTransferenciaArchivo(endData, model =>
                    {
                        model.IsIncoming = false;
                        model.Estado = "Recibido";
                    });
                    Debug.WriteLine($"📁 Archivo guardado en: {path}");
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"❌ Error guardando archivo: {ex.Message}");

                    ActualizarTransferenciaArchivo(endData, m =>
                    {
                        m.Estado = "Error";
                    });
                }

                break;
            // This branch sets absolute counts: received 500 of 1000 shows "Recibiendo..." with a
            // progress bar, and 1000 of 1000 shows "Recibido" with actions enabled. IsAccepted is
            // also set false, so the chunk branch will not accept data for this transferId.
            case "private-file-progress":

                var progressTransferId = root.GetProperty("transferId").GetString();
                privateFileReceived = root.GetProperty("received").GetInt64();
                var total = root.GetProperty("total").GetInt64();

                ActualizarTransferenciaArchivo(progressTransferId, model =>
                {
                    model.CurrentBytes = privateFileReceived;
                    model.TotalBytes = total;
                    model.Estado = privateFileReceived >= total ? "Recibido" : "Recibiendo...";
                    model.ShowProgress = privateFileReceived < total;
                    model.IsIncoming = false;
                    model.IsAccepted = false;
                    model.CanCancel = false;
                    model.CanOpenActions = privateFileReceived >= total;
                });

                break;

            case "private-file-send-progress":

                var name = root.GetProperty("name").GetString();
                sent = root.GetProperty("sent").GetInt64();
                var totalBytes = root.GetProperty("total").GetInt64();

                // For example, 250 sent of 1000 gives 25.0; a zero total yields 0 instead of a
                // floating-point Infinity or NaN.
                var percent = totalBytes > 0
                    ? (double)sent / totalBytes * 100
                    : 0;

                Debug.WriteLine($"📤 {name}: {percent:0.0}%");

                // Only the chat of the current private recipient is searched, and the last
                // outgoing file item with that exact name is updated, so if several sends share a
                // name only the newest one moves.
                if (_privateChatCache.TryGetValue(_destinatarioPrivado, out var chatCache))
                {
                    var lastFile = chatCache
                        .SelectMany(m => m.Items)
                        .OfType<ChatMessageFileItemModel>()
                        .LastOrDefault(f => !f.IsIncoming && string.Equals(f.FileName, name, StringComparison.Ordinal));

                    if (lastFile != null)
                    {
                        lastFile.CurrentBytes = sent;

                        ActualizarChatSiActivo(_destinatarioPrivado);
                    }
                }

                break;

            case "voip-connected":
                await EnviarAvataresAlWebView();

                // Only this branch sets room; every other message passes an empty string to
                // ActualizarEstadoUnirSalir.
                room = root.GetProperty("room").GetString();

                break;
        }

        // Every message that passes the "to" check reaches this point, whichever branch ran. The
        // update is queued onto the UI thread with the values that branch collected.
        DispatcherQueue.TryEnqueue(() =>
         {
             ActualizarEstadoUnirSalir(
                 level,
                 room ?? "",
                 participants,
                 type,
                 externalUrl);

             ActualizarContadorUsuarios(participants);
         });
    }


    /// <summary>
    /// RecorrerNodo fills a string-to-string dictionary from each root node of TV_Canales. The
    /// dictionary is serialized as a JSON object and passed as a literal to window.lkApplyAvatars;
    /// if no pairs are found, "{}" is sent.
    /// </summary>
    private async Task EnviarAvataresAlWebView()
    {
        var clientes = new Dictionary<string, string>();

        foreach (var nodo in TV_Canales.RootNodes)
        {
            RecorrerNodo(nodo, clientes);
        }

        string avatarJson = System.Text.Json.JsonSerializer.Serialize(clientes);

        await LiveKitWebView.ExecuteScriptAsync($"window.lkApplyAvatars({avatarJson});");
    }
    /// <summary>
    /// Returns null while CoreWebView2 is not initialized; otherwise returns the script's result as
    /// JSON text.
    /// </summary>
    private async Task<string?> SafeExecute(string script)
    {
        if (LiveKitWebView?.CoreWebView2 == null)
            return null;

        return await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
    }

    /// <summary>
    /// Same guard as SafeExecute, but the script result is discarded.
    /// </summary>
    private async Task SafeExecuteVoid(string script)
    {
        if (LiveKitWebView?.CoreWebView2 == null)
            return;

        await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
    }
    /// <summary>
    /// A blank id or "default" returns "default". Any other id is matched case-insensitively
    /// against audio render devices; if enumeration fails or nothing matches, the id itself is
    /// returned.
    /// </summary>
    private async Task<string> GetAudioOutputDeviceNameAsync(string deviceId)
    {
        if (string.IsNullOrWhiteSpace(deviceId) || deviceId == "default")
            return "default";

        try
        {
            var devices = await DeviceInformation.FindAllAsync(DeviceClass.AudioRender);

            foreach (var dev in devices)
            {
                if (dev.Id.Equals(deviceId, StringComparison.OrdinalIgnoreCase))
                    return dev.Name;
            }
        }
        catch { }

        return deviceId;
    }

}
