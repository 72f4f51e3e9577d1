/*
 * Turns performance snapshots and network and GPU readings into panel text, progress bars and
 * history charts, and handles the panel's buttons, search boxes and list selections. Every
 * percentage passes through SafePercent before it is shown or stored, so NaN, infinite or
 * out-of-range readings land in 0–100. Chart data lives in per-metric history lists: PushHistory
 * fills them and RenderChart redraws them as polylines plus tagged line segments. The GPU workload
 * log is kept newest first, capped at 500 entries and saved as JSON under local application data.
 * The refresh timer's interval and the core-affinity target process are set here from user
 * choices.
 */
using System.Management;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Quic;
using System.Net.Security;
using System.Net.WebSockets;
using System.Text.Json.Serialization;
using System.Text.Json;
using LandaBex.Services;
using LandaBex.Services.Performance;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using LandaBex.Models.Performance;
using Concurrent = System.Collections.Concurrent;
using Formats = System.Globalization.CultureInfo;
using HTTP = System.Net.Http;
using IO = System.IO;
using Json = System.Text.Json;
using Security = System.Security.Cryptography;
using Threading = System.Threading;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.System;
using Windows.UI;
using WinRT.Interop;
using WinUIEx;

namespace LandaBex.Views.Panels;

public sealed partial class PerformancePanel : Page
{
    private static string BuildProcessGroupSubtitle(IReadOnlyList<NetworkPortMetricModel> ports)
    {
        // Despite the variable name, this picks the remote endpoint text seen most often among
        // ports that have a real remote. Ties go to the group met first, and "Sin remoto" is the
        // fallback when no port has a remote.
        var topProcess = ports
            .Where(x => x.RemotePort > 0 && !string.IsNullOrWhiteSpace(x.RemoteAddress))
            .GroupBy(x => x.RemoteText)
            .OrderByDescending(x => x.Count())
            .Select(x => x.Key)
            .FirstOrDefault()
            ?? "Sin remoto";

        // Counts of Established ports and external ports both use the full list, so listening or
        // closed entries count only toward the total they match.
        return $"{ports.Count(x => x.State.Equals("Established", StringComparison.OrdinalIgnoreCase))} activas | {ports.Count(IsExternalNetworkPortForPanel)} externas | {topProcess}";
    }

    private static string BuildPortGroupSubtitle(IReadOnlyList<NetworkPortMetricModel> ports)
    {
        // Groups by process name and keeps the three names with the most entries, so a process
        // with many sockets is listed first.
        var topPorts = ports
            .GroupBy(x => x.ProcessName)
            .OrderByDescending(x => x.Count())
            .Take(3)
            .Select(x => x.Key);
        return string.Join(", ", topPorts);
    }

    private static string BuildRemoteGroupSubtitle(IReadOnlyList<NetworkPortMetricModel> ports)
    {
        // Same top-three pattern as the port subtitle, but grouped by OwnerText.
        var remotes = ports
            .GroupBy(x => x.OwnerText)
            .OrderByDescending(x => x.Count())
            .Take(3)
            .Select(x => x.Key);
        return string.Join(", ", remotes);
    }

