/*
 * Drives the performance panel: a GPU fan-curve editor, per-process core affinity, per-game
 * optimization profiles and an elevated restart. The fan curve lives in the shared
 * _gpuFanCurvePoints collection. It is loaded from a JSON file in local app data, and every edit
 * passes through NormalizeGpuFanCurvePoints before being saved, charted by RenderGpuFanCurve or
 * read by GetFanPercentForTemperature. Saving writes the file and then asks MainWindow to reload
 * its fan-curve monitor. Game profiles follow the same pattern on _gameProfiles: toggles are
 * copied into a profile, the list is saved through GameOptimizationService, and MainWindow reloads
 * its optimization monitor.
 */
using LandaBex;
using LandaBex.Helpers;
using LandaBex.Models.Performance;
using LandaBex.Services.Performance;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.Json;
using System.Threading.Tasks;
using ColorHelper = Microsoft.UI.ColorHelper;

namespace LandaBex.Views.Panels
{
    public sealed partial class PerformancePanel : Page
    {
        private void BTN_AddGpuFanCurvePoint_Click(object sender, RoutedEventArgs e)
        {
            // Temperature and fan maxima are taken independently, so with the default curve the
            // new point is (87, 100): 82+5 and min(100, 95+5). If the highest point is already at
            // 100 °C, the new point also lands on 100 and normalization keeps only the later one,
            // so it replaces the old point.
            var nextTemperature = _gpuFanCurvePoints.Count == 0 ? 70d : Math.Min(100, _gpuFanCurvePoints.Max(x => x.TemperatureC) + 5);
            var nextFan = _gpuFanCurvePoints.Count == 0 ? 75d : Math.Min(100, _gpuFanCurvePoints.Max(x => x.FanPercent) + 5);
            _gpuFanCurvePoints.Add(new GpuFanCurvePoint { TemperatureC = nextTemperature, FanPercent = nextFan });
            NormalizeGpuFanCurvePoints();
            // Adding only redraws and does not write the file; the curve is persisted by the save
            // button or by a removal. The -1 fallback lies outside the 20–100 range
            // RenderGpuFanCurve checks, so it draws no temperature marker.
            RenderGpuFanCurve(ParseTemperatureOrDefault(TB_GpuTemp.Text, -1));
        }

        private void BTN_RemoveGpuFanCurvePoint_Click(object sender, RoutedEventArgs e)
        {
            // Each remove button sits in a row whose DataContext is the curve point it deletes;
            // anything else is ignored.
            if (sender is not FrameworkElement element || element.DataContext is not GpuFanCurvePoint point)
                return;

            // Two points are the minimum that still defines a segment to interpolate along.
            if (_gpuFanCurvePoints.Count <= 2)
            {
                TB_GpuFanStatus.Text = "La curva necesita al menos dos puntos.";
                return;
            }

            _gpuFanCurvePoints.Remove(point);
            NormalizeGpuFanCurvePoints();
            SaveGpuFanCurve();
            RenderGpuFanCurve(ParseTemperatureOrDefault(TB_GpuTemp.Text, -1));
        }

        private void BTN_SaveGpuFanCurve_Click(object sender, RoutedEventArgs e)
        {
            NormalizeGpuFanCurvePoints();
            TB_GpuFanStatus.Text = "Curva de ventilador guardada.";
            SaveGpuFanCurve();
        }

