/*
 * Takes a performance snapshot from the monitor on a worker thread and pushes its values into the
 * page's gauges, text blocks, item lists and history charts. RefreshSnapshotAsync is the entry
 * point: it drops a sample when one is already being taken, and calls ApplySnapshot only if the
 * panel is still active. The network process list and the port groups are reconciled in place
 * against each new snapshot rather than replaced, so existing rows and the groups the user
 * expanded survive. Port groups are rebuilt from the last stored port list after every snapshot
 * and whenever the grouping choice or port filter text changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using LandaBex.Models.Performance;
using LandaBex.Services;
using LandaBex.Services.Performance;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;

namespace LandaBex.Views.Panels;

public sealed partial class PerformancePanel : Page
{
    private async Task RefreshSnapshotAsync(bool force)
    {
        // With no _panelCts the token is CancellationToken.None, so the sample can never be
        // cancelled.
        var token = _panelCts?.Token ?? CancellationToken.None;
        LogPerformancePanelDebug($"RefreshSnapshot:start force={force} memory={_isMemoryTabActive}");
        // On the startup tab only forced refreshes take a sample.
        if (_isStartupTabActive && !force)
            return;

        // WaitAsync(0) returns false at once when another refresh holds the gate, so overlapping
        // refreshes are dropped rather than queued. This return happens before the try, so the
        // gate is never released without having been taken.
        if (!await _snapshotGate.WaitAsync(0))
        {
            // Throttles the skip message: unforced skips rewrite it only once more than 4 seconds
            // have passed since it was last shown, e.g. skips at 0s, 2s and 5s show it at 0s and
            // 5s.
            if (force || (DateTime.Now - _lastSkippedSampleText).TotalSeconds > 4)
            {
                TB_LastUpdate.Text = "Monitor trabajando en segundo plano; se omite esta muestra.";
                _lastSkippedSampleText = DateTime.Now;
            }

            return;
        }

        try
        {
            // Read on the UI thread before Task.Run, so the worker uses the tab state at the
            // moment of the request.
            var includeMemoryProcessDetails = _isMemoryTabActive;
            LogPerformancePanelDebug("RefreshSnapshot:before-get-snapshot");
            // The token passed to Task.Run only prevents the task from starting if it is already
            // cancelled; a GetSnapshot call that is running is not interrupted, which is why the
            // state is checked again below.
            var snapshot = await Task.Run(() => _monitor.GetSnapshot(includeMemoryProcessDetails), token);
            LogPerformancePanelDebug("RefreshSnapshot:after-get-snapshot");
            // A snapshot that arrives after the panel was deactivated or cancelled is discarded
            // without touching any control; the finally block still releases the gate.
            if (!_isPanelActive || token.IsCancellationRequested)
                return;

            ApplySnapshot(snapshot);
            LogPerformancePanelDebug("RefreshSnapshot:after-apply-snapshot");
            TB_LastUpdate.Text = $"Actualizado en segundo plano: {DateTime.Now:HH:mm:ss}";
        }
        catch (OperationCanceledException)
        {
            LogPerformancePanelDebug("RefreshSnapshot:canceled");
        }
        catch (Exception ex)
        {
            LogPerformancePanelDebug($"RefreshSnapshot:exception {ex}");
            TB_LastUpdate.Text = "No se pudo actualizar: " + ex.Message;
        }
        finally
        {
            // Runs on every path after the gate was acquired, including the early return and both
            // catch blocks.
            _snapshotGate.Release();
        }
    }

    /// <summary>
    /// Touches controls directly, so it must run on the UI thread. Any exception thrown here
    /// reaches the catch blocks of RefreshSnapshotAsync and is shown in TB_LastUpdate.
    /// </summary>
    private void ApplySnapshot(PerformanceSnapshot snapshot)
    {
        LogPerformancePanelDebug("ApplySnapshot:start");
        SetMetric(TB_CpuUsage, PB_CpuUsage, snapshot.CpuUsage);
        SetMetric(TB_MemoryUsage, PB_MemoryUsage, snapshot.MemoryUsage);
        SetMetric(TB_DiskUsage, PB_DiskUsage, snapshot.DiskUsage);
        SetMetric(TB_NetworkUsage, PB_NetworkUsage, snapshot.NetworkUsage);
        PB_MemoryWide.Value = SafePercent(snapshot.MemoryUsage);
        TB_MemoryWide.Text = snapshot.MemoryText;
        TB_AppMemoryCost.Text = GetLauncherMemoryText() + " / " + GetCurrentRefreshLabel();
        TB_CpuTemp.Text = "Temp: " + snapshot.CpuTemperatureText;
        TB_GpuTemp.Text = "Temperatura: " + snapshot.GpuTemperatureText;
        TB_GeneralGpuTemp.Text = "Temperatura GPU: " + snapshot.GpuTemperatureText;
        TB_GeneralCpuTempBig.Text = FormatBigTemperature(snapshot.CpuTemperatureText);
        TB_GeneralGpuTempBig.Text = FormatBigTemperature(snapshot.GpuTemperatureText);
        TB_GeneralCpuCores.Text = BuildCoreSummary(snapshot);
        TB_GeneralFanSummary.Text = BuildFanSummary(snapshot);
        TB_GeneralDiskSummary.Text = BuildGeneralDiskSummary(snapshot);
        TB_GeneralNetworkSummary.Text = BuildGeneralNetworkSummary(snapshot);
        TB_GpuTempBig.Text = FormatBigTemperature(snapshot.GpuTemperatureText);
        TB_ProcessorName.Text = snapshot.CpuName;
        TB_ProcessorChipName.Text = ShortenHardwareName(snapshot.CpuName, 36);
        TB_ProcessorTemp.Text = "Temperatura: " + snapshot.CpuTemperatureText;
        TB_MemoryText.Text = snapshot.MemoryText;
        TB_DiskText.Text = snapshot.DiskText;
        TB_NetworkText.Text = snapshot.NetworkText;
        TB_NetworkTabTotal.Text = snapshot.NetworkText;
        TB_GpuTitle.Text = snapshot.GpuName;
        LogPerformancePanelDebug("ApplySnapshot:gpu-title");
        TB_CpuChipName.Text = ShortenHardwareName(snapshot.CpuName, 42);
        TB_GpuBrandName.Text = snapshot.GpuName;
        // The one-argument Uri constructor needs an absolute URI string and throws otherwise. A
        // new BitmapImage is created for both images on every snapshot.
        IMG_GpuBrand.Source = new BitmapImage(new Uri(GetGpuBrandImage(snapshot.GpuName)));
        IMG_GpuPanelBrand.Source = new BitmapImage(new Uri(GetGpuBrandImage(snapshot.GpuName)));
        LogPerformancePanelDebug("ApplySnapshot:gpu-images");
        IR_Cores.ItemsSource = snapshot.Cores;
        _lastCpuProcesses = snapshot.TopCpuProcesses.ToList();
        // Matches what was requested from the monitor: with the memory tab inactive the memory
        // list is emptied, not left holding stale rows.
        _lastMemoryProcesses = _isMemoryTabActive ? snapshot.TopMemoryProcesses.ToList() : new List<ProcessMetricModel>();
        ApplyProcessFilter();
        ApplyMemoryProcessFilter();
        IR_Disks.ItemsSource = snapshot.Disks;
        IR_Networks.ItemsSource = snapshot.Networks;
        // Processes are reconciled in place so the bound list keeps its existing row objects.
        SyncNetworkProcesses(snapshot.NetworkProcesses);
        // Stored so that RenderNetworkPortGroups can regroup and refilter later without a new
        // snapshot.
        _lastNetworkPorts = snapshot.NetworkPorts.ToList();
        RenderNetworkPortGroups();
        SetGpuUsageSummary(snapshot.GpuEngines);
        LogPerformancePanelDebug($"ApplySnapshot:before-gpu-fans visuals={snapshot.GpuFanVisuals.Count}");
        ApplyGpuFanVisualFrames(snapshot.GpuFanVisuals);
        _currentGpuFanVisuals = snapshot.GpuFanVisuals.ToList();
        IR_GpuFanVisuals.ItemsSource = snapshot.GpuFanVisuals;
        LogPerformancePanelDebug("ApplySnapshot:after-gpu-fans");
        TB_GpuFanSummary.Text = snapshot.GpuFanSummaryText;
        ApplyGpuControlsAvailability();
        LogPerformancePanelDebug("ApplySnapshot:before-curve-apply");
        ApplyGpuFanCurveIfNeeded(snapshot.GpuTemperatureText);
        LogPerformancePanelDebug("ApplySnapshot:after-curve-apply");
        LogPerformancePanelDebug("ApplySnapshot:before-render-curve");
        // A temperature text that cannot be parsed is passed to the curve renderer as -1.
        RenderGpuFanCurve(ParseTemperatureOrDefault(snapshot.GpuTemperatureText, -1));
        LogPerformancePanelDebug("ApplySnapshot:after-render-curve");
        TB_ProcessorTemperatureStatus.Text = snapshot.CoreTemperatures.Count == 0
            ? snapshot.TemperatureStatusText
            : snapshot.TemperatureStatusText;
        // The restart-as-administrator button is shown only when the process lacks administrator
        // rights.
        BTN_RestartAsAdmin.Visibility = IsRunningAsAdministrator() ? Visibility.Collapsed : Visibility.Visible;

        // History is pushed only after all the other controls are updated, and the chart is then
        // redrawn once for all four series.
        PushHistory(_cpuHistory, snapshot.CpuUsage);
        PushHistory(_memoryHistory, snapshot.MemoryUsage);
        PushHistory(_diskHistory, snapshot.DiskUsage);
        PushHistory(_networkHistory, snapshot.NetworkUsage);
        RenderChart();
        LogPerformancePanelDebug("ApplySnapshot:end");
    }

    /// <summary>
    /// Regroups the cached ports; no new sample is taken.
    /// </summary>
    private void CB_NetworkPortGrouping_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RenderNetworkPortGroups();
    }

    private void TB_NetworkPortFilter_TextChanged(object sender, TextChangedEventArgs e)
    {
        RenderNetworkPortGroups();
    }

    private void RenderNetworkPortGroups()
    {
        // Event handlers can fire before the named list control exists, so rendering is skipped
        // until it does.
        if (LV_NetworkPortGroups == null)
            return;

        // Any tag other than "port", "state" or "remote" falls through to grouping by process in
        // BuildNetworkPortGroups.
        var mode = "app";
        if (CB_NetworkPortGrouping?.SelectedItem is ComboBoxItem item && item.Tag != null)
            mode = item.Tag.ToString() ?? "app";

        // Titles of the groups currently expanded, compared case-insensitively, so newly built
        // groups with the same title start expanded.
        var expandedGroups = new HashSet<string>(
            _networkPortGroups.Where(x => x.IsExpanded).Select(x => x.Title),
            StringComparer.OrdinalIgnoreCase);
        var filteredPorts = FilterNetworkPortsByPort(_lastNetworkPorts, TB_NetworkPortFilter?.Text);
        var groups = BuildNetworkPortGroups(filteredPorts, mode, expandedGroups);
        SyncNetworkPortGroups(groups);
    }

    private static IReadOnlyList<NetworkPortMetricModel> FilterNetworkPortsByPort(
        IReadOnlyList<NetworkPortMetricModel> ports,
        string? filterText)
    {
        // An empty or whitespace filter returns the same list instance unfiltered.
        if (string.IsNullOrWhiteSpace(filterText))
            return ports;

        var clean = filterText.Trim();
        // A positive number matches the local or remote port exactly, so "80" matches 80 but not
        // 8080. Other text, including "0", is matched as a substring of the decimal port numbers,
        // so "0" matches 80 and 3000.
        if (int.TryParse(clean, out var exactPort) && exactPort > 0)
        {
            return ports.Where(x => x.LocalPort == exactPort || x.RemotePort == exactPort).ToList();
        }

        return ports.Where(x =>
            x.LocalPort.ToString().Contains(clean, StringComparison.OrdinalIgnoreCase) ||
            x.RemotePort.ToString().Contains(clean, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    /// <summary>
    /// Rows are matched by ProcessId. First every row whose id is absent from desired is removed;
    /// then, walking desired in order, missing rows are inserted, changed rows have their fields
    /// copied in, and each row is moved to index i. The result has desired's order. A ProcessId
    /// repeated in desired matches the same row, so only one row per id is left, holding the last
    /// values.
    /// </summary>
    private void SyncNetworkProcesses(IReadOnlyList<NetworkProcessMetricModel> desired)
    {
        for (var i = _networkProcesses.Count - 1; i >= 0; i--)
        {
            var existing = _networkProcesses[i];
            if (!desired.Any(x => x.ProcessId == existing.ProcessId))
                _networkProcesses.RemoveAt(i);
        }

        for (var i = 0; i < desired.Count; i++)
        {
            var target = desired[i];
            var currentIndex = IndexOfNetworkProcess(target.ProcessId);
            if (currentIndex < 0)
            {
                // Math.Min keeps the insert index within the collection's current bounds.
                _networkProcesses.Insert(Math.Min(i, _networkProcesses.Count), target);
                continue;
            }

            if (!NetworkProcessEquals(_networkProcesses[currentIndex], target))
                UpdateNetworkProcess(_networkProcesses[currentIndex], target);

            currentIndex = IndexOfNetworkProcess(target.ProcessId);
            // Move needs a valid destination index, hence the i < Count check.
            if (currentIndex >= 0 && currentIndex != i && i < _networkProcesses.Count)
                _networkProcesses.Move(currentIndex, i);
        }
    }

    private int IndexOfNetworkProcess(int processId)
    {
        for (var i = 0; i < _networkProcesses.Count; i++)
        {
            if (_networkProcesses[i].ProcessId == processId)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Compares only the fields that UpdateNetworkProcess copies, plus the id.
    /// </summary>
    private static bool NetworkProcessEquals(NetworkProcessMetricModel left, NetworkProcessMetricModel right)
    {
        return left.ProcessId == right.ProcessId &&
               left.ProcessName == right.ProcessName &&
               left.ConnectionCount == right.ConnectionCount &&
               left.ListeningCount == right.ListeningCount &&
               left.EstablishedCount == right.EstablishedCount &&
               left.ExternalCount == right.ExternalCount &&
               left.LocalCount == right.LocalCount &&
               left.MainRemoteText == right.MainRemoteText;
    }

    /// <summary>
    /// ProcessId is not copied because rows are matched by it.
    /// </summary>
    private static void UpdateNetworkProcess(NetworkProcessMetricModel target, NetworkProcessMetricModel source)
    {
        target.ProcessName = source.ProcessName;
        target.ConnectionCount = source.ConnectionCount;
        target.ListeningCount = source.ListeningCount;
        target.EstablishedCount = source.EstablishedCount;
        target.ExternalCount = source.ExternalCount;
        target.LocalCount = source.LocalCount;
        target.MainRemoteText = source.MainRemoteText;
    }

    /// <summary>
    /// Same scheme as SyncNetworkProcesses, with groups keyed by Title, case-insensitively.
    /// Existing group objects are kept and their IsExpanded is left as it is; only newly inserted
    /// groups take it from BuildNetworkPortGroups.
    /// </summary>
    private void SyncNetworkPortGroups(IReadOnlyList<NetworkPortGroupMetricModel> desired)
    {
        for (var i = _networkPortGroups.Count - 1; i >= 0; i--)
        {
            var existing = _networkPortGroups[i];
            if (!desired.Any(x => string.Equals(x.Title, existing.Title, StringComparison.OrdinalIgnoreCase)))
                _networkPortGroups.RemoveAt(i);
        }

        for (var i = 0; i < desired.Count; i++)
        {
            var target = desired[i];
            var currentIndex = IndexOfNetworkPortGroup(target.Title);
            if (currentIndex < 0)
            {
                _networkPortGroups.Insert(Math.Min(i, _networkPortGroups.Count), target);
                continue;
            }

            var current = _networkPortGroups[currentIndex];
            current.Subtitle = target.Subtitle;
            current.CountText = target.CountText;
            current.SortScore = target.SortScore;
            // The items of an existing group are reconciled separately from the group's own text
            // fields.
            SyncNetworkPortItems(current.Items, target.Items);
            currentIndex = IndexOfNetworkPortGroup(target.Title);
            if (currentIndex >= 0 && currentIndex != i && i < _networkPortGroups.Count)
                _networkPortGroups.Move(currentIndex, i);
        }
    }

    private int IndexOfNetworkPortGroup(string title)
    {
        for (var i = 0; i < _networkPortGroups.Count; i++)
        {
            if (string.Equals(_networkPortGroups[i].Title, title, StringComparison.OrdinalIgnoreCase))
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Items are compared position by position; on a count mismatch or any difference the whole
    /// list is cleared and refilled, otherwise it is left untouched.
    /// </summary>
    private static void SyncNetworkPortItems(
        ObservableCollection<NetworkPortMetricModel> current,
        IReadOnlyList<NetworkPortMetricModel> desired)
    {
        if (current.Count == desired.Count)
        {
            var changed = false;
            for (var i = 0; i < current.Count; i++)
            {
                if (!NetworkPortEquals(current[i], desired[i]))
                {
                    changed = true;
                    break;
                }
            }

            if (!changed)
                return;
        }

        current.Clear();
        foreach (var item in desired)
            current.Add(item);
    }

    private static bool NetworkPortEquals(NetworkPortMetricModel left, NetworkPortMetricModel right)
    {
        return left.Protocol == right.Protocol &&
               left.LocalAddress == right.LocalAddress &&
               left.LocalPort == right.LocalPort &&
               left.RemoteAddress == right.RemoteAddress &&
               left.RemotePort == right.RemotePort &&
               left.State == right.State &&
               left.ProcessId == right.ProcessId &&
               left.ProcessName == right.ProcessName;
    }

    /// <summary>
    /// Groups the ports by the chosen mode, sorts each group's items, and ranks the groups. An
    /// empty port list yields no groups.
    /// </summary>
    private static List<NetworkPortGroupMetricModel> BuildNetworkPortGroups(
        IReadOnlyList<NetworkPortMetricModel> ports,
        string mode,
        ISet<string> expandedGroups)
    {
        if (ports.Count == 0)
            return new List<NetworkPortGroupMetricModel>();

        // Group keys per mode: in port mode, a port with LocalPort 443 is keyed by its protocol
        // text followed by " :443", and LocalPort 0 gives the protocol plus " sin puerto". In
        // remote mode a key needs both a remote address and a positive remote port, or the port
        // joins the "Local / escucha" group. By default ports are keyed by process name, or "PID
        // n" when the name is blank.
        Func<NetworkPortMetricModel, string> keySelector = mode switch
        {
            "port" => x => x.LocalPort > 0 ? $"{x.Protocol} :{x.LocalPort}" : x.Protocol + " sin puerto",
            "state" => x => string.IsNullOrWhiteSpace(x.State) ? "Sin estado" : x.State,
            "remote" => x => x.RemotePort > 0 && !string.IsNullOrWhiteSpace(x.RemoteAddress)
                ? $"{x.RemoteAddress}:{x.RemotePort}"
                : "Local / escucha",
            _ => x => string.IsNullOrWhiteSpace(x.ProcessName) ? $"PID {x.ProcessId}" : x.ProcessName
        };

        return ports
            .GroupBy(keySelector)
            .Select(group =>
            {
                // Within a group, external connections come first, then Established ones, then the
                // rest by protocol, local port and remote text.
                var items = group
                    .OrderByDescending(IsExternalNetworkPortForPanel)
                    .ThenByDescending(x => x.State.Equals("Established", StringComparison.OrdinalIgnoreCase))
                    .ThenBy(x => x.Protocol, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(x => x.LocalPort)
                    .ThenBy(x => x.RemoteText, StringComparer.OrdinalIgnoreCase)
                    .ToList();
                var external = items.Count(IsExternalNetworkPortForPanel);
                var established = items.Count(x => x.State.Equals("Established", StringComparison.OrdinalIgnoreCase));
                var listening = items.Count(x => x.State.Equals("Listen", StringComparison.OrdinalIgnoreCase));
                // GroupBy never yields an empty group, so First always has an item.
                var first = items.First();
                // In process mode, processes with the same name share one group, and the title
                // shows the lowest ProcessId in the group.
                var title = mode switch
                {
                    "port" => group.Key,
                    "state" => group.Key,
                    "remote" => group.Key,
                    _ => $"{group.Key} ({items.Min(x => x.ProcessId)})"
                };
                var subtitle = mode switch
                {
                    "port" => BuildPortGroupSubtitle(items),
                    "state" => $"{established} activas | {listening} escucha | {external} externas",
                    "remote" => BuildRemoteGroupSubtitle(items),
                    _ => BuildProcessGroupSubtitle(items)
                };

                var result = new NetworkPortGroupMetricModel
                {
                    Title = title,
                    Subtitle = subtitle,
                    CountText = $"{items.Count} conexiones",
                    SortScore = external > 0 ? external : established > 0 ? established : items.Count,
                    IsExpanded = expandedGroups.Contains(title)
                };
                // At most 40 items are kept per group, while CountText still reports the full
                // count.
                foreach (var item in items.Take(40))
                {
                    result.Items.Add(item);
                }

                // Groups are ranked by score, then by kept item count, then by title, and at most
                // 80 are returned.
                return result;
            })
            .OrderByDescending(x => x.SortScore)
            .ThenByDescending(x => x.Items.Count)
            .ThenBy(x => x.Title, StringComparer.OrdinalIgnoreCase)
            .Take(80)
            .ToList();
    }
}
