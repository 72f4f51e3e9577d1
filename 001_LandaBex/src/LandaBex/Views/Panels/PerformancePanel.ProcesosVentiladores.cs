/*
 * Drives the performance page's process lists, graphics-card fan controls, animated fan icons and
 * startup-program list. The CPU and memory lists are rebuilt from cached snapshots by filtering on
 * a search box and then sorting. Fan mode, manual percent, icon style and curve points are written
 * to SettingsManager as soon as they change. A saved curve is then reapplied periodically from
 * temperature readings while it is armed. Flags such as _loadingGpuFanMode, _updatingProcessList
 * and _loadingStartupPrograms are held while the code fills controls itself, so those changes can
 * be told apart from user input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LandaBex.Models.Performance;
using LandaBex.Services.Performance;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;

namespace LandaBex.Views.Panels
{
    public sealed partial class PerformancePanel : Page
    {
        private void ApplyProcessFilter()
        {
            // A blank or whitespace query keeps every process; otherwise a process stays if the
            // text occurs in its name or its PID digits, ignoring case, so "12" matches PID 4120.
            var query = TB_ProcessSearch?.Text?.Trim() ?? "";
            var filtered = _lastCpuProcesses
                .Where(process => string.IsNullOrWhiteSpace(query) ||
                                  process.Name.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                                  process.ProcessId.ToString().Contains(query, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(x => x.CpuPercent)
                .ThenByDescending(x => x.MemoryMb)
                .ToList();

            // The flag stays true while the list is cleared and refilled, and the finally block
            // resets it even if filling throws.
            _updatingProcessList = true;
            try
            {
                _visibleCpuProcesses.Clear();
                foreach (var process in filtered)
                {
                    // Only the process whose PID equals the stored target is marked, so each
                    // rebuild moves the mark to the current snapshot's objects.
                    process.IsAffinityTarget = _selectedAffinityProcessId != null &&
                                               process.ProcessId == _selectedAffinityProcessId.Value;
                    _visibleCpuProcesses.Add(process);
                }

                // Clearing the collection drops the selection, so it is restored here; if the
                // target is filtered out or gone, FirstOrDefault yields null and the list ends up
                // with nothing selected.
                LV_TopCpu.SelectedItem = _visibleCpuProcesses.FirstOrDefault(x =>
                    _selectedAffinityProcessId != null && x.ProcessId == _selectedAffinityProcessId.Value);
            }
            finally
            {
                _updatingProcessList = false;
            }

            // With no target the label keeps its previous text.
            if (_selectedAffinityProcessId != null)
                TB_SelectedAffinityProcess.Text = $"Proceso objetivo: {_selectedAffinityProcessName} (PID {_selectedAffinityProcessId})";
        }

        private void ApplyMemoryProcessFilter()
        {
            var query = TB_MemorySearch?.Text?.Trim() ?? "";
            var filtered = _lastMemoryProcesses
                .Where(process => string.IsNullOrWhiteSpace(query) ||
                                  process.Name.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                                  process.ProcessId.ToString().Contains(query, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // Sorting comes before the 500-item cap, so the cap keeps the top of the chosen order;
            // with 800 matches the status below reports 500.
            filtered = SortMemoryProcesses(filtered).Take(500).ToList();

            _visibleMemoryProcesses.Clear();
            foreach (var process in filtered)
                _visibleMemoryProcesses.Add(process);

            TB_MemoryProcessStatus.Text = string.IsNullOrWhiteSpace(query)
                ? $"{filtered.Count} procesos visibles, ordenados por {_memorySortColumn.ToLowerInvariant()}."
                : $"{filtered.Count} procesos encontrados para \"{query}\".";
        }

        private IEnumerable<ProcessMetricModel> SortMemoryProcesses(IEnumerable<ProcessMetricModel> processes)
        {
            // Column names are matched exactly; any other value, including an empty one, falls
            // back to memory descending.
            return _memorySortColumn switch
            {
                "Name" => _memorySortDescending
                    ? processes.OrderByDescending(x => x.Name, StringComparer.OrdinalIgnoreCase)
                    : processes.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase),
                "Peak" => _memorySortDescending
                    ? processes.OrderByDescending(x => x.PeakMemoryMb)
                    : processes.OrderBy(x => x.PeakMemoryMb),
                "Cpu" => _memorySortDescending
                    ? processes.OrderByDescending(x => x.CpuPercent)
                    : processes.OrderBy(x => x.CpuPercent),
                "Memory" => _memorySortDescending
                    ? processes.OrderByDescending(x => x.MemoryMb)
                    : processes.OrderBy(x => x.MemoryMb),
                _ => processes.OrderByDescending(x => x.MemoryMb)
            };
        }

        private void BTN_MemorySort_Click(object sender, RoutedEventArgs e)
        {
            // The column to sort by comes from the clicked element's Tag; an element without a
            // string Tag does nothing.
            var column = (sender as FrameworkElement)?.Tag as string;
            if (column == null)
                return;

            // Clicking the active column flips the direction. A new column starts descending,
            // except Name, which starts A-to-Z. For example, Memory descending, then Memory gives
            // ascending, and Name then gives ascending.
            if (_memorySortColumn.Equals(column, StringComparison.OrdinalIgnoreCase))
                _memorySortDescending = !_memorySortDescending;
            else
            {
                _memorySortColumn = column;
                _memorySortDescending = column != "Name";
            }

            ApplyMemoryProcessFilter();
        }

        private async void BTN_ApplyGpuFan_Click(object sender, RoutedEventArgs e)
        {
            // Nothing reaches the fan backend unless the GPU controls setting is explicitly true;
            // a missing settings object counts as off.
            if (SettingsManager.Settings?.PerformanceGpuControlsEnabled != true)
            {
                TB_GpuFanStatus.Text = "Las configuraciones de Grafica (GPU) estan desactivadas en Configuracion > Rendimiento.";
                return;
            }

            try
            {
                var selectedMode = NormalizeGpuFanMode(GetSelectedGpuFanMode());
                bool applied;

                if (selectedMode == "Automatico")
                {
                    // The backend call runs off the UI thread. The forced full-boost flag is
                    // cleared only when the driver accepted the change; on failure the backend's
                    // own status text is shown instead.
                    applied = await Task.Run(() => _monitor.SetGpuFanAutomatic());
                    if (applied)
                        GpuFanControlCoordinator.SetFullBoostForced(false);
                    TB_GpuFanStatus.Text = applied ? "Ventilador devuelto al modo automatico del driver." : _monitor.GetGpuFanBackendStatus();
                }
                else if (selectedMode == "Manual")
                {
                    var percent = SL_GpuFanManual.Value;
                    // The percent is saved before the attempt, so it persists even if applying
                    // fails; saving clamps it to 20–100.
                    SaveGpuFanManualPercent(percent);
                    applied = await Task.Run(() => _monitor.SetGpuFanManual(percent));
                    if (applied)
                        GpuFanControlCoordinator.SetFullBoostForced(false);
                    TB_GpuFanStatus.Text = applied ? $"Ventilador fijado al {percent:0}%." : _monitor.GetGpuFanBackendStatus();
                }
                else
                {
                    // An unreadable temperature becomes 0 and the curve is evaluated at 0 °C.
                    var currentTemperature = ParseTemperatureOrDefault(TB_GpuTemp.Text, 0);
                    var previewPercent = GpuFanControlCoordinator.PreviewCurvePercent(_gpuFanCurvePoints.ToList(), currentTemperature);
                    // Full boost is released before the curve is tried, whether or not the attempt
                    // succeeds.
                    GpuFanControlCoordinator.SetFullBoostForced(false);
                    // The out argument overwrites the preview computed above, so the message shows
                    // the percent the coordinator actually used.
                    var curvePoints = _gpuFanCurvePoints.ToList();
                    applied = await Task.Run(() => GpuFanControlCoordinator.TryApplyCurve(
                        curvePoints,
                        currentTemperature,
                        percent => _monitor.SetGpuFanManual(percent),
                        out previewPercent));
                    // Arming depends on success, so ApplyGpuFanCurveIfNeeded only keeps reapplying
                    // a curve that applied at least once here.
                    _gpuFanCurveArmed = applied;
                    TB_GpuFanStatus.Text = applied
                        ? $"Curva simple aplicada: {previewPercent:0}% segun temperatura actual ({currentTemperature:0} C)."
                        : _monitor.GetGpuFanBackendStatus();
                }
            }
            catch (Exception ex)
            {
                TB_GpuFanStatus.Text = "No se pudo cambiar ventilador: " + ex.Message;
            }
        }

        private void CB_GpuFanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedMode = GetSelectedGpuFanMode();
            // While SelectSavedGpuFanMode restores the saved mode, the flag blocks writing it
            // straight back; the UI state is updated either way.
            if (!_loadingGpuFanMode)
                SaveGpuFanMode(selectedMode);

            ApplyGpuFanModeUiState(selectedMode);
        }

        private void ApplyGpuFanModeUiState(string selectedMode)
        {
            var normalized = NormalizeGpuFanMode(selectedMode);
            var manual = normalized == "Manual";
            var curve = normalized == "Curva";

            // Leaving curve mode always disarms the periodic curve, so ApplyGpuFanCurveIfNeeded
            // stops changing the fan.
            if (!curve)
                _gpuFanCurveArmed = false;

            if (SL_GpuFanManual != null)
                SL_GpuFanManual.IsEnabled = manual && SettingsManager.Settings?.PerformanceGpuControlsEnabled == true;

            // Choosing curve mode with controls enabled arms it at once, so the periodic path
            // starts applying it without pressing Apply.
            if (curve && SettingsManager.Settings?.PerformanceGpuControlsEnabled == true)
            {
                _gpuFanCurveArmed = true;
                TB_GpuFanStatus.Text = "Curva por temperatura activada. Se aplicara automaticamente segun la temperatura GPU.";
            }
        }

        private void CB_GpuFanVisualSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo item's Tag must parse as an integer; otherwise nothing is saved. The index
            // is clamped to 0–2, so a Tag of 5 is stored as 2.
            if (SettingsManager.Settings == null ||
                ((CB_GpuFanVisualSystem)?.SelectedItem as ComboBoxItem)?.Tag == null ||
                !int.TryParse(((CB_GpuFanVisualSystem)?.SelectedItem as ComboBoxItem)?.Tag?.ToString(), out var index))
            {
                return;
            }

            SettingsManager.Settings.PerformanceGpuFanVisualSystem = Math.Max(0, Math.Min(2, index));
            SettingsManager.Save(SettingsManager.Settings);
        }

        private void SelectSavedGpuFanVisualSystem()
        {
            // A missing setting selects 0, and an out-of-range stored value is clamped before it
            // is used as the combo index.
            var index = Math.Max(0, Math.Min(2, SettingsManager.Settings?.PerformanceGpuFanVisualSystem ?? 0));
            if (CB_GpuFanVisualSystem != null)
                CB_GpuFanVisualSystem.SelectedIndex = index;
        }

        /// <summary>
        /// Fresh visual models start at the frame each fan had reached, keyed like the animation,
        /// so replacing the list doesn't restart the spin.
        /// </summary>
        private void ApplyGpuFanVisualFrames(IEnumerable<GpuFanVisualModel> visuals)
        {
            foreach (var fan in visuals)
            {
                var key = GetGpuFanVisualKey(fan);
                var frameIndex = _gpuFanFrameIndexes.TryGetValue(key, out var storedIndex) ? storedIndex : 0;
                // The stored index is clamped into the frame array, guarding against a shorter
                // array than when it was stored.
                fan.ImagePath = _fanFramePaths[Math.Max(0, Math.Min(_fanFramePaths.Length - 1, frameIndex))];
            }
        }

        private void FanAnimationTimer_Tick(object? sender, object e)
        {
            // The timer keeps ticking while the panel is hidden, but does no work then.
            if (!_isPanelActive || _currentGpuFanVisuals.Count == 0)
                return;

            foreach (var fan in _currentGpuFanVisuals)
                AdvanceGpuFanFrame(fan);
        }

        private void AdvanceGpuFanFrame(GpuFanVisualModel fan)
        {
            var key = GetGpuFanVisualKey(fan);
            var percent = FanAnimationPercent(fan);
            // A stopped fan snaps to the first frame and resets its index, so it restarts from
            // there when it spins up again.
            if (percent <= 0)
            {
                fan.ImagePath = _fanFramePaths[0];
                _gpuFanFrameIndexes[key] = 0;
                return;
            }

            var now = DateTime.UtcNow;
            var lastFrame = _gpuFanLastFrames.TryGetValue(key, out var stored) ? stored : DateTime.MinValue;
            // The delay between frames shrinks with speed: 50% gives 260 − 107.5 = 152.5 ms, and
            // 100% gives 45 ms. Since the percent is capped at 100, the 35 ms floor is never
            // reached. Frames still advance at most once per timer tick.
            var requiredMs = Math.Max(35d, 260d - (percent * 2.15d));
            if ((now - lastFrame).TotalMilliseconds < requiredMs)
                return;

            var currentIndex = _gpuFanFrameIndexes.TryGetValue(key, out var storedFrame) ? storedFrame : 0;
            // The index wraps with modulo, so the frames loop.
            var newIndex = (currentIndex + 1) % _fanFramePaths.Length;
            _gpuFanFrameIndexes[key] = newIndex;
            _gpuFanLastFrames[key] = now;
            fan.ImagePath = _fanFramePaths[newIndex];
        }

        private static int GetGpuFanVisualKey(GpuFanVisualModel fan)
        {
            // Fans with FanId 0 are keyed by a hash of their name. String hashes are only stable
            // within one run, which is enough for these in-memory dictionaries.
            return fan.FanId != 0 ? fan.FanId : fan.Name.GetHashCode(StringComparison.Ordinal);
        }

        private static double FanAnimationPercent(GpuFanVisualModel fan)
        {
            // A reported percent wins and is clamped to 0–100.
            if (fan.Percent > 0)
                return Math.Max(0, Math.Min(100, fan.Percent));

            // Without a percent, RPM is scaled as rpm/30 and clamped to 15–100, so a slowly
            // turning fan still visibly spins: 1500 rpm gives 50, 300 rpm gives 15, and 4000 rpm
            // gives 100.
            return fan.Rpm > 0 ? Math.Max(15, Math.Min(100, fan.Rpm / 30.0)) : 0;
        }

        private void GpuFanSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (TB_GpuFanManualValue != null)
                TB_GpuFanManualValue.Text = $"{SL_GpuFanManual.Value:0}%";
            // Every slider change writes settings, including programmatic ones such as the restore
            // below. Values under 20 are stored as 20.
            SaveGpuFanManualPercent(SL_GpuFanManual.Value);
        }

        private void SelectSavedGpuFanManualPercent()
        {
            if (SL_GpuFanManual == null)
                return;

            // Without settings the slider starts at 55. The stored value is clamped into the
            // slider's own range before it is assigned.
            var percent = SettingsManager.Settings?.PerformanceGpuFanManualPercent ?? 55;
            SL_GpuFanManual.Value = Math.Max(SL_GpuFanManual.Minimum, Math.Min(SL_GpuFanManual.Maximum, percent));
        }

        private void SelectSavedGpuFanMode()
        {
            if (CB_GpuFanMode == null)
                return;

            var mode = NormalizeGpuFanMode(SettingsManager.Settings?.PerformanceGpuFanMode);
            try
            {
                // The flag is reset in finally, so it is cleared on the early return after a match
                // as well.
                _loadingGpuFanMode = true;
                foreach (ComboBoxItem item in CB_GpuFanMode.Items)
                {
                    // Items are matched by their normalized Tag, or by Content when there is no
                    // Tag, so item wording only needs to contain the mode keyword.
                    var itemMode = NormalizeGpuFanMode(item.Tag?.ToString() ?? item.Content?.ToString());
                    if (itemMode == mode)
                    {
                        CB_GpuFanMode.SelectedItem = item;
                        ApplyGpuFanModeUiState(mode);
                        return;
                    }
                }

                // If no item matches, the first item is selected and the UI is set for automatic
                // mode.
                CB_GpuFanMode.SelectedIndex = 0;
                ApplyGpuFanModeUiState("Automatico");
            }
            finally
            {
                _loadingGpuFanMode = false;
            }
        }

        private static void SaveGpuFanMode(string selectedMode)
        {
            if (SettingsManager.Settings == null || string.IsNullOrWhiteSpace(selectedMode))
                return;

            var normalized = NormalizeGpuFanMode(selectedMode);
            // An unchanged mode returns early, avoiding a settings write and a reload of the curve
            // monitor.
            if (SettingsManager.Settings.PerformanceGpuFanMode == normalized)
                return;

            SettingsManager.Settings.PerformanceGpuFanMode = normalized;
            SettingsManager.Save(SettingsManager.Settings);
            // The main window reloads its curve monitor after every saved mode change, so the new
            // mode takes effect there.
            MainWindow.Instance?.ReloadGpuFanCurveMonitor();
        }

        private string GetSelectedGpuFanMode()
        {
            var selectedItem = CB_GpuFanMode?.SelectedItem as ComboBoxItem;
            // With no combo or no selection, the saved mode is used, and "Automatico" when there
            // are no settings either.
            if (selectedItem == null)
                return SettingsManager.Settings?.PerformanceGpuFanMode ?? "Automatico";

            return selectedItem.Tag?.ToString() ?? selectedItem.Content?.ToString() ?? "Automatico";
        }

        private static string NormalizeGpuFanMode(string? mode)
        {
            if (string.IsNullOrWhiteSpace(mode))
                return "Automatico";
            // Curve is checked before Manual, so text containing both words maps to "Curva"; any
            // text with neither maps to "Automatico".
            if (mode.Contains("Curva", StringComparison.OrdinalIgnoreCase))
                return "Curva";
            return mode.Contains("Manual", StringComparison.OrdinalIgnoreCase) ? "Manual" : "Automatico";
        }

        private static void SaveGpuFanManualPercent(double percent)
        {
            if (SettingsManager.Settings == null)
                return;

            SettingsManager.Settings.PerformanceGpuFanManualPercent = Math.Max(20, Math.Min(100, percent));
            SettingsManager.Save(SettingsManager.Settings);
        }

        private void ApplyGpuFanCurveIfNeeded(string gpuTemperatureText)
        {
            if (SettingsManager.Settings?.PerformanceGpuControlsEnabled != true)
                return;

            var mode = GetSelectedGpuFanMode();
            // The curve runs only when it is armed and the combo currently shows curve mode.
            if (!_gpuFanCurveArmed || NormalizeGpuFanMode(mode) != "Curva")
                return;

            // While full boost is forced elsewhere, the curve only reports that it is paused.
            if (GpuFanControlCoordinator.IsFullBoostForced)
            {
                TB_GpuFanStatus.Text = "Ventiladores a tope desde Calmezo. La curva esta pausada.";
                return;
            }

            // Applications are throttled to one per 5 seconds. The timestamp is taken before the
            // temperature check, so an unreadable reading still uses up the slot.
            if ((DateTime.Now - _lastFanCurveApply).TotalSeconds < 5)
                return;
            _lastFanCurveApply = DateTime.Now;

            var currentTemperature = ParseTemperatureOrDefault(gpuTemperatureText, 0);
            // Unparsable text becomes 0 and is skipped, as is any reading of 0 or below.
            if (currentTemperature <= 0)
                return;

            // The work is not awaited and exceptions are swallowed, so a failing backend never
            // reaches the UI. Only a success is reported, marshalled back through DispatcherQueue
            // because this runs off the UI thread.
            var curvePoints = _gpuFanCurvePoints
                .Select(p => new GpuFanCurvePoint { TemperatureC = p.TemperatureC, FanPercent = p.FanPercent })
                .ToList();
            Task.Run(() =>
            {
                try
                {
                    var percent = 0d;
                    var applied = GpuFanControlCoordinator.TryApplyCurve(
                        curvePoints,
                        currentTemperature,
                        targetPercent => _monitor.SetGpuFanManual(targetPercent),
                        out percent);
                    if (applied)
                    {
                        DispatcherQueue.TryEnqueue(() =>
                        {
                            TB_GpuFanStatus.Text = $"Curva activa: {currentTemperature:0} C -> {percent:0}%.";
                        });
                    }

                    return applied;
                }
                catch
                {
                    return false;
                }
            });
        }

        private void ApplyGpuControlsAvailability()
        {
            var enabled = SettingsManager.Settings?.PerformanceGpuControlsEnabled == true;
            if (CB_GpuFanMode != null)
                CB_GpuFanMode.IsEnabled = enabled;
            if (SL_GpuFanManual != null)
            {
                // The slider additionally needs manual mode, matching ApplyGpuFanModeUiState.
                var manual = NormalizeGpuFanMode(GetSelectedGpuFanMode()) == "Manual";
                SL_GpuFanManual.IsEnabled = enabled && manual;
            }
            if (NB_GpuCurveTemp != null)
                NB_GpuCurveTemp.IsEnabled = enabled;
            if (NB_GpuCurveFan != null)
                NB_GpuCurveFan.IsEnabled = enabled;

            // The locked message is written only when disabling; enabling leaves the current
            // status text in place.
            if (!enabled && TB_GpuFanStatus != null)
                TB_GpuFanStatus.Text = "Control bloqueado: activa Configuracion > Rendimiento > Configuraciones de Grafica (GPU).";
        }

        private async Task RefreshStartupProgramsAsync()
        {
            // This guard sits outside the try, so an overlapping call returns without reaching the
            // finally block and leaves the flags alone.
            if (_refreshingStartupPrograms)
                return;

            try
            {
                _refreshingStartupPrograms = true;
                _loadingStartupPrograms = true;
                // Toggle events are suppressed for 2 seconds while the list is replaced, since
                // refilling the list also sets the toggles.
                _suppressStartupToggleUntilUtc = DateTime.UtcNow.AddSeconds(2);
                TB_StartupStatus.Text = "Cargando programas de inicio...";

                // Loading runs on a worker thread; the collection is then refilled on the UI
                // thread after the await.
                var items = await Task.Run(() => _monitor.LoadStartupPrograms());
                _startupPrograms.Clear();
                foreach (var item in items)
                    _startupPrograms.Add(item);

                TB_StartupStatus.Text = $"{items.Count} entradas de inicio detectadas.";
            }
            catch (Exception ex)
            {
                TB_StartupStatus.Text = "No se pudieron cargar entradas de inicio: " + ex.Message;
            }
            finally
            {
                // The flags are cleared only 400 ms after loading ends, on the dispatcher, and
                // then suppression is extended 250 ms more, so toggles raised late by the refill
                // are still ignored.
                DispatcherQueue.TryEnqueue(async () =>
                {
                    await Task.Delay(400);
                    _loadingStartupPrograms = false;
                    _refreshingStartupPrograms = false;
                    _suppressStartupToggleUntilUtc = DateTime.UtcNow.AddMilliseconds(250);
                });
            }
        }

        private async void BTN_RefreshStartupPrograms_Click(object sender, RoutedEventArgs e)
        {
            await RefreshStartupProgramsAsync();
        }

        private void GpuFanCurveCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (TB_GpuTemp == null)
                return;
            // An unreadable temperature is passed as −1 here, unlike the 0 used when applying the
            // curve.
            RenderGpuFanCurve(ParseTemperatureOrDefault(TB_GpuTemp.Text, -1));
        }

        private void LV_GpuFanCurvePoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a point loads its values into the two editors;
            // BTN_UpdateGpuFanCurvePoint_Click writes them back.
            if (LV_GpuFanCurvePoints?.SelectedItem is GpuFanCurvePoint point && NB_GpuCurveTemp != null && NB_GpuCurveFan != null)
            {
                NB_GpuCurveTemp.Value = point.TemperatureC;
                NB_GpuCurveFan.Value = point.FanPercent;
            }
        }

        private void BTN_UpdateGpuFanCurvePoint_Click(object sender, RoutedEventArgs e)
        {
            if (NB_GpuCurveTemp == null || NB_GpuCurveFan == null)
                return;

            // With a point selected the editors edit it in place; with nothing selected they add a
            // new point.
            if (LV_GpuFanCurvePoints.SelectedItem is GpuFanCurvePoint selected)
            {
                selected.TemperatureC = NB_GpuCurveTemp.Value;
                selected.FanPercent = NB_GpuCurveFan.Value;
            }
            else
            {
                _gpuFanCurvePoints.Add(new GpuFanCurvePoint
                {
                    TemperatureC = NB_GpuCurveTemp.Value,
                    FanPercent = NB_GpuCurveFan.Value
                });
            }

            // Normalizing comes before drawing and saving, so both use the tidied list.
            NormalizeGpuFanCurvePoints();
            RenderGpuFanCurve(ParseTemperatureOrDefault(TB_GpuTemp.Text, -1));
            SaveGpuFanCurve();
        }
    }
}
