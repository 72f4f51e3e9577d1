// Stand-in for the LibreHardwareMonitor package (not served by any registry here).
namespace LibreHardwareMonitor.Hardware
{
    public enum HardwareType { Cpu, Memory, GpuNvidia, GpuAmd, GpuIntel, Storage, Motherboard, Network }

    public enum SensorType { Load, Temperature, Fan, Control, Clock, Power, Data }

    public interface IHardware
    {
        string Name { get; }
        HardwareType HardwareType { get; }
        ISensor[] Sensors { get; }
        IHardware[] SubHardware { get; }
        void Update();
    }

    public interface ISensor
    {
        string Name { get; }
        SensorType SensorType { get; }
        float? Value { get; }
        IHardware Hardware { get; }
        IControl? Control { get; }
    }

    // Fan control of a Control sensor; no sensor here has one, as no fan driver is loaded.
    public interface IControl
    {
        void SetSoftware(float value);
        void SetDefault();
    }

    internal sealed class Sensor : ISensor
    {
        public Sensor(string name, SensorType type, IHardware hardware)
        {
            Name = name;
            SensorType = type;
            Hardware = hardware;
        }

        public string Name { get; }
        public SensorType SensorType { get; }
        public float? Value { get; set; }
        public IHardware Hardware { get; }
        public IControl? Control => null;
    }
}
