/*
 * Immutable record holding one reading of processor, graphics, memory, network, disk, volume and
 * brightness figures, each an int in the unit its name states.
 */
namespace InutilPanel;

public sealed record SystemMetricsSnapshot(
    int CpuUsagePercent,
    int CpuTemperatureC,
    int CpuClockMhz,
    int GpuUsagePercent,
    int GpuTemperatureC,
    int GpuMemoryUsedMb,
    int GpuMemoryUsagePercent,
    int GpuClockMhz,
    int RamUsagePercent,
    int RamUsedMb,
    int RamAvailableMb,
    int NetworkDownloadKbps,
    int NetworkUploadKbps,
    int DiskUsagePercent,
    int DiskTemperatureC,
    int DiskTotalGb,
    int DiskFreeGb,
    int DiskUsedGb,
    int AudioLevelPercent,
    int BrightnessPercent);
