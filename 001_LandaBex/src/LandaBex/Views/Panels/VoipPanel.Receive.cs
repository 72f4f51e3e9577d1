/*
 * Turns JSON messages posted by the WebView into panel state, choosing a branch by the "type"
 * field. Private text messages are stored per passcode, shown when open and saved. File-transfer
 * events drive ChatMessageFileItemModel items looked up by transfer id in _transferToFileItem.
 * Incoming chunks collect in per-transfer MemoryStreams in _incomingFiles. Outgoing sends hold
 * cancellation sources in _fileSendCancelTokens, and ids in _cancelledFileTransfers make late
 * chunks be ignored. A finished incoming transfer ends in GuardarArchivoRecibidoAsync, which
 * copies the file into a Downloads folder under the working directory or, for server-stored items,
 * downloads and decrypts it. Call events go to VoipCallManager.Instance, and errors become warning
 * toasts.
 */
using LandaBex.Helpers.Files;
using LandaBex.Helpers.Images;
using LandaBex.Helpers.ImGui;
using LandaBex.Helpers.Json;
using LandaBex.Helpers.Minecraft;
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Profile;
using LandaBex.Helpers.System;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Profile;
using LandaBex.Models.Voip;
using LandaBex.Services.Notificaciones;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel
{

    private async Task GuardarArchivoRecibidoAsync(ChatMessageFileItemModel fileItem)
    {
        // Without a transfer id there is nothing to look up, so the item is left as it is.
        if (string.IsNullOrWhiteSpace(fileItem.TransferId))
            return;

        //=====================================================
        // LIMPIAR CACHÉ (CRÍTICO PARA REINTENTOS)
        //=====================================================
        P2PFileReceiverHelper.ClearCache(fileItem.TransferId);

        //=====================================================
        // VERIFICAR SI ES UN ARCHIVO WUPLOAD
        //=====================================================
        if (fileItem.IsWupload && !string.IsNullOrWhiteSpace(fileItem.WuploadFileId))
        {
            // Items flagged IsWupload with a file id take the download branch instead, and the
            // local receiver cache is not read.
            await ProcesarDescargaWuploadAsync(fileItem);
            return;
        }

        //=====================================================
        // OBTENER ARCHIVO LOCAL (FLUJO P2P NORMAL)
        //=====================================================
        var localFile = await P2PFileReceiverHelper.GetFileAsync(fileItem.TransferId);

        // Each failure path sets a status, hides progress, then saves and refreshes the chat that
        // is open now, not the item's origin.
        if (localFile == null)
        {
            fileItem.Estado = "No se pudo obtener archivo";
            fileItem.ShowProgress = false;
            GuardarChatPrivadoEnDisco(_destinatarioPrivado);
            ActualizarChatSiActivo(_destinatarioPrivado);
            return;
        }

        //=====================================================
        // PREPARAR TARGET PATH
        //=====================================================
        string finalFolder = Path.Combine(
            Directory.GetCurrentDirectory(),
            "Downloads");

        // CreateDirectory does nothing if the folder exists. The folder depends on the process's
        // current working directory.
        Directory.CreateDirectory(finalFolder);

        // GetFileName keeps only the last segment, so "maps/world.zip" becomes "world.zip", and a
        // null name becomes an empty string.
        string nombreArchivo = Path.GetFileName(fileItem.FileName ?? string.Empty);

        // "." and ".." would name the Downloads folder itself or its parent, so they are rejected
        // like an empty name.
        if (string.IsNullOrWhiteSpace(nombreArchivo) || nombreArchivo == "." || nombreArchivo == "..")
        {
            fileItem.Estado = "Nombre de archivo inválido";
            fileItem.ShowProgress = false;
            GuardarChatPrivadoEnDisco(_destinatarioPrivado);
            ActualizarChatSiActivo(_destinatarioPrivado);
            return;
        }

        string targetPath = Path.Combine(
            finalFolder,
            nombreArchivo);

        // A second guard resolves the full path and requires its parent directory to equal the
        // Downloads folder, compared case-insensitively with trailing separators trimmed. Any name
        // that still resolves elsewhere gets the same "invalid name" status.
        if (!string.Equals(
                Path.GetDirectoryName(Path.GetFullPath(targetPath)),
                Path.GetFullPath(finalFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                StringComparison.OrdinalIgnoreCase))
        {
            fileItem.Estado = "Nombre de archivo inválido";
            fileItem.ShowProgress = false;
            GuardarChatPrivadoEnDisco(_destinatarioPrivado);
            ActualizarChatSiActivo(_destinatarioPrivado);
            return;
        }

        //=====================================================
        // EVITAR ARCHIVOS BLOQUEADOS
        //=====================================================
        int attempt = 0;

        // Existing files are not overwritten. A counter goes before the extension until a free
        // name is found: "world.zip" becomes "world.1.zip", then "world.2.zip".
        while (File.Exists(targetPath))
        {
            attempt++;

            string nameWithoutExt = Path.GetFileNameWithoutExtension(nombreArchivo);
            string ext = Path.GetExtension(nombreArchivo);

            // The number is always built from the original name, so attempts never stack (no
            // "world.1.2.zip").
            string newName = $"{nameWithoutExt}.{attempt}{ext}";

            targetPath = Path.Combine(finalFolder, newName);
        }

        //=====================================================
        // COPIAR ARCHIVO
        //=====================================================
        await localFile.CopyAsync(
            await StorageFolder.GetFolderFromPathAsync(
                Path.GetDirectoryName(targetPath)!),
            Path.GetFileName(targetPath),
            NameCollisionOption.GenerateUniqueName);

        //=====================================================
        // FINALIZAR
        //=====================================================
        fileItem.SavedPath = targetPath;

        // Status and SavedPath are set only after the copy completes. An exception from the copy
        // leaves the item unchanged and reaches the caller.
        fileItem.Estado = "Guardado";

        DrawToast(
            "LandaBex",
            $"{fileItem.FileName} guardado.",
            "Notification_Systemonline");

        //=====================================================
        // REFRESCAR UI
        //=====================================================
        string chatRemitente = string.IsNullOrWhiteSpace(fileItem.Origin) ? _destinatarioPrivado : fileItem.Origin;

        // The thread of the item's origin is saved when Origin is set. Without it, the open chat
        // is used instead.
        GuardarChatPrivadoEnDisco(chatRemitente);

        ActualizarChatSiActivo(chatRemitente);

        //=====================================================
        // AVISAR AL EMISOR
        //=====================================================
        string remitente = fileItem.Origin;

        // The sender is told of the completion only when the origin is known and the WebView has
        // loaded. Both values go in as JSON string literals.
        if (!string.IsNullOrWhiteSpace(remitente) && _chatWebViewReady)
        {
            await LiveKitWebView.ExecuteScriptAsync($@"
            window.p2pSendFileCompleted(
                {JsonSerializer.Serialize(remitente)},
                {JsonSerializer.Serialize(fileItem.TransferId)});
        ");
        }
    }

    /// <summary>
    /// Downloads a server-stored file. The sender's gamertag in Origin leads to a cached passcode
    /// and key, an auth token and a file-info request, then a download with decryption into
    /// Downloads.
    /// </summary>
    private async Task ProcesarDescargaWuploadAsync(ChatMessageFileItemModel fileItem)
    {
        // Any exception in the steps below becomes an "Error:" status and a warning toast, and is
        // saved for the open chat.
        try
        {
            //=====================================================
            // BUSCAR CONTACTO EN CACHÉ
            //=====================================================
            var passcode = P2PFileWuploadHelper.BuscarPasscodePorGamertag(fileItem.Origin);
            // If no cached contact matches the sender's gamertag, the method stops before any
            // network call.
            if (string.IsNullOrEmpty(passcode))
            {
                fileItem.Estado = "Contacto no encontrado en caché";
                GuardarChatPrivadoEnDisco(_destinatarioPrivado);
                ActualizarChatSiActivo(_destinatarioPrivado);
                return;
            }

            var cryptoPasscode = passcode;
            var cache = P2PFileWuploadHelper.ObtenerCacheUsuario(passcode);
            var crypto = cache?.CryptoKey;

            // The per-contact key comes from that contact's cache entry. If there is no entry or
            // no key, the download is stopped.
            if (string.IsNullOrEmpty(crypto))
            {
                fileItem.Estado = "Error: No se pudo obtener la clave de encriptación";
                GuardarChatPrivadoEnDisco(_destinatarioPrivado);
                ActualizarChatSiActivo(_destinatarioPrivado);
                return;
            }

            //=====================================================
            // OBTENER TOKEN VÁLIDO
            //=====================================================
            string token = await HttpHelper.ObtenerTokenLauncherAsync();
            if (string.IsNullOrEmpty(token))
            {
                fileItem.Estado = "Error: No se pudo obtener token de autenticación";
                GuardarChatPrivadoEnDisco(_destinatarioPrivado);
                ActualizarChatSiActivo(_destinatarioPrivado);
                return;
            }

            //=====================================================
            // OBTENER INFORMACIÓN DEL ARCHIVO
            //=====================================================
            string urlInfo = $"https://launcher.dalletro.example/api/launcher/p2p/file/{fileItem.WuploadFileId}?passcode={passcode}";

            // A new HttpClient is created for this call and disposed when the method ends. The
            // query carries the file id and the contact's passcode.
            using var httpClient = new System.Net.Http.HttpClient();
            var response = await httpClient.GetAsync(urlInfo);
            
            // A non-success response puts its status code into the item's status text.
            if ( !response.IsSuccessStatusCode )
            {
                fileItem.Estado = $"Error al obtener info: {response.StatusCode}";
                GuardarChatPrivadoEnDisco(_destinatarioPrivado);
                ActualizarChatSiActivo(_destinatarioPrivado);
                return;
            }

            // The response body is read as a list into a single info object. A null result is
            // reported as file not found.
            var infoArchivo = await P2PFileWuploadHelper.LeerJsonListaAsync<P2PFileWuploadHelper.P2PFileInfo>(response.Content);

            if ( infoArchivo == null )
            {
                fileItem.Estado = "Error al obtener info: archivo no encontrado";
                GuardarChatPrivadoEnDisco(_destinatarioPrivado);
                ActualizarChatSiActivo(_destinatarioPrivado);
                return;
            }

            //=====================================================
            // INICIAR DESCARGA
            //=====================================================
            fileItem.Estado = "Descargando...";
            fileItem.CurrentBytes = 0;
            // Progress first uses the encrypted size from the info response. The progress callback
            // then replaces it with the totals reported by the download.
            fileItem.TotalBytes = infoArchivo.EncryptedSize;
            GuardarChatPrivadoEnDisco(_destinatarioPrivado);
            ActualizarChatSiActivo(_destinatarioPrivado);

            //=====================================================
            // PROGRESS DESCARGA
            //=====================================================
            var progresoDescarga = new Progress<(long descargado, long total, double velocidad)>(p =>
            {
                // Progress<T> reports can arrive on any thread, so the bound item is updated
                // through the dispatcher queue. For example, 512 of 2048 bytes shows
                // "Descargando... 25.0%".
                DispatcherQueue.TryEnqueue(() =>
                {
                    fileItem.CurrentBytes = p.descargado;
                    fileItem.TotalBytes = p.total;
                    
                    double porcentaje = (double)p.descargado / p.total * 100;
                    fileItem.Estado = $"Descargando... {porcentaje:0.0}%";
                    
                    // The WebView progress update is started without being awaited, so a slow page
                    // does not hold up the UI update.
                    _ = ActualizarProgresoFileWebViewAsync(fileItem, true, false);
                    ActualizarChatSiActivo(_destinatarioPrivado);
                });
            });

            //=====================================================
            // DESCARGAR ARCHIVO DESDE WUPLOAD
            //=====================================================
            var (tamano, rutaLocal) = await P2PFileWuploadHelper.DescargarYDesencriptarAsync(
                fileItem.WuploadFileId,
                token,
                cryptoPasscode,
                crypto,
                Path.Combine(Directory.GetCurrentDirectory(), "Downloads"),
                progresoDescarga
            );

            //=====================================================
            // FINALIZAR
            //=====================================================
            fileItem.SavedPath = rutaLocal;
            // After the helper returns, the saved path and final byte count come from its result
            // rather than from the last progress report.
            fileItem.Estado = "Guardado";
            fileItem.CurrentBytes = tamano;

            DrawToast(
                "LandaBex",
                $"{fileItem.FileName} guardado (enviado vía Wupload).",
                "Notification_Systemonline");

            // The success path also saves and refreshes the open chat, not the chat of the item's
            // origin.
            GuardarChatPrivadoEnDisco(_destinatarioPrivado);
            ActualizarChatSiActivo(_destinatarioPrivado);
        }
        catch (Exception ex)
        {
            fileItem.Estado = $"Error: {ex.Message}";
            DrawToast(
                "Error",
                $"Error descargando {fileItem.FileName}: {ex.Message}",
                "Notification_Warning");
            GuardarChatPrivadoEnDisco(_destinatarioPrivado);
            ActualizarChatSiActivo(_destinatarioPrivado);
        }
    }

    // ============================================
    // HANDLERS
    // ============================================

    private async void Chat_WebView_WebMessageReceived(
        object sender,
        CoreWebView2WebMessageReceivedEventArgs e)
    {
        // Messages that are not valid JSON throw here and end up in the warning toast in the catch
        // block.
        try
        {
            using var doc = JsonDocument.Parse(e.WebMessageAsJson);

            // A message without a "type" property is ignored silently.
            if (!doc.RootElement.TryGetProperty("type", out var typeElement))
                return;

            string? type = typeElement.GetString();
            //========================================================
            // BUSINTERNO
            //========================================================
            //=====================================================
            // CONTACTO BUSCADO POR AUTOCOMPLETE
            //
            // WebView reutiliza la lógica del pedido P2P para
            // crear una nueva conversación privada y abrirla.
            //=====================================================
            if (type == "internalContactSelected")
            {
                // A blank or missing gamertag is ignored. Otherwise the trimmed name goes to
                // window.p2pRequest with the 'isRequest' flag, the same path used to open a
                // private chat.
                if (!doc.RootElement.TryGetProperty("gamertag", out var gamertagElement) ||
                    string.IsNullOrWhiteSpace(gamertagElement.GetString()))
                {
                    return;
                }

                string gamertag = gamertagElement.GetString()!.Trim();

                //=====================================================
                // Reusar lógica de private request:
                // abre/crea el chat privado si todavía no existe.
                //=====================================================
                await LiveKitWebView.ExecuteScriptAsync($@"
                window.p2pRequest({JsonSerializer.Serialize(gamertag)}, 'isRequest');
            ");

                return;
            }

            //========================================================
            // CANALES DE COMUNICACIÓN P2P
            //========================================================
            if (type == "p2pMessage")
            {
                // Both passcode and message must be present. The message is stored under the
                // sender's passcode as its author and marked unread.
                if (!doc.RootElement.TryGetProperty("passcode", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("message", out var textElement))
                    return;

                string passcode = fromElement.GetString() ?? string.Empty;
                string message = textElement.GetString() ?? string.Empty;

                // Guardar mensaje recibido en cache privado
                // NO normalizar a mayúsculas
                if (!_privateChatCache.ContainsKey(passcode))
                    _privateChatCache[passcode] = new ObservableCollection<ChatMessageModel>();

                var incomingMessage = new ChatMessageModel
                {
                    AuthorGamertag = passcode,
                    Content = message,
                    CreatedAt = DateTimeOffset.Now,
                    IsRead = false
                };

                // The message is shown only if its thread is open, but the whole thread is saved
                // to disk for every message received.
                GuardarMensajeEnCache(passcode, incomingMessage);

                //Si estamos viendo este chat privado, refrescar UI.
                ActualizarChatSiActivo(passcode);

                //SIEMPRE guardar en disco
                PrivateChatStorageHelper.Save(
                    passcode,
                    _privateChatCache[passcode].ToList()
                );
            }
            else if (type == "chatFileRequest")
            {
                // All four fields are needed. GetInt64 throws when size is not an integer, and the
                // catch turns that into a warning toast.
                if (!doc.RootElement.TryGetProperty("from", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("transferId", out var transferIdElement) ||
                    !doc.RootElement.TryGetProperty("filename", out var filenameElement) ||
                    !doc.RootElement.TryGetProperty("size", out var sizeElement))
                    return;

                string remitente = fromElement.GetString() ?? "Desconocido";
                string transferId = transferIdElement.GetString() ?? string.Empty;
                string filename = filenameElement.GetString() ?? string.Empty;
                long size = sizeElement.GetInt64();

                // An incoming offer becomes one unaccepted file item with status "No guardado" and
                // hidden progress. Nothing is downloaded until it is accepted.
                var chatMessage = new ChatMessageModel
                {
                    AuthorGamertag = remitente,
                    CreatedAt = DateTimeOffset.Now,
                    IsRead = false,
                    Items = new List<ChatMessageItemModel>
                    {
                        new ChatMessageFileItemModel
                        {
                            FileName = filename,
                            TotalBytes = size,
                            CurrentBytes = 0,
                            Estado = "No guardado",
                            ShowProgress = false,
                            TransferId = transferId,
                            IsIncoming = true,
                            IsAccepted = false
                        }
                    }
                };

                GuardarMensajeEnCache(remitente, chatMessage);
                ActualizarChatSiActivo(remitente);
                GuardarChatPrivadoEnDisco(remitente);
                return;
            }
            else if (type == "chatFileAccept")
            {
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;

                // An accept applies only to an outgoing item known by this transfer id. Unknown
                // ids and incoming items are ignored.
                if (!_transferToFileItem.TryGetValue(transferId, out var fileItem)
                    || fileItem.IsIncoming)
                    return;

                // A repeated accept cancels and disposes the earlier source before replacing it,
                // so only one live source exists per transfer.
                if (_fileSendCancelTokens.TryGetValue(transferId, out var existingCancelToken))
                {
                    existingCancelToken.Cancel();
                    existingCancelToken.Dispose();
                    _fileSendCancelTokens.Remove(transferId);
                }

                //=====================================================
                // Nuevo token/modo de cancelación
                //=====================================================
                var cancelToken = new CancellationTokenSource();

                _fileSendCancelTokens[transferId] = cancelToken;
                // The send for this transfer is given the "keepOutbox" cancel mode, and the item
                // is reset to zero bytes with progress and cancel shown.
                _p2pSendCancelModes[transferId] = "keepOutbox";

                fileItem.IsAccepted = true;
                fileItem.Estado = "Autorizado. Enviando...";
                fileItem.ShowProgress = true;
                fileItem.CanCancel = true;
                fileItem.CurrentBytes = 0;

                ActualizarChatSiActivo(_destinatarioPrivado);
            }
            else if (type == "chatFileComplete")
            {
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;

                // Completion is handled only for outgoing items. Its source is disposed without
                // being cancelled, its cancel mode is dropped and the sender helper releases the
                // file.
                if (!_transferToFileItem.TryGetValue(transferId, out var fileItem)
                    || fileItem.IsIncoming)
                    return;

                if (_fileSendCancelTokens.TryGetValue(transferId, out var cancelToken))
                {
                    cancelToken.Dispose();
                    _fileSendCancelTokens.Remove(transferId);
                }

                _p2pSendCancelModes.Remove(transferId);

                P2PFileSenderHelper.RemoveFile(transferId);
            }
            else if (type == "chatFileReject")
            {
                if (!doc.RootElement.TryGetProperty("from", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string remitente = fromElement.GetString() ?? "Desconocido";
                string transferId = transferIdElement.GetString() ?? string.Empty;

                // The toast is not awaited. The transfer's mapping is then removed, so later
                // events for this id are ignored.
                _ = DrawToastAsync("LandaBex", 
                    $"{remitente} rechazó el archivo.",
                    "Notification_Warning");

                RemoverTransferenciaArchivo(transferId);
            }
            else if (type == "chatFileCancel")
            {
                // When the peer cancels, the id is removed from the cancelled set so a retry with
                // the same id can receive chunks again. The partial buffer, receiver cache,
                // pending-inbound entry and mapping are all cleared.
                if (!doc.RootElement.TryGetProperty("from", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string remitente = fromElement.GetString() ?? "Desconocido";
                string transferId = transferIdElement.GetString() ?? string.Empty;

                _ = DrawToastAsync("LandaBex",
                    $"{remitente} canceló la transferencia de archivo.",
                    "Notification_Warning");

                // LIMPIAR CANCELACIÓN .
                _cancelledFileTransfers.Remove(transferId);

                // LIMPIAR ARCHIVO INCOMPLETO
                if (_incomingFiles.TryGetValue(transferId, out var stream))
                {
                    stream.Dispose();
                    _incomingFiles.Remove(transferId);
                }

                // LIMPIAR LAST-MILE CACHE
                P2PFileReceiverHelper.ClearCache(transferId);

                if (_pendingInboundFiles.TryGetValue(remitente, out var pendingList))
                    pendingList.Remove(transferId);

                RemoverTransferenciaArchivo(transferId);
            }
            else if (type == "chatFileCancelSendStart")
            {
                // Only outgoing items react. The status tells whether the transfer had been
                // accepted ("Cancelando envío...") or was still an offer ("Cancelando...").
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;

                if (_transferToFileItem.TryGetValue(transferId, out var item) &&
                    !item.IsIncoming)
                {
                    item.Estado = item.IsAccepted
                        ? "Cancelando envío..."
                        : "Cancelando...";

                    item.IsAccepted = false;
                    item.CanCancel = false;
                    item.ShowProgress = false;

                    ActualizarChatSiActivo(_destinatarioPrivado);
                    
                    // The pending send is removed under the passcode of the open chat, not of the
                    // transfer.
                    _pendingFileSends.Remove(_destinatarioPrivado);
                }
            }
            // CANCELAR COMPLETA TOTALMENTE.
            else if (type == "chatFileCancelSendConfirmed")
            {
                // The sender file and send cancellation are cleared only when a transferId is
                // present. The mapping and pending-send removal below run either way.
                if (doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                {
                    string transferId = transferIdElement.GetString() ?? string.Empty;

                    P2PFileSenderHelper.RemoveFile(transferId);
                    RemoveSendCancellation(transferId);
                    
                    // LIMPIAR CACHÉ
                    P2PFileReceiverHelper.ClearCache(transferId);
                }

                RemoverTransferenciaArchivo(transferIdElement.GetString() ?? string.Empty);
                
                _pendingFileSends.Remove(_destinatarioPrivado);
            }
            else if (type == "chatTransferStart")
            {
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;

                // A start event resets an incoming item to zero bytes and marks it accepted.
                // Outgoing items are left unchanged.
                if (_transferToFileItem.TryGetValue(transferId, out var item) && item.IsIncoming)
                {
                    item.Estado = "Descargando...";
                    item.CurrentBytes = 0;
                    item.IsAccepted = true;

                    ActualizarChatSiActivo(_destinatarioPrivado);
                    _ = ActualizarProgresoFileWebViewAsync(item, item.IsIncoming, false);
                }
            }
            else if (type == "chatFileCancelSend")
            {
                // When the sender cancels, the partial buffer is discarded and the id leaves the
                // cancelled and pending lists. The item mapping is kept, so the message stays in
                // the chat for a retry.
                if (!doc.RootElement.TryGetProperty("from", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string remitente = fromElement.GetString() ?? "Desconocido";
                string transferId = transferIdElement.GetString() ?? string.Empty;

                // Eliminar archivo temporal si ya existe
                if (_incomingFiles.TryGetValue(transferId, out var stream))
                {
                    stream.Dispose();
                    _incomingFiles.Remove(transferId);
                }

                _ = DrawToastAsync("LandaBex",
                    $"{remitente} canceló el envío del archivo.\nPuedes reintentar desde el mensaje en el chat.",
                    "Notification_Warning");
                
                _cancelledFileTransfers.Remove(transferId);

                if (_pendingInboundFiles.TryGetValue(remitente, out var pendingList))
                    pendingList.Remove(transferId);

                ActualizarChatSiActivo(_destinatarioPrivado);
            }
            // Progreso de transferencias
            else if (type == "chatFileProgress")
            {
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;

                // "sending": true marks progress for an outgoing file. The current and total
                // values are optional, and when absent the item keeps its own values.
                if (doc.RootElement.TryGetProperty("sending", out var sendingElement) &&
                    sendingElement.ValueKind == JsonValueKind.True)
                {
                    if (!_transferToFileItem.TryGetValue(transferId, out var sendingItem))
                        return;

                    sendingItem.CurrentBytes = doc.RootElement.TryGetProperty("current", out var currentElement)
                        ? currentElement.GetInt64()
                        : sendingItem.CurrentBytes;

                    var total = doc.RootElement.TryGetProperty("total", out var totalElement)
                        ? totalElement.GetInt64()
                        : sendingItem.TotalBytes;

                    sendingItem.Estado = "Enviando archivo...";

                    ActualizarChatSiActivo(_destinatarioPrivado);
                    _ = ActualizarProgresoFileWebViewAsync(sendingItem, false, true);
                    return;
                }

                // Incoming progress needs "current". When "total" is missing, the item's known
                // size is used.
                if (!doc.RootElement.TryGetProperty("current", out var incomingCurrentElement))
                    return;

                if (!_transferToFileItem.TryGetValue(transferId, out var incomingItem))
                    return;

                long current = incomingCurrentElement.GetInt64();

                long incomingTotal = (doc.RootElement.TryGetProperty("total", out var fileTotalElement))
                    ? fileTotalElement.GetInt64()
                    : incomingItem.TotalBytes;

                incomingItem.CurrentBytes = current;
                incomingItem.Estado = "Descargando...";

                ActualizarChatSiActivo(_destinatarioPrivado);
                _ = ActualizarProgresoFileWebViewAsync(incomingItem, true, true);
            }
            // Recibir chunks de archivos
            else if (type == "chatFileChunk")
            {
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement) ||
                    !doc.RootElement.TryGetProperty("base64", out var base64Element))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;
                string base64 = base64Element.GetString() ?? string.Empty;

                // Si la transferencia fue cancelada, ignorar el chunk
                if (_cancelledFileTransfers.Contains(transferId))
                    return;

                // Each transfer gets one MemoryStream, created on its first chunk. Chunks are
                // appended in arrival order.
                if (!_incomingFiles.ContainsKey(transferId))
                {
                    _incomingFiles[transferId] = new MemoryStream();
                }

                // Invalid base64 throws FormatException, which the catch turns into a warning
                // toast.
                byte[] chunk = Convert.FromBase64String(base64);

                await _incomingFiles[transferId].WriteAsync(chunk, 0, chunk.Length);

                // Only incoming items get the downloading status, progress bar and cancel button.
                if (_transferToFileItem.TryGetValue(transferId, out var item) && item.IsIncoming)
                {
                    item.Estado = "Descargando...";
                    item.ShowProgress = true;
                    item.CanCancel = true;
                    _ = ActualizarProgresoFileWebViewAsync(item, true, false);
                    ActualizarChatSiActivo(_destinatarioPrivado);
                }
            }
            else if (type == "chatFileEnd")
            {
                if (!doc.RootElement.TryGetProperty("transferId", out var transferIdElement))
                    return;

                string transferId = transferIdElement.GetString() ?? string.Empty;

                //=====================================================
                // FLUJO P2P NORMAL
                //=====================================================
                if (_incomingFiles.TryGetValue(transferId, out var stream))
                {
                    // The in-memory buffer is closed and dropped before saving. The saving step
                    // fetches the file from P2PFileReceiverHelper by transfer id.
                    stream.Close();
                    stream.Dispose();

                    _incomingFiles.Remove(transferId);
                }

                if (_transferToFileItem.TryGetValue(transferId, out var item) &&
                    item.IsIncoming)
                {
                    item.Estado = "Completado";
                    item.ShowProgress = false;
                    item.CanCancel = false;

                    DrawToast(
                        "LandaBex",
                        $"{item.FileName} descargado correctamente.",
                        "Notification_Systemonline");

                    // After "Completado" is set, saving can replace it with "Guardado" or an error
                    // status before the chat refreshes.
                    await GuardarArchivoRecibidoAsync(item);
                    ActualizarChatSiActivo(_destinatarioPrivado);
                    _ = ActualizarProgresoFileWebViewAsync(item, true, false);
                }
            }
            else if (type == "p2pStateChange")
            {
                if (!doc.RootElement.TryGetProperty("from", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("state", out var stateElement))
                    return;

                string remitente = fromElement.GetString() ?? "Desconocido";
                string state = stateElement.GetString() ?? "Desconocido";
            }
            else if (type == "p2pSignal")
            {
                if (!doc.RootElement.TryGetProperty("from", out var fromElement) ||
                    !doc.RootElement.TryGetProperty("signal", out var signalElement))
                    return;

                string remitente = fromElement.GetString() ?? "Desconocido";
                string signal = signalElement.GetString() ?? string.Empty;
            }
            //========================================================
            // TRUCAS
            //========================================================
            //=====================================================
            // TRUCA ENTRANTE
            //=====================================================
            else if (type == "voipIncomingCall")
            {
                // GetProperty throws KeyNotFoundException when from or callId is missing, and the
                // catch reports it. callFromSelf defaults to "auto".
                string from =
                    doc.RootElement.GetProperty("from").GetString()
                    ?? string.Empty;

                string callId =
                    doc.RootElement.GetProperty("callId").GetString()
                    ?? string.Empty;

                string callFromSelf = doc.RootElement.TryGetProperty("callFromSelf", out var csEl)
                    ? csEl.GetString() ?? "auto"
                    : "auto";

                var data = await RemoteUserProfileCache.GetAsync(from);
                _callerCache.TryGetValue(from, out var callerData);

                // The avatar comes from the caller cache first, then the profile's PlayerHead,
                // then empty. The name comes from the cached gamertag, then the profile gamertag,
                // then the raw sender id.
                string avatar = callerData?.Avatar ?? data?.PlayerHead ?? string.Empty;
                string displayName = callerData?.Gamertag ?? data?.Gamertag ?? from ?? string.Empty;

                await VoipCallManager.Instance.HandleIncomingCall(
                    from: from,
                    callId: callId,
                    displayName: displayName,
                    avatar: avatar,
                    remoteProfile: data, // Pasar el perfil completo disponible
                    callFromSelf: callFromSelf
                );
            }

            //=====================================================
            // TRUCA RECHAZADA
            //=====================================================
            else if (type == "voipCallRejected")
            {
                string from =
                    doc.RootElement.GetProperty("from").GetString()
                    ?? string.Empty;

                string callId =
                    doc.RootElement.GetProperty("callId").GetString()
                    ?? string.Empty;

                await VoipCallManager.Instance.HandleCallRejected(
                    from,
                    callId
                );
            }

            //=====================================================
            // TRUCA ACEPTADA
            //=====================================================
            else if (type == "voipCallAccepted")
            {
                string from =
                    doc.RootElement.GetProperty("from").GetString()
                    ?? string.Empty;

                string callId =
                    doc.RootElement.GetProperty("callId").GetString()
                    ?? string.Empty;

                await VoipCallManager.Instance.HandleCallAccepted(
                    from,
                    callId
                );
            }

            //=====================================================
            // TRUCA CANCELADA
            //=====================================================
            else if (type == "voipCallCancelled")
            {
                string from =
                    doc.RootElement.GetProperty("from").GetString()
                    ?? string.Empty;

                string callId =
                    doc.RootElement.GetProperty("callId").GetString()
                    ?? string.Empty;

                // callId must still be present because GetProperty throws without it, but only the
                // sender is passed on.
                await VoipCallManager.Instance.HandleCallCancelled(
                    from
                );
            }

            //=====================================================
            // DEBUG INVALIDO
            //=====================================================

            else
            {
                // Unknown message types are ignored without a toast.
                return;
            }
        }
        catch (Exception ex)
        {
            // The handler is async void, so every failure ends here as a warning toast and is not
            // rethrown.
            _ = DrawToastAsync("LandaBex",
                "Mensaje inválido recibido:\n" + ex.Message,
                "Notification_Warning");
        }
    }

    private async void BTN_SendPrivateMessage_Click(object sender, RoutedEventArgs e)
    {
        // Blank input is ignored. The text is trimmed before it is sent or stored.
        if (string.IsNullOrWhiteSpace(TB_Message.Text))
            return;

        string text = TB_Message.Text.Trim();

        //=====================================================
        // CHAT MAIN
        //=====================================================
        if (!_modoPrivado)
        {
            // Outside private mode this does the same as the main send button.
            await SendMessageAsync();
            return;
        }

        //=====================================================
        // CHAT PRIVADO
        //=====================================================
        if (string.IsNullOrEmpty(_destinatarioPrivado))
            return;

        //=====================================================
        // Verificar conexión P2P activa
        //=====================================================
        string js = string.Concat(@"
(function() {
    const conn = window.p2pConnections['", _destinatarioPrivado, @"'];

    if (!conn || !conn.pc || !conn.channel)
        return false;

    return conn.channel.readyState === 'open'
        && conn.pc.connectionState === 'connected';
})();
");

        // The script result comes back as JSON text, "true" or "false". The check needs an open
        // data channel and a peer connection in the 'connected' state.
        var conectado = await LiveKitWebView.ExecuteScriptAsync(js);

        // With no live connection, a connection request is sent first. The message send follows
        // right away without waiting for the connection.
        if (!conectado.Contains("true"))
        {
            await LiveKitWebView.ExecuteScriptAsync($@"
window.p2pRequest({JsonSerializer.Serialize(_destinatarioPrivado)});
");
        }

        //=====================================================
        // ENVIAR MENSAJE P2P
        //=====================================================
        await LiveKitWebView.ExecuteScriptAsync($@"
window.p2pSendMessage({JsonSerializer.Serialize(_destinatarioPrivado)}, {JsonSerializer.Serialize(text)});
");

        //=====================================================
        // AGREGAR A UI
        //=====================================================
        var mensaje = new ChatMessageModel
        {
            AuthorGamertag = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag,
            Content = text,
            CreatedAt = DateTimeOffset.Now,
            IsRead = true
        };

        // The local copy is appended and the whole thread saved, then the list is rebound
        // directly. Unlike ActualizarChatSiActivo, this does not check for a pending-request card.
        if (!_privateChatCache.ContainsKey(_destinatarioPrivado))
            _privateChatCache[_destinatarioPrivado] = new ObservableCollection<ChatMessageModel>();

        _privateChatCache[_destinatarioPrivado].Add(mensaje);

        PrivateChatStorageHelper.Save(
            _destinatarioPrivado,
            _privateChatCache[_destinatarioPrivado].ToList()
        );

        // Refrescar vista del chat
        IC_Messages.ItemsSource = _privateChatCache[_destinatarioPrivado];

        // Ir al final.
        await ScrollPrivadoToBottom();

        // The box is cleared only after sending, storing and scrolling finish, so an exception
        // earlier leaves the typed text in place.
        TB_Message.Text = "";
    }
}
