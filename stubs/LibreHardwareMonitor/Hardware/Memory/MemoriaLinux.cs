// Stand-in for the LibreHardwareMonitor package (not served by any registry here): memory load and
// used/available GB from /proc/meminfo.
namespace LibreHardwareMonitor.Hardware.Memory
{
    /// <summary>
    /// Reports physical memory only, unlike the library's generic memory hardware, which also has
    /// virtual memory used, available and load sensors.
    /// </summary>
    internal sealed class MemoriaLinux : IHardware
    {
        private readonly Sensor _carga;
        private readonly Sensor _usada;
        private readonly Sensor _disponible;

        public MemoriaLinux()
        {
            _carga = new Sensor("Memory", SensorType.Load, this);
            _usada = new Sensor("Memory Used", SensorType.Data, this);
            _disponible = new Sensor("Memory Available", SensorType.Data, this);
            Sensors = new ISensor[] { _carga, _usada, _disponible };
        }

        public string Name => "Generic Memory";
        public HardwareType HardwareType => HardwareType.Memory;
        public ISensor[] Sensors { get; }
        public IHardware[] SubHardware => Array.Empty<IHardware>();

        public void Update()
        {
            var kb = File.ReadLines("/proc/meminfo")
                .Select(l => l.Split(':', 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => long.TryParse(p[1].Trim().Split(' ')[0], out long v) ? v : 0);
            long total = kb.GetValueOrDefault("MemTotal");
            long disponible = kb.GetValueOrDefault("MemAvailable", kb.GetValueOrDefault("MemFree"));
            if (total <= 0)
                return;
            const float kbPorGb = 1024f * 1024f;
            _usada.Value = (total - disponible) / kbPorGb;
            _disponible.Value = disponible / kbPorGb;
            _carga.Value = 100f * (total - disponible) / total;
        }
    }
}
