/*
 * Receives each JSON message the embedded LiveKit page posts to the host and routes it by its
 * "type" field. Messages whose "to" names another user are dropped first. The rest go through a
 * switch that either acts at once (arcade commands, keystrokes, P2P signaling, file-transfer
 * steps) or fills locals. Those locals are then passed to ProcesarMensajeWebView and to a
 * UI-thread callback that updates host state, the user list and the volume bar. File transfers
 * share _fileTransfers, _incomingFiles, _cancelledFileTransfers and _fileSendCancelTokens, keyed
 * by transfer id, and _pendingFileSends, keyed by peer. An incoming file moves from
 * file-p2p-request through start and chunks to end, and an outgoing one from file-p2p-accept to
 * file-p2p-openchannel.
 */
using LandaBex.Helpers.Voip;
using LandaBex.Helpers;
using LandaBex.Helpers.p2p;
using LandaBex.Models;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using NAudio.Wave;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;
using Windows.Win32;
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Views.Panels;
public sealed partial class VoipPanel : Page
{
    private async void CoreWebView2_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
    {
        // The page must post a JSON object with a string "type"; GetProperty throws if that
        // property is absent.
        string json = e.WebMessageAsJson;

        // The document is disposed when this method returns, so anything used later on the UI
        // thread has to be copied out of it first.
        using var doc = JsonDocument.Parse(json);

        var root = doc.RootElement;

        string type = root.GetProperty("type").GetString();

        string currentUser = Session.Usuario?.Gamertag;

        long privateFileReceived = 0L;

        long receivedBytes = 0L;

        // A message that carries "to" is handled only when it equals the signed-in gamertag
        // exactly (ordinal, case-sensitive). Messages with no "to" are handled by everyone. A
        // mismatch returns before ProcesarMensajeWebView or the UI callback run.
        if (root.TryGetProperty("to", out var toEl))
        {
            if (!string.Equals(toEl.GetString(), currentUser, StringComparison.Ordinal))
                return;
        }
        // Each of these starts empty and is set only by the case that owns it, and all are passed
        // on after the switch. participants keeps ValueKind Undefined unless a voip-participants
        // message holds an array.
        JsonElement participants = default;
        string room = null;
        int level = 0;
        string p2pFrom = null;
        string sdp = null;
        string externalUrl = null;
        string privateFrom = null;
        string privateText = null;
        switch (type)
        {
            case "voip-participants":
                // Avatars are sent before the participant array is read, so the page receives them
                // on every roster message.
                await EnviarAvataresAlWebView();
                if (root.TryGetProperty("participants", out var participantsEl) && participantsEl.ValueKind == JsonValueKind.Array)
                {
                    // Clone copies the array out of the document, which keeps it valid in the
                    // dispatcher callback after doc is disposed.
                    participants = participantsEl.Clone();
                }
                break;
            case "voip-connected":
                await EnviarAvataresAlWebView();
                room = root.GetProperty("room").GetString();
                break;
            case "voip-volume":
                // The level must be an Int32; it is only applied later, on the UI thread, as
                // voipSoundBar.Value.
                level = root.GetProperty("level").GetInt32();
                break;
            case "keyboard-input":
                {
                    // Only inputCode matters here: displayName falls back to inputCode, pressed
                    // defaults to false when absent, and a blank inputCode sends nothing.
                    string inputCode =
                        root.TryGetProperty("inputCode", out var inputCodeEl)
                            ? inputCodeEl.GetString()
                            : null;

                    string displayName =
                        root.TryGetProperty("displayName", out var displayNameEl)
                            ? displayNameEl.GetString()
                            : inputCode;

                    bool pressed =
                        root.TryGetProperty("pressed", out var pressedEl) && pressedEl.GetBoolean();

                    if (!string.IsNullOrWhiteSpace(inputCode))
                    {
                        // The ?? covers a displayName property that is present but null, since
                        // GetString then returns null.
                        await EnviarPulsacionTecladoAsync(inputCode, displayName ?? inputCode, pressed);
                    }

                    break;
                }

            case "arcade-tab-opened":
                await CargarArcadeCatalogoInicialAsync();
                break;

            case "arcade-system-selected":
                {
                    string system =
                        root.TryGetProperty("system", out var systemEl)
                            ? systemEl.GetString()
                            : null;

                    if (!string.IsNullOrWhiteSpace(system))
                    {
                        await CargarArcadeRomsAsync(system);
                    }

                    break;
                }

            case "arcade-launch":
                await LanzarArcadeDesdeWebAsync(root);
                break;

            case "arcade-stop":
                await CancelarArcadeDesdeWebAsync(root);
                break;

            case "arcade-kick":
                await ExpulsarInutilArcadeDesdeWebAsync();
                break;

            case "open-external":
                // The URL is only captured here and reaches ProcesarMensajeWebView as externalUrl
                // after the switch.
                if (root.TryGetProperty("url", out var urlEl)) externalUrl = urlEl.GetString();
                break;
            case "voip-speaking":
                {
                    string sidEl = root.GetProperty("identity").GetString();
                    bool speaking = root.GetProperty("speaking").GetBoolean();
                    ActualizarIconoSpeaking(sidEl, speaking);
                    break;
                }
            case "private-message":
                // Sender and text are captured for ProcesarMensajeWebView; this switch does not
                // store the message itself.
                privateFrom = root.GetProperty("from").GetString();
                privateText = root.GetProperty("text").GetString();
                break;
            case "p2p-incoming-request":
                {
                    string from = root.GetProperty("from").GetString();
                    System.Diagnostics.Debug.WriteLine($"📨 REQUEST P2P de {from}");

                    // 🔥 ASEGURAR QUE EL CHAT EXISTE
                    if (!_privateChatCache.ContainsKey(from))
                    {
                        // An existing in-memory history is left as it is. Only a peer with no chat
                        // yet gets one, seeded from what PrivateChatStorageHelper loads for that
                        // gamertag.
                        _privateChatCache[from] =
                            new ObservableCollection<ChatMessageModel>(
                                Helpers.Voip.PrivateChatStorageHelper.Load(from)
                            );
                    }

                    await ScrollPrivadoToBottom();
                    break;
                }

            case "p2p-connected":
                {
                    string from = root.GetProperty("from").GetString();
                    System.Diagnostics.Debug.WriteLine($"🔥 P2P CONECTADO con {from}");

                    MarcarConexionActiva(from);

                    break;
                }
            case "p2p-offer":
            case "p2p-answer":
            case "p2p-ice":
                // Errors, including a missing "from", are caught and logged, so a bad signal still
                // reaches ProcesarMensajeWebView after the switch.
                try
                {
                    // 🔥 NO reconstruir → reenviar RAW al JS

                    string rawJson = root.GetRawText();

                    p2pFrom = root.GetProperty("from").GetString();

                    if (root.TryGetProperty("sdp", out var sdpEl))
                        sdp = sdpEl.GetString();

                    // The message's raw JSON is a valid JavaScript object literal, so it is placed
                    // into the call unchanged and the page handles offer, answer and ICE alike.
                    await LiveKitWebView.ExecuteScriptAsync($"window.p2pHandleSignal({rawJson});");

                    System.Diagnostics.Debug.WriteLine($"📡 Señal P2P enviada al JS: {type}");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"❌ Error reenviando señal P2P: {ex.Message}");
                }
                break;
            case "file-p2p-request":
                {
                    // Unlike file-p2p-start, chunk and end, this message nests its fields under
                    // "data".
                    var data = root.GetProperty("data");

                    string from = data.GetProperty("from").GetString();
                    string fileName = data.GetProperty("fileName").GetString();
                    long size = data.GetProperty("size").GetInt64();
                    string transferId = data.GetProperty("transferId").GetString();

                    System.Diagnostics.Debug.WriteLine($"📩 FILE REQUEST de {from}: {fileName} ({size} bytes)");

                    // A transferId already in _fileTransfers is ignored, so a repeated request
                    // does not add a second file bubble.
                    if (_fileTransfers.ContainsKey(transferId))
                        break;

                    // The new item waits for the user: it is incoming with IsAccepted false, and
                    // the chunk case drops its data until IsAccepted becomes true.
                    var fileModel = new ChatMessageFileItemModel
                    {
                        FileName = fileName,
                        TotalBytes = size,
                        CurrentBytes = 0,

                        // 🔥 CLAVE: igual que el adjunto manual
                        IsIncoming = true,
                        IsAccepted = false,

                        // identificador del transfer
                        TransferId = transferId
                    };
                    RegistrarTransferenciaArchivo(transferId, from, fileModel);

                    var msg = new ChatMessageModel
                    {
                        AuthorGamertag = from,
                        CreatedAt = DateTimeOffset.Now,
                        IsRead = false,
                        Items = new System.Collections.Generic.List<ChatMessageItemModel>
                        {
                            fileModel
                        }
                    };

                    // The request becomes an unread message in the sender's private history. The
                    // chat view is refreshed before that history is written to disk.
                    GuardarMensajeEnCache(from, msg);

                    ActualizarChatSiActivo(from);
                    GuardarChatPrivadoEnDisco(from);

                    break;
                }
            case "file-p2p-accept":
                {
                    var data = root.GetProperty("data");

                    string from = data.GetProperty("from").GetString();
                    string transferId = data.GetProperty("transferId").GetString();

                    System.Diagnostics.Debug.WriteLine($"🔥 FILE ACCEPT de {from} ({transferId})");

                    // This message means the peer accepted a file this user offered, so
                    // P2PFileSenderHelper must already hold it under transferId; otherwise nothing
                    // is queued.
                    var file = P2PFileSenderHelper.GetFile(transferId);

                    if (file == null)
                    {
                        System.Diagnostics.Debug.WriteLine("❌ Archivo no encontrado");
                        break;
                    }

                    // Pending sends are keyed by peer, so a new accept from the same peer replaces
                    // any earlier pending file. The actual send waits for file-p2p-openchannel.
                    _pendingFileSends[from] = (transferId, file);

                    ActualizarTransferenciaArchivo(transferId, model =>
                    {
                        model.Estado = "Esperando canal...";
                    });

                    break;
                }
            case "file-p2p-cancel":
                {
                    var data = root.GetProperty("data");

                    string from = data.GetProperty("from").GetString();
                    string transferId = data.GetProperty("transferId").GetString();

                    System.Diagnostics.Debug.WriteLine($"❌ CANCEL de {from} ({transferId})");

                    // The id is marked cancelled first, so later start, chunk and openchannel
                    // messages for it stop at their checks.
                    _cancelledFileTransfers.Add(transferId);

                    // Cancelar envío pendiente saliente.
                    if (_fileSendCancelTokens.TryGetValue(transferId, out var cts))
                    {
                        cts.Cancel();
                        _fileSendCancelTokens.Remove(transferId);
                    }

                    // Cerrar stream entrante si el archivo ya estaba llegando.
                    if (_incomingFiles.TryGetValue(transferId, out var stream))
                    {
                        stream.Dispose();
                        _incomingFiles.Remove(transferId);
                    }

                    // Limpiar envío pendiente para ese destinatario.
                    _pendingFileSends.Remove(from);

                    // Borrar archivo temporal si existía.
                    P2PFileSenderHelper.RemoveFile(transferId);

                    // Pintar estado en la burbuja y desactivar botones.
                    if (_fileTransfers.TryGetValue(transferId, out var model))
                    {
                        // Only a transfer known to this side gets its bubble changed. Besides the
                        // fields the local cancel button resets, this also turns off
                        // CanOpenActions, and no cancel is sent back to the page.
                        model.Estado = "Cancelado";
                        model.IsIncoming = false;
                        model.IsAccepted = false;
                        model.CanCancel = false;
                        model.CanOpenActions = false;
                        model.ShowProgress = false;
                        model.CurrentBytes = 0;
                        model.TotalBytes = 0;
                    }

                    // The chat is refreshed, but in this case it is not written to disk.
                    ActualizarChatSiActivo(from);

                    break;
                }
            case "file-p2p-start":
                {
                    // These fields sit at the top level, not under data. Only a registered
                    // transfer that was not cancelled gets a buffer.
                    string transferId = root.GetProperty("transferId").GetString();
                    string fileName = root.GetProperty("fileName").GetString();
                    long size = root.GetProperty("size").GetInt64();
                    System.Diagnostics.Debug.WriteLine($"📦 START recibido: {fileName} ({size})");

                    if (!_fileTransfers.ContainsKey(transferId) || _cancelledFileTransfers.Contains(transferId))
                        break;

                    // An existing buffer is kept, so a repeated start does not discard bytes
                    // already received.
                    if (!_incomingFiles.ContainsKey(transferId))
                        _incomingFiles[transferId] = new MemoryStream();

                    ActualizarTransferenciaArchivo(transferId, model =>
                    {
                        model.Estado = "Recibiendo...";
                        // TotalBytes is reset to the size in this message, and it then caps how
                        // many bytes the chunk case accepts.
                        model.TotalBytes = size;
                        model.CurrentBytes = 0;
                        model.IsIncoming = true;
                        model.ShowProgress = true;
                    });

                    break;
                }
            case "file-p2p-openchannel":
                {
                    var data = root.GetProperty("data");

                    // The peer is read from "identity" here, and a blank peer or id ends the case.
                    string from = data.GetProperty("identity").GetString();
                    string transferId = data.GetProperty("transferId").GetString();

                    System.Diagnostics.Debug.WriteLine($"🎉 FILE CHANNEL OPEN con {from} ({transferId})");

                    if (string.IsNullOrWhiteSpace(from) || string.IsNullOrWhiteSpace(transferId))
                        break;

                    // 🔥 BUSCAR QUIÉN TENÍA ESTE ARCHIVO PENDIENTE
                    if (_pendingFileSends.TryGetValue(from, out var pending))
                    {
                        // The pending entry is only used when its transferId matches. On a
                        // mismatch it stays in place for a later openchannel message.
                        var (pendingTransferId, file) = pending;

                        // 🔥 VALIDACIÓN CORRECTA
                        if (!string.Equals(pendingTransferId, transferId, StringComparison.Ordinal))
                        {
                            System.Diagnostics.Debug.WriteLine(
                                $"⚠ TransferId no coincide. Esperado: {pendingTransferId}, recibido: {transferId}");
                            break;
                        }
                        // A transfer cancelled while waiting for the channel drops its pending
                        // entry and buffered file instead of being sent.
                        if (_cancelledFileTransfers.Contains(transferId))
                        {
                            _pendingFileSends.Remove(from);
                            P2PFileSenderHelper.RemoveFile(transferId);
                            break;
                        }

                        // 🟡 actualizar UI
                        if (_fileTransfers.TryGetValue(transferId, out var model))
                        {
                            // The send below is started without await, so the pending entry is
                            // removed without waiting for the send to finish.
                            model.Estado = "Enviando...";
                            model.ShowProgress = true;
                        }

                        // 🚀 ENVIAR ARCHIVO REAL
                        EnviarArchivoPendienteAsync(from, transferId, file);

                        // 🔥 LIMPIAR
                        _pendingFileSends.Remove(from);
                    }
                    break;
                }
            case "file-p2p-chunk":
                {
                    string transferId = root.GetProperty("transferId").GetString();

                    // Data is written only for a registered, accepted, uncancelled transfer. A
                    // chunk that arrives before any start creates the buffer here.
                    if (!_fileTransfers.TryGetValue(transferId, out var transfer) || !transfer.IsAccepted || _cancelledFileTransfers.Contains(transferId))
                        break;

                    string data = root.GetProperty("data").GetString();
                    // Each chunk carries base64 text, which is decoded before the size check.
                    byte[] bytes = Convert.FromBase64String(data);

                    if (!_incomingFiles.TryGetValue(transferId, out var incoming))
                    {
                        incoming = new MemoryStream();
                        _incomingFiles[transferId] = incoming;
                    }

                    // A chunk that would pass the announced size is dropped whole, not trimmed.
                    // With TotalBytes 1000 and 900 bytes buffered, a 200-byte chunk gives 1100 and
                    // is discarded, while a 100-byte chunk fits exactly.
                    if (incoming.Length + bytes.Length > transfer.TotalBytes)
                    {
                        System.Diagnostics.Debug.WriteLine($"⚠ Chunk descartado, excede el tamaño anunciado ({transferId})");
                        break;
                    }

                    incoming.Write(bytes, 0, bytes.Length);

                    ActualizarTransferenciaArchivo(transferId, model =>
                    {
                        // Progress grows by the decoded byte count, so it matches what was written
                        // to the buffer.
                        model.CurrentBytes += bytes.Length;
                    });

                    break;
                }
            case "file-p2p-end":
                {
                    string transferId = root.GetProperty("transferId").GetString();

                    // A cancelled transfer has already had its stream disposed and removed, so it
                    // ends here, as does an end with no prior start or chunk.
                    if (!_incomingFiles.TryGetValue(transferId, out var stream))
                        break; // si no existe, ignoramos

                    if (!_fileTransfers.TryGetValue(transferId, out var model) || !model.IsAccepted)
                        break; // no hay metadata, ignoramos

                    string fileName = model.FileName;
                    // The file name from the original request decides the save path, and the whole
                    // buffer is written in one call.
                    string path = P2PFileSenderHelper.BuildReceivePath(fileName);

                    try
                    {
                        File.WriteAllBytes(path, stream.ToArray());

                        // The buffer is freed only after a successful write. If writing throws,
                        // the stream stays in _incomingFiles and the item shows Error.
                        stream.Dispose();
                        _incomingFiles.Remove(transferId);

                        ActualizarTransferenciaArchivo(transferId, m =>
                        {
                            m.Estado = "Completado";
                            m.SavedPath = path;
                        });

                        System.Diagnostics.Debug.WriteLine($"📁 Archivo guardado en: {path}");
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine($"❌ Error guardando archivo: {ex.Message}");

                        ActualizarTransferenciaArchivo(transferId, m =>
                        {
                            m.Estado = "Error";
                        });
                    }

                    break;
                }
            case "private-file-progress":
                {
                    string transferId = root.GetProperty("transferId").GetString();
                    // Both counts come straight from the page and overwrite the item's values
                    // rather than adding to them.
                    privateFileReceived = root.GetProperty("received").GetInt64();
                    long total = root.GetProperty("total").GetInt64();

                    ActualizarTransferenciaArchivo(transferId, model =>
                    {
                        model.CurrentBytes = privateFileReceived;
                        model.TotalBytes = total;
                    });

                    break;
                }
            case "private-file-send-progress":
                {
                    string name = root.GetProperty("name").GetString();
                    receivedBytes = root.GetProperty("sent").GetInt64();
                    long total = root.GetProperty("total").GetInt64();

                    // The percentage only feeds the debug line. A zero total gives 0 instead of
                    // dividing by zero, and 512 sent of 2048 gives 25.0.
                    double percent = total > 0
                        ? (receivedBytes / (double)total) * 100.0
                        : 0.0;

                    System.Diagnostics.Debug.WriteLine($"📤 {name}: {percent:0.0}%");

                    // The item is looked up in the currently selected recipient's chat, not by a
                    // peer named in the message, and matched by file name among outgoing items.
                    // LastOrDefault picks the newest of several files with the same name.
                    if (_privateChatCache.TryGetValue(_destinatarioPrivado, out var chatMessages))
                    {
                        var lastFileModel = chatMessages
                            .SelectMany(m => m.Items)
                            .OfType<ChatMessageFileItemModel>()
                            .LastOrDefault(f => !f.IsIncoming && string.Equals(f.FileName, name, StringComparison.Ordinal));

                        if (lastFileModel != null)
                        {
                            lastFileModel.CurrentBytes = receivedBytes;
                            ActualizarChatSiActivo(_destinatarioPrivado);
                        }
                    }

                    break;
                }
        }