        private void LoadGpuFanCurve()
        {
            // The flag stays true for the whole reload, including the default-filling and
            // normalization below.
            _loadingGpuFanCurve = true;
            _gpuFanCurvePoints.Clear();
            try
            {
                var path = GetGpuFanCurvePath();
                if (File.Exists(path))
                {
                    // A file containing JSON null deserializes to null, which is treated as an
                    // empty list.
                    var points = JsonSerializer.Deserialize<List<GpuFanCurvePoint>>(File.ReadAllText(path)) ?? new List<GpuFanCurvePoint>();
                    foreach (var point in points)
                        _gpuFanCurvePoints.Add(point);
                }
            }
            catch
            {
                // Any read or parse failure discards points added so far, so the defaults below
                // replace a half-loaded curve.
                _gpuFanCurvePoints.Clear();
            }

            if (_gpuFanCurvePoints.Count == 0)
            {
                // With no file, an empty file list or a failed load, the curve falls back to these
                // four points, ascending in both temperature and fan speed.
                _gpuFanCurvePoints.Add(new GpuFanCurvePoint { TemperatureC = 35, FanPercent = 30 });
                _gpuFanCurvePoints.Add(new GpuFanCurvePoint { TemperatureC = 55, FanPercent = 45 });
                _gpuFanCurvePoints.Add(new GpuFanCurvePoint { TemperatureC = 70, FanPercent = 70 });
                _gpuFanCurvePoints.Add(new GpuFanCurvePoint { TemperatureC = 82, FanPercent = 95 });
            }

            NormalizeGpuFanCurvePoints();
            _loadingGpuFanCurve = false;
        }

        private void SaveGpuFanCurve()
        {
            try
            {
                var path = GetGpuFanCurvePath();
                // The folder is created on the first save; CreateDirectory does nothing when it
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(_gpuFanCurvePoints, new JsonSerializerOptions { WriteIndented = true }));
                // The monitor is reloaded only after the file is written; with no MainWindow
                // instance this step is skipped.
                MainWindow.Instance?.ReloadGpuFanCurveMonitor();
            }
            catch (Exception ex)
            {
                // Save failures are reported in the status text rather than thrown, so callers
                // carry on to render.
                TB_GpuFanStatus.Text = "No se pudo guardar curva: " + ex.Message;
            }
        }

