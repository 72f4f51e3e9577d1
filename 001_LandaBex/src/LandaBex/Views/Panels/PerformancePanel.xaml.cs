/*
 * Shows live system load on a page by pulling snapshots from the monitor service into history
 * lists and bound observable collections. A one-second timer requests routine snapshots, while
 * loading the page and pressing Refresh request forced ones. On Loaded the page saves its active
 * state, restores affinity, fan and profile settings, and starts both timers. Unloaded reverses
 * this by stopping the timers and cancelling the shared token source. The auto-refresh switch
 * starts and stops only the snapshot timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using LandaBex.Models.Performance;
using LandaBex.Services.Performance;

namespace LandaBex.Views.Panels;

public sealed partial class PerformancePanel : Page
{
    private const int HistoryLimit = 90;

    private readonly PerformanceMonitorService _monitor = new();
    /// <summary>
    /// Drives the periodic snapshot refresh. Only the auto-refresh switch and Unloaded stop it.
    /// </summary>
    private readonly DispatcherTimer _timer = new();
    /// <summary>
    /// Ticks every 40 ms, which is 25 times a second, and runs independently of the auto-refresh
    /// switch.
    /// </summary>
    private readonly DispatcherTimer _fanAnimationTimer = new();
    private readonly string[] _fanFramePaths =
    [
        "ms-appx:///Assets/Calmezo/fan0.png",
        "ms-appx:///Assets/Calmezo/fan1.png",
        "ms-appx:///Assets/Calmezo/fan2.png"
    ];

    private readonly List<double> _cpuHistory = [];
    private readonly List<double> _memoryHistory = [];
    private readonly List<double> _diskHistory = [];
    private readonly List<double> _networkHistory = [];
    private readonly ObservableCollection<GameOptimizationProfile> _gameProfiles = [];
    private readonly ObservableCollection<CoreAffinityOption> _coreAffinityOptions = [];
    private readonly ObservableCollection<GpuMetricModel> _gpuWorkloadHistory = [];
    private readonly ObservableCollection<GpuFanCurvePoint> _gpuFanCurvePoints = [];
    private readonly ObservableCollection<ProcessMetricModel> _visibleCpuProcesses = [];
    private readonly ObservableCollection<ProcessMetricModel> _visibleMemoryProcesses = [];
    private readonly ObservableCollection<StartupProgramModel> _startupPrograms = [];

    private readonly ObservableCollection<NetworkProcessMetricModel> _networkProcesses = [];
    private readonly ObservableCollection<NetworkPortGroupMetricModel> _networkPortGroups = [];
    private List<ProcessMetricModel> _lastCpuProcesses = [];
    private List<ProcessMetricModel> _lastMemoryProcesses = [];
    private List<NetworkPortMetricModel> _lastNetworkPorts = [];
    /// <summary>
    /// Starts with a count of one and a maximum of one, so it admits a single holder at a time.
    /// </summary>
    private readonly SemaphoreSlim _snapshotGate = new(1, 1);
    private DateTime _lastSkippedSampleText = DateTime.MinValue;
    private DateTime _lastFanCurveApply = DateTime.MinValue;
    private DateTime _suppressStartupToggleUntilUtc = DateTime.MinValue;
    private string _memorySortColumn = "Memory";
    private bool _memorySortDescending = true;
    private List<GpuFanVisualModel> _currentGpuFanVisuals = [];
    private readonly Dictionary<int, int> _gpuFanFrameIndexes = [];
    private readonly Dictionary<int, DateTime> _gpuFanLastFrames = [];

    /// <summary>
    /// Created on each Loaded and cancelled, disposed and cleared on Unloaded, so it is null while
    /// the page is not loaded.
    /// </summary>
    private CancellationTokenSource? _panelCts;
    private bool _isPanelActive;
    private bool _isMemoryTabActive;
    private bool _isStartupTabActive;
    private bool _updatingProcessList;
    private int? _selectedAffinityProcessId;
    private string? _selectedAffinityProcessName;
    private bool _gpuFanCurveArmed;
    private bool _loadingGpuFanCurve;
    private bool _loadingGpuFanMode;
    private bool _loadingStartupPrograms;
    private bool _refreshingStartupPrograms;
    private bool _normalizingGpuFanCurve;

    public PerformancePanel()
    {
        InitializeComponent();

        _timer.Interval = TimeSpan.FromSeconds(1);
        _timer.Tick += Timer_Tick;
        _fanAnimationTimer.Interval = TimeSpan.FromMilliseconds(40);
        _fanAnimationTimer.Tick += FanAnimationTimer_Tick;

        LV_GameProfiles.ItemsSource = _gameProfiles;
        LV_TopCpu.ItemsSource = _visibleCpuProcesses;
        LV_TopMemory.ItemsSource = _visibleMemoryProcesses;
        LV_StartupPrograms.ItemsSource = _startupPrograms;
        LV_NetworkProcesses.ItemsSource = _networkProcesses;
        LV_NetworkPortGroups.ItemsSource = _networkPortGroups;
        IR_CoreAffinity.ItemsSource = _coreAffinityOptions;

        Loaded += PerformancePanel_Loaded;
        Unloaded += PerformancePanel_Unloaded;
    }

    private void PerformancePanel_Loaded(object sender, RoutedEventArgs e)
    {
        _isPanelActive = true;
        // A fresh source is needed because Unloaded disposes the previous one, and a page that is
        // loaded again must not reuse a disposed source.
        _panelCts = new CancellationTokenSource();

        LoadCoreAffinityItems();
        LoadGpuFanCurve();
        SelectSavedGpuFanManualPercent();
        SelectSavedGpuFanMode();
        SelectSavedGpuFanVisualSystem();
        // The list is bound only after the saved curve and fan settings have been loaded into it.
        LV_GpuFanCurvePoints.ItemsSource = _gpuFanCurvePoints;

        LoadGameProfiles();

        // The task is discarded rather than awaited, so Loaded returns and both timers start at
        // once. Faults from this first refresh are not observed here.
        _ = RefreshSnapshotAsync(force: true);
        _timer.Start();
        _fanAnimationTimer.Start();
    }

    private void PerformancePanel_Unloaded(object sender, RoutedEventArgs e)
    {
        _isPanelActive = false; _timer.Stop(); _fanAnimationTimer.Stop(); _panelCts?.Cancel(); _panelCts?.Dispose(); _panelCts = null;
    }

    /// <summary>
    /// While the startup tab is active, ticks pass without sampling, but the timer keeps running.
    /// Leaving the tab therefore resumes refreshes on the next tick. Because the handler is async
    /// void, the timer does not wait for one refresh to finish before the next tick.
    /// </summary>
    private async void Timer_Tick(object? sender, object e) { if (!_isStartupTabActive) await RefreshSnapshotAsync(force: false); }

    private async void BTN_Refresh_Click(object sender, RoutedEventArgs e)
    {
        // A manual refresh is forced and also works while the startup tab is active or
        // auto-refresh is off.
        await RefreshSnapshotAsync(force: true);
    }

    private void TS_AutoRefresh_Toggled(object sender, RoutedEventArgs e)
    {
        // Only the snapshot timer is toggled. Fan frames keep animating either way.
        if (TS_AutoRefresh.IsOn) _timer.Start(); else _timer.Stop();
    }
}