        // Every message not dropped by the "to" check reaches this call, including types already
        // handled above, and it runs before doc is disposed.
        ProcesarMensajeWebView(type, room, participants, level, externalUrl, privateFrom, privateText, root, p2pFrom);
        // This part runs later on the UI thread, so it only uses values already copied out of the
        // document: type, room, level and the cloned participants.
        DispatcherQueue.TryEnqueue(() =>
        {
            LlenarDesdeJsonParticipantes(participants);

            if (type == "voip-connected")
            {
                VoipActiveState.ConnectedRoom = room;
                // Host means the participant array has exactly one entry. The switch never fills
                // participants for voip-connected, so this sets IsHost to false until a
                // voip-participants message recounts.
                VoipActiveState.IsHost = participants.ValueKind == JsonValueKind.Array && participants.GetArrayLength() == 1;

                Trace.WriteLine($"🎙 VOIP CONNECTED room={room} host={VoipActiveState.IsHost}");
                _ = ActualizarEstadoBotonArcade();
            }

            else if (type == "voip-participants" && participants.ValueKind == JsonValueKind.Array)
            {
                VoipActiveState.IsHost = participants.GetArrayLength() == 1;

                Trace.WriteLine($"🎙 VOIP PARTICIPANTS count={participants.GetArrayLength()} host={VoipActiveState.IsHost}");
                _ = ActualizarEstadoBotonArcade();
            }

            else if (type == "voip-disconnected")
            {
                // voip-disconnected has no case in the switch and is handled only here, clearing
                // the host flag and the connected room.
                VoipActiveState.IsHost = false;
                VoipActiveState.ConnectedRoom = null;

                Trace.WriteLine("🎙 VOIP DISCONNECTED");
                _ = ActualizarEstadoBotonArcade();
            }
            else if (type == "voip-volume")
            {
                voipSoundBar.Value = level;
            }
        });
    }

    // Los ajustes por participante y la lista de usuarios del canal siguen al array
    // "participants" de la página de LiveKit; un mensaje sin ese array no cambia nada.
    private void LlenarDesdeJsonParticipantes(JsonElement participants)
    {
        if (participants.ValueKind != JsonValueKind.Array)
            return;

        AsegurarParticipantesEnConfig(participants);
        ActualizarListaUsuarios(participants);
    }

    /// <summary>
    /// Walks every root node of TV_Canales through RecorrerNodo into one shared dictionary,
    /// serializes it as a JSON object and passes it as a literal argument to window.lkApplyAvatars;
    /// an empty tree sends {}.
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
}