    /// <summary>
    /// A port counts as external only when it has a remote port and address, and that address is
    /// not loopback, 0.x, 10.x, 127.x, 172.16–31.x or 192.168.x. IPv6 addresses are filtered only
    /// for loopback.
    /// </summary>
    private static bool IsExternalNetworkPortForPanel(NetworkPortMetricModel port)
    {
        if (port.RemotePort <= 0 || string.IsNullOrWhiteSpace(port.RemoteAddress))
            return false;

        // An address that cannot be parsed, such as a host name, is counted as external.
        if (!IPAddress.TryParse(port.RemoteAddress, out var ip))
            return true;

        if (IPAddress.IsLoopback(ip))
            return false;

        var bytes = ip.GetAddressBytes();
        if (bytes.Length == 4)
        {
            if (bytes[0] == 0 || bytes[0] == 10 || bytes[0] == 127)
                return false;
            if (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31)
                return false;
            if (bytes[0] == 192 && bytes[1] == 168)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Inserts at index 0, so the log reads newest first and FirstOrDefault is always the most
    /// recent entry.
    /// </summary>
    private void AddGpuWorkloadHistory(IEnumerable<GpuMetricModel> activeWorkloads)
    {
        var changed = false;
        // At most the first 12 workloads at 1% or more are logged per call. Anything under 1% is
        // never recorded.
        foreach (var workload in activeWorkloads
            .Where(x => x.UsagePercent >= 1d)
            .Take(12))
        {
            // Duplicates are checked only against the newest entry, which changes as this loop
            // inserts. For example, if the latest entry is PID 40 on engine 3D at 30.2%, a new
            // 30.6% reading for the same pair is skipped, but a 31.0% reading is logged.
            var latest = _gpuWorkloadHistory.FirstOrDefault();
            if (latest != null &&
                latest.ProcessId == workload.ProcessId &&
                string.Equals(latest.EngineType, workload.EngineType, StringComparison.OrdinalIgnoreCase) &&
                Math.Abs(latest.UsagePercent - workload.UsagePercent) < 0.5)
            {
                continue;
            }

            // Stores a copy rather than the incoming object, so later changes to the live metric
            // do not alter logged history.
            _gpuWorkloadHistory.Insert(0, new GpuMetricModel
            {
                Name = workload.Name,
                ProcessId = workload.ProcessId,
                ProcessName = workload.ProcessName,
                EngineType = workload.EngineType,
                AdapterName = workload.AdapterName,
                UsagePercent = workload.UsagePercent,
                Detail = workload.Detail,
                TimestampText = string.IsNullOrWhiteSpace(workload.TimestampText)
                    ? DateTime.Now.ToString("HH:mm:ss")
                    : workload.TimestampText
            });
            changed = true;
        }

        // Trims the oldest entries from the end. Trimming alone does not trigger a save; only new
        // entries do.
        while (_gpuWorkloadHistory.Count > 500)
            _gpuWorkloadHistory.RemoveAt(_gpuWorkloadHistory.Count - 1);

        // The save is fire-and-forget, so the UI thread never waits on disk and save errors are
        // dropped inside the save method.
        if (changed)
            _ = SaveGpuWorkloadHistoryAsync();
    }

    private void SetGpuUsageSummary(IEnumerable<GpuMetricModel> engines)
    {
        // Engines under 0.5% are ignored. The rest are summed and clamped, so two engines at 60%
        // and 55% show 100%.
        var active = engines.Where(x => x.UsagePercent >= 0.5).ToList();
        var usage = SafePercent(active.Sum(x => x.UsagePercent));
        // Counts distinct process IDs above zero, so several engines used by one process count
        // once and system entries with ID 0 are left out.
        var processes = active
            .Where(x => x.ProcessId > 0)
            .Select(x => x.ProcessId)
            .Distinct()
            .Count();

        TB_GpuUsageBig.Text = $"{usage:0}%";
        PB_GpuUsage.Value = usage;
        TB_GpuActiveProcesses.Text = processes.ToString();
        TB_GeneralGpuUsage.Text = $"{usage:0}%";
        PB_GeneralGpuUsage.Value = usage;
        TB_GeneralGpuProcesses.Text = $"Procesos activos: {processes}";
    }

    private void LoadGpuWorkloadHistory()
    {
        try
        {
            var path = GetGpuWorkloadHistoryPath();
            // A missing file leaves the in-memory log as it is.
            if (!IO.File.Exists(path)) return;

            var json = IO.File.ReadAllText(path);
            var items = Json.JsonSerializer.Deserialize<List<GpuMetricModel>>(json) ?? new List<GpuMetricModel>();
            _gpuWorkloadHistory.Clear();
            // Reads at most 500 entries to keep the same cap as the writer.
            foreach (var item in items.Take(500))
                _gpuWorkloadHistory.Add(item);
        }
        catch
        {
            // A corrupt or unreadable file empties the log instead of failing page load.
            _gpuWorkloadHistory.Clear();
        }
    }

    private async Task SaveGpuWorkloadHistoryAsync()
    {
        try
        {
            var path = GetGpuWorkloadHistoryPath();
            // Creates the launcher folder the first time, because WriteAllTextAsync does not
            // create directories.
            IO.Directory.CreateDirectory(IO.Path.GetDirectoryName(path)!);
            // Copies the list before the await, so later inserts on the UI thread do not change
            // what is serialized.
            var items = _gpuWorkloadHistory.Take(500).ToList();
            var json = Json.JsonSerializer.Serialize(items, new Json.JsonSerializerOptions { WriteIndented = true });
            await IO.File.WriteAllTextAsync(path, json);
        }
        catch { }
    }

    private static string GetGpuWorkloadHistoryPath()
        => IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher", "gpu_workload_log.json");

    private void BTN_ClearGpuHistory_Click(object sender, RoutedEventArgs e)
    {
        // Saving right after clearing writes an empty array, so the cleared log stays empty after
        // a restart.
        _gpuWorkloadHistory.Clear();
        _ = SaveGpuWorkloadHistoryAsync();
    }

    private static void SetMetric(TextBlock textBlock, ProgressBar progressBar, double value)
    {
        var percent = SafePercent(value);
        textBlock.Text = $"{percent:0}%";
        progressBar.Value = percent;
    }

    /// <summary>
    /// The first sample is added twice so a single reading already has two points and draws as a
    /// flat line. Each call removes at most one oldest value once the count passes HistoryLimit.
    /// </summary>
    private static void PushHistory(List<double> history, double value)
    {
        var percent = SafePercent(value);
        if (history.Count == 0)
            history.Add(percent);

        history.Add(percent);
        if (history.Count > HistoryLimit)
            history.RemoveAt(0);
    }

    private static double SafePercent(double value)
    {
        // NaN and infinities become 0 instead of reaching progress bars or chart coordinates.
        if (double.IsNaN(value) || double.IsInfinity(value))
            return 0;

        return Math.Max(0, Math.Min(100, value));
    }

    private static string BuildCoreSummary(PerformanceSnapshot snapshot)
    {
        if (snapshot.Cores.Count == 0)
            return "Cores: N/D";

        // A core counts as highly loaded at 50% or more after clamping.
        var high = snapshot.Cores.Count(x => SafePercent(x.UsagePercent) >= 50);
        return $"{snapshot.Cores.Count} cores logicos | {high} con carga alta";
    }

    private static string BuildFanSummary(PerformanceSnapshot snapshot)
    {
        if (snapshot.GpuFanVisuals.Count == 0)
            return snapshot.GpuFanSummaryText;

        // Shows up to three fans, using RPM text when an RPM reading exists and the percentage
        // text otherwise.
        var top = snapshot.GpuFanVisuals.Take(3).Select(x => x.Rpm > 0 ? $"{x.Name}: {x.RpmText}" : $"{x.Name}: {x.PercentText}");
        return string.Join(" | ", top);
    }

    private static string BuildGeneralDiskSummary(PerformanceSnapshot snapshot)
    {
        if (snapshot.Disks.Count == 0)
            return "Discos: N/D";

        // A disk counts as active above 0.1%, so idle drives that report tiny noise are not
        // counted.
        var active = snapshot.Disks.Count(x => SafePercent(x.ActivePercent) > 0.1);
        return $"{snapshot.Disks.Count} unidades | {active} activas | {snapshot.DiskText}";
    }

    private static string BuildGeneralNetworkSummary(PerformanceSnapshot snapshot)
    {
        // Uses the first adapter whose status is neither blank nor "N/D", and falls back to the
        // aggregate network text when there is none.
        var adapter = snapshot.Networks.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.StatusText) && !x.StatusText.Equals("N/D", StringComparison.OrdinalIgnoreCase));
        if (adapter == null)
            return "Red: " + snapshot.NetworkText;

        var mode = adapter.IsWifi ? "WiFi" : adapter.AdapterTypeText;
        return $"{mode} | {adapter.LinkSpeedText} | {snapshot.NetworkText}";
    }

