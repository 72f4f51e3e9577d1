/*
 * Code-behind for the voice panel that connects the page to a script running in an embedded web
 * view and to a persisted per-participant audio configuration. It builds a per-user popup with
 * mute, microphone-volume and screen-volume controls and a nudge button. Each control change
 * updates that user's entry in `_voipConfig`, saves the config, and forwards the values to
 * `ActualizarVolumenParticipanteAsync`. Device selection, microphone, webcam, screen-share and
 * disconnect requests go through `ExecJsAsync` as guarded `window.lk*` calls, and results are read
 * back with `EvalJsAsync`. Helpers resolve audio endpoint names through the Windows Core Audio
 * API, add participants reported by the script to the config, open chat links, and request an app
 * access token over HTTP.
 */
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.Views.Modals;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.UI.Core;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        /// <summary>
        /// Builds the whole popup in code on each call and shows it to the right of `anchor`, so no
        /// state survives between openings other than what the handlers write into `_voipConfig`.
        /// </summary>
        private void MostrarFlyoutUsuario(FrameworkElement anchor, string identity)
        {
            // The returned object is the entry held in `_voipConfig.Participants`, so the handlers
            // below change the config in place before saving it. If the entry is newly created
            // here, it is written to disk only when a handler calls Save.
            var participant = GetOrCreateParticipant(_voipConfig, identity);

            var avatar = new Microsoft.UI.Xaml.Controls.Border
            {
                Width = 46,
                Height = 46,
                CornerRadius = new CornerRadius(23),
                Background = new Microsoft.UI.Xaml.Media.ImageBrush
                {
                    ImageSource = new BitmapImage(
            new System.Uri($"https://voip-host.example/avatars/{identity}.png")),
                    Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill
                },
                Margin = new Thickness(0, 0, 12, 0)
            };

            var nameText = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = identity,
                FontSize = 16,
                FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
                Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
            };

            var subText = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = "Audio remoto y notificación",
                FontSize = 12,
                Opacity = 0.72,
                Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
            };

            var textStack = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Spacing = 2,
                VerticalAlignment = VerticalAlignment.Center,
                Children =
    {
        nameText,
        subText
    }
            };

            var headerStack = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 14),
                Children =
    {
        avatar,
        textStack
    }
            };

            // Shows "Desactivado" while the participant is muted and "Activo" otherwise, matching
            // the toggle's initial `IsOn`.
            var muteState = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = participant.Muted ? "Desactivado" : "Activo",
                FontSize = 12,
                Opacity = 0.8,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
            };

            var muteToggle = new Microsoft.UI.Xaml.Controls.ToggleSwitch
            {
                Header = "Mute",
                IsOn = participant.Muted,
                Margin = new Thickness(0, 0, 0, 2)
            };

            // Two columns: the toggle takes the remaining width (star) and the status text sizes
            // to its content (auto).
            var muteRow = new Microsoft.UI.Xaml.Controls.Grid
            {
                Margin = new Thickness(0, 0, 0, 12),
                ColumnDefinitions =
    {
        new Microsoft.UI.Xaml.Controls.ColumnDefinition
        {
            Width = new GridLength(1, GridUnitType.Star)
        },
        new Microsoft.UI.Xaml.Controls.ColumnDefinition
        {
            Width = GridLength.Auto
        }
    }
            };

            Microsoft.UI.Xaml.Controls.Grid.SetColumn(muteToggle, 0);
            Microsoft.UI.Xaml.Controls.Grid.SetColumn(muteState, 1);

            muteRow.Children.Add(muteToggle);
            muteRow.Children.Add(muteState);

            // The stored volume is a fraction from 0 to 1, shown as a rounded percentage; for
            // example 0.85 becomes "Micrófono: 85%".
            var micLabel = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = $"Micrófono: {(int)System.Math.Round(participant.MicVolume * 100)}%",
                Margin = new Thickness(0, 0, 0, 4),
                Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
            };
            // The range 0 to 1 matches the stored fraction. The 0.05 step is also enforced in the
            // ValueChanged handler, because a value set in code or by dragging may fall between
            // steps.
            var micSlider = new Microsoft.UI.Xaml.Controls.Slider
            {
                Minimum = 0.0,
                Maximum = 1.0,
                StepFrequency = 0.05,
                SmallChange = 0.05,
                LargeChange = 0.10,
                Value = participant.MicVolume,
                Width = 250
            };
            var screenLabel = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = $"Pantalla: {(int)System.Math.Round(participant.ScreenVolume * 100)}%",
                Margin = new Thickness(0, 10, 0, 4),
                Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
            };
            var screenSlider = new Microsoft.UI.Xaml.Controls.Slider
            {
                Minimum = 0.0,
                Maximum = 1.0,
                StepFrequency = 0.05,
                SmallChange = 0.05,
                LargeChange = 0.10,
                Value = participant.ScreenVolume,
                Width = 250
            };
            var nudgeContent = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
                Spacing = 8,
                HorizontalAlignment = HorizontalAlignment.Center,
                Children =
    {
        new Microsoft.UI.Xaml.Controls.TextBlock
        {
            Text = "🔔",
            FontSize = 16,
            VerticalAlignment = VerticalAlignment.Center
        },
        new Microsoft.UI.Xaml.Controls.TextBlock
        {
            Text = "Dar un toque",
            VerticalAlignment = VerticalAlignment.Center
        }
    }
            };
            var nudgeBtn = new Microsoft.UI.Xaml.Controls.Button
            {
                Content = nudgeContent,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 16, 0, 0)
            };

            // Updates the participant and the status text, saves the config, then passes all three
            // current values on, so that one change does not reset the other two.
            muteToggle.Toggled += async (_, _) =>
            {
                participant.Muted = muteToggle.IsOn;
                muteState.Text = participant.Muted ? "Desactivado" : "Activo";
                LandaBex.Helpers.Voip.VoipConfigHelper.Save(_voipConfig);
                await ActualizarVolumenParticipanteAsync(
                    identity,
                    participant.MicVolume,
                    participant.ScreenVolume,
                    participant.Muted);
            };

            micSlider.ValueChanged += async (_, args) =>
            {
                // Snaps to the nearest 0.05 step: 0.37 / 0.05 = 7.4, which rounds to 7, giving
                // 0.35. If the slider is not already on that step, the slider is moved there and
                // the handler returns. Moving it raises ValueChanged again, and on that pass the
                // check passes and the value is stored. Each committed change is therefore saved
                // and sent only once.
                double stepped = System.Math.Round(args.NewValue / 0.05) * 0.05;
                if (System.Math.Abs(micSlider.Value - stepped) > 0.001)
                {
                    micSlider.Value = stepped;
                    return;
                }

                // Rounding to two decimals removes floating-point residue from the multiplication
                // (7 × 0.05 is not exactly 0.35), so the saved value and the percentage stay
                // clean.
                participant.MicVolume = System.Math.Round(stepped, 2);
                micLabel.Text = $"Micrófono: {(int)System.Math.Round(participant.MicVolume * 100)}%";
                LandaBex.Helpers.Voip.VoipConfigHelper.Save(_voipConfig);

                await ActualizarVolumenParticipanteAsync(
                    identity,
                    participant.MicVolume,
                    participant.ScreenVolume,
                    participant.Muted);
            };

            screenSlider.ValueChanged += async (_, args) =>
            {
                // Same snap-then-commit pattern as the microphone slider, applied to the
                // screen-share audio volume.
                double stepped = System.Math.Round(args.NewValue / 0.05) * 0.05;
                if (System.Math.Abs(screenSlider.Value - stepped) > 0.001)
                {
                    screenSlider.Value = stepped;
                    return;
                }

                participant.ScreenVolume = System.Math.Round(stepped, 2);
                screenLabel.Text = $"Pantalla: {(int)System.Math.Round(participant.ScreenVolume * 100)}%";
                LandaBex.Helpers.Voip.VoipConfigHelper.Save(_voipConfig);

                await ActualizarVolumenParticipanteAsync(
                    identity,
                    participant.MicVolume,
                    participant.ScreenVolume,
                    participant.Muted);
            };

            nudgeBtn.Click += async (_, _) =>
            {
                // Disabling the button while the nudge is sent keeps the user from sending several
                // at once.
                nudgeBtn.IsEnabled = false;

                try
                {
                    // `EscapeJs` is applied because the identity is placed inside a single-quoted
                    // JavaScript string. The `&&` guard turns the call into a no-op if the page
                    // has not defined `lkSendNudge`.
                    await ExecJsAsync(
                        "window.lkSendNudge && window.lkSendNudge('" + EscapeJs(identity) + "');");
                }
                finally
                {
                    // Runs in `finally`, so the button comes back after 1.2 seconds whether or not
                    // the script call succeeded. This also limits how often nudges can be sent.
                    await System.Threading.Tasks.Task.Delay(1200);
                    nudgeBtn.IsEnabled = true;
                }
            };
            var contentStack = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Padding = new Thickness(14),
                Spacing = 4,
                Width = 290,
                Children =
    {
        headerStack,
        muteRow,
        micLabel,
        micSlider,
        screenLabel,
        screenSlider,
        nudgeBtn
    }
            };

            // Dark rounded card (RGB 28,28,32 with a 58,58,66 border) that wraps the content and
            // forms the visible body of the flyout.
            var card = new Microsoft.UI.Xaml.Controls.Border
            {
                CornerRadius = new CornerRadius(12),
                Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 28, 28, 32)),
                BorderBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 58, 58, 66)),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(8),
                Child = contentStack
            };

            var flyout = new Microsoft.UI.Xaml.Controls.Flyout
            {
                Content = card,
                Placement = Microsoft.UI.Xaml.Controls.Primitives.FlyoutPlacementMode.Right
            };

            flyout.ShowAt(anchor);
        }
        /// <summary>
        /// Sends a participant's settings straight to the page's `lkUpdateParticipantVolume`, with
        /// the identity as a double-quoted JavaScript string.
        /// </summary>
        private async System.Threading.Tasks.Task AplicarVolumenHtml(string identity, ParticipantSettings participant)
        {
            // Invariant culture keeps the decimal point, so 0.5 is written as 0.5 and not 0,5. A
            // comma would split the value into two JavaScript arguments.
            string mic = participant.MicVolume.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string screen = participant.ScreenVolume.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string muted = participant.Muted ? "true" : "false";

            await ExecJsAsync($@"    window.lkUpdateParticipantVolume(
        ""{EscapeJs(identity)}"",
        {mic},
        {screen},
        {muted}
    );");
        }



        /// <summary>
        /// Null becomes an empty string. Backslashes are doubled first, so the backslashes added
        /// later for quotes are not doubled again; for example a"b becomes a\"b.
        /// </summary>
        private static string EscapeJs(string s)
            => (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");


        /// <summary>
        /// Looks up an entry by exact, case-sensitive identity. If none exists, it appends one at
        /// full volume and unmuted, and returns it without saving.
        /// </summary>
        private LandaBex.Models.Voip.ParticipantSettings GetOrCreateParticipant(
    LandaBex.Models.Voip.VoipConfig config,
    string identity)
        {
            var participant = config.Participants.FirstOrDefault(x => x.Identity == identity);
            if (participant != null)
                return participant;

            participant = new LandaBex.Models.Voip.ParticipantSettings
            {
                Identity = identity,
                MicVolume = 1.0,
                ScreenVolume = 1.0,
                Muted = false
            };

            config.Participants.Add(participant);
            return participant;
        }
        /// <summary>
        /// Takes the microphone device ID from the saved settings, not from the web page, and maps
        /// it to a display name. It runs synchronously despite the Task return type.
        /// </summary>
        private async Task<string> GetActiveDeviceName()
        {
            var settings = SettingsManager.Settings;
            string deviceId = settings.VoipMicrophoneDevice;

            return GetDeviceNameFromId(deviceId);
        }
        /// <summary>
        /// A blank ID gives "default". Otherwise the method searches active endpoints in both
        /// directions for a case-insensitive ID match and returns its friendly name. If there is no
        /// match or enumeration fails, it returns the ID itself, so the label always has some text.
        /// </summary>
        public static string GetDeviceNameFromId(string deviceId)
        {
            if (string.IsNullOrWhiteSpace(deviceId))
                return "default";

            try
            {
                using var enumerator = new MMDeviceEnumerator();

                MMDeviceCollection devices =
                    enumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active);

                foreach (MMDevice d in devices)
                {
                    // Each enumerated device is disposed as soon as it has been checked, including
                    // the one whose name is returned.
                    using (d)
                    {
                        if (d.ID.Equals(deviceId, StringComparison.OrdinalIgnoreCase))
                            return d.FriendlyName;
                    }
                }
            }
            catch
            {
                // fallback seguro
            }

            return deviceId; // último fallback (evita romper UI)
        }
        /// <summary>
        /// Expects a JSON array of device objects. A missing or null `deviceId`, `label` or `kind`
        /// becomes an empty string, so consumers never see null fields.
        /// </summary>
        private static List<MediaDeviceDto> ParseDevices(JsonElement arr)
        {
            var result = new List<MediaDeviceDto>();

            foreach (var el in arr.EnumerateArray())
            {
                result.Add(new MediaDeviceDto
                {
                    deviceId = el.TryGetProperty("deviceId", out var d) ? d.GetString() ?? "" : "",
                    label = el.TryGetProperty("label", out var l) ? l.GetString() ?? "" : "",
                    kind = el.TryGetProperty("kind", out var k) ? k.GetString() ?? "" : "",
                });
            }

            return result;
        }
        public Task RequestDevicesAsync()
            => ExecJsAsync("window.lkGetDevices && window.lkGetDevices();");

        /// <summary>
        /// `JsonSerializer.Serialize` produces a quoted, escaped JavaScript string literal (or
        /// `null`), so any device ID can be embedded safely in the script text.
        /// </summary>
        public Task SetInputDeviceAsync(string deviceId)
            => ExecJsAsync($"window.lkSetInputDevice && window.lkSetInputDevice({JsonSerializer.Serialize(deviceId)});");

        public Task SetOutputDeviceAsync(string deviceId)
            => ExecJsAsync($"window.lkSetOutputDevice && window.lkSetOutputDevice({JsonSerializer.Serialize(deviceId)});");
        /// <summary>
        /// `bool.ToString()` yields "True" or "False", so it is lower-cased to form a valid
        /// JavaScript literal.
        /// </summary>
        public Task SetMicEnabledAsync(bool enabled)
            => ExecJsAsync($"window.lkSetMicEnabled && window.lkSetMicEnabled({enabled.ToString().ToLowerInvariant()});");

        public Task DisconnectVoipAsync()
            => ExecJsAsync("window.lkDisconnect && window.lkDisconnect();");

        private void SetDevice(string texto)
        {
                TB_Device.Text = texto;
        }
        /// <summary>
        /// The ID returned by the page only decides whether anything is shown. The displayed name
        /// comes from `GetActiveDeviceName`, which reads the saved setting.
        /// </summary>
        private async Task MostrarDispositivoActivoAsync()
        {
            string deviceId = await GetActiveInputDeviceIdAsync();

            if (string.IsNullOrWhiteSpace(deviceId))
            {
                Console.WriteLine("No se pudo obtener deviceId");
                return;
            }

            string devicename = await GetActiveDeviceName();
            SetDevice(devicename ?? "");
        }

        /// <summary>
        /// A blank result or the literal text null gives null. Otherwise the surrounding quotes of
        /// the serialized string are removed; for example "abc" in quotes becomes abc.
        /// </summary>
        public async Task<string> GetActiveInputDeviceIdAsync()
        {
            string result = await EvalJsAsync("window.lkGetActiveInputDevice && window.lkGetActiveInputDevice();");

            if (string.IsNullOrWhiteSpace(result) || result == "null")
                return null;

            return result.Trim().Trim('"');
        }

        /// <summary>
        /// The flag and button text change only after the script call completes. If it throws, both
        /// stay as they were and the error appears in the status line.
        /// </summary>
        private async void ShareScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool nuevoEstado = !_isScreenSharing;
                await ExecJsAsync($"window.lkToggleScreenShare && window.lkToggleScreenShare({nuevoEstado.ToString().ToLowerInvariant()});");
                _isScreenSharing = nuevoEstado;
                BtnShareScreen.Content = _isScreenSharing ? "🛑 Detener pantalla" : "🖥 Compartir pantalla";
            }
            catch (Exception ex)
            {
                SetEstado("❌ Error pantalla: " + ex.Message, Colors.Red);
            }
        }

        /// <summary>
        /// Same toggle pattern as screen sharing: compute the next state, send it, then commit the
        /// flag and the label only on success.
        /// </summary>
        private async void Webcam_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool nuevoEstado = !_isWebcamActive;
                await ExecJsAsync($"window.lkToggleWebcam && window.lkToggleWebcam({nuevoEstado.ToString().ToLowerInvariant()});");
                _isWebcamActive = nuevoEstado;
                BtnWebcam.Content = _isWebcamActive ? "🛑 Detener webcam" : "📷 Activar webcam";
            }
            catch (Exception ex)
            {
                SetEstado("❌ Error webcam: " + ex.Message, Colors.Red);
            }
        }

        /// <summary>
        /// First requests an app token using the client-credentials grant, then checks it with a
        /// second request that uses the token. The token is returned only if both requests succeed.
        /// </summary>
        public async Task<string> GetAppAccessTokenAsync()
        {
            string clientId = "YOUR_APP_ID";
            string clientSecret = "YOUR_APP_SECRET";

            using var httpClient = new HttpClient();

            // Paso 1: obtener token
            string tokenUrl = $"https://graph.facebook.com/oauth/access_token" +
                              $"?client_id={clientId}&client_secret={clientSecret}&grant_type=client_credentials";

            var tokenResponse = await httpClient.GetAsync(tokenUrl);
            // A non-success status throws with the response body included, so the caller sees the
            // server's error text.
            if (!tokenResponse.IsSuccessStatusCode)
            {
                string error = await tokenResponse.Content.ReadAsStringAsync();
                throw new Exception("Error obteniendo token Meta: " + error);
            }

            string tokenJson = await tokenResponse.Content.ReadAsStringAsync();

            using var tokenDoc = JsonDocument.Parse(tokenJson);
            var tokenRoot = tokenDoc.RootElement;

            // `GetProperty` throws if `access_token` is missing; a present but empty value is
            // rejected just below.
            string token = tokenRoot.GetProperty("access_token").GetString();

            if (string.IsNullOrWhiteSpace(token))
                throw new Exception("Meta devolvió token vacío.");

            // Paso 2: validar que el token funciona consultando la app
            string validateUrl = $"https://graph.facebook.com/v19.0/app" +
                                 $"?access_token={Uri.EscapeDataString(token)}";

            var validateResponse = await httpClient.GetAsync(validateUrl);
            if (!validateResponse.IsSuccessStatusCode)
            {
                string error = await validateResponse.Content.ReadAsStringAsync();
                throw new Exception("Token inválido: " + error);
            }

            return token;
        }
        /// <summary>
        /// Acts only when the clicked link's data context is a chat message with a URL. It then
        /// opens only absolute http or https addresses through the shell, so other schemes are
        /// ignored.
        /// </summary>
        private void OpenExternalLink_Click(object sender, RoutedEventArgs e)
        {
            if (sender is HyperlinkButton button &&
                button.DataContext is ChatMessageItemModel item &&
                !string.IsNullOrWhiteSpace(item.Url))
            {
                if (Uri.TryCreate(item.Url, UriKind.Absolute, out var uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = uri.ToString(),
                        UseShellExecute = true
                    });
                }
            }
        }
        /// <summary>
        /// Takes the participant array reported by the page and adds a default entry for each new,
        /// non-blank identity. Anything that is not an array is ignored.
        /// </summary>
        private void AsegurarParticipantesEnConfig(System.Text.Json.JsonElement participants)
        {
            if (participants.ValueKind != System.Text.Json.JsonValueKind.Array)
                return;

            bool cambios = false;

            foreach (var p in participants.EnumerateArray())
            {
                if (!p.TryGetProperty("identity", out var idEl))
                    continue;

                string identity = idEl.GetString();
                if (string.IsNullOrWhiteSpace(identity))
                    continue;

                // The check runs against the live list, so an identity repeated in the input is
                // added only once: its second occurrence finds the entry added by the first.
                bool yaExiste = _voipConfig.Participants.Any(x => x.Identity == identity);

                if (!yaExiste)
                {
                    _voipConfig.Participants.Add(new LandaBex.Models.Voip.ParticipantSettings
                    {
                        Identity = identity,
                        MicVolume = 1.0,
                        ScreenVolume = 1.0,
                        Muted = false
                    });

                    cambios = true;
                }
            }

            // Saves once at the end, and only if at least one participant was added, so repeated
            // calls with known participants do not write to disk.
            if (cambios)
                LandaBex.Helpers.Voip.VoipConfigHelper.Save(_voipConfig);
        }
    }
}
