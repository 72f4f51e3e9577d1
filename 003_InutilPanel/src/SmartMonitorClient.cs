/*
 * Declares the byte-sized alignment codes and the ushort sensor codes that say how a display field
 * aligns and which reading it shows.
 */
namespace InutilPanel;

public enum SmartMonitorHorizontalAlignment : byte
{
    Left = 0,
    Center = 1,
    Right = 2
}

public enum SmartMonitorSensor : ushort
{
    /// <summary>
    /// 0 means the field has no sensor. Date and Time share one numbering with the hardware
    /// readings.
    /// </summary>
    None = 0,
    CpuTemperature = 1,
    CpuClock = 2,
    CpuUsage = 3,
    CpuFan = 4,
    GpuTemperature = 5,
    GpuClock = 6,
    GpuUsage = 7,
    GpuMemoryClock = 8,
    GpuMemoryUsage = 9,
    RamUsed = 10,
    RamAvailable = 11,
    RamUsage = 12,
    DiskTemperature = 13,
    DiskTotal = 14,
    DiskUsed = 15,
    DiskAvailable = 16,
    DiskUsage = 17,
    NetworkUpload = 18,
    NetworkDownload = 19,
    SoundVolume = 20,
    Date = 21,
    Time = 22,
}
