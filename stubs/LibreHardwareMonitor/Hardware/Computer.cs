// Stand-in for the LibreHardwareMonitor package (not served by any registry here). No driver is
// loaded: on Linux the CPU (load, temperature) and memory are read from /proc and /sys; elsewhere,
// and for GPUs, fans and storage, no hardware is listed.
using LibreHardwareMonitor.Hardware.Cpu;
using LibreHardwareMonitor.Hardware.Memory;

namespace LibreHardwareMonitor.Hardware
{
    public class Computer
    {
        private readonly List<IHardware> _hardware = new();

        public bool IsCpuEnabled { get; set; }
        public bool IsGpuEnabled { get; set; }
        public bool IsMemoryEnabled { get; set; }
        public bool IsStorageEnabled { get; set; }

        public IList<IHardware> Hardware => _hardware.AsReadOnly();

        public void Open()
        {
            _hardware.Clear();
            if (!OperatingSystem.IsLinux())
                return;
            if (IsCpuEnabled && File.Exists("/proc/stat"))
                _hardware.Add(new CpuLinux());
            if (IsMemoryEnabled && File.Exists("/proc/meminfo"))
                _hardware.Add(new MemoriaLinux());
            foreach (var h in _hardware)
                h.Update();
        }

        public void Close() => _hardware.Clear();
    }
}
