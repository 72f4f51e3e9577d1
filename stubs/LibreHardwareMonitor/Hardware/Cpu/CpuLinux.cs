// Stand-in for the LibreHardwareMonitor package (not served by any registry here): total CPU load
// from /proc/stat (between two updates) and the package temperature from /sys/class/thermal.
namespace LibreHardwareMonitor.Hardware.Cpu
{
    /// <summary>
    /// Exposes only a total load sensor and at most one temperature sensor, unlike the library's
    /// CPU hardware, which also lists per-core load and other sensor kinds such as clocks and
    /// power.
    /// </summary>
    internal sealed class CpuLinux : IHardware
    {
        private readonly Sensor _carga;
        private readonly Sensor? _temperatura;
        private readonly string? _zonaTermica;
        private long _ocupadoPrevio, _totalPrevio;

        public CpuLinux()
        {
            Name = File.ReadLines("/proc/cpuinfo")
                .FirstOrDefault(l => l.StartsWith("model name"))?.Split(':', 2)[1].Trim() ?? "CPU";
            _carga = new Sensor("CPU Total", SensorType.Load, this);
            _zonaTermica = BuscarZonaTermica();
            if (_zonaTermica != null)
                _temperatura = new Sensor("CPU Package", SensorType.Temperature, this);
            Sensors = _temperatura == null ? new ISensor[] { _carga } : new ISensor[] { _carga, _temperatura };
        }

        public string Name { get; }
        public HardwareType HardwareType => HardwareType.Cpu;
        public ISensor[] Sensors { get; }
        public IHardware[] SubHardware => Array.Empty<IHardware>();

        public void Update()
        {
            // First line: cpu user nice system idle iowait irq softirq steal ...
            var campos = File.ReadLines("/proc/stat").First().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(long.Parse).ToArray();
            long inactivo = campos[3] + (campos.Length > 4 ? campos[4] : 0);
            long total = campos.Sum();
            long ocupado = total - inactivo;
            if (_totalPrevio > 0 && total > _totalPrevio)
                _carga.Value = (float)(100.0 * (ocupado - _ocupadoPrevio) / (total - _totalPrevio));
            _ocupadoPrevio = ocupado;
            _totalPrevio = total;

            if (_temperatura != null && long.TryParse(File.ReadAllText(_zonaTermica!).Trim(), out long miliGrados))
                _temperatura.Value = miliGrados / 1000f;
        }

        private static string? BuscarZonaTermica()
        {
            const string raiz = "/sys/class/thermal";
            if (!Directory.Exists(raiz))
                return null;
            var zonas = Directory.GetDirectories(raiz, "thermal_zone*")
                .Where(z => File.Exists(Path.Combine(z, "temp")) && File.Exists(Path.Combine(z, "type")))
                .ToList();
            var preferida = zonas.FirstOrDefault(z => File.ReadAllText(Path.Combine(z, "type")).Trim() is "x86_pkg_temp" or "cpu-thermal" or "k10temp")
                ?? zonas.FirstOrDefault();
            return preferida == null ? null : Path.Combine(preferida, "temp");
        }
    }
}
