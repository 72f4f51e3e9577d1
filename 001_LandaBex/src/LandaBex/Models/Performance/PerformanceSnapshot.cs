/*
 * Gathers one reading of system performance for display. It covers CPU and GPU names, usage
 * percentages and preformatted texts that default to "N/D" until filled. It also holds observable
 * collections of per-core, per-process, disk, network, GPU and temperature metrics. The
 * collections are get-only, so a producer clears and refills them in place, and bindings to them
 * stay valid.
 */
using System.Collections.ObjectModel;

namespace LandaBex.Models.Performance
{
    public sealed class PerformanceSnapshot
    {
        /// <summary>
        /// Spanish placeholder names shown until the real hardware names are assigned.
        /// </summary>
        public string CpuName { get; set; } = "Procesador";
        public string GpuName { get; set; } = "Grafica";

        public double CpuUsage { get; set; }
        public double MemoryUsage { get; set; }
        public double DiskUsage { get; set; }
        public double NetworkUsage { get; set; }

        public string MemoryText { get; set; } = "N/D";
        public string DiskText { get; set; } = "N/D";
        public string NetworkText { get; set; } = "N/D";
        public string CpuTemperatureText { get; set; } = "N/D";
        public string GpuTemperatureText { get; set; } = "N/D";
        public string GpuFanSummaryText { get; set; } = "Ventiladores GPU: N/D";
        public string TemperatureStatusText { get; set; } = "";

        /// <summary>
        /// Each collection is created once and starts empty. The owning snapshot never replaces it.
        /// </summary>
        public ObservableCollection<CoreUsageModel> Cores { get; } = new();
        public ObservableCollection<ProcessMetricModel> TopCpuProcesses { get; } = new();
        public ObservableCollection<ProcessMetricModel> TopMemoryProcesses { get; } = new();
        public ObservableCollection<DiskMetricModel> Disks { get; } = new();
        public ObservableCollection<NetworkMetricModel> Networks { get; } = new();

        // Mapa de salida de red: proceso -> puertos detectados.
        public ObservableCollection<NetworkProcessMetricModel> NetworkProcesses { get; } = new();
        /// <summary>
        /// Holds the per-port entries that go with the process-to-port map above.
        /// </summary>
        public ObservableCollection<NetworkPortMetricModel> NetworkPorts { get; } = new();

        public ObservableCollection<GpuMetricModel> GpuEngines { get; } = new();
        public ObservableCollection<GpuFanMetricModel> GpuFans { get; } = new();
        public ObservableCollection<GpuFanVisualModel> GpuFanVisuals { get; } = new();

        // TEMPERATURAS
        public ObservableCollection<TemperatureMetricModel> CoreTemperatures { get; } = new();
        public ObservableCollection<TemperatureMetricModel> GpuTemperatures { get; } = new();
        public ObservableCollection<TemperatureMetricModel> StorageTemperatures { get; } = new();
        /// <summary>
        /// Holds grouped storage readings, alongside the flat StorageTemperatures list.
        /// </summary>
        public ObservableCollection<StorageTemperatureGroupModel> StorageTemperatureGroups { get; } = new();
        public ObservableCollection<TemperatureMetricModel> OtherTemperatures { get; } = new();
    }
}