        private static string GetGpuFanCurvePath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher",
                "gpu_fan_curve.json");
        }

        /// <summary>
        /// Rebuilds the curve so every consumer sees points clamped to the 20–100 range on both
        /// axes, one per rounded temperature, in ascending temperature order.
        /// </summary>
        private void NormalizeGpuFanCurvePoints()
        {
            // A nested call, made while this one is clearing and refilling the collection, returns
            // at once instead of normalizing again.
            if (_normalizingGpuFanCurve)
                return;

            try
            {
                _normalizingGpuFanCurve = true;
                // NaN values become 20 before clamping. Grouping uses Math.Round, which rounds
                // halves to even, so 54.8 and 55.4 both fall into group 55, and 54.5 falls into
                // 54. Within a group the last point in list order wins, so a freshly appended
                // point overrides an older one. The kept point keeps its unrounded temperature.
                var normalized = _gpuFanCurvePoints
                    .Select(x => new GpuFanCurvePoint
                    {
                        TemperatureC = Math.Max(20, Math.Min(100, double.IsNaN(x.TemperatureC) ? 20 : x.TemperatureC)),
                        FanPercent = Math.Max(20, Math.Min(100, double.IsNaN(x.FanPercent) ? 20 : x.FanPercent))
                    })
                    .GroupBy(x => Math.Round(x.TemperatureC))
                    .Select(x => x.Last())
                    .OrderBy(x => x.TemperatureC)
                    .ToList();

                // The same collection instance is refilled rather than replaced, so anything
                // holding a reference to it sees the new contents.
                _gpuFanCurvePoints.Clear();
                foreach (var point in normalized)
                    _gpuFanCurvePoints.Add(point);
            }
            finally
            {
                _normalizingGpuFanCurve = false;
            }
        }

        /// <summary>
        /// Linear interpolation between the two neighbouring points, flat beyond the ends. With
        /// (55, 45) and (70, 70), 62 °C gives ratio 7/15 ≈ 0.467 and fan 45 + 25 × 0.467 ≈ 56.7 %.
        /// An empty curve yields 55.
        /// </summary>
        private double GetFanPercentForTemperature(double temperature)
        {
            var points = _gpuFanCurvePoints.OrderBy(x => x.TemperatureC).ToList();
            if (points.Count == 0)
                return 55;
            if (temperature <= points[0].TemperatureC)
                return points[0].FanPercent;
            if (temperature >= points[^1].TemperatureC)
                return points[^1].FanPercent;

            for (var i = 0; i < points.Count - 1; i++)
            {
                var left = points[i];
                var right = points[i + 1];
                if (temperature < left.TemperatureC || temperature > right.TemperatureC)
                    continue;

                // A span under one degree is divided as if it were one. Normalization can leave
                // two points only a fraction of a degree apart, such as 55.4 and 55.6.
                var ratio = (temperature - left.TemperatureC) / Math.Max(1, (right.TemperatureC - left.TemperatureC));
                return left.FanPercent + ((right.FanPercent - left.FanPercent) * ratio);
            }

            return points[^1].FanPercent;
        }

        private void RenderGpuFanCurve(double currentTemperature)
        {
            LogPerformancePanelDebug($"RenderGpuFanCurve:start temp={currentTemperature}");
            // Calls made off the UI thread, or before the canvas exists, return without drawing.
            if (GpuFanCurveCanvas is null || !DispatcherQueue.HasThreadAccess)
                return;

            // Every call redraws from scratch: grid, curve, dots and marker.
            GpuFanCurveCanvas.Children.Clear();

            const double minTemp = 20;
            const double maxTemp = 100;
            const double minFan = 20;
            const double maxFan = 100;

            // ActualWidth is 0 before the first layout pass, so the declared size is used instead;
            // the result is never below 1.
            var width = Math.Max(1, GpuFanCurveCanvas.ActualWidth > 0 ? GpuFanCurveCanvas.ActualWidth : GpuFanCurveCanvas.Width);
            var height = Math.Max(1, GpuFanCurveCanvas.ActualHeight > 0 ? GpuFanCurveCanvas.ActualHeight : GpuFanCurveCanvas.Height);
            // Fixed margins inside the canvas around the plot area.
            var right = 10d;
            var left = 28d;
            var bottom = 24d;
            var top = 12d;
            var plotWidth = Math.Max(1, width - left - right);
            var plotHeight = Math.Max(1, height - top - bottom);

            // Linear mapping of 20–100 on both axes. On a 300-wide canvas the plot is 300 − 28 −
            // 10 = 262 wide, so 60 °C maps to x = 28 + 262 × 0.5 = 159. GetY is inverted because
            // canvas Y grows downward: 100 % fan sits at top and 20 % at top + plotHeight.
            double GetX(double temp) => left + plotWidth * ((temp - minTemp) / (maxTemp - minTemp));
            double GetY(double fan) => top + plotHeight - plotHeight * ((fan - minFan) / (maxFan - minFan));

            // Six lines per axis split the plot into five bands, each worth 16 °C horizontally or
            // 16 % fan vertically.
            for (var i = 0; i <= 5; i++)
            {
                var y = top + (plotHeight * i / 5d);
                var line = new Microsoft.UI.Xaml.Shapes.Line
                {
                    X1 = left,
                    X2 = left + plotWidth,
                    Y1 = y,
                    Y2 = y,
                    Stroke = new SolidColorBrush(ColorHelper.FromArgb(70, 38, 201, 93)),
                    StrokeThickness = 1
                };
                GpuFanCurveCanvas.Children.Add(line);
            }

            for (var i = 0; i <= 5; i++)
            {
                var x = left + (plotWidth * i / 5d);
                var line = new Microsoft.UI.Xaml.Shapes.Line
                {
                    X1 = x,
                    X2 = x,
                    Y1 = top,
                    Y2 = top + plotHeight,
                    Stroke = new SolidColorBrush(ColorHelper.FromArgb(45, 38, 201, 93)),
                    StrokeThickness = 1
                };
                GpuFanCurveCanvas.Children.Add(line);
            }

            // Points are sorted again here so the polyline never doubles back, even if the
            // collection was not normalized.
            var polyline = new PointCollection();
            foreach (var point in _gpuFanCurvePoints.OrderBy(x => x.TemperatureC))
            {
                polyline.Add(new Windows.Foundation.Point(GetX(point.TemperatureC), GetY(point.FanPercent)));
            }

            GpuFanCurveCanvas.Children.Add(new Microsoft.UI.Xaml.Shapes.Polyline
            {
                Points = polyline,
                Stroke = new SolidColorBrush(ColorHelper.FromArgb(255, 38, 201, 93)),
                StrokeThickness = 2
            });

            // Each 6×6 dot is offset by half its size so it is centred on the curve vertex.
            foreach (var point in polyline)
            {
                var dot = new Microsoft.UI.Xaml.Shapes.Ellipse
                {
                    Width = 6,
                    Height = 6,
                    Fill = new SolidColorBrush(ColorHelper.FromArgb(255, 216, 138, 232))
                };
                Canvas.SetLeft(dot, point.X - 3);
                Canvas.SetTop(dot, point.Y - 3);
                GpuFanCurveCanvas.Children.Add(dot);
            }

            // The marker shows the current temperature only when it lies inside the plotted 20–100
            // range.
            if (currentTemperature >= 20 && currentTemperature <= 100)
            {
                var x = GetX(currentTemperature);
                GpuFanCurveCanvas.Children.Add(new Microsoft.UI.Xaml.Shapes.Line
                {
                    X1 = x,
                    X2 = x,
                    Y1 = top,
                    Y2 = top + plotHeight,
                    Stroke = new SolidColorBrush(ColorHelper.FromArgb(220, 246, 193, 119)),
                    StrokeThickness = 2
                });
            }

            LogPerformancePanelDebug("RenderGpuFanCurve:end");
        }

        /// <summary>
        /// Requires a selected process and at least one checked core. The affinity call runs on a
        /// worker thread; the continuation after the await returns to the UI context, where the
        /// status text is set.
        /// </summary>
        private async void BTN_ApplyAffinity_Click(object sender, RoutedEventArgs e)
        {
            if (!_selectedAffinityProcessId.HasValue)
            {
                TB_AffinityStatus.Text = "Selecciona primero un proceso.";
                return;
            }

            var processId = _selectedAffinityProcessId.Value;
            // Without a stored name the status text falls back to the process ID.
            var processName = _selectedAffinityProcessName ?? $"PID {processId}";
            var selectedCores = _coreAffinityOptions
                .Where(x => x.IsSelected)
                .Select(x => x.Index)
                .ToList();

            if (selectedCores.Count == 0)
            {
                TB_AffinityStatus.Text = "Selecciona al menos un core para limitar el proceso.";
                return;
            }

            try
            {
                await Task.Run(() => _monitor.ApplyProcessorAffinity(processId, selectedCores));
                // Selecting as many cores as Environment.ProcessorCount is reported as a restore
                // rather than as a limit.
                TB_AffinityStatus.Text = selectedCores.Count == Environment.ProcessorCount
                    ? $"Afinidad de {processName} restaurada a todos los cores."
                    : $"{processName} limitado a {selectedCores.Count} cores: {string.Join(", ", selectedCores.Select(x => $"Core {x}"))}.";
            }
            catch (Exception ex)
            {
                TB_AffinityStatus.Text = "No se pudo aplicar afinidad: " + ex.Message;
            }
        }

        private async void BTN_AddRunningGame_Click(object sender, RoutedEventArgs e)
        {
            // Enumeration runs off the UI thread because reading MainModule for every process is
            // slow. Processes whose module cannot be read throw and are skipped. Each Process is
            // disposed in finally after its values have been copied into the item.
            var processes = await Task.Run(() =>
                Process.GetProcesses()
                    .Select(process =>
                    {
                        try
                        {
                            var path = process.MainModule?.FileName;
                            // Only processes whose main module path ends in .exe are offered.
                            if (string.IsNullOrWhiteSpace(path) || !path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                                return null;

                            return new RunningGameProcessItem
                            {
                                ProcessId = process.Id,
                                Name = string.IsNullOrWhiteSpace(process.ProcessName) ? Path.GetFileNameWithoutExtension(path) : process.ProcessName,
                                Path = path
                            };
                        }
                        catch
                        {
                            return null;
                        }
                        finally
                        {
                            process.Dispose();
                        }
                    })
                    .Where(x => x != null)
                    .GroupBy(x => x.Path, StringComparer.OrdinalIgnoreCase)
                    .Select(x => x.First())
                    .OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList());

            var selected = await ShowRunningProcessPickerAsync(processes);
            // A null result means the picker was dismissed, so no profile is created.
            if (selected is null)
                return;

            // The new profile takes its options from the toggles as they are right now.
            AddOrUpdateGameProfile(selected.Path, selected.Name);
            TB_GameStatus.Text = "Perfil creado desde proceso abierto: " + selected.Name + ".";
        }

        /// <summary>
        /// Copies the selected profile into the editor controls. The mode combo is matched by its
        /// item text, ignoring case; when no item matches, the previous selection stays.
        /// </summary>
        private void LV_GameProfiles_SelectionChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            if (LV_GameProfiles.SelectedItem is not GameOptimizationProfile profile)
                return;

            TS_GameAutoApply.IsOn = profile.AutoApply;
            TS_GameHighPriority.IsOn = profile.HighPriority;
            TS_GameGpu.IsOn = profile.PreferDedicatedGpu;
            TS_GameBackground.IsOn = profile.SuspendBackgroundHints;
            TS_GameFullscreenOptimizations.IsOn = profile.DisableFullscreenOptimizations;
            TS_GameHighDpi.IsOn = profile.HighDpiApplicationScaling;
            TS_GamePointerPrecision.IsOn = profile.DisableEnhancedPointerPrecision;
            TS_GamePowerPlan.IsOn = profile.UseHighPerformancePowerPlan;
            TS_GameMode.IsOn = profile.EnableWindowsGameMode;
            foreach (Microsoft.UI.Xaml.Controls.ComboBoxItem comboItem in CB_GameMode.Items)
            {
                if (string.Equals(comboItem.Content?.ToString(), profile.Mode, StringComparison.OrdinalIgnoreCase))
                {
                    CB_GameMode.SelectedItem = comboItem;
                    break;
                }
            }
        }

        private void LoadGameProfiles()
        {
            // The collection is cleared and refilled rather than replaced, keeping the same
            // instance.
            _gameProfiles.Clear();
            foreach (var profile in GameOptimizationService.LoadProfiles())
                _gameProfiles.Add(profile);
        }

        private void SaveGameProfilesAndReloadMonitor()
        {
            // The monitor is reloaded after saving so it works from the written profiles.
            GameOptimizationService.SaveProfiles(_gameProfiles);
            MainWindow.Instance?.ReloadGameOptimizationMonitor();
        }

        /// <summary>
        /// Profiles are keyed by executable path, ignoring case. An existing profile is updated in
        /// place; otherwise a new one is appended. Every option is read from the current toggles,
        /// and "Equilibrado" is used when no mode is selected. The display name falls back to the
        /// file name without extension.
        /// </summary>
        private void AddOrUpdateGameProfile(string path, string displayName = null)
        {
            var existing = _gameProfiles.FirstOrDefault(x => string.Equals(x.Path, path, StringComparison.OrdinalIgnoreCase));
            var profile = existing ?? new GameOptimizationProfile();
            profile.Name = string.IsNullOrWhiteSpace(displayName) ? Path.GetFileNameWithoutExtension(path) : displayName;
            profile.Path = path;
            profile.AutoApply = TS_GameAutoApply.IsOn;
            profile.Mode = (CB_GameMode.SelectedItem as Microsoft.UI.Xaml.Controls.ComboBoxItem)?.Content?.ToString() ?? "Equilibrado";
            profile.HighPriority = TS_GameHighPriority.IsOn;
            profile.PreferDedicatedGpu = TS_GameGpu.IsOn;
            profile.SuspendBackgroundHints = TS_GameBackground.IsOn;
            profile.DisableFullscreenOptimizations = TS_GameFullscreenOptimizations.IsOn;
            profile.HighDpiApplicationScaling = TS_GameHighDpi.IsOn;
            profile.DisableEnhancedPointerPrecision = TS_GamePointerPrecision.IsOn;
            profile.UseHighPerformancePowerPlan = TS_GamePowerPlan.IsOn;
            profile.EnableWindowsGameMode = TS_GameMode.IsOn;

            if (existing is null)
                _gameProfiles.Add(profile);

            // The saved profile becomes the list selection before everything is written and the
            // monitor reloaded.
            LV_GameProfiles.SelectedItem = profile;
            SaveGameProfilesAndReloadMonitor();
        }
        /// <summary>
        /// Builds the item template for the running-process picker by parsing XAML at runtime; each
        /// row binds to the item's Name and Detail.
        /// </summary>
        private static DataTemplate CreateRunningProcessTemplate()
        {
            return (DataTemplate)XamlReader.Load(
            """
            <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                          xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
                <Grid Padding="8" RowDefinitions="Auto,Auto">
                    <TextBlock Text="{Binding Name}" Foreground="White" FontWeight="SemiBold"/>
                    <TextBlock Grid.Row="1" Text="{Binding Detail}" Foreground="#9EA7B5" FontSize="12" TextTrimming="CharacterEllipsis"/>
                </Grid>
            </DataTemplate>
            """);
        }

        /// <summary>
        /// ShellExecute with the "runas" verb asks Windows for elevation. If the prompt is
        /// declined, Process.Start throws, the catch reports it and this instance keeps running;
        /// the app exits only after the new process was started.
        /// </summary>
        private void BTN_RestartAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var exePath = Environment.ProcessPath;
                if (string.IsNullOrWhiteSpace(exePath))
                {
                    TB_ProcessorTemperatureStatus.Text = "No se pudo localizar el ejecutable actual para relanzar como administrador.";
                    return;
                }

                var info = new ProcessStartInfo
                {
                    FileName = exePath,
                    UseShellExecute = true,
                    Verb = "runas"
                };
                // Start can return null; either way no handle to the new process is kept.
                Process.Start(info)?.Dispose();
                Microsoft.UI.Xaml.Application.Current.Exit();
            }
            catch (Exception ex)
            {
                TB_ProcessorTemperatureStatus.Text = "No se pudo relanzar como administrador: " + ex.Message;
            }
        }

        /// <summary>
        /// Any failure while querying the current Windows identity is reported as not elevated.
        /// </summary>
        private static bool IsRunningAsAdministrator()
        {
            try
            {
                using var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                var principal = new System.Security.Principal.WindowsPrincipal(identity);
                return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the chart image by case-insensitive substring match on the GPU name; any name
        /// without the AMD, Radeon or ATI markers gets the other image.
        /// </summary>
        private static string GetGpuBrandImage(string gpuName)
        {
            if (gpuName.Contains("AMD", StringComparison.OrdinalIgnoreCase) ||
                gpuName.Contains("Radeon", StringComparison.OrdinalIgnoreCase) ||
                gpuName.Contains("ATI", StringComparison.OrdinalIgnoreCase))
            {
                return "ms-appx:///Assets/Performance/CalmezoGraficaATI.png";
            }

            return "ms-appx:///Assets/Performance/CalmezoGraficaNvidia.png";
        }

        private async void BTN_AddGame_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var picker = new global::Windows.Storage.Pickers.FileOpenPicker
            {
                SuggestedStartLocation = global::Windows.Storage.Pickers.PickerLocationId.Desktop
            };
            picker.FileTypeFilter.Add(".exe");
            var hwnd = global::WinRT.Interop.WindowNative.GetWindowHandle(MainWindow.Instance);
            global::WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);
            global::Windows.Storage.StorageFile file = await picker.PickSingleFileAsync();
            if (file == null)
            {
                return;
            }

            _gameProfiles.Add(new global::LandaBex.Models.Performance.GameOptimizationProfile
            {
                Name = global::System.IO.Path.GetFileNameWithoutExtension(file.Path),
                Path = file.Path,
                AutoApply = this.TS_GameAutoApply.IsOn,
                Mode = (this.CB_GameMode.SelectedItem as global::Microsoft.UI.Xaml.Controls.ComboBoxItem)?.Content?.ToString() ?? "Equilibrado",
                HighPriority = this.TS_GameHighPriority.IsOn,
                PreferDedicatedGpu = this.TS_GameGpu.IsOn,
                SuspendBackgroundHints = this.TS_GameBackground.IsOn,
                DisableFullscreenOptimizations = this.TS_GameFullscreenOptimizations.IsOn,
                HighDpiApplicationScaling = this.TS_GameHighDpi.IsOn,
                DisableEnhancedPointerPrecision = this.TS_GamePointerPrecision.IsOn,
                UseHighPerformancePowerPlan = this.TS_GamePowerPlan.IsOn,
                EnableWindowsGameMode = this.TS_GameMode.IsOn
            });
            this.LV_GameProfiles.SelectedIndex = _gameProfiles.Count - 1;
            SaveGameProfilesAndReloadMonitor();
            this.TB_GameStatus.Text = "Juego anadido al panel de optimizacion.";
        }

        private async void BTN_ApplyGameBoost_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var profile = this.LV_GameProfiles.SelectedItem as global::LandaBex.Models.Performance.GameOptimizationProfile;
            if (profile == null)
            {
                this.TB_GameStatus.Text = "Selecciona primero un juego.";
                return;
            }

            profile.Mode = (this.CB_GameMode.SelectedItem as global::Microsoft.UI.Xaml.Controls.ComboBoxItem)?.Content?.ToString() ?? "Equilibrado";
            profile.AutoApply = this.TS_GameAutoApply.IsOn;
            profile.HighPriority = this.TS_GameHighPriority.IsOn;
            profile.PreferDedicatedGpu = this.TS_GameGpu.IsOn;
            profile.SuspendBackgroundHints = this.TS_GameBackground.IsOn;
            profile.DisableFullscreenOptimizations = this.TS_GameFullscreenOptimizations.IsOn;
            profile.HighDpiApplicationScaling = this.TS_GameHighDpi.IsOn;
            profile.DisableEnhancedPointerPrecision = this.TS_GamePointerPrecision.IsOn;
            profile.UseHighPerformancePowerPlan = this.TS_GamePowerPlan.IsOn;
            profile.EnableWindowsGameMode = this.TS_GameMode.IsOn;
            try
            {
                SaveGameProfilesAndReloadMonitor();
                await global::System.Threading.Tasks.Task.Run(() =>
                {
                    using var service = new global::LandaBex.Services.Performance.GameOptimizationService();
                    service.ApplyProfileNow(profile);
                });
                this.TB_GameStatus.Text = $"Perfil {profile.Mode} guardado y aplicado. El monitor global lo reaplicara al detectar el juego.";
            }
            catch (global::System.Exception ex)
            {
                this.TB_GameStatus.Text = $"No se pudo aplicar el perfil: {ex.Message}";
            }
        }

        private async void BTN_KillMemoryProcess_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if ((sender as global::Microsoft.UI.Xaml.FrameworkElement)?.DataContext is not global::LandaBex.Models.Performance.ProcessMetricModel process)
            {
                return;
            }

            try
            {
                this.TB_MemoryProcessStatus.Text = $"Finalizando {process.Name} ({process.Detail})...";
                await global::System.Threading.Tasks.Task.Run(() => _monitor.TerminateProcess(process.ProcessId));
                this.TB_MemoryProcessStatus.Text = $"{process.Name} finalizado.";
                await RefreshSnapshotAsync(true);
            }
            catch (global::System.Exception ex)
            {
                this.TB_MemoryProcessStatus.Text = $"No se pudo finalizar {process.Name}: {ex.Message}";
            }
        }
    }
}
