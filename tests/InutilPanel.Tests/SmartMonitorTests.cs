/*
 * Checks the Smart Monitor code at the byte level. It covers the theme compiler's layout of
 * header, 64-byte records and widget data, and its refusal of offsets past 24 bits. It also covers
 * a full prepare-and-send run through InutilPanelManager and the packing of sensor readings into
 * 65-byte telemetry reports.
 */
using System.Drawing;
using InutilPanel;
using Xunit;

namespace InutilPanel.Tests;

public class SmartMonitorTests
{
    [Fact]
    public void Compile_ColocaCabeceraRegistrosYDatos()
    {
        var imagen = Path.Combine(Path.GetTempPath(), $"panel_{Guid.NewGuid():N}.png");
        using (var bitmap = new Bitmap(4, 2))
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.FromArgb(255, 128, 64));
            }

            bitmap.Save(imagen);
        }

        var theme = new SmartMonitorThemeDefinition { Width = 320, Height = 480 };
        theme.Widgets.Add(new SmartMonitorImageWidget(5, 6, 4, 2, imagen));
        theme.Widgets.Add(new SmartMonitorProgressBarWidget(0, 0, 50, 8, SmartMonitorSensor.RamUsage, Color.Red, Color.Black, Color.Black));
        theme.Widgets.Add(new SmartMonitorStaticTextWidget(0, 0, 40, 20, "Hola", "Arial", 12f, Color.White));

        var bytes = SmartMonitorThemeCompiler.Compile(theme);

        // The layout is 4096 header bytes, then 2 bytes per image pixel (4×2×2 = 16) and 1 byte
        // per text pixel (40×20 = 800), 4912 in all.
        Assert.Equal(4096 + 4 * 2 * 2 + 40 * 20, bytes.Length);
        // Bytes 72 to 75 hold the theme size little-endian: 0x0140 = 320 and 0x01E0 = 480.
        Assert.Equal(new byte[] { 0x96, 0x40, 0x01, 0xE0, 0x01 }, new[] { bytes[0], bytes[64 + 8], bytes[64 + 9], bytes[64 + 10], bytes[64 + 11] });
        // Image record at 128 points at 4096; the bar at 192 takes no data, so the text at 256 starts 16 bytes later.
        Assert.Equal(new byte[] { 0x84, 1, 5, 0, 6, 0, 0x00, 0x10, 0x00 }, new[] { bytes[128], bytes[129], bytes[132], bytes[133], bytes[134], bytes[135], bytes[140], bytes[141], bytes[142] });
        Assert.Equal(new byte[] { 0x8B, 2, 12, 0 }, bytes.Skip(192).Take(4).ToArray());
        // Data offsets are three bytes, high byte first. So 00 10 00 is 4096 for the image, and 00
        // 10 10 is 4112 for the text, right after the image's 16 bytes.
        Assert.Equal(new byte[] { 0x93, 3, 0x00, 0x10, 0x10 }, new[] { bytes[256], bytes[257], bytes[268], bytes[269], bytes[270] });
        // Each pixel is RGB565 stored low byte first: 255>>3 = 31, 128>>2 = 32 and 64>>3 = 8 give
        // 11111 100000 01000 = 0xFC08.
        Assert.All(Enumerable.Range(0, 8), pixel => Assert.Equal(0xFC08, bytes[4096 + pixel * 2] | bytes[4097 + pixel * 2] << 8));
        // The text is stored as coverage bytes from 4112 on, and at least one must be non-zero.
        Assert.Contains(bytes.Skip(4112), coverage => coverage > 0);
    }

    [Fact]
    public void Compile_DatosMasAllaDe24Bits_NoEscribeUnOffsetCortado()
    {
        var imagen = Path.Combine(Path.GetTempPath(), $"panel_{Guid.NewGuid():N}.png");
        using (var bitmap = new Bitmap(4, 2))
        {
            bitmap.Save(imagen);
        }

        // 2900 x 2900 x 2 bytes llevan los datos del segundo widget más allá de 0xFFFFFF.
        var theme = new SmartMonitorThemeDefinition { Width = 2900, Height = 2900 };
        // 2900 × 2900 × 2 = 16,820,000 bytes. So the second widget's data would start at
        // 16,824,096, above 0xFFFFFF = 16,777,215, and Compile must throw instead.
        theme.Widgets.Add(new SmartMonitorImageWidget(0, 0, 2900, 2900, imagen));
        theme.Widgets.Add(new SmartMonitorImageWidget(0, 0, 4, 2, imagen));

        Assert.Throws<ArgumentOutOfRangeException>(() => SmartMonitorThemeCompiler.Compile(theme));
    }

    [Fact]
    public async Task PrepareAndSendInutilTheme_LlegaIntactoTrasReenviarBloqueRechazadoYTelemetriaSigueSensores()
    {
        var carpeta = Path.Combine(Path.GetTempPath(), $"panel_{Guid.NewGuid():N}");
        // The HID layer is pointed at this folder through the environment; img.dat, recibido.txt
        // and telemetria.txt are read from it afterwards.
        Environment.SetEnvironmentVariable("HIDAPI_STANDIN_DIR", carpeta);
        Environment.SetEnvironmentVariable("HIDAPI_STANDIN_FALLO_BLOQUE", "2");
        var themePath = Path.Combine(carpeta, "origen", "img.dat");

        await using (var manager = new InutilPanelManager())
        {
            await manager.PrepareAndSendInutilThemeAsync(themePath, Path.Combine(carpeta, "no_existe.png"), "Tester", null);
            await manager.SendTelemetryOnceAsync();
        }

        // The received copy must equal the theme file at themePath byte for byte, although one
        // block was refused (rechazados=1) and sent again.
        Assert.Equal(File.ReadAllBytes(themePath), File.ReadAllBytes(Path.Combine(carpeta, "img.dat")));
        Assert.Contains("rechazados=1", File.ReadAllLines(Path.Combine(carpeta, "recibido.txt")));
        Assert.Equal(new[] { "5", "12", "3" }, File.ReadAllLines(Path.Combine(carpeta, "telemetria.txt")).Select(linea => linea.Split('=')[0]));
    }

    [Fact]
    public void BuildTelemetryReports_ReparteLecturasDeNueveEnNueve()
    {
        var metrics = new SystemMetricsSnapshot(11, 42, 4700, 0, 45, 0, 0, 0, 75, 12288, 4096, 0, 0, 60, 43, 477, 190, 287, 0, 100);
        var sensors = new[]
        {
            SmartMonitorSensor.CpuUsage, SmartMonitorSensor.CpuTemperature, SmartMonitorSensor.CpuClock, SmartMonitorSensor.RamUsage,
            SmartMonitorSensor.RamUsed, SmartMonitorSensor.RamAvailable, SmartMonitorSensor.DiskUsage, SmartMonitorSensor.DiskTotal,
            SmartMonitorSensor.DiskUsed, SmartMonitorSensor.DiskAvailable,
        };

        var reports = SmartMonitorClient.BuildTelemetryReports(metrics, sensors);

        Assert.Equal(2, reports.Count);
        Assert.All(reports, report => Assert.Equal(65, report.Length));
        // Each report opens with byte 0, the ASCII text "sensor" and its count of readings, here 9
        // of the 10.
        Assert.Equal(new byte[] { 0, (byte)'s', (byte)'e', (byte)'n', (byte)'s', (byte)'o', (byte)'r', 9 }, reports[0].Take(8).ToArray());
        // Then come six bytes per reading: two for the code and four for the value, little-endian.
        // For example, 0x5C, 0x12 = 4700 from the snapshot.
        Assert.Equal(new byte[] { 3, 0, 11, 0, 0, 0, 1, 0, 42, 0, 0, 0, 2, 0, 0x5C, 0x12, 0, 0 }, reports[0].Skip(8).Take(18).ToArray());
        // In the second report, the count at byte 7 is 1, followed by the tenth sensor's entry
        // with value 190.
        Assert.Equal(new byte[] { 1, 16, 0, 190, 0, 0, 0 }, reports[1].Skip(7).Take(7).ToArray());
    }
}
