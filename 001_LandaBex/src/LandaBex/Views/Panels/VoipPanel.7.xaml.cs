/*
 * Bridges the panel's WinUI controls to a call page in the WebView: each action serializes its
 * arguments with System.Text.Json and runs a script that calls a window.lk* function only when the
 * page defines it, so a missing function is a silent no-op. Controller and keyboard input is
 * matched against button mappings, turned into an arcade button name and a numeric code, and sent
 * as one JSON payload. Device names come from Windows audio endpoints, and local sound files
 * become URLs under a fixed host before they play in the room. Toggle handlers flip shared flags
 * that ActualizarIconosVoip reads to pick icons, and new participants are appended to the shared
 * _voipConfig and saved.
 */
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Devices;
using LandaBex.Models.Voip;
using LandaBex.Services.Calmezo;
using LandaBex.Services.Voip;
using LandaBex.Utils;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Gaming.Input;
using Windows.Storage;
using Windows.System;
using UiPoint = Windows.Foundation.Point;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        // ════════════════════════════════════════════════════════════
        // MANDOS Y TECLADO → BOTONES ARCADE
        // ════════════════════════════════════════════════════════════

        private static bool IsPreferredControllerInputMatch(
            string mappingCode,
            ControllerInputEvent input)
        {
            // A mapping code only takes part in this match when it carries this prefix, in any
            // letter case; the rest of the code is the display name to compare.
            const string prefix = "Preferred:";

            if (string.IsNullOrWhiteSpace(mappingCode) ||
                !mappingCode.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return false;

            // For example, "Preferred:Xbox Controller" leaves "Xbox Controller", which matches a
            // DisplayName of "xbox-controller" through the normalized comparison below.
            string preferred = mappingCode.Substring(prefix.Length);

            // Tries an exact case-insensitive match first, then a looser one with spaces, hyphens
            // and underscores removed. A null DisplayName normalizes to "", so it still matches a
            // code that is just "Preferred:".
            return string.Equals(preferred, input.DisplayName, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(
                       NormalizeControllerDisplay(preferred),
                       NormalizeControllerDisplay(input.DisplayName),
                       StringComparison.OrdinalIgnoreCase);
        }

        private static string NormalizeControllerDisplay(string value)
        {
            // Returns "" for null or blank input, so callers can compare the result without null
            // checks.
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;

            return value
                .Replace(" ", string.Empty)
                .Replace("-", string.Empty)
                .Replace("_", string.Empty);
        }

        private static string KeyboardToInputCode(string keyboardKey)
        {
            if (string.IsNullOrWhiteSpace(keyboardKey))
                return string.Empty;

            // The key is trimmed and lower-cased first, so "  Up Arrow " and "up arrow" give the
            // same code.
            string key = keyboardKey.Trim().ToLowerInvariant();

            // Named keys map to fixed codes, and a single letter or digit is upper-cased ("a"
            // gives "Key:A"). Any other text is upper-cased whole, so "f1" gives "Key:F1" and
            // "page down" gives "Key:PAGE DOWN", keeping its space.
            return key switch
            {
                "up arrow" => "Key:Up",
                "down arrow" => "Key:Down",
                "left arrow" => "Key:Left",
                "right arrow" => "Key:Right",
                "enter" => "Key:Enter",
                "tab" => "Key:Tab",
                "space" => "Key:Space",
                _ when key.Length == 1 && char.IsLetterOrDigit(key[0])
                    => $"Key:{char.ToUpperInvariant(key[0])}",
                _ => "Key:" + key.ToUpperInvariant()
            };
        }

        private Task EnviarPulsacionArcadeAsync(
            ControllerButtonMapping mapping,
            ControllerInputEvent input)
        {
            // One payload carries both the press state and the source device, so the page gets
            // press and release events alike. buttonCode is null for actions with no numeric code
            // and is serialized as JSON null.
            var payload = new
            {
                action = mapping.ActionId,
                button = ToArcadeButton(mapping.ActionId),
                buttonCode = ToEmulatorJsButtonCode(mapping.ActionId),
                label = mapping.Label,
                input = input.InputCode,
                inputLabel = input.DisplayName,
                pressed = input.IsPressed,
                deviceId = input.DeviceId,
                deviceName = input.DeviceName
            };

            // The serialized object is inserted directly as a JavaScript object literal in the
            // call below.
            string json = JsonSerializer.Serialize(payload);

            return ExecJsAsync(
                "window.lkSendArcadeInput && window.lkSendArcadeInput(" + json + ");"
            );
        }

        private static string ToArcadeButton(string actionId)
        {
            // Matching is case-insensitive, and the result is always upper case; an unknown action
            // is passed through upper-cased ("a" gives "A"). Null or empty gives "", and COIN is
            // sent as SELECT.
            return actionId?.ToUpperInvariant() switch
            {
                null or "" => string.Empty,
                "DPAD_UP" => "UP",
                "DPAD_DOWN" => "DOWN",
                "DPAD_LEFT" => "LEFT",
                "DPAD_RIGHT" => "RIGHT",
                "COIN" => "SELECT",
                var other => other
            };
        }

        private static int? ToEmulatorJsButtonCode(string actionId)
        {
            // Unknown or null actions give null rather than a default code. COIN and SELECT share
            // one code, consistent with ToArcadeButton sending COIN as SELECT.
            return actionId?.ToUpperInvariant() switch
            {
                "B" => 8,
                "A" => 0,
                "Y" => 9,
                "X" => 1,
                "L" => 10,
                "R" => 11,
                "L2" => 12,
                "R2" => 13,
                "SELECT" => 2,
                "COIN" => 2,
                "START" => 3,
                "DPAD_UP" => 4,
                "DPAD_DOWN" => 5,
                "DPAD_LEFT" => 6,
                "DPAD_RIGHT" => 7,
                "LEFT_STICK_RIGHT" => 16,
                "LEFT_STICK_LEFT" => 17,
                "LEFT_STICK_DOWN" => 18,
                "LEFT_STICK_UP" => 19,
                "RIGHT_STICK_RIGHT" => 20,
                "RIGHT_STICK_LEFT" => 21,
                "RIGHT_STICK_DOWN" => 22,
                "RIGHT_STICK_UP" => 23,
                _ => null
            };
        }

        // ════════════════════════════════════════════════════════════
        // DISPOSITIVOS DE AUDIO
        // ════════════════════════════════════════════════════════════

        private async Task<string> GetActiveDeviceName()
        {
            // Reads the device id saved in settings, not the one the page reports, and resolves it
            // to a friendly name.
            LauncherSettings settings = SettingsManager.Settings;
            return GetDeviceNameFromId(settings.VoipMicrophoneDevice);
        }

        public static string GetDeviceNameFromId(string deviceId)
        {
            // A missing id is shown as "default" rather than looked up.
            if (string.IsNullOrWhiteSpace(deviceId))
                return "default";

            try
            {
                using var enumerator = new MMDeviceEnumerator();
                // Lists active endpoints of both flows, so a capture or a render id can be
                // resolved.
                var devices = enumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active);

                foreach (MMDevice device in devices)
                {
                    // Ids are compared case-insensitively.
                    using (device)
                    {
                        if (device.ID.Equals(deviceId, StringComparison.OrdinalIgnoreCase))
                            return device.FriendlyName;
                    }
                }
            }
            catch
            {
            }

            // Reached when no active endpoint matches or enumeration throws (errors are
            // swallowed), so the caller still gets the raw id to display.
            return deviceId;
        }

        private static List<MediaDeviceDto> ParseDevices(JsonElement arr)
        {
            var list = new List<MediaDeviceDto>();

            // EnumerateArray throws if the element is not a JSON array, so callers must pass the
            // array itself.
            foreach (JsonElement d in arr.EnumerateArray())
            {
                // A missing property or a JSON null becomes "", so every field of the DTO is
                // non-null.
                list.Add(new MediaDeviceDto
                {
                    deviceId = d.TryGetProperty("deviceId", out JsonElement idEl) ? idEl.GetString() ?? "" : "",
                    label = d.TryGetProperty("label", out JsonElement labelEl) ? labelEl.GetString() ?? "" : "",
                    kind = d.TryGetProperty("kind", out JsonElement kindEl) ? kindEl.GetString() ?? "" : ""
                });
            }

            return list;
        }

        public Task RequestDevicesAsync() =>
            ExecJsAsync("window.lkGetDevices && window.lkGetDevices();");

        /// <summary>
        /// The id is serialized as a JSON string, so quotes and backslashes in it are escaped
        /// before it is placed in the script.
        /// </summary>
        public Task SetInputDeviceAsync(string deviceId) =>
            ExecJsAsync("window.lkSetInputDevice && window.lkSetInputDevice(" + JsonSerializer.Serialize(deviceId) + ");");

        public Task SetOutputDeviceAsync(string deviceId) =>
            ExecJsAsync("window.lkSetOutputDevice && window.lkSetOutputDevice(" + JsonSerializer.Serialize(deviceId) + ");");

        /// <summary>
        /// bool.ToString gives "True" or "False"; lower-casing turns it into a JavaScript literal.
        /// </summary>
        public Task SetMicEnabledAsync(bool enabled) =>
            ExecJsAsync("window.lkSetMicEnabled && window.lkSetMicEnabled(" + enabled.ToString().ToLowerInvariant() + ");");

        public Task DisconnectVoipAsync() =>
            ExecJsAsync("window.lkDisconnect && window.lkDisconnect();");

        // ════════════════════════════════════════════════════════════
        // SONIDOS LOCALES EN LA SALA
        // ════════════════════════════════════════════════════════════

        private async Task TryPlayCalmezoSoundInCurrentVoipAsync(string filePath)
        {
            // Playback needs a live call, an initialized WebView core and an existing file;
            // otherwise the call returns without doing anything.
            if (!_isConnected ||
                LiveKitWebView?.CoreWebView2 == null ||
                !File.Exists(filePath))
                return;

            string url = BuildCalmezoDataUrl(filePath);
            // An empty URL means the file lies outside the storage root or its path could not be
            // resolved.
            if (string.IsNullOrWhiteSpace(url))
                return;

            // Passes the URL and the file name without extension, both JSON-escaped, to the page
            // function.
            await ExecJsAsync(
                $"window.lkPlayLocalSoundToRoom &&\n" +
                $"window.lkPlayLocalSoundToRoom(\n" +
                $"    {JsonSerializer.Serialize(url)},\n" +
                $"    {JsonSerializer.Serialize(Path.GetFileNameWithoutExtension(filePath))}\n" +
                $");"
            );
        }

        private static string BuildCalmezoDataUrl(string filePath)
        {
            try
            {
                string root = Path.GetFullPath(CalmezoStorageService.RootFolder);
                string full = Path.GetFullPath(filePath);
                // Paths are made absolute first so the relative path reflects the real location
                // even when the input is relative.
                string relative = Path.GetRelativePath(root, full);

                // A relative path that starts with ".." or is still rooted (for example on another
                // drive) lies outside the root, so no URL is built.
                if (relative.StartsWith("..", StringComparison.Ordinal) ||
                    Path.IsPathRooted(relative))
                    return string.Empty;

                // Each segment is percent-escaped and joined with "/". For example, with root
                // C:\data and file C:\data\sons\a b.mp3, the relative path "sons\a b.mp3" becomes
                // "sons/a%20b.mp3".
                string path = string.Join(
                    "/",
                    relative
                        .Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar })
                        .Where(part => !string.IsNullOrWhiteSpace(part))
                        .Select(Uri.EscapeDataString)
                );

                return "https://calmezodata/" + path;
            }
            catch
            {
                // Any path error, such as invalid characters, yields the same empty result as a
                // path outside the root.
                return string.Empty;
            }
        }

        // ════════════════════════════════════════════════════════════
        // DISPOSITIVO ACTIVO
        // ════════════════════════════════════════════════════════════

        private void SetDevice(string texto)
        {
            TB_Device.Text = texto;
        }

        private async Task MostrarDispositivoActivoAsync()
        {
            // The id from the page only gates the update; the name shown comes from settings via
            // GetActiveDeviceName.
            string? deviceId = await GetActiveInputDeviceIdAsync();

            if (string.IsNullOrWhiteSpace(deviceId))
            {
                Console.WriteLine("No se pudo obtener deviceId");
                return;
            }

            string devicename = await GetActiveDeviceName();
            SetDevice(devicename ?? "");
        }

        public async Task<string?> GetActiveInputDeviceIdAsync()
        {
            string result = await EvalJsAsync(
                "window.lkGetActiveInputDevice && window.lkGetActiveInputDevice();"
            );

            // The result is treated as JSON text: the literal "null" (the function missing or
            // returning null) and blank results both mean no device.
            if (string.IsNullOrWhiteSpace(result) || result == "null")
                return null;

            // Strips the surrounding quotes of a JSON string result to leave the bare id.
            return result.Trim().Trim('"');
        }

        // ════════════════════════════════════════════════════════════
        // HELPERS GENÉRICOS PARA ICONOS Y BOTONES
        // ════════════════════════════════════════════════════════════

        private void SetButtonIcon(
            Image imageControl,
            ref string? currentFileName,
            string fileName)
        {
            // The ref field caches the last file name, so an unchanged state does not reload the
            // bitmap.
            if (string.Equals(currentFileName, fileName, StringComparison.Ordinal))
                return;

            currentFileName = fileName;

            // Icons are loaded from the package's Assets/Buttons folder by file name.
            imageControl.Source = new BitmapImage(
                new Uri($"ms-appx:///Assets/Buttons/{fileName}")
            );
        }

        private static void SetButtonEnabledIfChanged(
            Button button,
            ref bool? currentValue,
            bool enabled)
        {
            // A null cache means the state is unknown, so the first call always sets IsEnabled.
            if (currentValue.HasValue && currentValue.Value == enabled)
                return;

            currentValue = enabled;
            button.IsEnabled = enabled;
        }

        private void ActualizarIconosVoip()
        {
            // Each icon follows its flag: the "_off" image is shown while the flag is true, the
            // "_on" image while it is false.
            SetButtonIcon(
                ImgMuteMic,
                ref _currentMuteMicIcon,
                _isMuted ? "microfono_off.png" : "microfono_on.png"
            );

            SetButtonIcon(
                ImgMuteOutput,
                ref _currentMuteOutputIcon,
                _isOutputMuted ? "volumen_off.png" : "volumen_on.png"
            );

            SetButtonIcon(
                ImgShareScreen,
                ref _currentShareScreenIcon,
                _isScreenSharing ? "sherescreen_off.png" : "sherescreen_on.png"
            );

            SetButtonIcon(
                ImgWebcam,
                ref _currentWebcamIcon,
                _isWebcamActive ? "webcam_off.png" : "webcam_on.png"
            );
        }

        private async void ShareScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is flipped before the script runs, and the new value is sent as the
                // requested state rather than asking the page to toggle.
                bool nuevoEstado = !_isScreenSharing;

                await ExecJsAsync(
                    $"window.lkToggleScreenShare && window.lkToggleScreenShare({nuevoEstado.ToString().ToLowerInvariant()});"
                );
                _isScreenSharing = nuevoEstado;

                ActualizarIconosVoip();
            }
            catch (Exception ex)
            {
                // Errors are reported in the status line instead of being thrown, because an async
                // void handler has no caller to catch them.
                SetEstado("❌ Error pantalla: " + ex.Message, Colors.Red);
            }
        }

        private async void Webcam_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool nuevoEstado = !_isWebcamActive;

                await ExecJsAsync(
                    $"window.lkToggleWebcam && window.lkToggleWebcam({nuevoEstado.ToString().ToLowerInvariant()});"
                );
                _isWebcamActive = nuevoEstado;

                ActualizarIconosVoip();
            }
            catch (Exception ex)
            {
                SetEstado("❌ Error webcam: " + ex.Message, Colors.Red);
            }
        }

        // ==============================================
        // Task que obtiene y valida token de app de Meta
        // ==============================================
        public async Task<string> GetAppAccessTokenAsync()
        {
            string clientId = "YOUR_META_APP_ID";
            string clientSecret = "YOUR_META_APP_SECRET";

            using HttpClient httpClient = new HttpClient();

            // Requests an app token with the client-credentials grant; any non-success status
            // throws with the response body in the message.
            string tokenUrl =
                $"https://graph.facebook.com/oauth/access_token" +
                $"?client_id={clientId}" +
                $"&client_secret={clientSecret}" +
                $"&grant_type=client_credentials";

            HttpResponseMessage tokenResponse =
                await httpClient.GetAsync(tokenUrl);

            if (!tokenResponse.IsSuccessStatusCode)
            {
                string error =
                    await tokenResponse.Content.ReadAsStringAsync();

                throw new Exception("Error obteniendo token Meta: " + error);
            }

            string tokenJson =
                await tokenResponse.Content.ReadAsStringAsync();

            using JsonDocument tokenDoc =
                JsonDocument.Parse(tokenJson);

            // GetProperty throws if the response has no access_token field; a null or blank value
            // is rejected just below.
            string token =
                tokenDoc.RootElement
                    .GetProperty("access_token")
                    .GetString();

            if (string.IsNullOrWhiteSpace(token))
                throw new Exception("Meta devolvió token vacío.");

            // The token is checked with a second request to the app endpoint, and the token is
            // returned only if that request also succeeds.
            string validateUrl =
                "https://graph.facebook.com/v19.0/app?access_token=" +
                Uri.EscapeDataString(token);

            HttpResponseMessage validateResponse =
                await httpClient.GetAsync(validateUrl);

            if (!validateResponse.IsSuccessStatusCode)
            {
                string error =
                    await validateResponse.Content.ReadAsStringAsync();

                throw new Exception("Token inválido: " + error);
            }

            return token;
        }

        // ==============================================
        // Abre link externo
        // ==============================================
        private void OpenExternalLink_Click(
            object sender,
            RoutedEventArgs e)
        {
            // Only chat items whose data context carries a non-blank Url are considered.
            if (sender is HyperlinkButton btn &&
                btn.DataContext is ChatMessageItemModel item &&
                !string.IsNullOrWhiteSpace(item.Url))
            {
                // Relative or malformed URLs are ignored.
                if (!Uri.TryCreate(item.Url, UriKind.Absolute, out Uri? uri))
                    return;

                // Only http and https links reach the shell; other schemes are dropped without a
                // message.
                if (uri.Scheme != Uri.UriSchemeHttp &&
                    uri.Scheme != Uri.UriSchemeHttps)
                    return;

                // UseShellExecute hands the URL to the system's default handler.
                Process.Start(new ProcessStartInfo
                {
                    FileName = uri.ToString(),
                    UseShellExecute = true
                });
            }
        }

        private void AsegurarParticipantesEnConfig(JsonElement participants)
        {
            // A non-array value is ignored, so an unexpected payload leaves the config unchanged.
            if (participants.ValueKind != JsonValueKind.Array)
                return;

            bool cambiado = false;

            foreach (var p in participants.EnumerateArray())
            {
                // Entries without a string identity are skipped.
                if (!p.TryGetProperty("identity", out JsonElement identityEl))
                    continue;

                var identity = identityEl.GetString();
                if (string.IsNullOrWhiteSpace(identity)) continue;

                // Identities are compared with ==, which is ordinal and case-sensitive, so
                // identities that differ only in case are stored as separate participants.
                bool yaExiste = _voipConfig.Participants.Any(x => x.Identity == identity);

                if (!yaExiste)
                {
                    // New participants start at full mic and screen volume, unmuted; existing
                    // entries are never changed here.
                    _voipConfig.Participants.Add(
                        new Models.Voip.ParticipantSettings
                        {
                            Identity = identity,
                            MicVolume = 1.0,
                            ScreenVolume = 1.0,
                            Muted = false
                        }
                    );

                    cambiado = true;
                }
            }

            // The config is saved once, and only if at least one participant was added.
            if (cambiado)
                VoipConfigHelper.Save(_voipConfig);
        }
    }
}
