#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.UI.Xaml.Controls;
using LandaBex.Models;
using LandaBex.Models.Devices;
using LandaBex.Models.Emulator;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : global::Microsoft.UI.Xaml.Controls.Page
    {
        private void ReadSettingsFromUI()
        {
            var settings = SettingsManager.Settings;
            if (settings == null) return;
        
            settings.HomePageMode = (CB_HomePagePreset.SelectedItem is ComboBoxItem homePageItem
                ? homePageItem.Tag?.ToString()
                : null) ?? "steam";
            settings.CustomHomePageUrl = TB_CustomHomePage.Text?.Trim();
        
            var fi = (ComboBoxItem)CB_EpicFilterMode.SelectedItem;
            settings.EpicFilterMode = fi?.Tag?.ToString();
            settings.ShowOnlyActiveServers = TS_ShowOnlyOnlineServers.IsOn;
        
            settings.VoipMicSensitivity = (int)SL_MicSensitivity.Value;
            settings.VoipOutputVolume = (int)SL_OutputVolume.Value;
            settings.VoipNoiseSuppression = TS_NoiseSuppression.IsOn;
            settings.VoipAutoGain = TS_AutoGain.IsOn;
        
            settings.VoipMicrophoneDevice =
                (CB_MicrophoneDevices.SelectedItem as VoipDeviceItem)?.Id ?? "default";
        
            settings.VoipOutputDevice =
                (CB_OutputDevices.SelectedItem as VoipDeviceItem)?.Id ?? "default";
        
            settings.VoipWebcamDevice =
                (CB_OutputWebCam.SelectedItem as VoipDeviceItem)?.Id ?? "default";
        
            settings.ControllerSelectedSystemId =
                (CB_ControllerSystems.SelectedItem as EmulatorControlProfile)?.SystemId ?? "arcade";
        
            settings.ControllerSelectedDeviceId =
                (CB_ControllerDevices.SelectedItem as ControllerDeviceItem)?.Id ?? string.Empty;
            var currentSystemId = settings.ControllerSelectedSystemId;
            var currentDeviceId = settings.ControllerSelectedDeviceId;
            var allMappings = settings.ControllerMappings ?? new List<ControllerButtonMapping>();
            var otherMappings = allMappings
                .Where(m => !string.Equals(m.DeviceId, currentDeviceId, StringComparison.OrdinalIgnoreCase) ||
                            !string.Equals(m.SystemId, currentSystemId, StringComparison.OrdinalIgnoreCase))
                .ToList();
            var currentRowMappings = _controllerMappingRows.Select(r => new LandaBex.Models.Devices.ControllerButtonMapping
            {
                DeviceId = currentDeviceId,
                SystemId = currentSystemId,
                ActionId = r.ActionId,
                Label = r.Label,
                KeyboardInputCode = r.KeyboardInputCode,
                KeyboardDisplay = r.KeyboardDisplay,
                ControllerInputCode = r.ControllerInputCode,
                ControllerInputDisplay = r.ControllerInputDisplay,
                InputCode = r.ControllerInputCode,
                DisplayName = r.ControllerInputDisplay
            }).ToList();
            otherMappings.AddRange(currentRowMappings);
            settings.ControllerMappings = otherMappings;
            settings.SteamPath = TB_GamesSteamPath.Text?.Trim();
            settings.SteamLibraryVdf = TB_GamesSteamLibraryVdf.Text?.Trim();
            settings.SteamLoadOnStartup = TS_GamesSteamAutoScan.IsOn;
            settings.InutilDockCustomEnabled = TS_InutilDockCustom.IsOn;
            if (IR_SteamGames.ItemsSource is IEnumerable<SteamGameItem> steamItems)
            {
                var steamList = steamItems.ToList();
                settings.EnabledGameCloseLauncher = steamList
                    .Where(g => g.IsEnabled)
                    .Select(g => g.AppId)
                    .ToList();
                global::Inutil_Launcher.helpers.SteamHelper.ActualizarManualEnCache(
                    steamList.ToDictionary(g => g.AppId, g => g.IsEnabled));
            }
        
            settings.EpicLauncherPath = TB_GamesEpicLauncherPath.Text?.Trim();
            settings.EpicAutoScan = TS_GamesEpicAutoScan.IsOn;
        
            settings.UrlWebDefaultSiteGames = TB_DefaultWebUrlPCGames.Text?.Trim();
        
            settings.ManualGamesFolders = GetManualGameFoldersFromUI();
            settings.ManualGamesFolder = settings.ManualGamesFolders.FirstOrDefault() ?? string.Empty;
            settings.ManualGamesDetectionModeIndex = CB_ManualGamesDetectionMode.SelectedIndex;
            settings.ManualGamesSmartDetect = TS_ManualGamesSmartDetect.IsOn;
            settings.ManualGamesAutoScanOnStartup = TS_ManualGamesAutoScan.IsOn;
            if (string.IsNullOrWhiteSpace(TB_TorrentDownloadFolder.Text))
            {
                settings.TorrentDownloadFolder = LandaBex.Helpers.TorrentPaths.DownloadsRoot;
            }
            else
            {
                settings.TorrentDownloadFolder = TB_TorrentDownloadFolder.Text.Trim();
            }
        
            // Lógica de migración para moverlos 
            {
                var oldRoot = LandaBex.Helpers.TorrentPaths.DownloadsRoot;
                var newRoot = settings.TorrentDownloadFolder;
                if (!string.Equals(oldRoot, newRoot, StringComparison.OrdinalIgnoreCase))
                {
                    LandaBex.Helpers.TorrentPaths.DownloadsRoot = newRoot;
                    _ = LandaBex.Services.TorrentService.MoverDescargasAsync(oldRoot, newRoot);
                }
            }
            settings.TorrentCreateFolder = TB_TorrentCreateFolder.Text?.Trim();
            settings.TorrentMaxDownloads = (int)SL_TorrentMaxDownloads.Value;
            if (int.TryParse(TB_TorrentDownloadLimit.Text?.Trim(), out int limitValue))
            {
                settings.TorrentDownloadLimitKbps = limitValue;
            }
            else
            {
                settings.TorrentDownloadLimitKbps = 0;
            }
            settings.TorrentAutoResume = TS_TorrentAutoResume.IsOn;
            settings.TorrentSaveCategories = TS_TorrentSaveCategories.IsOn;
            settings.SidebarServers = CB_SidebarServers.IsChecked ?? false;
            settings.SidebarMinecraft = CB_SidebarMinecraft.IsChecked ?? false;
            settings.SidebarSteam = CB_SidebarSteam.IsChecked ?? false;
            settings.SidebarEpic = false;
            settings.SidebarLuna = CB_SidebarLuna.IsChecked ?? false;
            settings.SidebarPCGames = false;
            settings.SidebarTorrent = CB_SidebarTorrent.IsChecked ?? false;
            settings.SidebarTV = CB_SidebarTV.IsChecked ?? false;
            settings.SidebarEmulator = CB_SidebarEmulator.IsChecked ?? false;
            settings.SidebarPerformance = CB_SidebarPerformance.IsChecked ?? false;
            settings.PerformanceRunAsAdministrator = TS_PerformanceRunAsAdmin.IsOn;
            settings.PerformanceGameOptimizationEnabled = TS_PerformanceGameOptimization.IsOn;
            settings.PerformanceGpuControlsEnabled = TS_PerformanceGpuControls.IsOn;
            settings.PerformanceGpuFanMode = (CB_PerformanceGpuFanMode.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "Automatico";
            if (CB_PerformanceGpuFanTarget.SelectedItem is LandaBex.Services.Performance.GpuFanTargetOption fanTargetOption)
            {
                settings.PerformanceGpuFanTargetIndex = fanTargetOption.Index;
                settings.PerformanceGpuFanTargetName = fanTargetOption.IsAutomatic ? string.Empty : fanTargetOption.Name;
            }

            settings.CalmezoStartOnLauncherStart = TS_CalmezoStart.IsOn;
            settings.CalmezoMonitorDeviceName = CB_CalmezoMonitor.SelectedValue?.ToString() ?? string.Empty;
            settings.CalmezoSoundOutputDeviceId = CB_CalmezoSoundOutput.SelectedValue?.ToString() ?? "default";
            settings.CalmezoSoundMonitorEnabled = TS_CalmezoSoundMonitor.IsOn;
            settings.CalmezoSoundMonitorDeviceId = CB_CalmezoSoundMonitor.SelectedValue?.ToString() ?? "default";
            LandaBex.Services.Calmezo.CalmezoStorageService.NormalizeButtonsForStorage(_calmezoButtons);
            settings.CalmezoButtons = _calmezoButtons.ToList();

            ApplyRunAsAdminCompatibility(settings.PerformanceRunAsAdministrator);
            ApplyStartWithWindowsConfig(settings.StartWithWindows, settings.PerformanceRunAsAdministrator);

            var closeItem = (ComboBoxItem)CB_CloseBehavior.SelectedItem;
            if (closeItem != null)
                settings.CloseBehavior = Enum.Parse<CloseBehavior>(closeItem.Tag.ToString()!);
            settings.DockEnabled = TS_DockEnabled.IsOn;
            settings.DockEnTodasPantallas = TS_DockEnTodasPantallas.IsOn;
            settings.DockIconWidth = (int)SL_DockIconSize.Value;
            settings.DockIconHeight = (int)SL_DockIconSize.Value;
            settings.DockIconSpacing = (int)SL_DockSpacing.Value;
            settings.DockIconCornerRadius = (int)SL_DockCornerRadius.Value;
            settings.DockIconPadding = (int)SL_DockPadding.Value;
            settings.DockAutoHide = TS_DockAutoHide.IsOn;
            settings.DockAutoHideSegundos = (int)SL_DockAutoHideSegundos.Value;
            settings.DockBackgroundTransparent = CB_DockBackgroundTransparent.IsChecked ?? false;
            settings.DockFondoAutoSize = CB_DockAutoSizeFondo.IsChecked ?? false;
            settings.DockFondoHeight = (int)SL_DockFondoHeight.Value;
            settings.OcultarDockEnFullscreen = TS_OcultarDockEnFullscreen.IsOn;
        
            string target = (CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "Fondo";
            settings.DockApplyColorTo = target;
            string hex = LandaBex.Helpers.ColorHelper.ToHex(ColorPicker_DockColor.Color);
            if (!string.Equals(target, "fondo", StringComparison.OrdinalIgnoreCase))
                settings.DockIconBackgroundHex = hex;
            else
                settings.DockBackgroundHex = hex;
            bool perfilChanged =
                TB_Nombre.Text.Trim() != _originalNombre ||
                TB_Email.Text.Trim() != _originalEmail ||
                TB_Gamertag.Text.Trim() != _originalGamertag ||
                TB_Telefono.Text.Trim() != _originalTelefono ||
                TB_Ciudad.Text.Trim() != _originalCiudad ||
                TB_Provincia.Text.Trim() != _originalProvincia ||
                TB_Pais.Text.Trim() != _originalPais ||
                _avatarBase64 != null;
        
            if (perfilChanged)
            {
                GuardarPerfilUsuarioAsync();
                var sesion = WinIU3_Dalletro_Launcher.Helpers.Auth.LoginSessionManager.CargarSesion();
                if (sesion != null)
                {
                    sesion.Fecha         = DateTime.Now;
                    sesion.ImagenBase64  = _avatarBase64 ?? sesion.ImagenBase64;
                    WinIU3_Dalletro_Launcher.Helpers.Auth.LoginSessionManager.GuardarSesion(sesion);
                }
                MainWindow.Instance?.ComprobarSesionGuardada();
            }
        
            settings.Gamertag = TB_Gamertag.Text?.Trim();
            settings.AutoLoginThisDevice = TS_AutoLoginThisDevice.IsOn;
        
            SettingsManager.Save(settings);
            LandaBex.Services.Input.GameControllerService.Instance.RestartDetection();
            RefrescarMandosUI();
            LandaBex.Helpers.MainWindow.WindowsToastHelper.Enviar(
                "Configuración",
                "Configuración gardada correctamente.",
                Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
        }

        private void SelectComboBoxByTag(ComboBox? cb, string? tag)
        {
            if (string.IsNullOrWhiteSpace(tag)) return;
            foreach (ComboBoxItem item in cb!.Items)
            {
                string? itemTag = item.Tag?.ToString();
                string? content = item.Content?.ToString();
                if (string.Equals(itemTag, tag, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(content, tag, StringComparison.OrdinalIgnoreCase) ||
                    (content?.Contains(tag, StringComparison.OrdinalIgnoreCase) ?? false))
                {
                    cb.SelectedItem = item;
                    return;
                }
            }
        }

        private static string NormalizeGpuFanMode(string? mode)
        {
            if (string.IsNullOrWhiteSpace(mode)) return "Automatico";
            if (mode.Contains("Curva", StringComparison.OrdinalIgnoreCase)) return "Curva";
            if (mode.Contains("Manual", StringComparison.OrdinalIgnoreCase)) return "Manual";
            return "Automatico";
        }

        private void VistaInicialPreview_Changed(object sender, object e)
        {
            UpdateVistaInicialPreview();
        }
    }
}
