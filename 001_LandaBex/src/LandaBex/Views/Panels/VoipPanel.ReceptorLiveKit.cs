/*
 * Handles JSON messages posted by the embedded voice web page, and the button that accepts an
 * incoming private file. Each message is parsed right away into plain values. A closure queued on
 * the panel's dispatcher then switches on "type" to update connection flags, the channel tree,
 * participant volumes, private chats or external links. Every queued run ends with
 * SyncStreamButtonsUI, so the stream buttons follow whatever flags the case changed. Accepting a
 * file marks the item, saves the chat and then tells the page through window.p2pSendFileAccept.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Helpers.Voip;
using LandaBex.Models;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        private void WVLiveKit_WebMessageReceived(WebView2 sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
            string json = args.TryGetWebMessageAsString();

            try
            {

                // The root is cloned because the document is disposed when this method returns,
                // while the queued closure still reads root later in the p2p-offer case.
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement.Clone();
                // A missing "type" throws here, as does invalid JSON, and both land in the outer
                // catch, which logs the raw text.
                string type = root.GetProperty("type").GetString();

                string room = root.TryGetProperty("room", out var roomProp) && roomProp.ValueKind == JsonValueKind.String
                    ? roomProp.GetString() : null;
                // Without a "participants" property this is a default element whose ValueKind is
                // Undefined, and AsegurarParticipantesEnConfig ignores that.
                JsonElement participants = root.TryGetProperty("participants", out var participantsProp)
                    ? participantsProp : default;
                // Only whole numbers are read: a missing level, a level of 0.5 or a non-number all
                // give 0.
                int level = root.TryGetProperty("level", out var levelProp) &&
                            levelProp.ValueKind == JsonValueKind.Number &&
                            levelProp.TryGetInt32(out var levelValue)
                    ? levelValue : 0;
                string externalUrl = root.TryGetProperty("url", out var urlProp) && urlProp.ValueKind == JsonValueKind.String
                    ? urlProp.GetString() : null;
                string privateFrom = root.TryGetProperty("from", out var fromProp) && fromProp.ValueKind == JsonValueKind.String
                    ? fromProp.GetString() : null;
                string privateText = root.TryGetProperty("text", out var textProp) && textProp.ValueKind == JsonValueKind.String
                    ? textProp.GetString() : null;
                string p2pFrom = privateFrom;

                // The handler returns before this closure runs. Exceptions thrown inside it are
                // not caught by the surrounding try. Awaits inside it resume on the UI thread.
                DispatcherQueue.TryEnqueue(async () =>
                {
                    switch (type)
                    {
                        // Both stream flags are cleared here because the page sends no separate
                        // stopped messages when the whole call drops.
                        case "voip-disconnected":
                            _isConnected = false;
                            SetEstado("Desconectado", Colors.Red);
                            LimpiarCanales();
                            StartPresenceBackground();
                            _isScreenSharing = false;
                            _isWebcamActive = false;
                            SyncStreamButtonsUI();
                            break;

                        // The active device is shown before the avatars are sent, and each await
                        // finishes before the next step starts.
                        case "voip-connected":
                            _isConnected = true;
                            SetEstado($"Conectado a {room}", Colors.LimeGreen);
                            await MostrarDispositivoActivoAsync();

                            // 🔄 Cuando WebView nos dice que YA está conectado a la sala,
                            // le enviamos los avatares para que pueda mostrarlos.
                            await EnviarAvataresAlWebView();
                            break;

                        case "voip-participants":
                            AsegurarParticipantesEnConfig(participants);
                            ActualizarListaUsuarios(participants);
                            ExpandirCanalSeleccionado();

                            // AsegurarParticipantesEnConfig has just added any new identity at
                            // volume 1.0, so every participant with a non-blank identity finds
                            // settings here and gets its volume pushed to the page.
                            foreach (var p in participants.EnumerateArray())
                            {
                                var identity = p.TryGetProperty("identity", out var prop) ? prop.GetString() : null;
                                if (string.IsNullOrWhiteSpace(identity)) continue;

                                var settings = _voipConfig.Participants.FirstOrDefault(x => x.Identity == identity);
                                if (settings != null)
                                    await AplicarVolumenHtml(identity, settings);
                            }
                            break;

                        case "voip-volume":
                            ActualizarNivelVolumen(level);
                            break;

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
                            // Only absolute http or https URLs are opened. A relative path or a
                            // file: URL is dropped without a message.
                            if (!string.IsNullOrWhiteSpace(externalUrl) &&
                                Uri.TryCreate(externalUrl, UriKind.Absolute, out var uri) &&
                                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                            {
                                try
                                {
                                    System.Diagnostics.Process.Start(new ProcessStartInfo
                                    {
                                        FileName = uri.ToString(),
                                        UseShellExecute = true
                                    });
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Debug.WriteLine($"Error abriendo URL: {ex.Message}");
                                }
                            }
                            break;

                        case "private-message":
                            // The steps run in this order: cache, unread count and ordering,
                            // blink, disk, refresh of the open chat, notification, then scroll.
                            var msg = CrearMensajePrivado(privateFrom, privateText);

                            Debug.WriteLine($"MSG PRIVADO {msg.AuthorGamertag}: {msg.Content}");

                            // Guardar en cache en memoria (lista)
                            GuardarMensajeEnCache(privateFrom, msg);

                            // Manejar no leídos y orden visual
                            GestionarNoLeidosYOrden(privateFrom);

                            // Parpadeo SOLO si no estoy viendo este chat
                            if (ChatOverlay.Visibility != Visibility.Visible ||
                                _destinatarioPrivado != privateFrom)
                            {
                                StartPrivateBlink();
                            }

                            Debug.WriteLine($"NO LEIDOS {privateFrom}: {GetUnreadCount(privateFrom)}");

                            // Guardar mensaje en disco
                            PrivateChatStorageHelper.AddMessage(privateFrom, msg, msg.IsRead);

                            // Si estoy viendo el chat de ESTE usuario → refrescar visualmente
                            ActualizarChatSiActivo(privateFrom);

                            await NotificarSiCorresponde(privateFrom, msg);

                            // forzar scroll al final siempre
                            await ScrollPrivadoToBottom();

                            break;

                        case "p2p-offer":
                            // These values are read again from the cloned root. A missing field
                            // throws, that exception is swallowed, and this case only logs.
                            try
                            {
                                string from = root.GetProperty("from").GetString()!;
                                string sdp = root.GetProperty("sdp").GetString()!;

                                Debug.WriteLine($"📡 P2P OFFER de {from}");
                            }
                            catch (Exception)
                            {
                            }
                            break;

                        case "p2p-answer":
                            break;

                        case "p2p-ice":
                            Debug.WriteLine($"📡 ICE de {p2pFrom}");
                            break;
                    }

                    // This also runs for unknown types, which fall through the switch without
                    // matching any case.
                    SyncStreamButtonsUI();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error JSON WebView:");
                Debug.WriteLine(json);
            }
        }


        /// <summary>
        /// Replies go to the chat that is open right now, not to a sender stored in the file item.
        /// </summary>
        private async void Aceptar_Archivo_Privado(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn) return;
            // The button's DataContext must be a file item; a click from any other item does
            // nothing.
            if (btn.DataContext is not ChatMessageFileItemModel model) return;

            var destino = _destinatarioPrivado;
            if (string.IsNullOrWhiteSpace(destino)) return;

            // The item is marked accepted and saved to disk before the script runs, so the saved
            // chat shows the acceptance even if the page call fails.
            model.IsAccepted = true;
            model.IsIncoming = false;
            model.Estado = "Aceptado";
            model.CanCancel = true;
            GuardarChatPrivadoEnDisco(destino);

            // Serialize turns both values into quoted, escaped JavaScript string literals, so a
            // peer named ana is passed as "ana".
            await LiveKitWebView.ExecuteScriptAsync($@"
        window.p2pSendFileAccept({System.Text.Json.JsonSerializer.Serialize(destino)}, {System.Text.Json.JsonSerializer.Serialize(model.TransferId)});
    ");

            ActualizarChatSiActivo(destino);
        }
    }
}
