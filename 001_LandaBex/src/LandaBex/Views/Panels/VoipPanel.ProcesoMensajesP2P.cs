/*
 * Turns messages from the embedded voice page into panel state, and sends private file offers and
 * acceptances back to that page as script. ProcesarMensajeWebView branches on the message type.
 * Connection events set _isConnected, the welcome overlay and presence. Participant lists refresh
 * the arcade, config, user list and per-user volumes. Private messages go through cache, unread
 * tracking, storage and notification. The stream flags set by the share and webcam cases reach the
 * buttons only through the single SyncStreamButtonsUI call after the switch. Sending a file
 * registers it, records the transfer and a chat entry, then asks the peer; accepting updates the
 * item, then replies to the page.
 */
using LandaBex.Helpers;
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Windows.System;
using WinRT.Interop;
using WinIU3_Dalletro_Launcher.Services.Info;
using Windows.ApplicationModel.DataTransfer;
using System.Net.Http;
using Windows.Storage.Pickers;
using Windows.Storage;
using Windows.Security.Authentication.Web.Provider;
using Windows.UI.Popups;
using Microsoft.UI.Xaml.Media;
using System.Security.Principal;
using HtmlAgilityPack;
using Windows.Foundation;
using Microsoft.UI.Input;
using Windows.UI.Text;
namespace LandaBex.Views.Panels;
public sealed partial class VoipPanel : Page
{
    /// <summary>
    /// The caller has already pulled these fields out of the page's message, and each case reads
    /// only the fields it needs: level for voip-volume, privateFrom and privateText for
    /// private-message, and root with p2pFrom for signaling.
    /// </summary>
    private async void ProcesarMensajeWebView(
        string type,
        string room,
        JsonElement participants,
        double level,
        string externalUrl,
        string privateFrom,
        string privateText,
        JsonElement root,
        string p2pFrom)
    {
        switch (type)
        {
            case "voip-connected":
                {
                    _isConnected = true;
                    // Arcade input is reset to unavailable on connect; only a later
                    // voip-participants message, through ActualizarDisponibilidadArcade, can
                    // enable it again.
                    _isArcadeInputAvailable = false;
                    VoipWelcomeOverlay.Visibility = Visibility.Collapsed;
                    BTN_ConnectGeneral.IsEnabled = true;
                    TB_WelcomeStatus.Text = "General";
                    // An empty or blank room falls back to the selected channel's key. For
                    // example, room "" with a selected channel keyed "general" stores "general",
                    // but the status text below still uses the raw room.
                    _localConnectedRoomKey = !string.IsNullOrWhiteSpace(room)
                        ? room
                        : _canalSeleccionado?.Key;
                    // Local presence is injected before repainting, so the repaint already
                    // includes it.
                    InyectarPresenciaLocal();
                    RepintarPresenciaActual();
                    SetEstado("Conectado a " + room, Colors.LimeGreen);
                    // The device and avatar work is awaited only after the flags and status are
                    // set, so the panel shows the connection first.
                    await MostrarDispositivoActivoAsync();
                    await EnviarAvataresAlWebView();
                    break;
                }

            case "voip-disconnected":
                {
                    _isConnected = false;
                    _isArcadeInputAvailable = false;
                    VoipWelcomeOverlay.Visibility = Visibility.Visible;
                    BTN_ConnectGeneral.IsEnabled = true;
                    TB_WelcomeStatus.Text = "General";
                    _localConnectedRoomKey = null;
                    SetEstado("Desconectado", Colors.Red);
                    RepintarPresenciaActual();
                    StartPresenceBackground();
                    // Disconnecting clears both stream flags and syncs the buttons at once; the
                    // sync after the switch runs again too.
                    _isScreenSharing = false;
                    _isWebcamActive = false;
                    SyncStreamButtonsUI();
                    break;
                }

            case "voip-participants":
                {
                    // Arcade availability and participants are updated before the config and the
                    // list, and volumes are applied last, after the avatars are sent.
                    ActualizarDisponibilidadArcade(participants);
                    await ActualizarArcadeParticipantesAsync(participants);
                    AsegurarParticipantesEnConfig(participants);
                    ActualizarListaUsuarios(participants);
                    await EnviarAvataresAlWebView();
                    ExpandirCanalSeleccionado();

                    foreach (JsonElement participant in participants.EnumerateArray())
                    {
                        // Entries without an identity or with a blank one are skipped, so they
                        // never get a volume applied.
                        if (!participant.TryGetProperty("identity", out JsonElement identityElement))
                            continue;

                        string identity = identityElement.GetString();

                        if (string.IsNullOrWhiteSpace(identity))
                            continue;

                        // Identities are compared with ordinal, case-sensitive equality; if
                        // several settings share an identity, only the first is used, and
                        // identities without settings keep their current volume.
                        ParticipantSettings settings = _voipConfig.Participants
                            .FirstOrDefault(x => x.Identity == identity);

                        if (settings != null)
                            await AplicarVolumenHtml(identity, settings);
                    }
                    break;
                }

            case "voip-volume":
                ActualizarNivelVolumen((int)level);
                break;

            // The four stream cases only set flags; the buttons pick them up at the sync after the
            // switch.
            case "voip-screenshare-started":
                _isScreenSharing = true;
                break;

            case "voip-screenshare-stopped":
                _isScreenSharing = false;
                break;

            case "voip-webcam-started":
                _isWebcamActive = true;
                break;

            case "voip-webcam-stopped":
                _isWebcamActive = false;
                break;

            case "open-external":
                {
                    // Only absolute http or https URLs are opened. A relative path, or a scheme
                    // such as mailto or file, is ignored, and a launch failure is only logged.
                    if (!string.IsNullOrWhiteSpace(externalUrl)
                        && Uri.TryCreate(externalUrl, UriKind.Absolute, out Uri uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        try
                        {
                            // UseShellExecute hands the URL to the shell, which opens it in the
                            // default handler instead of running it as a program.
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = uri.ToString(),
                                UseShellExecute = true
                            });
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("Error abriendo URL: " + ex.Message);
                        }
                    }
                    break;
                }

            case "private-message":
                {
                    ChatMessageModel mensaje = CrearMensajePrivado(privateFrom, privateText);

                    Debug.WriteLine($"MSG PRIVADO {mensaje.AuthorGamertag}: {mensaje.Content}");

                    GuardarMensajeEnCache(privateFrom, mensaje);
                    GestionarNoLeidosYOrden(privateFrom);

                    // The blink starts when the chat overlay is hidden or a different conversation
                    // is open.
                    if (ChatOverlay.Visibility != Visibility.Visible || _destinatarioPrivado != privateFrom)
                        StartPrivateBlink();

                    Debug.WriteLine($"NO LEIDOS {privateFrom}: {GetUnreadCount(privateFrom)}");

                    // The message is stored with the read flag it holds at this point.
                    PrivateChatStorageHelper.AddMessage(privateFrom, mensaje, mensaje.IsRead);
                    ActualizarChatSiActivo(privateFrom);
                    await NotificarSiCorresponde(privateFrom, mensaje);
                    await ScrollPrivadoToBottom();
                    break;
                }

            // The three signaling types share one handler, which gets root because the offer reads
            // its own fields from it.
            case "p2p-offer":
            case "p2p-answer":
            case "p2p-ice":
                HandleP2PMessage(root, type, p2pFrom);
                break;
        }

