/*
 * Fills the settings page's VoIP device pickers and handles two maintenance buttons. Microphones
 * and speakers come from the Core Audio API through NAudio. Webcams come from a WMI query on
 * camera-class Plug and Play entities. Each list is bound to its combo box with Name for display
 * and Id for value, and RestaurarSeleccion then reselects the id held in the combo's Tag. When
 * preciso is false, the webcam path selects a saved or capture-style camera, persists it through
 * ConfigManager and starts a preview; the buttons clear the icon cache or download a fresh
 * voip.html, each reporting through a Windows toast.
 */
using LandaBex.Controllers.Emulator;
using LandaBex.Controllers.LunaLauncher;
using LandaBex.Controllers.PcGames;
using LandaBex.Controllers.Shortcuts;
using LandaBex.Controllers.SteamGames;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using LandaBex.Helpers.Games;
using LandaBex.Helpers.MainWindow;
using LandaBex.Helpers.Profile;
using LandaBex.Helpers.Utils;
using LandaBex.Models.Cache;
using LandaBex.Models.Games;
using LandaBex.Models.Settings;
using LandaBex.Models.Settings.Dock;
using LandaBex.Models.Settings.SidebarModels;
using LandaBex.Models.Torrents;
using LandaBex.Models.UserProfile;
using LandaBex.Views.Panels.Utils;
using LandaBex.Views.Sidebar;
using InutilLauncherX_WIU.Models.Apps.Emulator;
using InutilLauncherX_WIU.Models.Epic;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using WinIU.Models.Servers;
using Windows.Foundation;
using Windows.System;
using LandaBex.Models.Devices;
using NAudio.CoreAudioApi;

namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel : Page
{
    /// <summary>
    /// Empties the icon cache through CacheHelper and confirms with a toast that uses the launcher
    /// icon from the application folder.
    /// </summary>
    private void BTN_ClearCacheIconos_Click(object sender, RoutedEventArgs e)
    {
        CacheHelper.ClearCacheIconos();
        WindowsToastHelper.Enviar(
            "Inutil Launcher",
            "✅ Caché de iconos eliminada",
            Path.Combine(AppContext.BaseDirectory, "Assets/Icons/InutilInside.ico"));
    }

    /// <summary>
    /// Loads the three device lists in order. The microphone and speaker loaders share this single
    /// try, so an exception in CargarMicrofonos skips the speaker and webcam lists; the webcam
    /// loader catches its own errors.
    /// </summary>
    private void CargarDispositivosVoip()
    {
        try
        {
            // ===============================
            // 🎤 MICRÓFONOS
            // ===============================
            CargarMicrofonos();

            // ===============================
            // 🔊 ALTAVOCES
            // ===============================
            CargarAltavoces();

            // ===============================
            // 📷 WEBCAMS
            // ===============================
            CargarWebcams();
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"❌ Error cargando dispositivos VoIP: {ex.Message}");
        }
    }
    /// <summary>
    /// Builds the microphone list from active capture endpoints. A default entry goes first so that
    /// RestaurarSeleccion's index 0 fallback lands on the Windows default device.
    /// </summary>
    private void CargarMicrofonos()
    {
        var devices = new List<VoipDeviceItem>();

        devices.Add(new VoipDeviceItem
        {
            Id = "default",
            Name = "Usar dispositivo por defecto de Windows"
        });

        // The enumerator is disposed when the method ends. Each endpoint is disposed once its ID
        // and friendly name are copied, so the bound list holds only strings.
        using var enumerator = new MMDeviceEnumerator();
        var input = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);

        foreach (var dev in input)
        {
            using (dev)
            {
                devices.Add(new VoipDeviceItem
                {
                    Id = dev.ID,
                    Name = dev.FriendlyName
                });
            }
        }

        // The binding paths must match VoipDeviceItem property names. SelectedValue then reads and
        // writes the endpoint ID rather than the item.
        CB_MicrophoneDevices.DisplayMemberPath = "Name";
        CB_MicrophoneDevices.SelectedValuePath = "Id";
        CB_MicrophoneDevices.ItemsSource = devices;
        RestaurarSeleccion(CB_MicrophoneDevices);
    }

    /// <summary>
    /// Follows the same steps as CargarMicrofonos, but over active render endpoints, and fills the
    /// output combo box.
    /// </summary>
    private void CargarAltavoces()
    {
        var devices = new List<VoipDeviceItem>();

        devices.Add(new VoipDeviceItem
        {
            Id = "default",
            Name = "Usar dispositivo por defecto de Windows"
        });

        using var enumerator = new MMDeviceEnumerator();
        var output = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);

        foreach (var dev in output)
        {
            using (dev)
            {
                devices.Add(new VoipDeviceItem
                {
                    Id = dev.ID,
                    Name = dev.FriendlyName
                });
            }
        }

        CB_OutputDevices.DisplayMemberPath = "Name";
        CB_OutputDevices.SelectedValuePath = "Id";
        CB_OutputDevices.ItemsSource = devices;
        RestaurarSeleccion(CB_OutputDevices);
    }

    /// <summary>
    /// Lists cameras through WMI and binds them. Unless preciso is true, it then picks a camera to
    /// select, save and preview; when preciso is true it only reveals the webcam processor border.
    /// Any exception is logged and the method returns.
    /// </summary>
    private async void CargarWebcams()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT * FROM Win32_PnPEntity WHERE PNPClass='Camera'");

            var cams = new List<VoipDeviceItem>();

            // index counts cameras in query order and feeds only the fallback values. For example,
            // a third camera with no DeviceID or Name gets Id "cam_2" and Name "Cámara 2".
            int index = 0;

            foreach (ManagementObject cam in searcher.Get())
            {
                cams.Add(new VoipDeviceItem
                {
                    Id = cam["DeviceID"]?.ToString() ?? $"cam_{index}",
                    Name = cam["Name"]?.ToString() ?? $"Cámara {index}"
                });

                index++;
            }

            // ---- LLENAR COMBOBOX (SIEMPRE, aunque no se muestre) ----
            CB_OutputWebCam.DisplayMemberPath = "Name";
            // Unlike the audio lists, this one has no default entry, so RestaurarSeleccion's index
            // 0 fallback selects the first camera found.
            CB_OutputWebCam.SelectedValuePath = "Id";
            CB_OutputWebCam.ItemsSource = cams;
            RestaurarSeleccion(CB_OutputWebCam);

            if (!preciso)
            {
                // wcConfig is read only for WebcamDeviceId. Each save below loads a fresh
                // configuration object before writing.
                var wcConfig = ConfigManager.Load();
                // -----------------------------------------
            // 🔥 AUTO-SELECCIÓN INTELIGENTE DE WEBCAM
            // -----------------------------------------
            if (cams.Count > 0 && string.IsNullOrEmpty(wcConfig.WebcamDeviceId))
            {
                
                    // With cameras found and no stored webcam id, the first name containing Cam
                    // Link, Capture Card, Capture Device or UVC (case-insensitive) is chosen. If
                    // none matches, nothing is selected or saved.
                    var unityCam = cams.FirstOrDefault(c =>
                        c.Name.Contains("Cam Link", StringComparison.OrdinalIgnoreCase) ||
                        c.Name.Contains("Capture Card", StringComparison.OrdinalIgnoreCase) ||
                        c.Name.Contains("Capture Device", StringComparison.OrdinalIgnoreCase) ||
                        c.Name.Contains("UVC", StringComparison.OrdinalIgnoreCase));

                    if (unityCam != null)
                    {
                        // The chosen id is written to both CameraPanel and CameraApps, each of
                        // which is also enabled, and then saved. The preview then starts in
                        // imgWebcamPreview.
                        CB_OutputWebCam.SelectedValue = unityCam.Id;

                        // Guardar en configuración
                        var cfg = ConfigManager.Load();

                        // Camera panel config
                        cfg.CameraPanel.Enabled = true;
                        cfg.CameraPanel.DeviceId = unityCam.Id;

                        // También camera apps config (para Unity/Discord)
                        cfg.CameraApps.Enabled = true;
                        cfg.CameraApps.DeviceId = unityCam.Id;

                        ConfigManager.Save(cfg);

                    System.Diagnostics.Debug.WriteLine($"📷 Webcam detectada: {unityCam.Name}");
                    // Mostrar preview automáticamente
                    MainWindow.Instance.CameraManager.StartCutoutPreview(imgWebcamPreview);
                }
                    
            }
            else
            {
                // This branch also runs when the camera list is empty, whether or not an id is
                // stored; both lookups then return null and nothing happens. A stored id that
                // matches a current camera is selected and previewed without saving anything.
                var storedCam = cams.FirstOrDefault(c => c.Id == wcConfig.WebcamDeviceId);

                if (storedCam != null)
                {
                    CB_OutputWebCam.SelectedValue = storedCam.Id;
                    MainWindow.Instance.CameraManager.StartCutoutPreview(imgWebcamPreview);

                    System.Diagnostics.Debug.WriteLine($"📷 Webcam mostrada: {storedCam.Name}");
                }
                else
                {
                    // When the stored id matches no current camera, the same name search runs
                    // without the UVC term. A camera matched only by UVC is therefore not picked
                    // here.
                    var unityCam = cams.FirstOrDefault(c =>
                        c.Name.Contains("Cam Link", StringComparison.OrdinalIgnoreCase) ||
                        c.Name.Contains("Capture Card", StringComparison.OrdinalIgnoreCase) ||
                        c.Name.Contains("Capture Device", StringComparison.OrdinalIgnoreCase));

                    if (unityCam != null)
                    {
                        CB_OutputWebCam.SelectedValue = unityCam.Id;

                        // Guardar en configuración
                        var cfg = ConfigManager.Load();

                        // Camera panel config
                        cfg.CameraPanel.Enabled = true;
                        cfg.CameraPanel.DeviceId = unityCam.Id;

                        // También camera apps config (para Unity/Discord)
                        cfg.CameraApps.Enabled = true;
                        cfg.CameraApps.DeviceId = unityCam.Id;
                        ConfigManager.Save(cfg);
                        System.Diagnostics.Debug.WriteLine($"📷 Webcam detectada: {unityCam.Name}");
                        // Mostrar preview automáticamente
                        MainWindow.Instance.CameraManager.StartCutoutPreview(imgWebcamPreview);
                    }
                }
            }
            } else
            {
                // With preciso set, the list is still filled but no camera is auto-selected; the
                // processor border is shown instead.
                BorderWebcamProcessor.Visibility = Visibility.Visible;
            }
            } 
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"❌ Error cargando webcams: {ex.Message}");
        }
    }

    /// <summary>
    /// Reselects the device whose Id equals the combo's Tag as text. A null Tag leaves the
    /// selection untouched. A Tag matching no item, such as an unplugged device, falls back to the
    /// first item.
    /// </summary>
    private void RestaurarSeleccion(ComboBox combo)
    {
        if (combo.Tag == null)
            return;

        string tag = combo.Tag.ToString();

        foreach (var item in combo.Items)
        {
            if (item is VoipDeviceItem dev && dev.Id == tag)
            {
                combo.SelectedValue = dev.Id;
                return;
            }
        }

        combo.SelectedIndex = 0; // Por si el dispositivo ya no existe
    }
    /// <summary>
    /// Pushes the VoIP configuration to the HTML panel. It completes without doing anything when
    /// the main window or its VoIP panel is not available.
    /// </summary>
    private async Task EnviarConfiguracionVoipAsync()
    {
        if (MainWindow.Instance?.VoipPanel != null)
            await MainWindow.Instance.VoipPanel.EnviarConfigAlHtmlAsync();
    }
    // ===============================
    // 🔄 BOTÓN DE ACTUALIZAR VOIP.HTML
    // ===============================
    private async void BTN_ActualizarVoipHtml_Click(object sender, RoutedEventArgs e)
    {
        // Replaces Assets/voip.html with the downloaded page, writing the file only after the
        // whole download has succeeded. Any failure, including the 15-second timeout, an HTTP
        // error status or a write error, appears as an error toast with the exception message.
        try
        {
            using var client = new System.Net.Http.HttpClient();
            client.Timeout = TimeSpan.FromSeconds(15);

            string url = "https://voip-assets.example/files/voip.html";
            string html = await client.GetStringAsync(url);

            // Carpeta Assets junto al ejecutable (runtime)
            string basePath = AppContext.BaseDirectory;
            string assetsFolder = Path.Combine(basePath, "Assets");
            // CreateDirectory succeeds when the folder already exists, and WriteAllTextAsync
            // overwrites any earlier voip.html.
            string voipPath = Path.Combine(assetsFolder, "voip.html");

            // Asegurarnos de que la carpeta existe
            Directory.CreateDirectory(assetsFolder);

            // Guardar html actualizado
            await File.WriteAllTextAsync(voipPath, html);

            // The success toast uses the settings icon from the application folder, as does the
            // error toast below.
            WindowsToastHelper.Enviar(
                "VoIP actualizado",
                "✔ VoIP actualizado correctamente",
                Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png")
            );
        }
        catch (Exception ex)
        {
            WindowsToastHelper.Enviar(
                "Error actualización VoIP",
                $"❌ {ex.Message}",
                Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png")
            );
        }
    }

}
