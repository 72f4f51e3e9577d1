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

/// <summary>
/// Holds the open panel and speaks to it in 65-byte raw reports: index 0 is the report id, always
/// zero, and the 64 payload bytes follow. YmodemThemeSender writes its commands and frames through
/// WriteRawReport and reads the panel's answers with Read; telemetry goes out as "sensor" reports.
/// </summary>
public sealed class SmartMonitorClient : IDisposable
{
    /// <summary>
    /// USB ids the panel is opened by; the stand-in in stubs/hidapi answers to the same pair.
    /// </summary>
    public const ushort VendorId = 0x0483;
    public const ushort ProductId = 0x0065;

    /// <summary>
    /// A telemetry payload is "sensor" at 0 to 5, the reading count at 6 and, from 7, six bytes per
    /// reading: the sensor code as a little-endian ushort, as the compiler stores it, then the value
    /// as a little-endian int. Nine readings fill the 64 bytes; more go out in further reports.
    /// </summary>
    public const int ReadingsPerReport = 9;
    private readonly SmartMonitorHid _hid;

    private SmartMonitorClient(SmartMonitorHid hid)
    {
        _hid = hid;
    }

    public static SmartMonitorClient Open()
    {
        return new SmartMonitorClient(SmartMonitorHid.Open(VendorId, ProductId));
    }

    public byte[] Read(int timeoutMilliseconds)
    {
        return _hid.Read(timeoutMilliseconds);
    }

    public void WriteRawReport(ReadOnlySpan<byte> report)
    {
        _hid.Write(report);
    }

    public void SendTelemetry(SystemMetricsSnapshot metrics, IReadOnlyCollection<SmartMonitorSensor> sensors)
    {
        foreach (var report in BuildTelemetryReports(metrics, sensors))
        {
            WriteRawReport(report);
        }
    }

    public static List<byte[]> BuildTelemetryReports(SystemMetricsSnapshot metrics, IReadOnlyCollection<SmartMonitorSensor> sensors)
    {
        var reports = new List<byte[]>();
        var all = sensors.ToArray();
        for (var start = 0; start < all.Length; start += ReadingsPerReport)
        {
            var report = new byte[65];
            System.Text.Encoding.ASCII.GetBytes("sensor").CopyTo(report, 1);
            var count = Math.Min(ReadingsPerReport, all.Length - start);
            report[7] = (byte)count;
            for (var i = 0; i < count; i++)
            {
                BitConverter.GetBytes((ushort)all[start + i]).CopyTo(report, 8 + i * 6);
                BitConverter.GetBytes(GetSensorValue(metrics, all[start + i])).CopyTo(report, 10 + i * 6);
            }

            reports.Add(report);
        }

        return reports;
    }

    /// <summary>
    /// CpuFan and GpuMemoryClock have no figure in the snapshot and, like Date and Time, which the
    /// panel keeps itself, are sent as 0.
    /// </summary>
    public static int GetSensorValue(SystemMetricsSnapshot metrics, SmartMonitorSensor sensor)
    {
        return sensor switch
        {
            SmartMonitorSensor.CpuTemperature => metrics.CpuTemperatureC,
            SmartMonitorSensor.CpuClock => metrics.CpuClockMhz,
            SmartMonitorSensor.CpuUsage => metrics.CpuUsagePercent,
            SmartMonitorSensor.GpuTemperature => metrics.GpuTemperatureC,
            SmartMonitorSensor.GpuClock => metrics.GpuClockMhz,
            SmartMonitorSensor.GpuUsage => metrics.GpuUsagePercent,
            SmartMonitorSensor.GpuMemoryUsage => metrics.GpuMemoryUsagePercent,
            SmartMonitorSensor.RamUsed => metrics.RamUsedMb,
            SmartMonitorSensor.RamAvailable => metrics.RamAvailableMb,
            SmartMonitorSensor.RamUsage => metrics.RamUsagePercent,
            SmartMonitorSensor.DiskTemperature => metrics.DiskTemperatureC,
            SmartMonitorSensor.DiskTotal => metrics.DiskTotalGb,
            SmartMonitorSensor.DiskUsed => metrics.DiskUsedGb,
            SmartMonitorSensor.DiskAvailable => metrics.DiskFreeGb,
            SmartMonitorSensor.DiskUsage => metrics.DiskUsagePercent,
            SmartMonitorSensor.NetworkUpload => metrics.NetworkUploadKbps,
            SmartMonitorSensor.NetworkDownload => metrics.NetworkDownloadKbps,
            SmartMonitorSensor.SoundVolume => metrics.AudioLevelPercent,
            _ => 0,
        };
    }

    public void Dispose()
    {
        _hid.Dispose();
    }
}
