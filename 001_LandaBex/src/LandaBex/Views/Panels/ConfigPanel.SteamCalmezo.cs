/*
 * Runs the launcher's settings page. It previews the chosen start screen, loads dock colours into
 * the picker, and writes the page back to settings on save. It also manages the cached Steam game
 * list and configures the Calmezo button deck. The XAML controls hold the page state, so most
 * methods read and write them directly and several first check them for null. The Calmezo flow has
 * three steps: InicializarCalmezoPanel binds the collections once, ApplyCalmezoSettingsToUI fills
 * them and the combo boxes from a LauncherSettings, and RefreshCalmezoPreview rebuilds the preview
 * from _calmezoButtons.
 */
using Inutil_Launcher;
using Inutil_Launcher.helpers;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Models.Devices;
using LandaBex.Models.Calmezo;
using LandaBex.Services;
using LandaBex.Services.Calmezo;
using LandaBex.Services.Monitors;
using LibreHardwareMonitor.Hardware;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WinRT.Interop;
using System.Runtime.InteropServices;
using System.Text.Json;
using WinUIEx;
using Windows.Media.Control;
using static SettingsManager;

namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel : Page
{
    /// <summary>
    /// Rewrites the start-screen preview from the preset combo and shows one preview surface. For
    /// example, tag "epic" gives the Epic titles and makes only PreviewEpicSurface visible, while
    /// an unknown tag gets the Steam texts and surface.
    /// </summary>
    private void UpdateVistaInicialPreview()
    {
        // Returns without changes while any required preview control is null; TB_EpicHeroMode is
        // optional and checked separately below.
        if (TB_HomePreviewTitle is null ||
            TB_HomePreviewHero is null ||
            TB_HomePreviewSubtitle is null ||
            TB_HomePreviewBadge is null ||
            TB_HomePreviewPrimaryAction is null ||
            TB_EpicPreviewMode is null ||
            TB_ServersPreviewMode is null ||
            TB_CustomUrlPreview is null ||
            PreviewSteamSurface is null ||
            PreviewTorrentSurface is null ||
            PreviewEpicSurface is null ||
            PreviewCustomSurface is null)
        {
            return;
        }

        // With no selected item or no tag, the preset falls back to "steam" and the Epic mode to
        // "all".
        var preset = (CB_HomePagePreset?.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "steam";
        var epicMode = (CB_EpicFilterMode?.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "all";
        var customUrl = TB_CustomHomePage?.Text?.Trim() ?? string.Empty;

        bool isTorrent = preset.Equals("Torrent", StringComparison.OrdinalIgnoreCase);
        bool isTorrentV2 = preset.Equals("TorrentV2", StringComparison.OrdinalIgnoreCase);
        bool isEpic = preset.Equals("epic", StringComparison.OrdinalIgnoreCase);
        bool isCustom = preset.Equals("custom", StringComparison.OrdinalIgnoreCase);

        // Tuple order is title, hero, subtitle, primary action and badge, matching the assignments
        // below; for "custom" the subtitle is the URL itself, or a prompt when it is blank.
        var previewState = preset switch
        {
            "TorrentV2" => ("Torrent V2", "Ficha IGDB con video y rating", "La pantalla inicial mostrará un torrent enriquecido con carátula, trailer, rating, géneros, plataformas y caché local.", "Ver torrents", "Inicio: Torrent V2"),
            "Torrent" => ("Torrent", "Descargas y compartidos al abrir", "La pantalla inicial priorizará tus descargas activas, colas y contenido compartido.", "Ver descargas", "Inicio: Torrent"),
            "epic" => ("Epic Games", "Ofertas, gratuitos y próximos lanzamientos", "El launcher arrancará mostrando la sección Epic filtrada según tu preferencia.", "Abrir Epic", "Inicio: Epic"),
            "custom" => ("Página personalizada", "Tu web como primera pantalla", string.IsNullOrWhiteSpace(customUrl) ? "Introduce una URL para ver cómo quedará enlazada en el inicio." : customUrl, "Abrir web", "Inicio: Web"),
            _ => ("Steam", "Biblioteca Steam como punto de entrada", "El launcher abrirá con tus juegos de Steam y accesos principales listos para lanzar.", "Ver biblioteca", "Inicio: Steam")
        };

        TB_HomePreviewTitle.Text = previewState.Item1;
        TB_HomePreviewHero.Text = previewState.Item2;
        TB_HomePreviewSubtitle.Text = previewState.Item3;
        TB_HomePreviewPrimaryAction.Text = previewState.Item4;
        TB_HomePreviewBadge.Text = previewState.Item5;

        // The Steam surface shows only when no other flag is set, so any unrecognised preset shows
        // Steam, the same as the switch default.
        PreviewSteamSurface.Visibility = isTorrent || isTorrentV2 || isEpic || isCustom ? Visibility.Collapsed : Visibility.Visible;
        PreviewTorrentSurface.Visibility = isTorrent || isTorrentV2 ? Visibility.Visible : Visibility.Collapsed;
        PreviewEpicSurface.Visibility = isEpic ? Visibility.Visible : Visibility.Collapsed;
        PreviewCustomSurface.Visibility = isCustom ? Visibility.Visible : Visibility.Collapsed;

        // Any mode tag other than "free", "upcoming" or "hide" is labelled as the full catalogue.
        string epicModeLabel = epicMode switch
        {
            "free" => "Solo juegos gratuitos",
            "upcoming" => "Próximamente",
            "hide" => "Sección oculta",
            _ => "Catálogo completo"
        };

        TB_EpicPreviewMode.Text = epicModeLabel;
        if (TB_EpicHeroMode != null)
        {
            TB_EpicHeroMode.Text = epicModeLabel;
        }

        // Comparing with true treats a null toggle the same as an off toggle.
        TB_ServersPreviewMode.Text = TS_ShowOnlyOnlineServers?.IsOn == true
            ? "Solo activos"
            : "Todos los servidores";

        // The URL line only shows a URL for the custom preset; every other preset shows a note
        // that changes apply on save.
        TB_CustomUrlPreview.Text = isCustom
            ? (string.IsNullOrWhiteSpace(customUrl) ? "URL personalizada pendiente." : customUrl)
            : "Los cambios se aplicarán al guardar la configuración.";
    }

    // Cuando el usuario cambia el target del ColorPicker, cargar el color actual del dock correspondiente
    private void CB_ColorTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Does nothing until settings exist, and nothing if the picker control is null.
        var s = SettingsManager.Settings;
        if (s == null) return;
        string target = (CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString();
        if (ColorPicker_DockColor == null) return;
        // Only the "iconos" tag loads the icon background colour; any other tag, including a null
        // one, loads the dock background colour.
        if (target == "iconos")
        {
            ColorPicker_DockColor.Color = ColorHelper.FromHex(s.DockIconBackgroundHex);
        }
        else
        {
            ColorPicker_DockColor.Color = ColorHelper.FromHex(s.DockBackgroundHex);
        }
    }

    /// <summary>
    /// ReadSettingsFromUI runs first, before the VoIP, sidebar, optimisation and fan-curve steps
    /// below.
    /// </summary>
    private void BTN_Guardar_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            ReadSettingsFromUI();
            EnviarConfiguracionVoipAsync();
            MainWindow.Instance?.AplicarSidebarDesdeSettings();
            MainWindow.Instance?.ReloadGameOptimizationMonitor();
            MainWindow.Instance?.ReloadGpuFanCurveMonitor();
            // The status text is built from the value in SettingsManager.Settings after
            // ReadSettingsFromUI has run, not from the toggle directly.
            TB_PerformanceAdminStatus.Text = BuildRunAsAdminStatusText(SettingsManager.Settings.PerformanceRunAsAdministrator);
        }
        catch (Exception ex)
        {
            LandaBex.Helpers.MainWindow.WindowsToastHelper.Enviar("Configuración", "No se pudo guardar la configuración: " + ex.Message, Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
        }
    }

    /// <summary>
    /// Ignores the sender and recomputes from the auto-scan toggle.
    /// </summary>
    private void TS_SteamLoadOnStartup_Toggled(object sender, RoutedEventArgs e)
    {
        UpdateSteamPathState();
    }
    private void UpdateSteamPathState()
    {
        // When auto-scan is on, all four manual Steam path boxes are disabled; a null toggle
        // counts as off, which leaves them editable.
        bool autoDetect = TS_GamesSteamAutoScan?.IsOn ?? false;

        TB_SteamPath.IsEnabled = !autoDetect;
        TB_SteamLibraryVdf.IsEnabled = !autoDetect;
        TB_GamesSteamPath.IsEnabled = !autoDetect;
        TB_GamesSteamLibraryVdf.IsEnabled = !autoDetect;
    }

    /// <summary>
    /// All cache buttons stay disabled for the whole operation, and finally re-enables them even
    /// after an error, so a second refresh or clear cannot start while one is running.
    /// </summary>
    private async void BTN_RefrescarSteamCache_Click(object sender, RoutedEventArgs e)
    {
        SetSteamCacheButtonsEnabled(false);
        try
        {
            await SteamHelper.RecargarDesdeSteam();
            // The list is reloaded before the success dialog, so it is already current when the
            // message appears.
            LoadSteamGamesList();
            await ContentDialogAsync("Caché de juegos Steam refrescada correctamente.");
        }
        catch (Exception ex)
        {
            await ContentDialogAsync("Error al refrescar la caché: " + ex.Message);
        }
        finally
        {
            SetSteamCacheButtonsEnabled(true);
        }
    }

    private async void BTN_BorrarSteamCache_Click(object sender, RoutedEventArgs e)
    {
        SetSteamCacheButtonsEnabled(false);
        try
        {
            // Unlike refresh, the list is reloaded only after the confirmation dialog is awaited.
            await SteamHelper.BorrarCacheSteamAsync(true);
            await ContentDialogAsync("Caché de juegos Steam eliminada.");
            LoadSteamGamesList();
        }
        catch (Exception ex)
        {
            await ContentDialogAsync("Error al borrar la caché: " + ex.Message);
        }
        finally
        {
            SetSteamCacheButtonsEnabled(true);
        }
    }

    /// <summary>
    /// The page has two pairs of Steam cache buttons, and this disables or enables all four
    /// together.
    /// </summary>
    private void SetSteamCacheButtonsEnabled(bool enabled)
    {
        BTN_RefrescarSteamCache.IsEnabled = enabled;
        BTN_BorrarSteamCache.IsEnabled = enabled;
        BTN_GamesRefrescarSteamCache.IsEnabled = enabled;
        BTN_GamesBorrarSteamCache.IsEnabled = enabled;
    }

    private void CB_InutilDockMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox cb && cb.SelectedItem is ComboBoxItem item)
        {
            // A missing tag counts as "auto"; only "manual" shows the custom dock games panel.
            var mode = item.Tag?.ToString() ?? "auto";
            Panel_CustomDockGames.Visibility = mode == "manual"
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Builds the Steam game list from the cache, ticking games whose AppId is in
    /// EnabledGameCloseLauncher.
    /// </summary>
    private void LoadSteamGamesList()
    {
        try
        {
            // Duplicate AppIds keep their first entry and blank AppIds are dropped. For example,
            // AppIds "10", "10" and "" give one item for "10".
            var rawGames = SteamHelper.ObtenerJuegosDesdeCache();

            // Deduplicar por AppId y descartar entradas sin AppId
            var juegos = rawGames
                .Where(j => !string.IsNullOrWhiteSpace(j.AppId))
                .GroupBy(j => j.AppId)
                .Select(g => g.First())
                .ToList();

            // Cargar lista de juegos Steam con cierre del launcher activo
            var closeLauncherList = SettingsManager.Settings.EnabledGameCloseLauncher;
            // A null setting gives an empty set, so every game starts unticked; lookups use the
            // default case-sensitive string comparison.
            var closeLauncherSet = closeLauncherList?.ToHashSet() ?? new HashSet<string>();

            // The display name falls back to the AppId, so an entry with no name still shows
            // something.
            var items = juegos.Select(game => new SteamGameItem
            {
                AppId = game.AppId ?? string.Empty,
                Name = !string.IsNullOrWhiteSpace(game.Name) ? game.Name : game.AppId ?? "Steam",
                IconPath = game.IconPath ?? string.Empty,
                IconSource = CreateSteamIconSource(game.IconPath),
                IsEnabled = closeLauncherSet.Contains(game.AppId)
            }).ToList();

            IR_SteamGames.ItemsSource = items;
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[ConfigPanel] Error cargando lista Steam: {ex.Message}");
            // On failure the list is replaced with an empty one instead of keeping the previous
            // items.
            IR_SteamGames.ItemsSource = Array.Empty<SteamGameItem>();
        }
    }

    /// <summary>
    /// Returns null for a blank or missing path; a path that is not a valid absolute URI throws
    /// inside the try and also gives null.
    /// </summary>
    private static Microsoft.UI.Xaml.Media.ImageSource? CreateSteamIconSource(string? iconPath)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(iconPath) || !File.Exists(iconPath))
                return null;

            return new BitmapImage(new Uri(iconPath, UriKind.Absolute));
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[ConfigPanel] Icono Steam inválido '{iconPath}': {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Storage is ensured before anything is bound, and the two collections are bound once and then
    /// changed in place.
    /// </summary>
    private void InicializarCalmezoPanel()
    {
        CalmezoStorageService.EnsureStorage();
        LV_CalmezoTopButtons.ItemsSource = _calmezoButtons;
        IR_CalmezoPreviewTop.ItemsSource = _calmezoPreviewTop;
        RefreshCalmezoMonitors();
        RefreshCalmezoAudioDevices();
        RefreshCalmezoPreview();
    }

    /// <summary>
    /// _calmezoButtons is cleared and refilled in place so the bound ListView updates;
    /// EnsureDefaultButtons supplies the list that is shown.
    /// </summary>
    private void ApplyCalmezoSettingsToUI(LauncherSettings settings)
    {
        _calmezoButtons.Clear();
        foreach (var button in CalmezoService.EnsureDefaultButtons(settings.CalmezoButtons))
        {
            _calmezoButtons.Add(button);
        }

        TS_CalmezoStart.IsOn = settings.CalmezoStartOnLauncherStart;
        // Each device list is refreshed before its SelectedValue is set, so the saved id can match
        // a current item.
        RefreshCalmezoMonitors();
        CB_CalmezoMonitor.SelectedValue = settings.CalmezoMonitorDeviceName;
        RefreshCalmezoAudioDevices();
        CB_CalmezoSoundOutput.SelectedValue = settings.CalmezoSoundOutputDeviceId;
        TS_CalmezoSoundMonitor.IsOn = settings.CalmezoSoundMonitorEnabled;
        CB_CalmezoSoundMonitor.SelectedValue = settings.CalmezoSoundMonitorDeviceId;

        if (_calmezoButtons.Count > 0)
        {
            // Selecting the first button makes the preview below show that button's children.
            LV_CalmezoTopButtons.SelectedIndex = 0;
        }

        RefreshCalmezoPreview();
    }

    private void RefreshCalmezoMonitors()
    {
        // The current combo selection wins over the saved setting; the saved name is used only
        // while the combo is null or has no value.
        var selectedDevice = CB_CalmezoMonitor?.SelectedValue?.ToString() ?? SettingsManager.Settings.CalmezoMonitorDeviceName;
        var monitors = _monitorsService.GetMonitors()
            .Select(monitor => new CalmezoMonitorOption
            {
                Name = string.IsNullOrWhiteSpace(monitor.FriendlyName) ? monitor.DeviceName : monitor.FriendlyName,
                DeviceName = monitor.DeviceName,
                Bounds = monitor.Bounds,
                WorkArea = monitor.WorkArea,
                PhysicalWidth = monitor.PhysicalWidth,
                PhysicalHeight = monitor.PhysicalHeight,
                DpiX = monitor.DpiX,
                DpiY = monitor.DpiY
            })
            .ToList();

        CB_CalmezoMonitor.ItemsSource = monitors;
        CB_CalmezoMonitor.SelectedValue = selectedDevice;

        // If SelectedValue finds no match, a case-insensitive DeviceName match is tried, then the
        // first monitor, then -1 when there are no monitors.
        if (CB_CalmezoMonitor.SelectedIndex < 0)
        {
            var mainIndex = monitors.FindIndex(monitor => string.Equals(monitor.DeviceName, selectedDevice, StringComparison.OrdinalIgnoreCase));
            if (mainIndex >= 0)
            {
                CB_CalmezoMonitor.SelectedIndex = mainIndex;
            }
        }

        if (CB_CalmezoMonitor.SelectedIndex < 0)
        {
            CB_CalmezoMonitor.SelectedIndex = monitors.Count > 0 ? 0 : -1;
        }
    }

    private void RefreshCalmezoAudioDevices()
    {
        var selectedOutput = CB_CalmezoSoundOutput?.SelectedValue?.ToString() ?? SettingsManager.Settings.CalmezoSoundOutputDeviceId;
        var selectedMonitor = CB_CalmezoSoundMonitor?.SelectedValue?.ToString() ?? SettingsManager.Settings.CalmezoSoundMonitorDeviceId;

        // The "default" entry is always at index 0, so the fallbacks below select the Windows
        // default device when a saved id is no longer present.
        var outputDevices = new List<VoipDeviceItem>
        {
            new()
            {
                Id = "default",
                Name = "Usar dispositivo por defecto de Windows"
            }
        };

        // Only active render endpoints are listed, and the enumerator is disposed when the method
        // returns.
        using var devices = new MMDeviceEnumerator();
        foreach (var device in devices.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
        {
            using var deviceHandle = device;
            outputDevices.Add(new VoipDeviceItem
            {
                Id = device.ID,
                Name = device.FriendlyName
            });
        }

        CB_CalmezoSoundOutput.ItemsSource = outputDevices;
        // ToList gives the monitoring combo its own list instance instead of sharing the output
        // combo's list.
        CB_CalmezoSoundMonitor.ItemsSource = outputDevices.ToList();
        CB_CalmezoSoundOutput.SelectedValue = selectedOutput;
        CB_CalmezoSoundMonitor.SelectedValue = selectedMonitor;

        if (CB_CalmezoSoundOutput.SelectedIndex < 0)
        {
            CB_CalmezoSoundOutput.SelectedIndex = 0;
        }

        if (CB_CalmezoSoundMonitor.SelectedIndex < 0)
        {
            CB_CalmezoSoundMonitor.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Rebuilds the deck preview from the current buttons through BuildDeck, then shows the
    /// children of the selected button.
    /// </summary>
    private void RefreshCalmezoPreview()
    {
        var selectedButton = LV_CalmezoTopButtons.SelectedItem as CalmezoTopButtonSetting;
        _calmezoPreviewTop.Clear();
        foreach (var top in _calmezoService.BuildDeck(_calmezoButtons))
        {
            _calmezoPreviewTop.Add(top);
        }

        if (selectedButton != null)
        {
            // The selected button is matched by Id in the rebuilt deck; with no match, both child
            // views get a null source and appear empty.
            var previewTop = _calmezoPreviewTop.FirstOrDefault(x => x.Id == selectedButton.Id);
            IR_CalmezoPreviewChildren.ItemsSource = previewTop?.Children;
            LV_CalmezoChildren.ItemsSource = previewTop?.Children;
        }
        else
        {
            IR_CalmezoPreviewChildren.ItemsSource = null;
            LV_CalmezoChildren.ItemsSource = null;
        }
    }

}