    private void RenderChart()
    {
        // Old segment lines must be removed first, or each refresh would stack new segments on top
        // of the previous ones.
        ClearDynamicChartLines();
        RenderLine(CpuLine, _cpuHistory);
        RenderLine(MemoryLine, _memoryHistory);
        RenderLine(DiskLine, _diskHistory);
        RenderLine(NetworkLine, _networkHistory);

        RenderDynamicLine(_cpuHistory, ColorHelper.FromArgb(255, 115, 218, 202), 3);
        RenderDynamicLine(_memoryHistory, ColorHelper.FromArgb(255, 246, 193, 119), 3);
        RenderDynamicLine(_diskHistory, ColorHelper.FromArgb(255, 232, 121, 121), 2);
        RenderDynamicLine(_networkHistory, ColorHelper.FromArgb(255, 122, 162, 247), 2);
    }

    /// <summary>
    /// Maps values onto the canvas with 0% at the bottom and 100% at the top. With a 250-high
    /// canvas, 40% gives y = 250 − 100 = 150. The 900×250 fallback covers a canvas that has not
    /// been laid out yet.
    /// </summary>
    private void RenderLine(Polyline line, IReadOnlyList<double> values)
    {
        var width = ChartCanvas.ActualWidth > 1 ? ChartCanvas.ActualWidth : 900;
        var height = ChartCanvas.ActualHeight > 1 ? ChartCanvas.ActualHeight : 250;
        var points = new PointCollection();

        if (values.Count == 0)
        {
            line.Points = points;
            return;
        }

        // A single value is drawn as a flat line across the full width instead of as a lone point.
        if (values.Count == 1)
        {
            var y = height - (height * SafePercent(values[0]) / 100);
            points.Add(new Point(0, y));
            points.Add(new Point(width, y));
            line.Points = points;
            return;
        }

        for (var i = 0; i < values.Count; i++)
        {
            var value = SafePercent(values[i]);
            // Samples are spread evenly across the width. With width 900 and three values, x is 0,
            // 450 and 900.
            var x = values.Count == 1 ? 0 : width * i / (values.Count - 1);
            var y = height - (height * value / 100);
            points.Add(new Point(x, y));
        }

        line.Points = points;
    }

