/*
 * Lets the user bind keyboard keys and controller buttons to actions for each system, keeps the
 * local arcade metadata and voice-chat page current, and fills the microphone and speaker pickers.
 * A capture button marks one ControllerMappingRow as waiting. OnKeyDown fills in that row, and
 * GuardarMapeosMandosActuales merges the page's rows into SettingsManager.Settings and saves them.
 * The pending capture lives in two shared fields, and at most one of them is set at a time. Arcade
 * metadata is downloaded, parsed once as a check, written under Assets and then summarised by the
 * same routine that summarises the local file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using LandaBex.Helpers.MainWindow;
using LandaBex.Models.Devices;
using LandaBex.Models.Emulator;
using NAudio.CoreAudioApi;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        /// <summary>
        /// Replaces the stored mappings for the selected system and device with the rows on screen,
        /// keeps every other mapping and saves at once.
        /// </summary>
        private void GuardarMapeosMandosActuales()
        {
            var settings = SettingsManager.Settings;
            // With no loaded settings nothing is stored, so the captured value stays only in the
            // row.
            if (settings == null) return;

            // Falls back to the last saved system and then to "arcade", so the merge always has a
            // system to filter by.
            var currentSystemId = (CB_ControllerSystems.SelectedItem as EmulatorControlProfile)?.SystemId
                ?? settings.ControllerSelectedSystemId ?? "arcade";

            // An empty device id makes every entry with a non-blank device for this system count
            // as another device's mapping, so those entries are kept.
            var currentDeviceId = (CB_ControllerDevices.SelectedItem as ControllerDeviceItem)?.Id
                ?? settings.ControllerSelectedDeviceId ?? string.Empty;

            settings.ControllerSelectedSystemId = currentSystemId;
            settings.ControllerSelectedDeviceId = currentDeviceId;

            var mappings = settings.ControllerMappings ?? new List<ControllerButtonMapping>();
            // With system "arcade" and device "pad1", entries {arcade,pad1} and {arcade,""} are
            // dropped and replaced, while {arcade,pad2} and {snes,pad1} are kept.
            var otherMappings = mappings.Where(x => !x.SystemId.Equals(currentSystemId, StringComparison.OrdinalIgnoreCase) ||
                (!string.IsNullOrWhiteSpace(x.DeviceId) && !x.DeviceId.Equals(currentDeviceId, StringComparison.OrdinalIgnoreCase))).ToList();

            // Every new entry takes the current device id, and InputCode/DisplayName repeat the
            // controller fields.
            otherMappings.AddRange(_controllerMappingRows.Select(x => new ControllerButtonMapping
            {
                SystemId = x.SystemId,
                DeviceId = currentDeviceId,
                ActionId = x.ActionId,
                Label = x.Label,
                KeyboardInputCode = x.KeyboardInputCode,
                KeyboardDisplay = x.KeyboardDisplay,
                ControllerInputCode = x.ControllerInputCode,
                ControllerInputDisplay = x.ControllerInputDisplay,
                InputCode = x.ControllerInputCode,
                DisplayName = x.ControllerInputDisplay
            }));

            settings.ControllerMappings = otherMappings;
            SettingsManager.Save(settings);
        }

        private void BTN_CaptureControllerInput_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks from elements that are not bound to a mapping row.
            if (sender is not FrameworkElement fe || fe.DataContext is not ControllerMappingRow row) return;

            // Clears the flag on whichever row was waiting, of either kind, so only one row shows
            // the capture state.
            if (_capturingControllerMapping != null) _capturingControllerMapping.IsCapturingController = false;
            if (_capturingKeyboardMapping != null) _capturingKeyboardMapping.IsCapturingKeyboard = false;
            _capturingControllerMapping = row;
            _capturingKeyboardMapping = null;
            row.IsCapturingController = true;
            TB_LastControllerInput.Text = "Pulsa el boton del mando que quieres asignar a " + row.Label + ".";
        }

        private void BTN_CaptureKeyboardInput_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not FrameworkElement fe || fe.DataContext is not ControllerMappingRow row) return;

            if (_capturingControllerMapping != null) _capturingControllerMapping.IsCapturingController = false;
            if (_capturingKeyboardMapping != null) _capturingKeyboardMapping.IsCapturingKeyboard = false;
            _capturingKeyboardMapping = row;
            _capturingControllerMapping = null;
            row.IsCapturingKeyboard = true;
            TB_LastControllerInput.Text = "Pulsa una tecla para " + row.Label + "...";
            // Gives the page focus so the next key press reaches OnKeyDown.
            Focus(FocusState.Programmatic);
        }

        protected override void OnKeyDown(KeyRoutedEventArgs e)
        {
            base.OnKeyDown(e);
            // With no keyboard capture pending, keys route normally and are not marked handled.
            if (_capturingKeyboardMapping == null) return;

            // VirtualKey.A is stored as "Key:A" and shown as "A".
            _capturingKeyboardMapping.KeyboardInputCode = $"Key:{e.Key}";
            _capturingKeyboardMapping.KeyboardDisplay = KeyToDisplay(e.Key);
            _capturingKeyboardMapping.IsCapturingKeyboard = false;
            TB_LastControllerInput.Text = _capturingKeyboardMapping.Label + " asignado a " + _capturingKeyboardMapping.KeyboardDisplay;
            // Cleared before saving so later key presses are not captured into the same row.
            _capturingKeyboardMapping = null;
            GuardarMapeosMandosActuales();
            // Marks the key handled so it does not also act on other controls.
            e.Handled = true;
        }

        /// <summary>
        /// Named keys map to fixed labels, and any other key uses its enum name in upper case, so
        /// VirtualKey.Escape shows as "ESCAPE".
        /// </summary>
        private static string KeyToDisplay(Windows.System.VirtualKey key) => key switch
        {
            Windows.System.VirtualKey.Up => "UP",
            Windows.System.VirtualKey.Down => "DOWN",
            Windows.System.VirtualKey.Left => "LEFT",
            Windows.System.VirtualKey.Right => "RIGHT",
            Windows.System.VirtualKey.Enter => "ENTER",
            Windows.System.VirtualKey.Tab => "TAB",
            Windows.System.VirtualKey.Space => "SPACE",
            _ => key.ToString().ToUpperInvariant()
        };

        /// <summary>
        /// Load and download both use this path, so a download replaces the file that the status
        /// line reads.
        /// </summary>
        private static string GetArcadeMetadataPath() =>
            Path.Combine(AppContext.BaseDirectory, "Assets", "arcade-rom-metadata.json");

        private void CargarEstadoArcadeMetadata()
        {
            try
            {
                var ruta = GetArcadeMetadataPath();
                // A missing file is reported in the status text rather than thrown.
                if (!File.Exists(ruta))
                {
                    TXT_ArcadeMetadataStatus.Text = "No hay metadatos locales.";
                    return;
                }

                var json = File.ReadAllText(ruta);
                TXT_ArcadeMetadataStatus.Text = CrearResumenArcadeMetadata(json, File.GetLastWriteTime(ruta));
            }
            catch (Exception ex)
            {
                // Read or parse errors, including those thrown by the summary, end up here as
                // status text.
                TXT_ArcadeMetadataStatus.Text = "No se pudieron leer los metadatos locales: " + ex.Message;
            }
        }

        /// <summary>
        /// Parse errors, or a generatedAtUtc value that is not a string, throw to the caller.
        /// Missing counts are simply left out, and the local time part is always added.
        /// </summary>
        private static string CrearResumenArcadeMetadata(string json, DateTime localWriteTime)
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            var totalGames = GetJsonInt(root, "stats", "totalGames");
            var classifiedGames = GetJsonInt(root, "stats", "classifiedGames");
            var generatedAt = root.TryGetProperty("generatedAtUtc", out var generatedAtElement) ? generatedAtElement.GetString() : null;
            var parts = new List<string>();

            if (totalGames.HasValue) parts.Add($"{totalGames.Value} juegos");
            if (classifiedGames.HasValue) parts.Add($"{classifiedGames.Value} clasificados");
            if (!string.IsNullOrWhiteSpace(generatedAt)) parts.Add("generado: " + generatedAt);
            // Uses the dd/MM/yyyy HH:mm pattern in local time, and the parts are joined with " |
            // ".
            parts.Add($"local: {localWriteTime:dd/MM/yyyy HH:mm}");

            return string.Join(" | ", parts);
        }

        /// <summary>
        /// Returns null unless root.parentName is an object whose propertyName is a number that
        /// fits Int32, so 3000000000 or 1.5 both give null.
        /// </summary>
        private static int? GetJsonInt(JsonElement root, string parentName, string propertyName)
        {
            if (!root.TryGetProperty(parentName, out var parent) ||
                parent.ValueKind != JsonValueKind.Object ||
                !parent.TryGetProperty(propertyName, out var value) ||
                value.ValueKind != JsonValueKind.Number)
            {
                return null;
            }

            return value.TryGetInt32(out var number) ? number : null;
        }

        private async void BTN_ActualizarArcadeMetadata_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while the request runs so repeated clicks cannot start overlapping
            // downloads.
            BTN_ActualizarArcadeMetadata.IsEnabled = false;
            TXT_ArcadeMetadataStatus.Text = "Descargando metadatos...";

            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(20);
                var json = await client.GetStringAsync(ArcadeMetadataUrl);
                // Parsed only as a check. Invalid JSON throws here, before the existing file is
                // overwritten.
                using (JsonDocument.Parse(json))
                {
                }

                var metadataPath = GetArcadeMetadataPath();
                // Makes sure the Assets folder exists before writing.
                Directory.CreateDirectory(Path.GetDirectoryName(metadataPath)!);
                await File.WriteAllTextAsync(metadataPath, json);

                TXT_ArcadeMetadataStatus.Text = CrearResumenArcadeMetadata(json, File.GetLastWriteTime(metadataPath));
                WindowsToastHelper.Enviar("Metadatos Arcade actualizados", "Lista de metadatos descargada correctamente.", Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
            }
            catch (Exception ex)
            {
                TXT_ArcadeMetadataStatus.Text = "Error actualizando metadatos: " + ex.Message;
                WindowsToastHelper.Enviar("Error Arcade", "No se pudieron actualizar los metadatos: " + ex.Message, Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
            }
            finally
            {
                // Re-enabled in every outcome, including a timeout after 20 seconds.
                BTN_ActualizarArcadeMetadata.IsEnabled = true;
            }
        }

        /// <summary>
        /// The loaders run in order, so an exception in one skips the ones after it. It is only
        /// written to debug output.
        /// </summary>
        private void CargarDispositivosVoip()
        {
            try
            {
                CargarMicrofonos();
                CargarAltavoces();
                CargarWebcams();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error cargando dispositivos VoIP: " + ex.Message);
            }
        }

        private void CargarMicrofonos()
        {
            // The "default" entry always sits at index 0, which is the fallback used by
            // RestaurarSeleccion.
            var lista = new List<VoipDeviceItem>
            {
                new VoipDeviceItem
                {
                    Id = "default",
                    Name = "Usar dispositivo por defecto de Windows"
                }
            };

            using var enumerator = new MMDeviceEnumerator();
            // Capture endpoints in the Active state only, so disabled or unplugged microphones are
            // not listed.
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);

            foreach (var device in devices)
            {
                using var deviceHandle = device;
                lista.Add(new VoipDeviceItem
                {
                    Id = device.ID,
                    Name = device.FriendlyName
                });
            }

            CB_MicrophoneDevices.DisplayMemberPath = "Name";
            CB_MicrophoneDevices.SelectedValuePath = "Id";
            CB_MicrophoneDevices.ItemsSource = lista;

            RestaurarSeleccion(CB_MicrophoneDevices);
        }

        private void CargarAltavoces()
        {
            var lista = new List<VoipDeviceItem>
            {
                new VoipDeviceItem
                {
                    Id = "default",
                    Name = "Usar dispositivo por defecto de Windows"
                }
            };

            using var enumerator = new MMDeviceEnumerator();
            // Render endpoints are the output devices, listed after the "default" entry just like
            // the microphones.
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);

            foreach (var device in devices)
            {
                using var deviceHandle = device;
                lista.Add(new VoipDeviceItem
                {
                    Id = device.ID,
                    Name = device.FriendlyName
                });
            }

            CB_OutputDevices.DisplayMemberPath = "Name";
            CB_OutputDevices.SelectedValuePath = "Id";
            CB_OutputDevices.ItemsSource = lista;

            RestaurarSeleccion(CB_OutputDevices);
        }

        private void RestaurarSeleccion(ComboBox combo)
        {
            // When there is no saved value in Tag, the current selection is left as it is.
            if (combo.Tag == null)
                return;

            var valorGuardado = combo.Tag.ToString();

            foreach (var item in combo.Items)
            {
                // Ids are compared exactly and are case-sensitive.
                if (item is VoipDeviceItem device && device.Id == valorGuardado)
                {
                    combo.SelectedValue = device.Id;
                    return;
                }
            }

            // 🔥 IMPORTANTE → si no encuentra → usar default
            combo.SelectedIndex = 0;
        }

        private async Task EnviarConfiguracionVoipAsync()
        {
            // Does nothing when the main window or its voice-chat panel is not available.
            if (MainWindow.Instance?.VoipPanel is not null)
                await MainWindow.Instance.VoipPanel.EnviarConfigAlHtmlAsync();
        }


        /// <summary>
        /// Downloads the voice-chat page with a 15-second timeout and overwrites Assets/voip.html
        /// under the app directory without checking the content. Either outcome is reported with a
        /// toast.
        /// </summary>
        private async void BTN_ActualizarVoipHtml_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(15);

                var url = "https://launcher-files.example/files/voip.html";
                string html = await client.GetStringAsync(url);

                string basePath = AppContext.BaseDirectory;
                string assetsFolder = Path.Combine(basePath, "Assets");
                string voipPath = Path.Combine(assetsFolder, "voip.html");

                // Creates the Assets folder if needed so the write cannot fail because the folder
                // is missing.
                Directory.CreateDirectory(assetsFolder);
                await File.WriteAllTextAsync(voipPath, html);

                WindowsToastHelper.Enviar(
                    "VoIP actualizado",
                    "✔ VoIP actualizado correctamente",
                    Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
            }
            catch (Exception ex)
            {
                WindowsToastHelper.Enviar(
                    "Error actualización VoIP",
                    "❌ " + ex.Message,
                    Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
            }
        }
    }
}
