/*
 * Lee el estado del equipo para el panel de rendimiento: sensores de CPU, GPU, memoria y
 * almacenamiento (LibreHardwareMonitor), procesos, unidades, adaptadores y puertos de red. Cada
 * llamada a GetSnapshot devuelve una instantanea nueva; la carga de CPU por proceso y el trafico de
 * red se calculan contra la lectura anterior del mismo servicio. Tambien fija afinidad, finaliza
 * procesos y controla los ventiladores de la GPU elegida en Configuracion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using LandaBex.Models.Performance;
using LibreHardwareMonitor.Hardware;
using NvAPIWrapper.GPU;

namespace LandaBex.Services.Performance
{
    /// <summary>
    /// GetSnapshot builds each reading in a fixed order: it pulls the hardware tree once through
    /// the hardware delegate, fills sensor values, then adds processes, disks, adapter traffic and
    /// per-process port summaries to a fresh snapshot. The process and network steps keep the
    /// previous call's CPU times and byte counters, so percentages and rates are deltas between
    /// consecutive calls on the same instance, and the first call reports zero for them. The fan
    /// commands walk the same hardware tree, filtered by the GPU chosen in settings, and record
    /// their outcome in a status string that callers read separately. A lock covers only the lazily
    /// opened local Computer, shared by the default hardware reader and Dispose.
    /// </summary>
    public sealed class PerformanceMonitorService : IDisposable
    {
        /// <summary>
        /// Caps TopCpuProcesses only; the memory list takes every process.
        /// </summary>
        private const int TopProcessCount = 40;

        /// <summary>
        /// Serializes opening, updating and closing of _computer between ReadComputerHardware and
        /// Dispose.
        /// </summary>
        private readonly object _sync = new();
        /// <summary>
        /// Every sensor read and fan command goes through this delegate, so an injected source
        /// replaces the local Computer entirely.
        /// </summary>
        private readonly Func<IEnumerable<IHardware>> _hardwareSource;
        private Computer? _computer;
        /// <summary>
        /// CPU time per PID from the last ReadProcesses call; MinValue in the timestamp below marks
        /// that no earlier sample exists.
        /// </summary>
        private Dictionary<int, TimeSpan> _previousCpuTimes = new();
        private DateTime _previousCpuSample = DateTime.MinValue;
        /// <summary>
        /// Byte counters per adapter Id from the last ReadNetwork call; on the first call the
        /// dictionary is empty, so every rate is 0 even though the elapsed seconds from MinValue
        /// are huge.
        /// </summary>
        private Dictionary<string, (long Received, long Sent)> _previousNetwork = new();
        private DateTime _previousNetworkSample = DateTime.MinValue;
        /// <summary>
        /// Overwritten by each fan command and returned as-is by GetGpuFanBackendStatus.
        /// </summary>
        private string _gpuFanBackendStatus = "Control de ventiladores GPU sin usar todavia.";

        public PerformanceMonitorService()
        {
            // The Computer is only opened on the first read, not here.
            _hardwareSource = ReadComputerHardware;
        }

        /// <summary>
        /// Lee los sensores del hardware que se le da en lugar de abrir LibreHardwareMonitor.
        /// </summary>
        public PerformanceMonitorService(Func<IEnumerable<IHardware>> hardwareSource)
        {
            // With an injected source _computer is never created, so Dispose has nothing to close.
            _hardwareSource = hardwareSource;
        }

        public PerformanceSnapshot GetSnapshot(bool includeMemoryProcessDetails)
        {
            var snapshot = new PerformanceSnapshot();
            // Materialized once so the sensor step and the disk activity step see the same updated
            // list; if the source throws, both get an empty list.
            var hardware = SafeRead(() => _hardwareSource().ToList(), new List<IHardware>());
            // Sensors must run before ReadProcesses, which only falls back to process-based CPU
            // and memory figures when the sensor step left them unset.
            ApplySensorReadings(snapshot, hardware);
            ReadProcesses(snapshot, includeMemoryProcessDetails);
            ReadDisks(snapshot, hardware);
            ReadNetwork(snapshot);
            // A failure while reading ports yields no ports and therefore no per-process network
            // rows either.
            var ports = SafeRead(ReadNetworkPorts, new List<NetworkPortMetricModel>());
            foreach (var port in ports)
                snapshot.NetworkPorts.Add(port);
            foreach (var process in BuildNetworkProcesses(ports))
                snapshot.NetworkProcesses.Add(process);
            return snapshot;
        }

        /// <summary>
        /// Llena la instantanea con las lecturas de los sensores: nombre, carga y nucleos de la
        /// CPU, memoria, motores, temperaturas y ventiladores de la GPU y temperaturas del resto.
        /// </summary>
        public static void ApplySensorReadings(PerformanceSnapshot snapshot, IEnumerable<IHardware> hardware)
        {
            // Temperatures are collected across all hardware and copied into the snapshot at the
            // end, after the headline CPU and GPU values are chosen.
            var cpuTemps = new List<TemperatureMetricModel>();
            var gpuTemps = new List<TemperatureMetricModel>();
            double? cpuPackage = null, gpuCore = null;
            // Shared across all GPUs so fan IDs stay unique: two fans on the first GPU get 1 and
            // 2, and the next GPU's fans start at 3.
            var fanId = 0;
            var gpuNamed = false;

            // Parents come before their subhardware, depth-first.
            foreach (var item in Flatten(hardware))
            {
                var type = item.HardwareType;
                var isGpu = type is HardwareType.GpuNvidia or HardwareType.GpuAmd or HardwareType.GpuIntel;
                // Each CPU overwrites the name, so the last one wins; the GPU name keeps the first
                // GPU found.
                if (type == HardwareType.Cpu)
                    snapshot.CpuName = item.Name;
                if (isGpu && !gpuNamed)
                {
                    snapshot.GpuName = item.Name;
                    gpuNamed = true;
                }

                // Fans are merged per hardware item only, so equal sensor names on two GPUs stay
                // separate visuals.
                var gpuFans = new Dictionary<string, GpuFanVisualModel>(StringComparer.OrdinalIgnoreCase);
                foreach (var sensor in item.Sensors)
                {
                    // Sensors without a value or with NaN never reach any list or the Max calls
                    // below.
                    if (sensor.Value is not float raw || float.IsNaN(raw))
                        continue;
                    double value = raw;

                    switch (sensor.SensorType)
                    {
                        case SensorType.Load when type == HardwareType.Cpu:
                            // Only "CPU Total" and names TryCoreIndex accepts are used; other CPU
                            // load sensors are dropped.
                            if (sensor.Name.Equals("CPU Total", StringComparison.OrdinalIgnoreCase))
                                snapshot.CpuUsage = value;
                            else if (TryCoreIndex(sensor.Name, out var core))
                                snapshot.Cores.Add(new CoreUsageModel { Index = core, UsagePercent = value });
                            break;
                        case SensorType.Load when type == HardwareType.Memory:
                            if (sensor.Name.Equals("Memory", StringComparison.OrdinalIgnoreCase))
                                snapshot.MemoryUsage = value;
                            break;
                        case SensorType.Data when type == HardwareType.Memory:
                            if (sensor.Name.Equals("Memory Used", StringComparison.OrdinalIgnoreCase))
                                snapshot.MemoryText = $"{value:0.0} GB usados";
                            break;
                        case SensorType.Load when isGpu:
                            // Every GPU load sensor becomes one engine row, with the sensor name
                            // used as the engine type.
                            snapshot.GpuEngines.Add(new GpuMetricModel { Name = sensor.Name, EngineType = sensor.Name, AdapterName = item.Name, UsagePercent = value });
                            break;
                        case SensorType.Fan when isGpu:
                            // RPM and control sensors with the same trimmed name update one
                            // visual, while each still adds its own row to GpuFans.
                            var rpmFan = GetFan(gpuFans, sensor.Name, ref fanId);
                            rpmFan.Rpm = value;
                            snapshot.GpuFans.Add(new GpuFanMetricModel { FanId = rpmFan.FanId, Name = sensor.Name, Value = value, Unit = "RPM" });
                            break;
                        case SensorType.Control when isGpu:
                            var controlFan = GetFan(gpuFans, sensor.Name, ref fanId);
                            controlFan.Percent = value;
                            snapshot.GpuFans.Add(new GpuFanMetricModel { FanId = controlFan.FanId, Name = sensor.Name, Value = value, Unit = "%" });
                            break;
                        case SensorType.Temperature:
                            var reading = new TemperatureMetricModel { Name = sensor.Name, HardwareName = item.Name, TemperatureC = value };
                            if (type == HardwareType.Cpu)
                            {
                                cpuTemps.Add(reading);
                                // The first package or Tctl sensor is kept through ??=; later
                                // matches do not replace it.
                                if (sensor.Name.Contains("Package", StringComparison.OrdinalIgnoreCase) || sensor.Name.Contains("Tctl", StringComparison.OrdinalIgnoreCase))
                                    cpuPackage ??= value;
                            }
                            else if (isGpu)
                            {
                                gpuTemps.Add(reading);
                                if (sensor.Name.Equals("GPU Core", StringComparison.OrdinalIgnoreCase))
                                    gpuCore ??= value;
                            }
                            else if (type == HardwareType.Storage)
                            {
                                snapshot.StorageTemperatures.Add(reading);
                                // Groups are keyed by hardware name, so two drives reporting the
                                // same name share one group.
                                var group = snapshot.StorageTemperatureGroups.FirstOrDefault(x => x.Name == item.Name);
                                if (group == null)
                                    snapshot.StorageTemperatureGroups.Add(group = new StorageTemperatureGroupModel { Name = item.Name });
                                group.Temperatures.Add(reading);
                            }
                            else
                                snapshot.OtherTemperatures.Add(reading);
                            break;
                    }
                }

                // Added once per hardware item, after all its sensors are read, so each visual
                // carries both RPM and percent when both exist.
                foreach (var fan in gpuFans.Values)
                    snapshot.GpuFanVisuals.Add(fan);
            }

            foreach (var reading in cpuTemps)
                snapshot.CoreTemperatures.Add(reading);
            foreach (var reading in gpuTemps)
                snapshot.GpuTemperatures.Add(reading);

            // Without a package sensor, the hottest CPU reading is used: readings of 55.2 and 61.7
            // give 61.7, shown as "62 C".
            var cpuTemperature = cpuPackage ?? (cpuTemps.Count > 0 ? cpuTemps.Max(x => x.TemperatureC) : (double?)null);
            var gpuTemperature = gpuCore ?? (gpuTemps.Count > 0 ? gpuTemps.Max(x => x.TemperatureC) : (double?)null);
            if (cpuTemperature.HasValue)
                snapshot.CpuTemperatureText = $"{cpuTemperature:0} C";
            if (gpuTemperature.HasValue)
                snapshot.GpuTemperatureText = $"{gpuTemperature:0} C";
            // The advice text appears only when no CPU temperature sensor returned a value.
            snapshot.TemperatureStatusText = cpuTemps.Count == 0
                ? "Sin sensores de temperatura del procesador. Ejecuta el launcher como administrador para leerlos."
                : $"{cpuTemps.Count} sensores de temperatura del procesador.";

            if (snapshot.GpuFanVisuals.Count > 0)
                snapshot.GpuFanSummaryText = "Ventiladores GPU: " + string.Join(" | ", snapshot.GpuFanVisuals.Select(x => $"{x.Name} {x.SpeedText}"));

            // Sensors may arrive in any order; the list is rebuilt in place sorted by index so
            // core 0 comes first.
            var sortedCores = snapshot.Cores.OrderBy(x => x.Index).ToList();
            snapshot.Cores.Clear();
            foreach (var core in sortedCores)
                snapshot.Cores.Add(core);
        }

        /// <summary>
        /// Agrupa los puertos por proceso: cuantos escuchan, estan establecidos, salen a una
        /// direccion externa o se quedan en el equipo, y el remoto mas repetido. Los procesos con
        /// mas conexiones externas van primero.
        /// </summary>
        public static List<NetworkProcessMetricModel> BuildNetworkProcesses(IEnumerable<NetworkPortMetricModel> ports)
        {
            // Ports without an owner share ProcessId 0, which always happens off Windows, so all
            // of them end up in one group.
            return ports
                .GroupBy(x => x.ProcessId)
                .Select(group =>
                {
                    var items = group.ToList();
                    // For 3 rows, two to a public address and one listener, ExternalCount is 2 and
                    // LocalCount is 1.
                    var external = items.Count(IsExternal);
                    return new NetworkProcessMetricModel
                    {
                        ProcessId = group.Key,
                        ProcessName = items.Select(x => x.ProcessName).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x)) ?? $"PID {group.Key}",
                        ConnectionCount = items.Count,
                        ListeningCount = items.Count(x => x.State.Equals("Listen", StringComparison.OrdinalIgnoreCase)),
                        EstablishedCount = items.Count(x => x.State.Equals("Established", StringComparison.OrdinalIgnoreCase)),
                        ExternalCount = external,
                        LocalCount = items.Count - external,
                        MainRemoteText = items
                            .Where(x => x.RemotePort > 0 && !string.IsNullOrWhiteSpace(x.RemoteAddress))
                            .GroupBy(x => x.RemoteText)
                            .OrderByDescending(x => x.Count())
                            .Select(x => x.Key)
                            .FirstOrDefault() ?? "Sin remoto"
                    };
                })
                .OrderByDescending(x => x.ExternalCount)
                .ThenByDescending(x => x.ConnectionCount)
                .ThenBy(x => x.ProcessName, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public void ApplyProcessorAffinity(int processId, IEnumerable<int> cores)
        {
            // Each index sets one bit: cores 0, 2 and 3 give 1 | 4 | 8 = 13, and repeated indices
            // change nothing. In C#, a long shift uses only the low six bits of the count, so core
            // 64 sets the same bit as core 0.
            long mask = 0;
            foreach (var core in cores)
                mask |= 1L << core;
            // An empty selection throws before any process lookup, so no affinity is changed.
            if (mask == 0)
                throw new ArgumentException("Selecciona al menos un core.", nameof(cores));

            // GetProcessById throws if the PID no longer exists; the exception reaches the caller.
            using var process = Process.GetProcessById(processId);
            process.ProcessorAffinity = (IntPtr)mask;
        }

        public void TerminateProcess(int processId)
        {
            using var process = Process.GetProcessById(processId);
            process.Kill();
            // The wait result is ignored, so the call can return after 5 seconds while the process
            // is still exiting.
            process.WaitForExit(5000);
        }

        public List<StartupProgramModel> LoadStartupPrograms() => StartupManagerService.LoadStartupPrograms();

        /// <summary>
        /// Una entrada automatica para todas las GPU NVIDIA y una por cada GPU detectada.
        /// </summary>
        public List<GpuFanTargetOption> GetGpuFanTargets()
        {
            // Index -1 is what ApplyToGpuFanControls treats as "no name filter", so choosing this
            // entry sends commands to every GPU with a fan control.
            var targets = new List<GpuFanTargetOption>
            {
                new() { Index = -1, Name = string.Empty, DisplayName = "Auto / todas las GPU NVIDIA", IsAutomatic = true }
            };

            // Indexes follow the order of the NvAPIWrapper GPU array; exceptions from the
            // enumeration are not caught here.
            var gpus = PhysicalGPU.GetPhysicalGPUs();
            for (var i = 0; i < gpus.Length; i++)
                targets.Add(new GpuFanTargetOption { Index = i, Name = gpus[i].FullName, DisplayName = $"GPU {i}: {gpus[i].FullName}" });
            return targets;
        }

        /// <summary>
        /// Temperatura de la GPU (la del nucleo si existe), o -1 sin lectura.
        /// </summary>
        public double ReadGpuTemperature()
        {
            // Runs the full sensor pass into a throwaway snapshot just to reuse its GPU
            // temperature choice.
            var snapshot = new PerformanceSnapshot();
            ApplySensorReadings(snapshot, SafeRead(() => _hardwareSource().ToList(), new List<IHardware>()));
            // Keeps only digits of the formatted text, so "67 C" gives 67; a text with no digits
            // fails the parse and returns -1.
            return double.TryParse(new string(snapshot.GpuTemperatureText.Where(char.IsDigit).ToArray()), out var value) ? value : -1;
        }

        public bool SetGpuFanManual(double percent)
        {
            // Clamped to 20–100: 10 becomes 20, 150 becomes 100, and 55.5 is applied as is and
            // shown as "56%".
            var level = (float)Math.Max(20, Math.Min(100, percent));
            return ApplyToGpuFanControls(control => control.SetSoftware(level), $"Ventiladores GPU al {level:0}%.");
        }

        public bool SetGpuFanAutomatic()
        {
            return ApplyToGpuFanControls(control => control.SetDefault(), "Ventiladores GPU en modo automatico del driver.");
        }

        public string GetGpuFanBackendStatus() => _gpuFanBackendStatus;

        /// <summary>
        /// Aplica la orden a los controles de ventilador de la GPU elegida en Configuracion, o de
        /// todas con el destino automatico.
        /// </summary>
        private bool ApplyToGpuFanControls(Action<IControl> apply, string successText)
        {
            try
            {
                // A null Settings makes the comparison false, giving a null target and so all
                // GPUs.
                var targetName = SettingsManager.Settings?.PerformanceGpuFanTargetIndex >= 0 ? SettingsManager.Settings?.PerformanceGpuFanTargetName : null;
                // Names match in either direction, ignoring case, so a saved name that is a
                // shorter or longer form of the sensor hardware name still selects it.
                var controls = Flatten(_hardwareSource())
                    .Where(x => x.HardwareType is HardwareType.GpuNvidia or HardwareType.GpuAmd or HardwareType.GpuIntel)
                    .Where(x => string.IsNullOrWhiteSpace(targetName) || x.Name.Contains(targetName, StringComparison.OrdinalIgnoreCase) || targetName.Contains(x.Name, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(x => x.Sensors)
                    .Where(x => x.SensorType == SensorType.Control && x.Control != null)
                    .Select(x => x.Control!)
                    .ToList();

                // Also reached when the chosen GPU has no control sensors, not only when no GPU
                // exists.
                if (controls.Count == 0)
                {
                    _gpuFanBackendStatus = "No se encontro ninguna GPU con control de ventilador. Ejecuta el launcher como administrador.";
                    return false;
                }

                // If one control throws midway, the earlier ones keep the new setting and the
                // status reports a driver rejection.
                foreach (var control in controls)
                    apply(control);
                _gpuFanBackendStatus = successText;
                return true;
            }
            catch (Exception ex)
            {
                _gpuFanBackendStatus = "El driver rechazo el cambio de ventilador: " + ex.Message;
                return false;
            }
        }

        private IEnumerable<IHardware> ReadComputerHardware()
        {
            lock (_sync)
            {
                // Opened once per instance, and again after Dispose has nulled it.
                if (_computer == null)
                {
                    _computer = new Computer { IsCpuEnabled = true, IsGpuEnabled = true, IsMemoryEnabled = true, IsStorageEnabled = true };
                    _computer.Open();
                }

                // Every node, including subhardware, is updated before returning, so readers get
                // fresh values without calling Update themselves.
                foreach (var item in Flatten(_computer.Hardware))
                    item.Update();
                return _computer.Hardware.ToList();
            }
        }

        private void ReadProcesses(PerformanceSnapshot snapshot, bool includeMemoryProcessDetails)
        {
            var now = DateTime.UtcNow;
            // Wall time is multiplied by the logical processor count, so percentages are shares of
            // total capacity: 500 ms of CPU over 1000 ms on 8 processors gives 500 / 8000 * 100 =
            // 6.25%.
            var elapsed = (now - _previousCpuSample).TotalMilliseconds * Environment.ProcessorCount;
            var firstSample = _previousCpuSample == DateTime.MinValue;
            var cpuTimes = new Dictionary<int, TimeSpan>();
            var currentId = Environment.ProcessId;
            var metrics = new List<ProcessMetricModel>();

            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    try
                    {
                        var cpuTime = process.TotalProcessorTime;
                        // Stored before the percentage is computed so the next call has a baseline
                        // even for processes first seen now.
                        cpuTimes[process.Id] = cpuTime;
                        // A PID with no previous time reports 0 this round; Math.Max stops a
                        // negative value when a PID was reused by a process with less CPU time.
                        var cpu = !firstSample && elapsed > 0 && _previousCpuTimes.TryGetValue(process.Id, out var previous)
                            ? Math.Max(0, (cpuTime - previous).TotalMilliseconds / elapsed * 100)
                            : 0;
                        metrics.Add(new ProcessMetricModel
                        {
                            ProcessId = process.Id,
                            Name = process.ProcessName,
                            Detail = $"PID {process.Id}",
                            CpuPercent = cpu,
                            MemoryMb = process.WorkingSet64 / 1024d / 1024d,
                            PeakMemoryMb = process.PeakWorkingSet64 / 1024d / 1024d,
                            CanTerminate = process.Id != currentId && process.Id > 4
                        });
                    }
                    catch
                    {
                        // Procesos del sistema sin acceso: se omiten.
                    }
                }
            }

            // Replaced wholesale, so exited processes drop out of the baseline.
            _previousCpuTimes = cpuTimes;
            _previousCpuSample = now;

            // Used only when no "CPU Total" sensor set a value; skipped on the first call because
            // every process reads 0 then.
            if (snapshot.CpuUsage <= 0 && !firstSample)
                snapshot.CpuUsage = Math.Min(100, metrics.Sum(x => x.CpuPercent));

            foreach (var process in metrics.OrderByDescending(x => x.CpuPercent).ThenByDescending(x => x.MemoryMb).Take(TopProcessCount))
                snapshot.TopCpuProcesses.Add(process);
            if (includeMemoryProcessDetails)
            {
                // Not capped by TopProcessCount, and only built when the caller asks for it.
                foreach (var process in metrics.OrderByDescending(x => x.MemoryMb))
                    snapshot.TopMemoryProcesses.Add(process);
            }

            // Reached only when the memory sensor step left the text unchanged; working sets
            // summing to 8192 MB against a 16 GB GC limit give "8.0 GB en procesos de 16.0 GB".
            if (snapshot.MemoryText == "N/D")
            {
                var info = GC.GetGCMemoryInfo();
                if (info.TotalAvailableMemoryBytes > 0)
                    snapshot.MemoryText = $"{metrics.Sum(x => x.MemoryMb) / 1024d:0.0} GB en procesos de {info.TotalAvailableMemoryBytes / 1024d / 1024d / 1024d:0.0} GB";
            }
        }

        private static void ReadDisks(PerformanceSnapshot snapshot, IEnumerable<IHardware> hardware)
        {
            foreach (var drive in SafeRead(DriveInfo.GetDrives, Array.Empty<DriveInfo>()))
            {
                try
                {
                    // Only ready, fixed drives with a known size are listed; a drive that throws
                    // on any property is skipped silently.
                    if (!drive.IsReady || drive.DriveType != DriveType.Fixed || drive.TotalSize <= 0)
                        continue;

                    // For 500 GB total and 120 GB free, used is 380 GB and UsedPercent is 76.
                    var used = drive.TotalSize - drive.TotalFreeSpace;
                    snapshot.Disks.Add(new DiskMetricModel
                    {
                        Name = drive.Name,
                        DisplayName = string.IsNullOrWhiteSpace(drive.VolumeLabel) ? drive.Name : $"{drive.VolumeLabel} ({drive.Name})",
                        KindText = drive.DriveFormat,
                        SizeText = FormatBytes(drive.TotalSize),
                        FreeText = FormatBytes(drive.TotalFreeSpace) + " libres",
                        UsedText = FormatBytes(used) + " usados",
                        UsedPercent = 100d * used / drive.TotalSize,
                        DetailText = drive.RootDirectory.FullName
                    });
                }
                catch
                {
                }
            }

            // Disk activity is the highest storage load sensor across all drives, or 0 when none
            // reports a value.
            var activity = Flatten(hardware)
                .Where(x => x.HardwareType == HardwareType.Storage)
                .SelectMany(x => x.Sensors)
                .Where(x => x.SensorType == SensorType.Load && x.Value.HasValue)
                .Select(x => (double)x.Value!.Value)
                .DefaultIfEmpty(0)
                .Max();
            snapshot.DiskUsage = activity;
            // Free space is summed by enumerating the drives again; if that fails, the total shows
            // as "0.0 GB libres".
            snapshot.DiskText = snapshot.Disks.Count == 0
                ? "N/D"
                : $"{snapshot.Disks.Count} unidades | {FormatBytes(SafeRead(() => DriveInfo.GetDrives().Where(x => x.IsReady && x.DriveType == DriveType.Fixed).Sum(x => x.TotalFreeSpace), 0L))} libres";
        }

        private void ReadNetwork(PerformanceSnapshot snapshot)
        {
            var now = DateTime.UtcNow;
            var seconds = (now - _previousNetworkSample).TotalSeconds;
            var current = new Dictionary<string, (long Received, long Sent)>();
            double totalReceived = 0, totalSent = 0, maxUsage = 0;

            foreach (var adapter in SafeRead(NetworkInterface.GetAllNetworkInterfaces, Array.Empty<NetworkInterface>()))
            {
                try
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || adapter.OperationalStatus != OperationalStatus.Up)
                        continue;

                    var stats = adapter.GetIPStatistics();
                    // Only adapters that are up and not loopback are stored, so an adapter that
                    // goes down and comes back starts again from a zero rate.
                    current[adapter.Id] = (stats.BytesReceived, stats.BytesSent);
                    double received = 0, sent = 0;
                    if (_previousNetwork.TryGetValue(adapter.Id, out var previous) && seconds > 0)
                    {
                        // A counter that went backwards gives 0 rather than a negative rate;
                        // 5,242,880 new bytes over 2 seconds give 2,621,440 B/s, shown as "2.5
                        // MB/s".
                        received = Math.Max(0, stats.BytesReceived - previous.Received) / seconds;
                        sent = Math.Max(0, stats.BytesSent - previous.Sent) / seconds;
                    }

                    // Bytes are converted to bits to compare with Speed in bits per second:
                    // 2,621,440 B/s on a 100 Mbps link gives about 21%.
                    var usage = adapter.Speed > 0 ? Math.Min(100, (received + sent) * 8 * 100 / adapter.Speed) : 0;
                    totalReceived += received;
                    totalSent += sent;
                    // The overall usage is that of the busiest adapter, not a sum across adapters.
                    maxUsage = Math.Max(maxUsage, usage);
                    snapshot.Networks.Add(new NetworkMetricModel
                    {
                        Name = adapter.Name,
                        AdapterTypeText = adapter.NetworkInterfaceType.ToString(),
                        IsWifi = adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211,
                        StatusText = "Conectado",
                        UsagePercent = usage,
                        LinkSpeedText = adapter.Speed > 0 ? $"{adapter.Speed / 1_000_000d:0} Mbps" : "N/D",
                        IpAddressText = string.Join(", ", adapter.GetIPProperties().UnicastAddresses.Select(x => x.Address.ToString())),
                        ReceivedText = FormatRate(received),
                        SentText = FormatRate(sent)
                    });
                }
                catch
                {
                }
            }

            // Replaced after the loop, so adapters that were skipped or threw have no baseline
            // next time.
            _previousNetwork = current;
            _previousNetworkSample = now;
            snapshot.NetworkUsage = maxUsage;
            snapshot.NetworkText = $"Bajada {FormatRate(totalReceived)} | Subida {FormatRate(totalSent)}";
        }

        /// <summary>
        /// Conexiones TCP y escuchas UDP con el proceso dueño. En Windows se leen las tablas con
        /// PID de iphlpapi; en otros sistemas solo las conexiones, sin proceso.
        /// </summary>
        private static List<NetworkPortMetricModel> ReadNetworkPorts()
        {
            var ports = new List<NetworkPortMetricModel>();
            if (OperatingSystem.IsWindows())
            {
                // Only the IPv4 TCP table is read here, with owning PIDs.
                ports.AddRange(ReadTcpTableWithOwners());
            }
            else
            {
                var properties = IPGlobalProperties.GetIPGlobalProperties();
                foreach (var connection in properties.GetActiveTcpConnections())
                    ports.Add(NewPort("TCP", connection.LocalEndPoint, connection.RemoteEndPoint, connection.State.ToString(), 0));
                foreach (var listener in properties.GetActiveTcpListeners())
                    ports.Add(NewPort("TCP", listener, null, "Listen", 0));
            }

            // Caches one lookup per PID; a failed lookup stores "", which BuildNetworkProcesses
            // later replaces with "PID n".
            var names = new Dictionary<int, string>();
            foreach (var port in ports)
            {
                if (port.ProcessId <= 0)
                    continue;
                if (!names.TryGetValue(port.ProcessId, out var name))
                {
                    name = SafeRead(() => { using var process = Process.GetProcessById(port.ProcessId); return process.ProcessName; }, "");
                    names[port.ProcessId] = name;
                }

                port.ProcessName = name;
            }

            return ports;
        }

        private static NetworkPortMetricModel NewPort(string protocol, IPEndPoint local, IPEndPoint? remote, string state, int processId)
        {
            return new NetworkPortMetricModel
            {
                Protocol = protocol,
                LocalAddress = local.Address.ToString(),
                LocalPort = local.Port,
                RemoteAddress = remote?.Address.ToString() ?? "",
                RemotePort = remote?.Port ?? 0,
                State = state,
                ProcessId = processId
            };
        }

        private static IEnumerable<NetworkPortMetricModel> ReadTcpTableWithOwners()
        {
            // AF_INET, the IPv4 family, and the table class that returns every row with its owning
            // PID.
            const int AfInet = 2;
            const int TcpTableOwnerPidAll = 5;
            var size = 0;
            // The first call with no buffer only writes the required size into size.
            GetExtendedTcpTable(IntPtr.Zero, ref size, false, AfInet, TcpTableOwnerPidAll, 0);
            var buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Any failure, including a table that grew between the two calls, leaves this
                // snapshot with no Windows ports.
                if (GetExtendedTcpTable(buffer, ref size, false, AfInet, TcpTableOwnerPidAll, 0) != 0)
                    return Array.Empty<NetworkPortMetricModel>();

                // The buffer holds a 32-bit row count followed by packed rows of six 32-bit
                // fields, so row i starts at offset 4 + i * 24.
                var count = Marshal.ReadInt32(buffer);
                var rowSize = Marshal.SizeOf<MibTcpRowOwnerPid>();
                var result = new List<NetworkPortMetricModel>(count);
                for (var i = 0; i < count; i++)
                {
                    var row = Marshal.PtrToStructure<MibTcpRowOwnerPid>(buffer + 4 + (i * rowSize));
                    // Native state numbers line up with TcpState, so other states use that enum's
                    // name; listening rows get no remote endpoint.
                    var state = row.State == 2 ? "Listen" : row.State == 5 ? "Established" : ((TcpState)row.State).ToString();
                    result.Add(NewPort(
                        "TCP",
                        new IPEndPoint(row.LocalAddr, NetworkPort(row.LocalPort)),
                        row.State == 2 ? null : new IPEndPoint(row.RemoteAddr, NetworkPort(row.RemotePort)),
                        state,
                        (int)row.OwningPid));
                }

                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The port sits in network byte order in the low 16 bits: port 80 arrives as 0x5000, and
        /// swapping the two bytes gives 0x0050.
        /// </summary>
        private static int NetworkPort(uint value) => ((int)(value & 0xFF) << 8) | (int)((value >> 8) & 0xFF);

        /// <summary>
        /// Field order and sequential layout must match the native row, because rows are read
        /// straight from the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MibTcpRowOwnerPid
        {
            public uint State;
            public uint LocalAddr;
            public uint LocalPort;
            public uint RemoteAddr;
            public uint RemotePort;
            public uint OwningPid;
        }

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(IntPtr table, ref int size, bool order, int addressFamily, int tableClass, uint reserved);

        private static bool IsExternal(NetworkPortMetricModel port)
        {
            // Rows without a remote never count as external.
            if (port.RemotePort <= 0 || string.IsNullOrWhiteSpace(port.RemoteAddress))
                return false;
            // A remote that does not parse as an address is counted as external.
            if (!IPAddress.TryParse(port.RemoteAddress, out var ip))
                return true;
            if (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.Any) || ip.Equals(IPAddress.IPv6Any))
                return false;

            var bytes = ip.GetAddressBytes();
            if (bytes.Length == 4)
                return !(bytes[0] == 0 || bytes[0] == 10 || bytes[0] == 127 || (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31) || (bytes[0] == 192 && bytes[1] == 168));
            return true;
        }

        private static bool TryCoreIndex(string name, out int index)
        {
            // "CPU Core #3" es el core logico 2.
            index = -1;
            // Everything after the last '#' must parse as an integer; otherwise the method returns
            // false and leaves index at -1.
            var hash = name.LastIndexOf('#');
            if (!name.StartsWith("CPU Core", StringComparison.OrdinalIgnoreCase) || hash < 0 || !int.TryParse(name[(hash + 1)..], out var number))
                return false;
            index = number - 1;
            return true;
        }

        private static GpuFanVisualModel GetFan(Dictionary<string, GpuFanVisualModel> fans, string sensorName, ref int fanId)
        {
            // "GPU Fan 1" (RPM) y "GPU Fan 1" (Control) son el mismo ventilador.
            var key = sensorName.Trim();
            if (!fans.TryGetValue(key, out var fan))
                fans[key] = fan = new GpuFanVisualModel { FanId = ++fanId, Name = key };
            return fan;
        }

        /// <summary>
        /// Lazy recursion: subhardware is only enumerated while the caller iterates.
        /// </summary>
        private static IEnumerable<IHardware> Flatten(IEnumerable<IHardware> hardware)
        {
            foreach (var item in hardware)
            {
                yield return item;
                foreach (var sub in Flatten(item.SubHardware))
                    yield return sub;
            }
        }

        /// <summary>
        /// Binary units: 536,870,912,000 bytes give "500.0 GB", and anything under 1 TiB, even
        /// under 1 GiB, stays in GB.
        /// </summary>
        private static string FormatBytes(long bytes) => bytes >= 1L << 40 ? $"{bytes / (double)(1L << 40):0.0} TB" : $"{bytes / (double)(1L << 30):0.0} GB";

        /// <summary>
        /// 2,621,440 gives "2.5 MB/s"; 512,000 gives "500 KB/s".
        /// </summary>
        private static string FormatRate(double bytesPerSecond) => bytesPerSecond >= 1024 * 1024 ? $"{bytesPerSecond / 1024 / 1024:0.0} MB/s" : $"{bytesPerSecond / 1024:0} KB/s";

        /// <summary>
        /// Swallows every exception from the read and returns the fallback, so callers cannot tell
        /// a failure from an empty result.
        /// </summary>
        private static T SafeRead<T>(Func<T> read, T fallback)
        {
            try
            {
                return read();
            }
            catch
            {
                return fallback;
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                // After this, the default reader opens a new Computer on its next call.
                _computer?.Close();
                _computer = null;
            }
        }
    }
}
