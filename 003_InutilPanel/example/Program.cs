/*
 * Example: builds a theme with an image, a text and a sensor widget, compiles it to img.dat and
 * sends it to the panel through InutilPanelManager, then sends telemetry once. Without the device
 * the stand-in in stubs/hidapi plays the panel and keeps what it receives in panel_recibido beside
 * the program; that copy is printed and checked against the compiled bytes.
 */
using System.Drawing;
using InutilPanel;

var carpeta = Path.Combine(AppContext.BaseDirectory, "ejemplo");
var panel = Path.Combine(AppContext.BaseDirectory, "panel_recibido");
if (Directory.Exists(panel))
{
    Directory.Delete(panel, true);
}

Directory.CreateDirectory(carpeta);
var imagen = Path.Combine(carpeta, "logo.png");
using (var bitmap = new Bitmap(64, 64))
using (var graphics = Graphics.FromImage(bitmap))
{
    graphics.Clear(Color.DarkBlue);
    graphics.FillEllipse(Brushes.Orange, 8, 8, 48, 48);
    bitmap.Save(imagen);
}

var theme = new SmartMonitorThemeDefinition();
theme.Widgets.Add(new SmartMonitorImageWidget(10, 10, 64, 64, imagen));
theme.Widgets.Add(new SmartMonitorStaticTextWidget(90, 20, 200, 40, "Inutil", "Arial", 20f, Color.White));
theme.Widgets.Add(new SmartMonitorNumberWidget(90, 80, 160, 40, SmartMonitorSensor.CpuUsage, "Arial", 18f, Color.Lime, Units: "%"));
var themePath = Path.Combine(carpeta, "img.dat");
SmartMonitorThemeCompiler.CompileToFile(theme, themePath);
var compilado = File.ReadAllBytes(themePath);
Console.WriteLine($"Theme compilado: {themePath} ({compilado.Length} bytes)");

await using var manager = new InutilPanelManager();
manager.MetricsUpdated += (_, metrics) =>
    Console.WriteLine($"Telemetria enviada: CPU {metrics.CpuUsagePercent}%, RAM {metrics.RamUsedMb} MB, disco {metrics.DiskUsedGb}/{metrics.DiskTotalGb} GB.");

await manager.SendThemeAsync(themePath, null, true, default);
var recibido = File.ReadAllLines(Path.Combine(panel, "recibido.txt"))
    .Select(linea => linea.Split('='))
    .ToDictionary(partes => partes[0], partes => partes[1]);
var copia = File.ReadAllBytes(Path.Combine(panel, recibido["nombre"]));
var igual = copia.SequenceEqual(compilado);
Console.WriteLine($"El panel recibio {recibido["nombre"]} ({copia.Length} bytes, {recibido["rechazados"]} tramas rechazadas): {(igual ? "identico al compilado" : "DISTINTO del compilado")}.");

await manager.SendTelemetryOnceAsync();
Console.WriteLine("Lecturas en el panel (sensor=valor): " + string.Join(", ", File.ReadAllLines(Path.Combine(panel, "telemetria.txt"))));
return igual ? 0 : 1;
