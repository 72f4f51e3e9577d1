/*
 * Handles the per-row buttons and switches of the performance page, and the dialogs behind them.
 * Each row handler reads its model from the sender's DataContext. It then waits for a code-built
 * ContentDialog before changing anything. Game profile removal edits _gameProfiles, then saves and
 * reloads the monitor. Startup changes run StartupManagerService on the thread pool, write an
 * outcome to TB_StartupStatus and reload the list through RefreshStartupProgramsAsync. The process
 * picker returns the chosen RunningGameProcessItem, or null when nothing is chosen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;

namespace LandaBex.Views.Panels
{
    public sealed partial class PerformancePanel : Page
    {
        /// <summary>
        /// Only a sender whose DataContext is a GameOptimizationProfile gets past the null check,
        /// so the button must sit inside a row bound to a profile.
        /// </summary>
        private async void BTN_RemoveGameProfile_Click(object sender, RoutedEventArgs e)
        {
            var profile = (sender as FrameworkElement)?.DataContext as LandaBex.Models.Performance.GameOptimizationProfile;
            if (profile == null) return;

            bool confirmed = await ConfirmGameProfileRemovalAsync(profile);
            if (!confirmed) return;

            // Whether this profile was the selected one is recorded before it leaves the
            // collection.
            bool wasSelected = ReferenceEquals(LV_GameProfiles.SelectedItem, profile);
            // Remove returns false when the profile is no longer in _gameProfiles, for example on
            // a second click after a first removal; then nothing is saved and no status is
            // written.
            bool removed = _gameProfiles.Remove(profile);
            if (removed)
            {
                // Saving happens only after a successful removal, so the stored profiles follow
                // the in-memory collection.
                SaveGameProfilesAndReloadMonitor();

                if (wasSelected)
                {
                    // Clearing the selection explicitly leaves the list with no selected profile
                    // once its selected item is gone.
                    LV_GameProfiles.SelectedItem = null;
                    TB_GameStatus.Text = $"Perfil eliminado: {profile.Name}.";
                }
                else
                {
                    TB_GameStatus.Text = $"Perfil eliminado: {profile.Name}.";
                }
            }
        }
        private async void BTN_RemoveStartupProgram_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as FrameworkElement)?.DataContext as LandaBex.Models.Performance.StartupProgramModel;
            if (item == null) return;

            // The dialog, the removal and the refresh are all inside the try, so an exception from
            // any of them ends up in TB_StartupStatus instead of escaping this async void handler.
            try
            {
                bool confirmed = await ConfirmStartupRemovalAsync(item);
                if (!confirmed) return;

                // RemoveStartupItem runs on a thread-pool thread; the await resumes on the UI
                // context before the status text is set.
                await System.Threading.Tasks.Task.Run(delegate
                {
                    LandaBex.Services.Performance.StartupManagerService.RemoveStartupItem(item);
                });
                TB_StartupStatus.Text = $"{item.Name} eliminado de inicio. Se ha creado una copia de seguridad local.";
                await RefreshStartupProgramsAsync();
            }
            catch (Exception ex)
            {
                // Unlike the toggle handler, a failed removal does not refresh the list.
                TB_StartupStatus.Text = $"No se pudo eliminar {item.Name}: {ex.Message}";
            }
        }

        /// <summary>
        /// Returns true only for the primary button; with Close as the default button, pressing
        /// Enter cancels, and dismissing the dialog any other way also yields false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ConfirmGameProfileRemovalAsync(LandaBex.Models.Performance.GameOptimizationProfile profile)
        {
            var panel = new StackPanel { Spacing = 8 };
            panel.Children.Add(new TextBlock
            {
                Text = "Vas a eliminar este perfil de optimizacion. No se borra el juego ni el ejecutable, solo la configuracion guardada en el launcher.",
                TextWrapping = TextWrapping.Wrap
            });
            panel.Children.Add(new TextBlock { Text = $"Juego: {profile.Name}", TextWrapping = TextWrapping.Wrap, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold });
            panel.Children.Add(new TextBlock { Text = $"Ruta: {profile.Path}", TextWrapping = TextWrapping.Wrap });

            var dialog = new ContentDialog
            {
                Title = "Eliminar perfil de juego",
                Content = panel,
                PrimaryButtonText = "Eliminar perfil",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            return await dialog.ShowAsync() == ContentDialogResult.Primary;
        }

        /// <summary>
        /// Name, command, source and location are all shown so that entries sharing a name can be
        /// told apart before confirming.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ConfirmStartupRemovalAsync(LandaBex.Models.Performance.StartupProgramModel item)
        {
            var panel = new StackPanel { Spacing = 8 };
            panel.Children.Add(new TextBlock
            {
                Text = "Vas a eliminar exactamente esta entrada de inicio. Revisa nombre, comando y origen antes de confirmar.",
                TextWrapping = TextWrapping.Wrap
            });
            panel.Children.Add(new TextBlock { Text = $"Nombre: {item.Name}", TextWrapping = TextWrapping.Wrap, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold });
            panel.Children.Add(new TextBlock { Text = $"Comando: {item.Command}", TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = $"Origen: {item.Source} - {item.Location}", TextWrapping = TextWrapping.Wrap });

            var dialog = new ContentDialog
            {
                Title = "Confirmar eliminacion de inicio",
                Content = panel,
                PrimaryButtonText = "Eliminar esta entrada",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            return await dialog.ShowAsync() == ContentDialogResult.Primary;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or when Añadir is pressed with no row
        /// selected.
        /// </summary>
        private async System.Threading.Tasks.Task<RunningGameProcessItem?> ShowRunningProcessPickerAsync(IReadOnlyList<RunningGameProcessItem> processes)
        {
            var searchBox = new TextBox
            {
                PlaceholderText = "Buscar proceso abierto...",
                Margin = new Microsoft.UI.Xaml.Thickness(0, 0, 0, 10)
            };

            var listView = new ListView
            {
                Height = 420,
                SelectionMode = ListViewSelectionMode.Single,
                ItemsSource = processes
            };
            listView.ItemTemplate = CreateRunningProcessTemplate();

            searchBox.TextChanged += (s, e) =>
            {
                // Null text is treated as empty, and Contains("") is true for every string, so an
                // empty box shows every process again.
                string filter = searchBox.Text ?? "";
                // With filter "steam", a process named "Steam" or an executable path containing
                // "steam" matches regardless of case. A new list is built on each change, and
                // processes itself is never altered.
                var filtered = processes.Where(p =>
                    p.ProcessName.Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                    p.WindowTitle.Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                    p.Installation.ExecutablePath.Contains(filter, StringComparison.OrdinalIgnoreCase)).ToList();
                listView.ItemsSource = filtered;
            };

            var panel = new StackPanel();
            panel.Children.Add(searchBox);
            panel.Children.Add(listView);

            var dialog = new ContentDialog
            {
                Title = "Buscar juego en procesos",
                Content = panel,
                PrimaryButtonText = "Añadir",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };

            var result = await dialog.ShowAsync();
            return result == ContentDialogResult.Primary ? listView.SelectedItem as RunningGameProcessItem : null;
        }

        private async void TS_StartupEnabled_Toggled(object sender, RoutedEventArgs e)
        {
            // Returns early while _loadingStartupPrograms is set, or while the current UTC time is
            // before _suppressStartupToggleUntilUtc, so Toggled events raised in that window
            // change nothing.
            if (_loadingStartupPrograms || DateTime.UtcNow < _suppressStartupToggleUntilUtc) return;

            var toggle = sender as Microsoft.UI.Xaml.Controls.ToggleSwitch;
            var item = (sender as FrameworkElement)?.DataContext as LandaBex.Models.Performance.StartupProgramModel;
            if (toggle == null || item == null) return;

            var isOn = toggle.IsOn;
            try
            {
                await System.Threading.Tasks.Task.Run(delegate
                {
                    // The new state passed to the service is whatever the switch reports through
                    // IsOn.
                    LandaBex.Services.Performance.StartupManagerService.SetStartupItemEnabled(item, isOn);
                });

                TB_StartupStatus.Text = $"{item.Name}: {(toggle.IsOn ? "activado" : "desactivado")} para el inicio.";
                await RefreshStartupProgramsAsync();
            }
            catch (Exception ex)
            {
                TB_StartupStatus.Text = $"No se pudo cambiar {item.Name}: {ex.Message}";
                // The list is reloaded after a failure too, so the switches are redrawn from
                // reloaded data instead of staying where the user flipped them.
                await RefreshStartupProgramsAsync();
            }
        }
    }
}