        // Runs for every type, including unknown ones that match no case.
        SyncStreamButtonsUI();
    }

    /// <summary>
    /// The button's DataContext must be the file item, and a private conversation must be open;
    /// otherwise the click does nothing.
    /// </summary>
    private async void AceptarArchivo_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button boton)
            return;

        if (boton.DataContext is not ChatMessageFileItemModel item)
            return;

        string destinatario = _destinatarioPrivado;

        if (string.IsNullOrWhiteSpace(destinatario))
            return;

        // The item is marked accepted and outgoing before the save and the reply, so both see the
        // new state.
        item.IsAccepted = true;
        item.IsIncoming = false;
        item.Estado = "Aceptado";
        item.CanCancel = true;

        GuardarChatPrivadoEnDisco(destinatario);

        // Recipient and transfer id are serialized to JSON so they appear in the script as quoted
        // string literals.
        await LiveKitWebView.ExecuteScriptAsync($@"
        window.p2pSendFileAccept({JsonSerializer.Serialize(destinatario)}, {JsonSerializer.Serialize(item.TransferId)});
    ");

        ActualizarChatSiActivo(destinatario);
    }

    private async void BtnSendFile_Click(object sender, RoutedEventArgs e)
    {
        var picker = new FileOpenPicker();
        // In WinUI 3 desktop apps the picker must be tied to the window handle before it is shown;
        // the "*" filter allows any file type.
        var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
        InitializeWithWindow.Initialize(picker, hwnd);
        picker.FileTypeFilter.Add("*");

        StorageFile archivo = await picker.PickSingleFileAsync();

        // Cancelling the picker returns null and ends the click without side effects.
        if (archivo == null)
            return;

        string destinatario = _destinatarioPrivado;

        // Registration returns the transfer id, file name and size, which are used both for the
        // chat item and for the request.
        var (transferId, nombreArchivo, tamano) = await P2PFileSenderHelper.RegisterFileAsync(archivo);

        // On the sender's side the item starts as pending at zero bytes, already accepted and not
        // incoming, with open actions off until the transfer changes it.
        var item = new ChatMessageFileItemModel
        {
            FileName = nombreArchivo,
            TotalBytes = tamano,
            CurrentBytes = 0L,
            Estado = "Pendiente",
            ShowProgress = true,
            TransferId = transferId,
            IsIncoming = false,
            IsAccepted = true,
            SavedPath = null,
            CanCancel = true,
            CanOpenActions = false
        };

        var mensaje = new ChatMessageModel
        {
            AuthorGamertag = Session.Usuario?.Gamertag,
            CreatedAt = DateTimeOffset.Now,
            IsRead = true,
            Items = new List<ChatMessageItemModel> { item }
        };

        // The transfer is registered, cached and shown in the chat before the request goes to the
        // page.
        RegistrarTransferenciaArchivo(transferId, destinatario, item);
        GuardarMensajeEnCache(destinatario, mensaje);
        ActualizarChatSiActivo(destinatario);
        GuardarChatPrivadoEnDisco(destinatario);

        // The size is interpolated as a bare number, unlike the quoted string arguments.
        await LiveKitWebView.ExecuteScriptAsync($@"
        window.p2pSendFileRequest({JsonSerializer.Serialize(destinatario)}, {JsonSerializer.Serialize(transferId)}, {JsonSerializer.Serialize(nombreArchivo)}, {tamano});
    ");
    }

    #region Señalización P2P
    /// <summary>
    /// A missing from or sdp property, or a root that is not a JSON object, throws inside the try,
    /// and the empty catch absorbs it. Answers are ignored, and ICE messages only log the sender.
    /// </summary>
    private void HandleP2PMessage(JsonElement root, string type, string p2pFrom)
    {
        switch (type)
        {
            case "p2p-offer":
                {
                    try
                    {
                        string from = root.GetProperty("from").GetString();
                        string sdp = root.GetProperty("sdp").GetString();

                        Debug.WriteLine($"📡 P2P OFFER de {from}");
                    }
                    catch (Exception)
                    {
                    }
                        break;
                }

            case "p2p-answer":
                {
                    break;
                }

            case "p2p-ice":
                {
                    Debug.WriteLine($"📡 ICE de {p2pFrom}");

                    break;
                }
        }
    }
    #endregion
}
