/*
 * Shows live performance metrics on this page. The constructor parses three XAML data templates
 * from string constants into the page's resources. The page calls LoadServices when it loads, and
 * StopAll stops the timer and disposes the metrics service when it unloads. The header builders
 * and RefreshSelection read counts and the selected GPU and storage models through the shared
 * _service field, and each falls back to placeholder or empty text while that field is null.
 * AdvanceMetricSlide moves the tab view to a numbered tab.
 */
using Windows.UI.Text;
using LandaBex.Models.Performance;
using LandaBex.Services.Performance;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class PerformancePanel : Page
{
    #region Private Fields

    /// <summary>
    /// Template for an expandable port group. IsExpanded is bound two-way, so a user opening or
    /// closing the expander writes back to the group model, and SortScore is kept in Tag.
    /// </summary>
    private const string NetworkPortGroupTemplateXaml = """
        <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                      xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
            <Expander HorizontalAlignment="Stretch"
                      HorizontalContentAlignment="Stretch"
                      IsExpanded="{Binding IsExpanded, Mode=TwoWay}"
                      Tag="{Binding SortScore}">
                <Expander.Header>
                    <Grid ColumnSpacing="12">
                        <Grid.ColumnDefinitions>
                            <ColumnDefinition Width="*" />
                            <ColumnDefinition Width="Auto" />
                        </Grid.ColumnDefinitions>
                        <StackPanel>
                            <TextBlock Text="{Binding Title}" />
                            <TextBlock Opacity="0.7" Text="{Binding Subtitle}" />
                        </StackPanel>
                        <TextBlock Grid.Column="1" VerticalAlignment="Center" Text="{Binding CountText}" />
                    </Grid>
                </Expander.Header>
            </Expander>
        </DataTemplate>
        """;

    /// <summary>
    /// Template for one process row. Its bindings use the default one-way mode, so the row text
    /// follows change notifications from the bound model.
    /// </summary>
    private const string NetworkProcessTemplateXaml = """
        <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                      xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
            <Border Padding="8">
                <StackPanel Spacing="4">
                    <StackPanel>
                        <TextBlock Text="{Binding ProcessName}" />
                        <TextBlock Opacity="0.7" Text="{Binding DetailText}" />
                    </StackPanel>
                    <TextBlock Text="{Binding ActiveText}" />
                    <TextBlock Text="{Binding ExternalText}" />
                    <TextBlock Text="{Binding ListeningText}" />
                    <TextBlock Text="{Binding ConnectionText}" />
                    <TextBlock Text="{Binding MainRemoteText}" />
                </StackPanel>
            </Border>
        </DataTemplate>
        """;

    /// <summary>
    /// Template for one adapter row. Every text binding is OneTime and is read once when the row is
    /// built. Only UsagePercent keeps the default one-way binding, so the progress bar alone can
    /// follow later updates.
    /// </summary>
    private const string NetworkAdapterTemplateXaml = """
        <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                      xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
            <Border Padding="8">
                <StackPanel Spacing="4">
                    <TextBlock Text="{Binding Name, Mode=OneTime}" />
                    <TextBlock Opacity="0.7" Text="{Binding AdapterTypeText, Mode=OneTime}" />
                    <Grid>
                        <StackPanel Spacing="4">
                            <TextBlock Text="{Binding StatusText, Mode=OneTime}" />
                            <ProgressBar Value="{Binding UsagePercent}" />
                        </StackPanel>
                    </Grid>
                    <TextBlock Text="{Binding PingText, Mode=OneTime}" />
                    <TextBlock Text="{Binding LinkSpeedText, Mode=OneTime}" />
                    <TextBlock Text="{Binding IpAddressText, Mode=OneTime}" />
                    <TextBlock Text="{Binding ReceivedText, Mode=OneTime}" />
                    <TextBlock Text="{Binding SentText, Mode=OneTime}" />
                    <TextBlock Text="{Binding PortsText, Mode=OneTime}" />
                </StackPanel>
            </Border>
        </DataTemplate>
        """;

    /// <summary>
    /// Null before the page loads and again after StopAll, and every method that reads it checks
    /// for that first.
    /// </summary>
    private MetricsService? _service;
    private DispatcherQueueTimer? _timer;
    /// <summary>
    /// The selected GPU and storage models feed RefreshSelection, where null shows the "no
    /// selection" text.
    /// </summary>
    private GpuMetricModel? _selectedGpu;
    private StorageMetricModel? _selectedStorage;
    private NetworkMetricModel? _selectedNetwork;

    #endregion Private Fields

    #region Public Constructors

    public PerformancePanel()
    {
        InitializeComponent();
        RegisterNetworkTemplates();
        // Loaded and Unloaded can each fire more than once as the page is navigated away from and
        // back to. StopAll clears _service so a later load starts from a fresh service.
        Loaded += (_, _) => LoadServices();
        Unloaded += (_, _) => StopAll();
    }

    #endregion Public Constructors

    #region Private Methods

    private void AdvanceMetricSlide()
    {
        // Takes the first tab whose Tag parses as an integer above 3. For example, with tags "0"
        // to "5" it picks the tab tagged "4". When no tag qualifies, it falls back to the first
        // tab.
        var nextTag = MetricsSlider.TabItems
            .Cast<TabViewItem>()
            .FirstOrDefault(static tab => int.TryParse(tab.Tag?.ToString(), out int index) && index > 3);

        MetricsSlider.SelectedItem = nextTag ?? MetricsSlider.TabItems[0];
    }

    private static Thickness GetShellTabPadding()
    {
        // Each resource must be stored as a Double, since the unboxing casts throw for any other
        // type or for a missing key.
        return new Thickness(
            (double)Application.Current.Resources["App.ShellTabPaddingLeft"],
            (double)Application.Current.Resources["App.ShellTabPaddingTop"],
            (double)Application.Current.Resources["App.ShellTabPaddingRight"],
            (double)Application.Current.Resources["App.ShellTabPaddingBottom"]);
    }

    private static DataTemplate LoadTemplate(string xaml)
    {
        // XamlReader.Load parses markup at run time with no implied namespaces, which is why every
        // template string declares its own xmlns.
        return (DataTemplate)XamlReader.Load(xaml);
    }

    private string PortsHeader()
    {
        // With no service this gives the prefix with an empty capsule. With 12 port processes it
        // gives prefix, left capsule, " 12 ", right capsule.
        return _service is null
            ? $"{PerformanceText.PortsHeaderPrefix}{PerformanceText.CapsuleLeft}{PerformanceText.CapsuleRight}"
            : $"{PerformanceText.PortsHeaderPrefix}{PerformanceText.CapsuleLeft} {_service.PortProcessCount} {PerformanceText.CapsuleRight}";
    }

    private string ProcessesHeader()
    {
        // Builds three count-and-label capsules for processes, threads and handles in that order,
        // and an empty string while no service exists.
        return _service is null
            ? string.Empty
            : $"{_service.ProcessCount}{PerformanceText.CapsuleLeft} {PerformanceText.ProcessesHeader} {PerformanceText.CapsuleRight} {_service.ThreadCount}{PerformanceText.CapsuleLeft} {PerformanceText.ThreadsHeader} {PerformanceText.CapsuleRight} {_service.HandleCount}{PerformanceText.CapsuleLeft} {PerformanceText.HandlesHeader} {PerformanceText.CapsuleRight}";
    }

    private void RefreshColumns()
    {
    }

    private void RefreshSelection()
    {
        // Without a service the detail texts keep whatever they last showed.
        if (_service is null)
            return;

        GpuDetailText.Text = _selectedGpu is null
            ? PerformanceText.NoGpuSelected
            : $"{_selectedGpu.Name}\n{_selectedGpu.MemoryText}\n{_selectedGpu.DriverText}";

        // The two-space gap separates the drive letters from the volume text, and the disk text
        // goes on a second line.
        StorageDetailText.Text = _selectedStorage is null
            ? PerformanceText.NoStorageSelected
            : $"{_selectedStorage.Prefix}{_selectedStorage.Letters}  {_selectedStorage.VolumeText}\n{_selectedStorage.DiskText}";
    }

    private void RegisterNetworkTemplates()
    {
        // Runs once per page instance from the constructor, so each page gets its own parsed
        // copies under these keys.
        Resources["NetworkPortGroupTemplate"] = LoadTemplate(NetworkPortGroupTemplateXaml);
        Resources["NetworkProcessTemplate"] = LoadTemplate(NetworkProcessTemplateXaml);
        Resources["NetworkAdapterTemplate"] = LoadTemplate(NetworkAdapterTemplateXaml);
    }

    private void StopAll()
    {
        // The timer stops before the service is disposed, so no tick can run against a disposed
        // service. Nulling the field then sends the header and selection methods to their
        // fallbacks.
        _timer?.Stop();
        _service?.Dispose();
        _service = null;
    }

    #endregion Private Methods
}
