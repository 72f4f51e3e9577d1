/*
 * Copies settings between the shared SettingsManager.Settings object and this settings page's
 * controls, in both directions. ApplySettingsToUI fills every control from the stored values, and
 * ReadSettingsFromUI writes the controls back into that same object before saving it. While
 * saving, it also moves torrent downloads when their root folder changes, pushes profile edits and
 * refreshes the cached login session. One color picker serves two stored colors, switched by
 * CB_ColorTarget. The remaining handlers reload or delete the Steam cache and show or hide the
 * custom dock games panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Inutil_Launcher.helpers;
using LandaBex.Helpers;
using LandaBex.Helpers.MainWindow;
using LandaBex.Models;
using LandaBex.Models.Devices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using LandaBex.Services;
using WinIU3_Dalletro_Launcher.Helpers.Auth;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        /// <summary>
        /// Returns before touching any control when Settings is null, so in that case
        /// _dockPanelIsLoaded is left as it was.
        /// </summary>
        private void ApplySettingsToUI()
        {
            var s = SettingsManager.Settings;
            if (s == null) return;

            // General
            TS_StartWindowsEnabled.IsOn = s.StartWithWindows;
            // Selects by matching the item's Tag string; if the stored value is null or matches no
            // item, the current selection is kept.
            SelectComboBoxByTag(CB_HomePagePreset, s.HomePageMode);
            TB_CustomHomePage.Text = s.CustomHomePageUrl;
            SelectComboBoxByTag(CB_EpicFilterMode, s.EpicFilterMode);
            TS_ShowOnlyOnlineServers.IsOn = s.ShowOnlyActiveServers;

            // Steam & Epic
            TB_SteamPath.Text = s.SteamPath;
            TB_SteamLibraryVdf.Text = s.SteamLibraryVdf;
            TS_SteamLoadOnStartup.IsOn = s.SteamLoadOnStartup;
            TS_InutilDockCustom.IsOn = s.InutilDockCustomEnabled;
            Panel_CustomDockGames.Visibility = s.InutilDockCustomEnabled
                ? Visibility.Visible : Visibility.Collapsed;
            LoadSteamGamesList();

            // VoIP Servers
            SL_MicSensitivity.Value = s.VoipMicSensitivity;
            SL_OutputVolume.Value = s.VoipOutputVolume;
            TS_NoiseSuppression.IsOn = s.VoipNoiseSuppression;
            TS_AutoGain.IsOn = s.VoipAutoGain;

            // Only the saved device ids are parked in each ComboBox's Tag here; no item is
            // selected, and ReadSettingsFromUI reads SelectedItem, falling back to "default" when
            // none is selected.
            CB_MicrophoneDevices.Tag = s.VoipMicrophoneDevice;
            CB_OutputDevices.Tag = s.VoipOutputDevice;
            CB_OutputWebCam.Tag = s.VoipWebcamDevice;

            // Epic Games
            TB_EpicLauncherPath.Text = s.EpicLauncherPath;
            TS_EpicAutoScan.IsOn = s.EpicAutoScan;

            // PCGames
            TB_DefaultWebUrlPCGames.Text = s.UrlWebDefaultSiteGames;

            // Manual Games
            TB_ManualGamesFolder.Text = s.ManualGamesFolder;
            // The stored value is used directly as an index, so -1 leaves the ComboBox with no
            // selection.
            CB_ManualGamesDetectionMode.SelectedIndex = s.ManualGamesDetectionModeIndex;
            TS_ManualGamesSmartDetect.IsOn = s.ManualGamesSmartDetect;

            // Sidebar
            CB_SidebarServers.IsChecked = s.SidebarServers;
            CB_SidebarSteam.IsChecked = s.SidebarSteam;
            CB_SidebarEpic.IsChecked = s.SidebarEpic;
            CB_SidebarLuna.IsChecked = s.SidebarLuna;
            CB_SidebarPCGames.IsChecked = s.SidebarPCGames;
            CB_SidebarTorrent.IsChecked = s.SidebarTorrent;
            CB_SidebarTV.IsChecked = s.SidebarTV;

            // Cuando cierra X
            SelectComboBoxByTag(CB_CloseBehavior, s.CloseBehavior.ToString());

            //Emuladores
            CB_SidebarEmulator.IsChecked = s.SidebarEmulator;

            // Torrent
            TB_TorrentDownloadFolder.Text = s.TorrentDownloadFolder;
            TB_TorrentCreateFolder.Text = s.TorrentCreateFolder;
            SL_TorrentMaxDownloads.Value = s.TorrentMaxDownloads;
            TB_TorrentDownloadLimit.Text = s.TorrentDownloadLimitKbps.ToString();
            TS_TorrentAutoResume.IsOn = s.TorrentAutoResume;
            TS_TorrentSaveCategories.IsOn = s.TorrentSaveCategories;
            LV_TorrentTasks.ItemsSource = _torrentTasks;

            // A blank saved folder leaves the current TorrentPaths.DownloadsRoot in place rather
            // than clearing it.
            if (!string.IsNullOrWhiteSpace(s.TorrentDownloadFolder))
                TorrentPaths.DownloadsRoot = s.TorrentDownloadFolder;

            // InutilDock
            TS_DockEnabled.IsOn = s.DockEnabled;
            TS_DockEnTodasPantallas.IsOn = s.DockEnTodasPantallas;
            SL_DockIconSize.Value = s.DockIconWidth;
            SL_DockSpacing.Value = s.DockIconSpacing;
            SL_DockCornerRadius.Value = s.DockIconCornerRadius;
            SL_DockPadding.Value = s.DockIconPadding;
            TS_DockAutoHide.IsOn = s.DockAutoHide;
            SL_DockAutoHideSegundos.Value = s.DockAutoHideSegundos;

            // HSV: cargar color según objetivo seleccionado
            var targetTag = (CB_ColorTarget.SelectedItem as Microsoft.UI.Xaml.Controls.ComboBoxItem)?.Tag?.ToString();
            // The picker shows the icon background color only for the "iconos" target; any other
            // tag, including no selection, shows the dock background color.
            if (targetTag == "iconos")
                ColorPicker_DockColor.Color = ColorHelper.FromHex(s.DockIconBackgroundHex);
            else
                ColorPicker_DockColor.Color = ColorHelper.FromHex(s.DockBackgroundHex);
            CB_DockBackgroundTransparent.IsChecked = s.DockBackgroundTransparent;
            CB_DockAutoSizeFondo.IsChecked = s.DockFondoAutoSize;
            SL_DockFondoHeight.Value = s.DockFondoHeight;
            // The manual height slider is usable only while auto size is off.
            SL_DockFondoHeight.IsEnabled = !s.DockFondoAutoSize;
            TS_OcultarDockEnFullscreen.IsOn = s.OcultarDockEnFullscreen;

            // Set last, after every control has been filled from settings.
            _dockPanelIsLoaded = true;
        }

        /// <summary>
        /// Writes control values into the live settings object, then persists it with
        /// SettingsManager.Save and shows a confirmation toast.
        /// </summary>
        private void ReadSettingsFromUI()
        {
            var settings = SettingsManager.Settings;
            if (settings == null) return;

            // General
            settings.HomePageMode = ((ComboBoxItem)CB_HomePagePreset.SelectedItem).Tag?.ToString();
            settings.CustomHomePageUrl = TB_CustomHomePage.Text?.Trim();
            var selectedFilter = (ComboBoxItem)CB_EpicFilterMode.SelectedItem;
            settings.EpicFilterMode = selectedFilter?.Tag?.ToString();
            settings.ShowOnlyActiveServers = TS_ShowOnlyOnlineServers.IsOn;

            // VoIP Servers
            settings.VoipMicSensitivity = (int)SL_MicSensitivity.Value;
            settings.VoipOutputVolume = (int)SL_OutputVolume.Value;
            settings.VoipNoiseSuppression = TS_NoiseSuppression.IsOn;
            settings.VoipAutoGain = TS_AutoGain.IsOn;
            // A ComboBox with no selection, or whose item is not a VoipDeviceItem, stores
            // "default".
            settings.VoipMicrophoneDevice = (CB_MicrophoneDevices.SelectedItem as VoipDeviceItem)?.Id ?? "default";
            settings.VoipOutputDevice = (CB_OutputDevices.SelectedItem as VoipDeviceItem)?.Id ?? "default";
            settings.VoipWebcamDevice = (CB_OutputWebCam.SelectedItem as VoipDeviceItem)?.Id ?? "default";

            // Steam & Epic
            settings.SteamPath = TB_SteamPath.Text?.Trim();
            settings.SteamLibraryVdf = TB_SteamLibraryVdf.Text?.Trim();
            settings.SteamLoadOnStartup = TS_SteamLoadOnStartup.IsOn;
            settings.InutilDockCustomEnabled = TS_InutilDockCustom.IsOn;

            // Guardar la caché de juegos
            var juegosSteam = IR_SteamGames.ItemsSource as IEnumerable<SteamGameItem>;
            // Skipped when the Steam list has no items source of SteamGameItem, which keeps the
            // stored close-launcher list and cache flags unchanged.
            if (juegosSteam != null)
            {
                var listaJuegos = juegosSteam.ToList();
                // Keeps the IdPath of each game whose close-launcher flag is ticked; for example,
                // ticking two of five games stores those two IdPaths.
                settings.EnabledGameCloseLauncher = listaJuegos
                    .Where(g => g.EnabledGameCloseLauncher)
                    .Select(g => g.IdPath)
                    .ToList();

                // ToDictionary throws ArgumentException if two games share an IdPath;
                // BTN_Guardar_Click catches it and shows an error toast, and nothing after this
                // point is saved.
                SteamHelper.ActualizarManualEnCache(
                    listaJuegos.ToDictionary(
                        g => g.IdPath,
                        g => g.IsManualGame
                    )
                );
            }

            // Epic Games
            settings.EpicLauncherPath = TB_EpicLauncherPath.Text?.Trim();
            settings.EpicAutoScan = TS_EpicAutoScan.IsOn;

            // PCGames
            settings.UrlWebDefaultSiteGames = TB_DefaultWebUrlPCGames.Text?.Trim();

            // Manual Games
            settings.ManualGamesFolder = TB_ManualGamesFolder.Text?.Trim();
            settings.ManualGamesDetectionModeIndex = CB_ManualGamesDetectionMode.SelectedIndex;
            settings.ManualGamesSmartDetect = TS_ManualGamesSmartDetect.IsOn;

            // Torrent
            if (string.IsNullOrWhiteSpace(TB_TorrentDownloadFolder.Text))
                settings.TorrentDownloadFolder = TorrentPaths.DownloadsRoot;
            else
                settings.TorrentDownloadFolder = TB_TorrentDownloadFolder.Text.Trim();

            // Compares ignoring case: "C:\Torrents" against "c:\torrents" is treated as unchanged,
            // while a move to "D:\Torrents" updates the root first and then starts the move, which
            // is not awaited here.
            var oldRoot = TorrentPaths.DownloadsRoot;
            var newRoot = settings.TorrentDownloadFolder;
            if (!string.Equals(oldRoot, newRoot, StringComparison.OrdinalIgnoreCase))
            {
                TorrentPaths.DownloadsRoot = newRoot;
                TorrentService.MoverDescargasAsync(oldRoot, newRoot); 
            }

            settings.TorrentCreateFolder = TB_TorrentCreateFolder.Text?.Trim();
            settings.TorrentMaxDownloads = (int)SL_TorrentMaxDownloads.Value;
            // For example, "512" stores 512, while blank or non-numeric text such as "abc" stores
            // 0.
            if (int.TryParse(TB_TorrentDownloadLimit.Text?.Trim(), out int kbps))
                settings.TorrentDownloadLimitKbps = kbps;
            else
                settings.TorrentDownloadLimitKbps = 0;

            settings.TorrentAutoResume = TS_TorrentAutoResume.IsOn;
            settings.TorrentSaveCategories = TS_TorrentSaveCategories.IsOn;

            // Sidebar
            settings.SidebarServers = CB_SidebarServers.IsChecked ?? false;
            settings.SidebarSteam   = CB_SidebarSteam.IsChecked   ?? false;
            settings.SidebarEpic    = CB_SidebarEpic.IsChecked    ?? false;
            settings.SidebarLuna    = CB_SidebarLuna.IsChecked    ?? false;
            settings.SidebarPCGames = CB_SidebarPCGames.IsChecked ?? false;
            settings.SidebarTorrent = CB_SidebarTorrent.IsChecked ?? false;
            settings.SidebarTV      = CB_SidebarTV.IsChecked      ?? false;

            //Emuladores
            settings.SidebarEmulator = CB_SidebarEmulator.IsChecked ?? false;

            // Cuando cierra X
            var selectedItem = (ComboBoxItem)CB_CloseBehavior.SelectedItem;
            if (selectedItem != null)
            {
                // The Tag must match a CloseBehavior member name exactly, the same text
                // ApplySettingsToUI produced with ToString; a mismatch throws and is reported by
                // BTN_Guardar_Click.
                settings.CloseBehavior = Enum.Parse<CloseBehavior>(selectedItem.Tag.ToString());
            }


            // InutilDock
            settings.DockEnabled            = TS_DockEnabled.IsOn;
            settings.DockEnTodasPantallas   = TS_DockEnTodasPantallas.IsOn;
            settings.DockIconWidth          = (int)SL_DockIconSize.Value;
            // Width and height both come from the single size slider, so dock icons are always
            // saved square.
            settings.DockIconHeight         = (int)SL_DockIconSize.Value; 
            settings.DockIconSpacing        = (int)SL_DockSpacing.Value;
            settings.DockIconCornerRadius   = (int)SL_DockCornerRadius.Value;
            settings.DockIconPadding        = (int)SL_DockPadding.Value;
            settings.DockAutoHide           = TS_DockAutoHide.IsOn;
            settings.DockAutoHideSegundos   = (int)SL_DockAutoHideSegundos.Value;

            // HSV color
            if ((CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString() != "iconos")
                settings.DockBackgroundHex = ColorHelper.ToHex(ColorPicker_DockColor.Color);
            settings.DockBackgroundTransparent   = CB_DockBackgroundTransparent.IsChecked ?? false;
            settings.DockFondoAutoSize           = CB_DockAutoSizeFondo.IsChecked ?? false;
            settings.DockFondoHeight             = (int)SL_DockFondoHeight.Value;
            settings.OcultarDockEnFullscreen     = TS_OcultarDockEnFullscreen.IsOn;

            // Color de Icono — guarda el color activo en el campo correcto según el objetivo
            var dockColorTarget = (CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "Fondo";
            settings.DockApplyColorTo = dockColorTarget;
            var ppColor = ColorHelper.ToHex(ColorPicker_DockColor.Color);
            var dockTargetTag = (CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString();
            if (!string.Equals(dockColorTarget, "fondo", StringComparison.OrdinalIgnoreCase)) settings.DockIconBackgroundHex = ppColor;
            else settings.DockBackgroundHex = ppColor;

            // Perfil de Usuario

            // Comprobamos si hay algún cambio en los campos antes de ejecutar
            bool hayCambios = TB_Nombre.Text.Trim() != _originalNombre || TB_Email.Text.Trim() != _originalEmail || TB_Gamertag.Text.Trim() != _originalGamertag || 
                              TB_Telefono.Text.Trim() != _originalTelefono || TB_Ciudad.Text.Trim() != _originalCiudad || TB_Provincia.Text.Trim() != _originalProvincia || 
                              TB_Pais.Text.Trim() != _originalPais || _avatarBase64 != null;

            if (hayCambios)
            {
                // Envía los datos del perfil
                GuardarPerfilUsuarioAsync();

                // Obtenemos la sesión guardada
                var sesion = LoginSessionManager.CargarSesion();

                // Actualizamos los datos cacheados
                sesion.Fecha = DateTime.Now;
                if (_avatarBase64 != null) sesion.ImagenBase64 = _avatarBase64;

                // Guardamos el cache nuevo cargado con datos de perfil.
                LoginSessionManager.GuardarSesion(sesion);

                // Recargamos la función session de nuevo
                MainWindow.Instance?.ComprobarSesionGuardada();
            }
            settings.Gamertag = TB_Gamertag.Text?.Trim();
            settings.AutoLoginThisDevice = TS_AutoLoginThisDevice.IsOn;

            // Everything above only changed the in-memory object; this call persists it.
            SettingsManager.Save(settings);
            WindowsToastHelper.Enviar("Configuración", "Configuración gardada correctamente.", System.IO.Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"));
        }

        /// <summary>
        /// Walks Items expecting ComboBoxItem entries and selects the first whose Tag string equals
        /// the value exactly.
        /// </summary>
        private void SelectComboBoxByTag(ComboBox cb, string tag)
        {
            if (tag == null) return;
            foreach (ComboBoxItem item in cb.Items)
            {
                // Any value containing "(" is replaced with "steam" before comparing, so such a
                // value selects the item tagged "steam".
                if (tag.Contains("(")) tag = "steam"; // Quitamos el texto de la propiedad IEnumeradora
                if ((item.Tag as string) == tag)
                {
                    cb.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Reloads the picker from the saved hex of the newly chosen target, so picker edits that
        /// were never saved are not carried over to the other target.
        /// </summary>
        private void CB_ColorTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var s = SettingsManager.Settings;
            if (s == null) return;
            var targetTag = (CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString();
            // Returns while the picker field is still null.
            if (ColorPicker_DockColor is null) return;
            if (targetTag == "iconos")
                ColorPicker_DockColor.Color = ColorHelper.FromHex(s.DockIconBackgroundHex);
            else
                ColorPicker_DockColor.Color = ColorHelper.FromHex(s.DockBackgroundHex);
        }

        /// <summary>
        /// Order matters: settings are read and saved first, then the VoIP settings are sent
        /// without awaiting and the sidebar is rebuilt from them. An exception while reading skips
        /// both later steps and is shown as a toast.
        /// </summary>
        private void BTN_Guardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReadSettingsFromUI();
                _ = EnviarConfiguracionVoipAsync();
                MainWindow.Instance?.AplicarSidebarDesdeSettings();
            }
            catch (Exception ex) { WindowsToastHelper.Enviar("Configuración", "No se pudo guardar la configuración: " + ex.Message, System.IO.Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png")); }
        }

        private void TS_SteamLoadOnStartup_Toggled(object sender, RoutedEventArgs e)
        {
            UpdateSteamPathState();
        }

        /// <summary>
        /// When Steam loads automatically on startup, both manual path boxes are disabled; turning
        /// it off enables them again.
        /// </summary>
        private void UpdateSteamPathState()
        {
            bool isAutomatic = TS_SteamLoadOnStartup.IsOn;
            TB_SteamPath.IsEnabled = !isAutomatic;
            TB_SteamLibraryVdf.IsEnabled = !isAutomatic;
        }

        // ── Steam helpers ──────────────────

        private async void BTN_RefrescarSteamCache_Click(object sender, RoutedEventArgs e)
        {
            // Waits for the reload from Steam before rebuilding the list, so the list shows the
            // fresh cache.
            await SteamHelper.RecargarDesdeSteam();
            LoadSteamGamesList();
        }

        private async void BTN_BorrarSteamCache_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var cachePath = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    "Inutil_Launcher", "steam_cache.json");
                if (System.IO.File.Exists(cachePath)) System.IO.File.Delete(cachePath);
                await ContentDialogAsync("Caché de juegos Steam eliminada.");
                LoadSteamGamesList();
            }
            catch (Exception ex)
            {
                await ContentDialogAsync("Error al borrar la caché: " + ex.Message);
            }
        }

        /// <summary>
        /// Tag "manual" shows the custom dock games panel, and any other or missing tag (treated as
        /// "auto") hides it; ApplySettingsToUI drives the same panel from InutilDockCustomEnabled.
        /// </summary>
        private void CB_InutilDockMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cb && cb.SelectedItem is ComboBoxItem sel)
            {
                string modo = sel.Tag?.ToString() ?? "auto";
                Panel_CustomDockGames.Visibility = modo == "manual" ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
