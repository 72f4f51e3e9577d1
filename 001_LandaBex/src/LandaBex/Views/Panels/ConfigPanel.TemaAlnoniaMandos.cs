/*
 * Code-behind for the settings page. It covers the theme preview and avatar files, and the mapping
 * of keyboard and controller inputs. The preview shows the gamertag and avatar, taking each from
 * the first non-blank source: the live session, then the saved local session, then settings. The
 * avatar helpers crop images to a centred 100x100 square and swap the result in through a
 * temporary file. For input mapping, the page keeps one row per action of the selected system
 * profile, filling it from saved mappings or from the profile defaults. Controller events are
 * moved onto the UI thread. While a row is capturing, the first press from any device is assigned
 * to that row and saved. The _updatingControllerSelection flag stops changes made in code from
 * being saved again or reloading the rows.
 */
using LandaBex;
using LandaBex.Models.Devices;
using LandaBex.Models.Emulator;
using LandaBex.Services.Emulator;
using LandaBex.Services.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Threading.Tasks;
using InutilPanel;
using global::Windows.Storage.Pickers;
using global::Windows.Media;
using Image = System.Drawing.Image;

namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel : Page
{
    /// <summary>
    /// Sets the preview's background, gamertag, avatar and status text. Any failure, such as an
    /// invalid base64 avatar, is caught and shown in the status text instead.
    /// </summary>
    private async Task LoadAlnoniaThemePreviewAsync()
    {
        try
        {
            if (File.Exists(AlnoniaBackgroundPath))
                IMG_AlnoniaThemePreview.Source = new BitmapImage(new Uri(AlnoniaBackgroundPath));

            var gamertag = GetAlnoniaGamertag();
            TB_AlnoniaGamertag.Text = gamertag;
            TB_AlnoniaGamertagPreview.Text = gamertag;

            // A prepared custom avatar file on disk takes priority. The session's base64 image is
            // used only when that file is missing or yields nothing.
            BitmapImage? avatar = null;
            var customAvatarPath = GetPreparedAlnoniaCustomAvatarPath();
            if (File.Exists(customAvatarPath))
                avatar = await LoadBitmapImageFromFileAsync(customAvatarPath);

            avatar ??= await LoadBitmapImageFromBase64Async(GetAlnoniaAvatarBase64());
            if (avatar is not null)
                IMG_AlnoniaAvatarPreview.Source = avatar;

            // The status shows the file size in bytes, read from disk at this moment.
            TB_AlnoniaUiStatus.Text = File.Exists(AlnoniaUiPath)
                ? $"theme_inutil.ui cargado como base binaria ({new FileInfo(AlnoniaUiPath).Length} bytes)."
                : "No se encontro theme_inutil.ui en el theme Inutil.";
        }
        catch (Exception ex)
        {
            TB_AlnoniaUiStatus.Text = "No se pudo cargar la preview Alnonia: " + ex.Message;
        }
    }

    private static string GetAlnoniaGamertag()
    {
        // Priority goes to the live session user, then the locally stored session, then settings,
        // then the fixed "ALNONIA". The local session is reloaded on every call.
        var localSession = WinIU3_Dalletro_Launcher.Helpers.Auth.LoginSessionManager.CargarSesion();
        return FirstNotEmpty(
            WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag,
            localSession?.Gamertag,
            SettingsManager.Settings.Gamertag,
            "ALNONIA");
    }

    private static string GetAlnoniaAvatarBase64()
    {
        // The final empty string makes the result never null, so callers get an empty array and a
        // null image when no avatar exists.
        var localSession = WinIU3_Dalletro_Launcher.Helpers.Auth.LoginSessionManager.CargarSesion();
        return FirstNotEmpty(
            WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.ImagenBase64,
            localSession?.ImagenBase64,
            string.Empty);
    }

    /// <summary>
    /// Returns the first value that is not null or whitespace, or an empty string. For ("", "  ",
    /// "Ana"), the result is "Ana".
    /// </summary>
    private static string FirstNotEmpty(params string?[] values)
    {
        return values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;
    }

    /// <summary>
    /// Prefers the first path that exists on disk. If none exists, it returns the first non-blank
    /// path, so callers still get a target to create.
    /// </summary>
    private static string FirstExistingPath(params string?[] paths)
    {
        return paths.FirstOrDefault(path => !string.IsNullOrWhiteSpace(path) && File.Exists(path)) ?? paths.FirstOrDefault(path => !string.IsNullOrWhiteSpace(path)) ?? string.Empty;
    }

    /// <summary>
    /// The folder is named after the theme file without its extension, under the user's local
    /// application data folder.
    /// </summary>
    private static string GetPreparedAlnoniaThemeFolder()
    {
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher",
            "SmartMonitorThemes",
            Path.GetFileNameWithoutExtension(AlnoniaUiPath));
    }

    private static string GetPreparedAlnoniaCustomAvatarPath()
    {
        return Path.Combine(GetPreparedAlnoniaThemeFolder(), "Avatar_Custom_100x100.jpg");
    }

    private static string GetPreparedAlnoniaSessionAvatarPath()
    {
        return Path.Combine(GetPreparedAlnoniaThemeFolder(), "Avatar_Session_100x100.jpg");
    }

    private static Task<string> GenerateInutilThemePackageAsync(string gamertag, string avatarPath, string manifestPath)
    {
        throw new NotSupportedException("Compilador Inutil Theme pendiente: falta documentar/descifrar el formato .ui -> img.dat para generarlo sin la app oficial.");
    }

    /// <summary>
    /// Overwrites a fixed byte range of the theme file in place. The file must exist and be at
    /// least offset plus length bytes long, or it throws before anything is written.
    /// </summary>
    private static void PatchInutilThemeGamertag(string uiPath, string gamertag)
    {
        if (!File.Exists(uiPath))
            throw new FileNotFoundException("No se encontro la theme base Inutil.", uiPath);

        var bytes = File.ReadAllBytes(uiPath);
        if (bytes.Length < InutilThemeGamertagOffset + InutilThemeGamertagLength)
            throw new InvalidDataException("theme_inutil.ui no tiene el tamano esperado para parchear el gamertag.");

        // The field always has exactly InutilThemeGamertagLength characters, so the loop below
        // never runs past the text or the key.
        var field = NormalizeFixedLengthText(gamertag, InutilThemeGamertagLength);
        // Each character is XORed with the key byte at the same index. The cast keeps only the low
        // eight bits, so characters above one byte lose their high bits.
        for (var i = 0; i < InutilThemeGamertagLength; i++)
            bytes[InutilThemeGamertagOffset + i] = (byte)(field[i] ^ InutilThemeGamertagXorKey[i]);

        File.WriteAllBytes(uiPath, bytes);
    }

    /// <summary>
    /// Trims the value, cuts it to length, and pads it with trailing spaces. With length 8, " Ana "
    /// becomes "Ana" plus five spaces, and "Alexander99" becomes "Alexande". Null or whitespace
    /// input becomes all spaces.
    /// </summary>
    private static string NormalizeFixedLengthText(string value, int length)
    {
        value = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
        if (value.Length > length)
            value = value[..length];
        return value.PadRight(length, ' ');
    }

    /// <summary>
    /// Returns null for an empty or missing base64 string. Malformed base64 throws from the decoder
    /// rather than returning null.
    /// </summary>
    private static async Task<BitmapImage?> LoadBitmapImageFromBase64Async(string base64)
    {
        var bytes = DecodeBase64Image(base64);
        if (bytes.Length == 0)
            return null;

        return await LoadBitmapImageFromBytesAsync(bytes);
    }

    private static async Task<BitmapImage?> LoadBitmapImageFromFileAsync(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            return null;

        var bytes = await File.ReadAllBytesAsync(path);
        if (bytes.Length == 0)
            return null;

        return await LoadBitmapImageFromBytesAsync(bytes);
    }

    /// <summary>
    /// Accepts both raw base64 and data-URI text. Everything up to the first comma is dropped, so
    /// "data:image/png;base64,AAAA" decodes "AAAA".
    /// </summary>
    private static byte[] DecodeBase64Image(string base64)
    {
        if (string.IsNullOrWhiteSpace(base64))
            return Array.Empty<byte>();

        var comma = base64.IndexOf(',');
        if (comma >= 0)
            base64 = base64[(comma + 1)..];

        return Convert.FromBase64String(base64);
    }

    /// <summary>
    /// Decodes the session avatar and writes it as a 100x100 image. The output format comes from
    /// the extension of outputPath.
    /// </summary>
    private static void SaveAvatar100x100(string avatarBase64, string outputPath)
    {
        var bytes = DecodeBase64Image(avatarBase64);
        using var input = new MemoryStream(bytes);
        using var image = Image.FromStream(input);
        SaveImage100x100(image, outputPath);
    }

    /// <summary>
    /// Always writes JPEG, whatever the extension of outputPath.
    /// </summary>
    private static void SaveImage100x100Jpeg(string inputPath, string outputPath)
    {
        using var image = Image.FromFile(inputPath);
        SaveImage100x100(image, outputPath, forceJpeg: true);
    }

    /// <summary>
    /// Renders the source into a 100x100 bitmap on a black background, then saves it next to the
    /// target under a unique temporary name. The temporary file then replaces the target, so the
    /// target is never a half-written file.
    /// </summary>
    private static void SaveImage100x100(Image source, string outputPath, bool forceJpeg = false)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(outputPath)!);
        var tempPath = Path.Combine(Path.GetDirectoryName(outputPath)!, $"{Path.GetFileNameWithoutExtension(outputPath)}.{Guid.NewGuid():N}.tmp{Path.GetExtension(outputPath)}");

        using var bitmap = new Bitmap(100, 100);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(System.Drawing.Color.Black);
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

            // Crops the larger side to a centred square before scaling. A 200x100 source gives
            // sourceWidth 100 and sourceX 50. A 100x300 source gives sourceHeight 100 and sourceY
            // 100. A square source is drawn whole.
            var sourceAspect = (float)source.Width / source.Height;
            var targetAspect = 1f;
            var sourceWidth = source.Width;
            var sourceHeight = source.Height;
            var sourceX = 0;
            var sourceY = 0;

            if (sourceAspect > targetAspect)
            {
                sourceWidth = source.Height;
                sourceX = (source.Width - sourceWidth) / 2;
            }
            else if (sourceAspect < targetAspect)
            {
                sourceHeight = source.Width;
                sourceY = (source.Height - sourceHeight) / 2;
            }

            graphics.DrawImage(
                source,
                new Rectangle(0, 0, 100, 100),
                new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);
        }

        var extension = Path.GetExtension(outputPath);
        // The output is JPEG for .jpg or .jpeg, or when forced. Any other extension produces PNG.
        var format = forceJpeg || extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
            ? ImageFormat.Jpeg
            : ImageFormat.Png;
        bitmap.Save(tempPath, format);
        // File.Replace needs an existing destination, so a first-time save moves the temporary
        // file into place instead. The null argument means no backup is kept.
        if (File.Exists(outputPath))
            File.Replace(tempPath, outputPath, null);
        else
            File.Move(tempPath, outputPath);
    }

    /// <summary>
    /// Unsubscribes from the singleton controller service and the panel manager before disposing
    /// it. Otherwise, events arriving after unload would still reach this page and its controls.
    /// </summary>
    private async void ConfigPanel_Unloaded(object sender, RoutedEventArgs e)
    {
        GameControllerService.Instance.DevicesChanged -= GameControllerService_DevicesChanged;
        GameControllerService.Instance.InputChanged -= GameControllerService_InputChanged;
        _panelManager.MetricsUpdated -= PanelManager_MetricsUpdated;
        _panelManager.TelemetryError -= PanelManager_TelemetryError;
        await _panelManager.DisposeAsync();
    }

    // ========================================================
    // MAPEO DE MANDOS
    // ========================================================

    private void CargarMapeosMandos()
    {
        // Builds one row per action in the selected profile's defaults. The system comes from the
        // combo box if set, otherwise from the saved system id. The device comes from the combo
        // box if set, otherwise from the saved device id.
        var savedMappings = SettingsManager.Settings.ControllerMappings ?? new List<ControllerButtonMapping>();
        var selectedProfile = CB_ControllerSystems.SelectedItem as EmulatorControlProfile
            ?? EmulatorControlProfiles.GetOrDefault(SettingsManager.Settings.ControllerSelectedSystemId);
        var defaults = GetDefaultControllerMappings(selectedProfile);
        var selectedDeviceId = (CB_ControllerDevices.SelectedItem as ControllerDeviceItem)?.Id
            ?? SettingsManager.Settings.ControllerSelectedDeviceId;

        _controllerMappingRows.Clear();

        foreach (var defaultMapping in defaults)
        {
            // A saved mapping matches when the system and action are the same and the device
            // matches. A blank device on either side also matches. When several match, the first
            // one in the saved list wins.
            var saved = savedMappings.FirstOrDefault(x =>
                x.SystemId.Equals(defaultMapping.SystemId, StringComparison.OrdinalIgnoreCase) &&
                (string.IsNullOrWhiteSpace(x.DeviceId) || string.IsNullOrWhiteSpace(selectedDeviceId) || x.DeviceId.Equals(selectedDeviceId, StringComparison.OrdinalIgnoreCase)) &&
                x.ActionId.Equals(defaultMapping.ActionId, StringComparison.OrdinalIgnoreCase));

            _controllerMappingRows.Add(new ControllerMappingRow
            {
                SystemId = defaultMapping.SystemId,
                ActionId = defaultMapping.ActionId,
                Label = defaultMapping.Label,
                KeyboardInputCode = saved?.KeyboardInputCode ?? defaultMapping.KeyboardInputCode,
                KeyboardDisplay = saved?.KeyboardDisplay ?? defaultMapping.KeyboardDisplay,
                ControllerInputCode = saved?.ControllerInputCode ?? saved?.InputCode ?? defaultMapping.ControllerInputCode,
                ControllerInputDisplay = saved?.ControllerInputDisplay ?? saved?.DisplayName ?? defaultMapping.ControllerInputDisplay
            });
        }
    }

    /// <summary>
    /// Only the first preferred controller input of each binding is used. It is stored as
    /// "Preferred:&lt;name&gt;", or as an empty code with the label "-" when that input is None.
    /// </summary>
    private static IReadOnlyList<ControllerButtonMapping> GetDefaultControllerMappings(EmulatorControlProfile profile)
    {
        return profile.Bindings.Select(binding =>
        {
            var preferredController = binding.PreferredControllerInputs.FirstOrDefault();
            var preferredInputCode = preferredController == EmulatorControllerInputCode.None ? string.Empty : $"Preferred:{preferredController}";
            return new ControllerButtonMapping
            {
                SystemId = profile.SystemId,
                ActionId = binding.ActionId,
                Label = binding.Label,
                KeyboardInputCode = KeyboardToInputCode(binding.KeyboardKey),
                KeyboardDisplay = binding.KeyboardDisplay,
                ControllerInputCode = preferredInputCode,
                ControllerInputDisplay = preferredController == EmulatorControllerInputCode.None ? "-" : preferredController.ToString()
            };
        }).ToList();
    }

    /// <summary>
    /// Picks the saved system, then the "arcade" profile, then the first profile. It then reloads
    /// the picture and the rows, whether or not a profile was found.
    /// </summary>
    private void RestaurarSistemaMandos()
    {
        var selectedId = SettingsManager.Settings.ControllerSelectedSystemId;
        var selected = (CB_ControllerSystems.ItemsSource as IEnumerable<EmulatorControlProfile>)?
            .FirstOrDefault(x => x.SystemId.Equals(selectedId, StringComparison.OrdinalIgnoreCase))
            ?? (CB_ControllerSystems.ItemsSource as IEnumerable<EmulatorControlProfile>)?
                .FirstOrDefault(x => x.SystemId.Equals("arcade", StringComparison.OrdinalIgnoreCase))
            ?? (CB_ControllerSystems.ItemsSource as IEnumerable<EmulatorControlProfile>)?.FirstOrDefault();
        if (selected != null)
            CB_ControllerSystems.SelectedItem = selected;

        ActualizarVistaPerfilMando(selected);
        CargarMapeosMandos();
    }

    private void ActualizarVistaPerfilMando(EmulatorControlProfile? profile)
    {
        TB_ControllerProfileName.Text = profile?.DisplayName ?? "Perfil";
        CargarImagenPerfilMando(profile?.ImagePath);
    }

    /// <summary>
    /// Any failure to build the image URI falls back to DefaultControllerImageUri. Load failures
    /// that happen later are handled by IMG_ControllerProfile_ImageFailed.
    /// </summary>
    private void CargarImagenPerfilMando(string? imagePath)
    {
        try
        {
            IMG_ControllerProfile.Source = string.IsNullOrWhiteSpace(imagePath)
                ? new BitmapImage(DefaultControllerImageUri)
                : new BitmapImage(new Uri(imagePath));
        }
        catch
        {
            IMG_ControllerProfile.Source = new BitmapImage(DefaultControllerImageUri);
        }
    }

    private void IMG_ControllerProfile_ImageFailed(object sender, Microsoft.UI.Xaml.ExceptionRoutedEventArgs e)
    {
        IMG_ControllerProfile.Source = new BitmapImage(DefaultControllerImageUri);
    }

    /// <summary>
    /// Maps the profile's key names to "Key:" codes. "Up Arrow" gives "Key:Up", "a" gives "Key:A",
    /// and "f1" gives "Key:F1". Blank input gives an empty code.
    /// </summary>
    private static string KeyboardToInputCode(string keyboardKey)
    {
        if (string.IsNullOrWhiteSpace(keyboardKey))
            return string.Empty;

        var key = keyboardKey.Trim().ToLowerInvariant();
        return key switch
        {
            "up arrow" => "Key:Up",
            "down arrow" => "Key:Down",
            "left arrow" => "Key:Left",
            "right arrow" => "Key:Right",
            "enter" => "Key:Enter",
            "tab" => "Key:Tab",
            "space" => "Key:Space",
            _ when key.Length == 1 && char.IsLetterOrDigit(key[0]) => $"Key:{char.ToUpperInvariant(key[0])}",
            _ => "Key:" + key.ToUpperInvariant()
        };
    }

    /// <summary>
    /// The flag is set while the list is replaced and the selection restored, so the
    /// selection-changed handler neither saves settings nor reloads rows. The previously saved
    /// device is reselected when it is still present; otherwise the first device is selected.
    /// </summary>
    private void RefrescarMandosUI()
    {
        var devices = GameControllerService.Instance.GetDevices().ToList();
        var selectedId = SettingsManager.Settings.ControllerSelectedDeviceId;
        _updatingControllerSelection = true;
        CB_ControllerDevices.DisplayMemberPath = "Summary";
        CB_ControllerDevices.SelectedValuePath = "Id";
        CB_ControllerDevices.ItemsSource = devices;
        var selected = devices.FirstOrDefault(x => x.Id == selectedId) ?? devices.FirstOrDefault();
        if (selected != null)
            CB_ControllerDevices.SelectedItem = selected;
        _updatingControllerSelection = false;

        TB_ControllerStatus.Text = devices.Count == 0
            ? "Sin mandos detectados"
            : $"{devices.Count} mando(s) detectado(s)";
    }

    /// <summary>
    /// The service may raise this event off the UI thread, so the refresh is queued on the page's
    /// dispatcher.
    /// </summary>
    private void GameControllerService_DevicesChanged(object? sender, EventArgs e)
    {
        DispatcherQueue.TryEnqueue(RefrescarMandosUI);
    }

    private void GameControllerService_InputChanged(object? sender, ControllerInputEvent e)
    {
        DispatcherQueue.TryEnqueue(() =>
        {
            var capturing = _capturingControllerMapping;
            var selectedDevice = CB_ControllerDevices.SelectedItem as ControllerDeviceItem;

            // When not capturing, input from devices other than the selected one is ignored.
            // During capture, any device is accepted.
            if (capturing == null && selectedDevice != null && selectedDevice.Id != e.DeviceId)
                return;

            var inputDisplay = GetControllerInputDisplay(e.InputCode, e.DisplayName);
            if (e.IsPressed)
                TB_LastControllerInput.Text = $"Ultima pulsacion: {inputDisplay} ({e.DeviceName})";

            // Only presses are handled from here on. Releases update nothing.
            if (e.IsPressed)
                HighlightAssignedControllerInput(e.InputCode);

            if (capturing == null || !e.IsPressed)
                return;

            // The device that produced the capture becomes the selected device. The flag stops
            // that selection change from saving settings or reloading the rows.
            var device = GameControllerService.Instance.GetDevices().FirstOrDefault(x => x.Id == e.DeviceId);
            if (device != null)
            {
                _updatingControllerSelection = true;
                CB_ControllerDevices.SelectedItem = device;
                _updatingControllerSelection = false;
            }

            capturing.ControllerInputCode = e.InputCode;
            capturing.ControllerInputDisplay = inputDisplay;
            capturing.IsCapturingController = false;
            TB_LastControllerInput.Text = $"{capturing.Label} asignado a {inputDisplay}";
            _capturingControllerMapping = null;
            // Clearing the capture state before saving means the next press is treated as normal
            // input.
            GuardarMapeosMandosActuales();
        });
    }

    /// <summary>
    /// Flashes only the first row bound to this code for 220 ms. The method is async void, so each
    /// press starts its own independent flash.
    /// </summary>
    private async void HighlightAssignedControllerInput(string inputCode)
    {
        var row = _controllerMappingRows.FirstOrDefault(x => x.ControllerInputCode.Equals(inputCode, StringComparison.OrdinalIgnoreCase));
        if (row == null)
            return;

        row.IsHighlighted = true;
        await Task.Delay(220);
        row.IsHighlighted = false;
    }

    /// <summary>
    /// Turns device codes into 1-based labels. "Button:0" gives "Boton 1", "Axis:2:+" gives "Eje 3
    /// +", "Switch:0:Up" gives "Hat 1 Up", and "Preferred:A" gives "A". Anything else falls back to
    /// the event's name, or to the raw code.
    /// </summary>
    private static string GetControllerInputDisplay(string inputCode, string fallback)
    {
        if (string.IsNullOrWhiteSpace(inputCode))
            return string.IsNullOrWhiteSpace(fallback) ? "-" : fallback;

        if (inputCode.StartsWith("Button:", StringComparison.OrdinalIgnoreCase) &&
            int.TryParse(inputCode["Button:".Length..], out var button))
        {
            return $"Boton {button + 1}";
        }

        if (inputCode.StartsWith("Axis:", StringComparison.OrdinalIgnoreCase))
        {
            var parts = inputCode.Split(':');
            if (parts.Length == 3 && int.TryParse(parts[1], out var axis))
                return $"Eje {axis + 1} {parts[2]}";
        }

        if (inputCode.StartsWith("Switch:", StringComparison.OrdinalIgnoreCase))
        {
            var parts = inputCode.Split(':');
            if (parts.Length == 3 && int.TryParse(parts[1], out var hat))
                return $"Hat {hat + 1} {parts[2]}";
        }

        if (inputCode.StartsWith("Preferred:", StringComparison.OrdinalIgnoreCase))
            return inputCode["Preferred:".Length..];

        return string.IsNullOrWhiteSpace(fallback) ? inputCode : fallback;
    }

    /// <summary>
    /// Drops any pending capture, waits for the service to rearm detection, then repopulates the
    /// device list.
    /// </summary>
    private async void BTN_RefreshControllers_Click(object sender, RoutedEventArgs e)
    {
        _capturingControllerMapping = null;
        TB_ControllerStatus.Text = "Reiniciando deteccion de mandos...";
        await GameControllerService.Instance.RearmDetectionAsync(650);
        RefrescarMandosUI();
    }

    private void CB_ControllerDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_updatingControllerSelection)
            return;

        // Outside capture, a manual device change saves the selection and reloads the rows for
        // that device. During capture, the change instead cancels the capture on the pending row.
        if (_capturingControllerMapping == null)
        {
            GuardarSeleccionMandosActual();
            CargarMapeosMandos();
        }
        else
        {
            _capturingControllerMapping.IsCapturingController = false;
            _capturingControllerMapping = null;
        }
    }

    private void CB_ControllerSystems_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var profile = CB_ControllerSystems.SelectedItem as EmulatorControlProfile;
        if (profile == null)
            return;

        // The view and rows always refresh. The selection is only saved when the change did not
        // come from code.
        if (!_updatingControllerSelection)
            GuardarSeleccionMandosActual();

        ActualizarVistaPerfilMando(profile);
        CargarMapeosMandos();
    }

    /// <summary>
    /// Stores the current system and device ids. Empty selections keep the previously saved values,
    /// falling back to "arcade" and an empty device id.
    /// </summary>
    private void GuardarSeleccionMandosActual()
    {
        var settings = SettingsManager.Settings;
        if (settings is null)
            return;

        settings.ControllerSelectedSystemId = (CB_ControllerSystems.SelectedItem as EmulatorControlProfile)?.SystemId ?? settings.ControllerSelectedSystemId ?? "arcade";
        settings.ControllerSelectedDeviceId = (CB_ControllerDevices.SelectedItem as ControllerDeviceItem)?.Id ?? settings.ControllerSelectedDeviceId ?? string.Empty;

        SettingsManager.Save(settings);
    }
}
