/*
 * Builds one snapshot of machine figures on each Read call, drawing on a processor-time
 * performance counter, WMI queries, the fixed drives and the nvidia-smi tool. Each reader catches
 * its own failures and returns fixed values instead, so a missing GPU tool or a failed query does
 * not reach Read. The counter is the only state kept between calls.
 */
using System.Diagnostics;
using System.IO;
using System.Management;

namespace InutilPanel;

public sealed class SystemMetricsProvider
{
    private readonly PerformanceCounter _cpu = new("Processor", "% Processor Time", "_Total");

    public SystemMetricsProvider()
    {
        // The first NextValue of a rate counter returns 0, so this priming call lets the first
        // Read report a measured load.
        _cpu.NextValue();
    }

    public SystemMetricsSnapshot Read()
    {
        // The load is averaged over the time since the previous NextValue call, whether from the
        // constructor or the last Read.
        var cpuLoad = (int)Math.Round(_cpu.NextValue());
        var (totalMb, freeMb) = ReadMemoryMb();
        var usedMb = Math.Max(0, totalMb - freeMb);
        // E.g. 16384 MB total with 4096 MB free gives 75; a zero total gives 0 instead of dividing
        // by zero.
        var memoryLoad = totalMb <= 0 ? 0 : (int)Math.Round((1.0 - (double)freeMb / totalMb) * 100);

        var (diskTotalGb, diskFreeGb) = ReadFixedDiskGb();
        var diskUsedGb = Math.Max(0, diskTotalGb - diskFreeGb);
        var diskLoad = diskTotalGb <= 0 ? 0 : (int)Math.Round((1.0 - (double)diskFreeGb / diskTotalGb) * 100);

        var (gpuLoad, gpuTemperature, gpuMemoryUsedMb, gpuMemoryLoad, gpuClockMhz) = ReadNvidiaSmi();

        // Arguments are positional in the snapshot's constructor order, and the literal numbers
        // are passed through unchanged.
        return new SystemMetricsSnapshot(
            cpuLoad,
            TryReadTemperature("CPU Package", 42),
            TryReadCpuClockMhz(),
            gpuLoad,
            gpuTemperature,
            gpuMemoryUsedMb,
            gpuMemoryLoad,
            gpuClockMhz,
            memoryLoad,
            usedMb,
            freeMb,
            0,
            0,
            diskLoad,
            43,
            diskTotalGb,
            diskFreeGb,
            diskUsedGb,
            0,
            100);
    }

    private static int TryReadCpuClockMhz()
    {
        try
        {
            // Only the first processor row is read; an error or no rows yields 4700.
            using var searcher = new ManagementObjectSearcher("select CurrentClockSpeed from Win32_Processor");
            using var results = searcher.Get();
            foreach (ManagementObject obj in results)
            {
                using (obj)
                {
                    return Convert.ToInt32(obj["CurrentClockSpeed"]);
                }
            }
        }
        catch
        {
        }

        return 4700;
    }

    private static (int TotalMb, int FreeMb) ReadMemoryMb()
    {
        try
        {
            // WMI reports both sizes in kilobytes, so dividing by 1024 gives MB; a conversion
            // overflow is caught like any other failure.
            using var searcher = new ManagementObjectSearcher("select TotalVisibleMemorySize,FreePhysicalMemory from Win32_OperatingSystem");
            using var results = searcher.Get();
            foreach (ManagementObject obj in results)
            {
                using (obj)
                {
                    var totalKb = Convert.ToUInt64(obj["TotalVisibleMemorySize"]);
                    var freeKb = Convert.ToUInt64(obj["FreePhysicalMemory"]);
                    var total = Convert.ToInt32(totalKb / 1024UL);
                    var free = Convert.ToInt32(freeKb / 1024UL);
                    return (total, free);
                }
            }
        }
        catch
        {
        }

        return (32768, 16384);
    }

    private static (int TotalGb, int FreeGb) ReadFixedDiskGb()
    {
        long totalBytes = 0;
        long freeBytes = 0;
        // Sums every ready fixed drive, leaving out removable, network and not-ready drives; GB
        // values are rounded, e.g. 476.9 becomes 477.
        foreach (var drive in DriveInfo.GetDrives())
        {
            if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
            {
                continue;
            }

            totalBytes += drive.TotalSize;
            freeBytes += drive.AvailableFreeSpace;
        }

        return ((int)Math.Round(totalBytes / 1024.0 / 1024.0 / 1024.0),
                (int)Math.Round(freeBytes / 1024.0 / 1024.0 / 1024.0));
    }

    private static (int Load, int Temperature, int MemUsedMb, int MemLoad, int Clock) ReadNvidiaSmi()
    {
        try
        {
            var psi = new ProcessStartInfo
            {
                FileName = "nvidia-smi",
                Arguments = "--query-gpu=utilization.gpu,temperature.gpu,memory.used,memory.total,clocks.gr --format=csv,noheader,nounits",
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };

            using var process = new Process { StartInfo = psi };
            process.Start();
            // Only the first line, the first GPU's values, is read; the 1.5 s wait begins after
            // that line arrives, and then the process tree is killed.
            var output = process.StandardOutput.ReadLine() ?? "";
            if (!process.WaitForExit(1500))
            {
                process.Kill(true);
            }

            var parts = output.Split(',').Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
            if (parts.Length >= 5)
            {
                var memUsed = ParseInt(parts[2], 0);
                var memTotal = ParseInt(parts[3], 0);
                // E.g. 2048 MB used of 8192 gives 25.
                var pct = memTotal > 0 ? (int)Math.Round((double)memUsed * 100 / memTotal) : 0;
                return (ParseInt(parts[0], 0), ParseInt(parts[1], 45), memUsed, pct, ParseInt(parts[4], 0));
            }
        }
        catch
        {
        }

        // Reached when the tool is missing or fails, or when it prints fewer than five fields.
        return (0, 45, 0, 0, 0);
    }

    private static int ParseInt(string value, int fallback)
    {
        // A field that does not parse as an integer returns the fallback.
        return int.TryParse(value, out var parsed) ? parsed : fallback;
    }

    private static int TryReadTemperature(string name, int fallback)
    {
        // The name is not used; the fallback is always returned.
        return fallback;
    }
}