    private void ChartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Coordinates are computed from ActualWidth and ActualHeight, so the chart has to be
        // redrawn whenever the canvas size changes.
        RenderChart();
    }

    private void ClearDynamicChartLines()
    {
        // Only children tagged "HistoryLine" are removed, so the named polylines and any other
        // canvas content stay. ToList takes a snapshot so the collection is not changed while it
        // is being enumerated.
        foreach (var child in ChartCanvas.Children.OfType<FrameworkElement>()
                     .Where(x => string.Equals(x.Tag?.ToString(), "HistoryLine", StringComparison.Ordinal))
                     .ToList())
        {
            ChartCanvas.Children.Remove(child);
        }
    }

    /// <summary>
    /// Draws one Line per pair of neighbouring samples with rounded caps, so n values produce n − 1
    /// segments and a single value draws nothing.
    /// </summary>
    private void RenderDynamicLine(IReadOnlyList<double> values, Color color, double thickness)
    {
        if (values.Count == 0) return;

        var width = ChartCanvas.ActualWidth > 1 ? ChartCanvas.ActualWidth : 900;
        var height = ChartCanvas.ActualHeight > 1 ? ChartCanvas.ActualHeight : 250;
        var safeValues = values.Select(SafePercent).ToArray();

        for (var i = 1; i < safeValues.Length; i++)
        {
            var x1 = width * (i - 1) / Math.Max(1, safeValues.Length - 1);
            var x2 = width * i / Math.Max(1, safeValues.Length - 1);
            // Keeps y at least 2 away from the top and bottom edges. A 100% value would give y = 0
            // and is moved to 2.
            var y1 = Math.Max(2, Math.Min(height - 2, height - (height * safeValues[i - 1] / 100)));
            var y2 = Math.Max(2, Math.Min(height - 2, height - (height * safeValues[i] / 100)));

            ChartCanvas.Children.Add(new Line
            {
                X1 = x1,
                X2 = x2,
                Y1 = y1,
                Y2 = y2,
                Stroke = new SolidColorBrush(color),
                StrokeThickness = thickness,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Tag = "HistoryLine"
            });
        }
    }

    private void LoadCoreAffinityItems()
    {
        _coreAffinityOptions.Clear();

        // Creates one option per logical processor, all selected, so the default target is every
        // core.
        for (var i = 0; i < Environment.ProcessorCount; i++)
        {
            _coreAffinityOptions.Add(new CoreAffinityOption
            {
                Index = i,
                IsSelected = true
            });
        }
    }

    private void BTN_SelectAllCores_Click(object sender, RoutedEventArgs e)
    {
        SetSelectedCores(_coreAffinityOptions.Select(x => x.Index));
    }

    private void BTN_SelectFourCores_Click(object sender, RoutedEventArgs e)
    {
        // Selects the lowest four core indices, or every core on machines with fewer than four.
        SetSelectedCores(_coreAffinityOptions.Take(4).Select(x => x.Index));
    }

    private void BTN_ClearCores_Click(object sender, RoutedEventArgs e)
    {
        SetSelectedCores(Array.Empty<int>());
    }

    private void SetSelectedCores(IEnumerable<int> selectedIndexes)
    {
        var selected = selectedIndexes.ToHashSet();
        foreach (var option in _coreAffinityOptions)
            option.IsSelected = selected.Contains(option.Index);

        // Setting ItemsSource to null and back makes the repeater rebuild its items, so the new
        // IsSelected values are shown.
        IR_CoreAffinity.ItemsSource = null;
        IR_CoreAffinity.ItemsSource = _coreAffinityOptions;
    }

    private void TB_ProcessSearch_TextChanged(object sender, TextChangedEventArgs e)
    {
        ApplyProcessFilter();
    }

    private void TB_MemorySearch_TextChanged(object sender, TextChangedEventArgs e)
    {
        ApplyMemoryProcessFilter();
    }

    private void CB_RefreshRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The null-conditional guards against the handler running before the named controls exist.
        // Tags hold seconds as invariant-culture text.
        if (CB_RefreshRate?.SelectedItem is ComboBoxItem item &&
            item.Tag != null &&
            double.TryParse(item.Tag.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var seconds))
        {
            // Intervals are never shorter than 250 ms. A tag of "0.1" gives 100 ms, which is
            // raised to 250 ms.
            _timer.Interval = TimeSpan.FromMilliseconds(Math.Max(250, seconds * 1000));
        }
        else
        {
            // A missing or unreadable tag falls back to a one-second interval.
            _timer.Interval = TimeSpan.FromSeconds(1);
        }

        if (TB_AppMemoryCost != null)
            TB_AppMemoryCost.Text = GetLauncherMemoryText() + " / " + GetCurrentRefreshLabel();
    }

    private void LV_TopCpu_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Skips selection changes that happen while the process list is being refilled, so a
        // refresh does not change the target process.
        if (_updatingProcessList) return;

        var selected = LV_TopCpu.SelectedItem as ProcessMetricModel;
        // Clearing the selection keeps the previous target process.
        if (selected == null) return;

        _selectedAffinityProcessId = selected.ProcessId;
        _selectedAffinityProcessName = selected.Name;
        TB_SelectedAffinityProcess.Text = $"Proceso objetivo: {selected.Name} ({selected.Detail})";
        // The filter is reapplied after the target changes, so the list matches the new selection.
        ApplyProcessFilter();
    }
}
