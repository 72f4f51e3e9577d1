/*
 * Filas de metricas del panel de rendimiento que llenan PerformanceMonitorService: motores GPU,
 * adaptadores de red, puertos y procesos de red, y temperaturas. Los modelos de red que el panel
 * actualiza en su sitio (procesos y grupos de puertos) avisan de sus cambios.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LandaBex.Models.Performance
{
    /// <summary>
    /// One GPU engine reading for a process. Its plain properties do not notify, so changed values
    /// show only when the row object is replaced.
    /// </summary>
    public sealed class GpuMetricModel
    {
        public string Name { get; set; } = "";
        public int ProcessId { get; set; }
        public string ProcessName { get; set; } = "";
        public string EngineType { get; set; } = "";
        public string AdapterName { get; set; } = "";
        public double UsagePercent { get; set; }
        public string Detail { get; set; } = "";
        public string TimestampText { get; set; } = "";
        /// <summary>
        /// Formats with one decimal, e.g. 12.345 becomes "12.3%".
        /// </summary>
        public string UsageText => $"{UsagePercent:0.0}%";
    }

    /// <summary>
    /// One network adapter row. Its text fields start as "N/D" or "0 KB/s", so an adapter that has
    /// not been measured yet still shows something.
    /// </summary>
    public sealed class NetworkMetricModel
    {
        public string Name { get; set; } = "";
        public string AdapterTypeText { get; set; } = "";
        public string StatusText { get; set; } = "N/D";
        public bool IsWifi { get; set; }
        public double UsagePercent { get; set; }
        public string PingText { get; set; } = "Ping: N/D";
        public string LinkSpeedText { get; set; } = "N/D";
        public string IpAddressText { get; set; } = "";
        public string ReceivedText { get; set; } = "0 KB/s";
        public string SentText { get; set; } = "0 KB/s";
        public string PortsText { get; set; } = "";
    }

    public sealed class NetworkPortMetricModel
    {
        public string Protocol { get; set; } = "";
        public string LocalAddress { get; set; } = "";
        public int LocalPort { get; set; }
        public string RemoteAddress { get; set; } = "";
        public int RemotePort { get; set; }
        public string State { get; set; } = "";
        public int ProcessId { get; set; }
        public string ProcessName { get; set; } = "";

        public string LocalText => $"{LocalAddress}:{LocalPort}";
        public string RemoteText => RemotePort > 0 && !string.IsNullOrWhiteSpace(RemoteAddress) ? $"{RemoteAddress}:{RemotePort}" : "-";
        /// <summary>
        /// Falls back to the PID alone when the process name could not be resolved, e.g. "PID 4".
        /// </summary>
        public string OwnerText => string.IsNullOrWhiteSpace(ProcessName) ? $"PID {ProcessId}" : $"{ProcessName} ({ProcessId})";
    }

    /// <summary>
    /// Base for rows updated in place. Set assigns the field and notifies; Notify announces
    /// computed properties that have no field of their own.
    /// </summary>
    public abstract class PerformanceNotifyModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// object.Equals skips both the assignment and the event when the value is unchanged.
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Notify(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Un proceso con sus conexiones de red: cuantas escuchan, cuantas estan establecidas y
    /// cuantas salen a direcciones externas.
    /// </summary>
    public sealed class NetworkProcessMetricModel : PerformanceNotifyModel
    {
        private string _processName = "";
        private int _connectionCount, _listeningCount, _establishedCount, _externalCount, _localCount;
        private string _mainRemoteText = "Sin remoto";

        public int ProcessId { get; set; }
        public string ProcessName { get => _processName; set { Set(ref _processName, value); Notify(nameof(DetailText)); } }
        /// <summary>
        /// Each counter setter calls Set, then Notify for the text built from it. That Notify runs
        /// even when Set found no change.
        /// </summary>
        public int ConnectionCount { get => _connectionCount; set { Set(ref _connectionCount, value); Notify(nameof(ConnectionText)); } }
        public int ListeningCount { get => _listeningCount; set { Set(ref _listeningCount, value); Notify(nameof(ListeningText)); } }
        public int EstablishedCount { get => _establishedCount; set { Set(ref _establishedCount, value); Notify(nameof(ActiveText)); } }
        public int ExternalCount { get => _externalCount; set { Set(ref _externalCount, value); Notify(nameof(ExternalText)); } }
        public int LocalCount { get => _localCount; set { Set(ref _localCount, value); Notify(nameof(DetailText)); } }
        public string MainRemoteText { get => _mainRemoteText; set => Set(ref _mainRemoteText, value); }

        public string DetailText => $"PID {ProcessId} | {LocalCount} locales";
        public string ActiveText => $"{EstablishedCount} activas";
        public string ExternalText => $"{ExternalCount} externas";
        public string ListeningText => $"{ListeningCount} escucha";
        public string ConnectionText => $"{ConnectionCount} conexiones";
    }

    /// <summary>
    /// A collapsible group of port rows. Subtitle, CountText, SortScore and IsExpanded notify;
    /// Title does not. Items is get-only, so the list is filled and cleared in place, and its own
    /// collection events refresh the view.
    /// </summary>
    public sealed class NetworkPortGroupMetricModel : PerformanceNotifyModel
    {
        private string _subtitle = "";
        private string _countText = "";
        private int _sortScore;
        private bool _isExpanded;

        public string Title { get; set; } = "";
        public string Subtitle { get => _subtitle; set => Set(ref _subtitle, value); }
        public string CountText { get => _countText; set => Set(ref _countText, value); }
        public int SortScore { get => _sortScore; set => Set(ref _sortScore, value); }
        public bool IsExpanded { get => _isExpanded; set => Set(ref _isExpanded, value); }
        public ObservableCollection<NetworkPortMetricModel> Items { get; } = new();
    }

    public sealed class TemperatureMetricModel
    {
        public string Name { get; set; } = "";
        public string HardwareName { get; set; } = "";
        public double TemperatureC { get; set; }
        /// <summary>
        /// Rounds to whole degrees, e.g. 41.6 becomes "42 C".
        /// </summary>
        public string ValueText => $"{TemperatureC:0} C";
    }

    /// <summary>
    /// Temperaturas de una unidad de almacenamiento agrupadas bajo su nombre.
    /// </summary>
    public sealed class StorageTemperatureGroupModel
    {
        public string Name { get; set; } = "";
        public ObservableCollection<TemperatureMetricModel> Temperatures { get; } = new();
        /// <summary>
        /// Shows the hottest sensor, e.g. 41.6 and 38 give "42 C", or "N/D" with no sensors. It is
        /// computed on each read and raises no change event.
        /// </summary>
        public string SummaryText => Temperatures.Count == 0 ? "N/D" : $"{Temperatures.Max(x => x.TemperatureC):0} C";
    }
}
