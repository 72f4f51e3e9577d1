/*
 * Layout widget records, each with a position and size, describe what a status screen draws:
 * either a live sensor reading or a formatted date and time, each with its own font, colour and
 * alignment. A static catalog maps readable sensor names to enum values and back, so names stored
 * in a layout can be parsed and written out again.
 */
using System.Drawing;

namespace InutilPanel;

/// <summary>
/// Alignment defaults to centre and Units to an empty string when they are omitted.
/// </summary>
public sealed record SmartMonitorNumberWidget(
    int X,
    int Y,
    int Width,
    int Height,
    SmartMonitorSensor Sensor,
    string FontFamily,
    float FontSize,
    Color TextColor,
    SmartMonitorHorizontalAlignment Alignment = SmartMonitorHorizontalAlignment.Center,
    string Units = "")
    : SmartMonitorWidget(X, Y, Width, Height);

/// <summary>
/// Format is kept exactly as given; nothing here checks it.
/// </summary>
public sealed record SmartMonitorDateTimeWidget(
    int X,
    int Y,
    int Width,
    int Height,
    string Format,
    string FontFamily,
    float FontSize,
    Color TextColor,
    SmartMonitorHorizontalAlignment Alignment = SmartMonitorHorizontalAlignment.Center)
    : SmartMonitorWidget(X, Y, Width, Height);

public static class SmartMonitorSensorCatalog
{
    /// <summary>
    /// The lookup ignores case, so "CPU Usage" and "cpu usage" both resolve to CpuUsage.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, SmartMonitorSensor> ByName =
        new Dictionary<string, SmartMonitorSensor>(StringComparer.OrdinalIgnoreCase)
        {
            ["none"] = SmartMonitorSensor.None,
            ["cpu temperature"] = SmartMonitorSensor.CpuTemperature,
            ["cpu clock"] = SmartMonitorSensor.CpuClock,
            ["cpu usage"] = SmartMonitorSensor.CpuUsage,
            ["cpu fan"] = SmartMonitorSensor.CpuFan,
            ["gpu temperature"] = SmartMonitorSensor.GpuTemperature,
            ["gpu clock"] = SmartMonitorSensor.GpuClock,
            ["gpu usage"] = SmartMonitorSensor.GpuUsage,
            ["gpu memory clock"] = SmartMonitorSensor.GpuMemoryClock,
            ["gpu memory usage"] = SmartMonitorSensor.GpuMemoryUsage,
            ["ram used"] = SmartMonitorSensor.RamUsed,
            ["ram available"] = SmartMonitorSensor.RamAvailable,
            ["ram usage"] = SmartMonitorSensor.RamUsage,
            ["disk temperature"] = SmartMonitorSensor.DiskTemperature,
            ["disk total"] = SmartMonitorSensor.DiskTotal,
            ["disk used"] = SmartMonitorSensor.DiskUsed,
            ["disk available"] = SmartMonitorSensor.DiskAvailable,
            ["disk usage"] = SmartMonitorSensor.DiskUsage,
            ["network upload"] = SmartMonitorSensor.NetworkUpload,
            ["network download"] = SmartMonitorSensor.NetworkDownload,
            ["sound volume"] = SmartMonitorSensor.SoundVolume,
            ["date"] = SmartMonitorSensor.Date,
            ["time"] = SmartMonitorSensor.Time
        };

    /// <summary>
    /// Built by swapping keys and values, so ToDictionary would throw if two names mapped to the
    /// same sensor.
    /// </summary>
    private static readonly IReadOnlyDictionary<SmartMonitorSensor, string> BySensor =
        ByName.ToDictionary(pair => pair.Value, pair => pair.Key);

    /// <summary>
    /// Exposes the lowercase keys as written in the table.
    /// </summary>
    public static IReadOnlyList<string> Names { get; } = ByName.Keys.ToArray();

    public static SmartMonitorSensor Parse(string name)
    {
        // Rejects null, empty or whitespace-only names before the lookup.
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        // Trimming lets " ram used " match, while any unknown name throws with the original text.
        return ByName.TryGetValue(name.Trim(), out var sensor)
            ? sensor
            : throw new ArgumentOutOfRangeException(nameof(name), name, "Sensor no soportado por el formato Smart Monitor.");
    }

    public static string GetName(SmartMonitorSensor sensor)
    {
        // A sensor missing from the table falls back to its enum member name instead of throwing.
        return BySensor.TryGetValue(sensor, out var name) ? name : sensor.ToString();
    }
}
