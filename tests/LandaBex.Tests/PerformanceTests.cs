// Los modelos de rendimiento de la app cuentan con los usings implicitos del proyecto (System).
global using System;
using System.Collections.Generic;
using System.Diagnostics;
using LandaBex.Models.Performance;
using LandaBex.Services.Performance;
using LibreHardwareMonitor.Hardware;
using Xunit;

namespace LandaBex.Tests
{
    public class PerformanceTests
    {
        /// <summary>
        /// Fixed-value sensor whose properties are set once at construction; Control always returns
        /// null.
        /// </summary>
        private sealed class Sensor : ISensor
        {
            public string Name { get; init; }
            public SensorType SensorType { get; init; }
            public float? Value { get; init; }
            public IHardware Hardware { get; set; }
            public IControl Control => null;
        }

        /// <summary>
        /// Fake hardware that builds its sensors from tuples, each pointing back to this instance.
        /// It has no sub-hardware, and Update does nothing, so readings stay as given.
        /// </summary>
        private sealed class Hardware : IHardware
        {
            public Hardware(string name, HardwareType type, params (string Name, SensorType Type, float Value)[] sensors)
            {
                Name = name;
                HardwareType = type;
                Sensors = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(sensors, x => (ISensor)new Sensor { Name = x.Name, SensorType = x.Type, Value = x.Value, Hardware = this }));
            }

            public string Name { get; }
            public HardwareType HardwareType { get; }
            public ISensor[] Sensors { get; }
            public IHardware[] SubHardware { get; } = new IHardware[0];
            public void Update() { }
        }

        [Fact]
        public void Instantanea_SeConstruyeConLasLecturasDeLosSensores()
        {
            // Worked input. The CPU has a total load of 40, cores listed #2 before #1, and two
            // temperatures: Tctl/Tdie 65.4 and CCD1 80. The GPU has hot spot 71, core 58 and one
            // fan with 1500 rpm and a 45 control value. Memory and storage each report load, plus
            // used data and a temperature respectively.
            var hardware = new IHardware[]
            {
                new Hardware("Ryzen 7", HardwareType.Cpu,
                    ("CPU Total", SensorType.Load, 40), ("CPU Core #2", SensorType.Load, 70), ("CPU Core #1", SensorType.Load, 10),
                    ("Core (Tctl/Tdie)", SensorType.Temperature, 65.4f), ("CCD1", SensorType.Temperature, 80)),
                new Hardware("RTX 4070", HardwareType.GpuNvidia,
                    ("GPU Hot Spot", SensorType.Temperature, 71), ("GPU Core", SensorType.Temperature, 58), ("GPU Core", SensorType.Load, 30),
                    ("GPU Fan 1", SensorType.Fan, 1500), ("GPU Fan 1", SensorType.Control, 45)),
                new Hardware("Generic Memory", HardwareType.Memory, ("Memory", SensorType.Load, 50), ("Memory Used", SensorType.Data, 7.5f)),
                new Hardware("NVMe 1TB", HardwareType.Storage, ("Temperature", SensorType.Temperature, 40), ("Total Activity", SensorType.Load, 12))
            };

            // The factory lambda supplies the fake hardware to the service in place of real
            // devices.
            var snapshot = new PerformanceMonitorService(() => hardware).GetSnapshot(false);

            Assert.Equal("Ryzen 7", snapshot.CpuName);
            // CPU usage is the 40 from CPU Total, not an average of the cores.
            Assert.Equal(40, snapshot.CpuUsage);
            // Cores come out as indices 0 and 1 in core order, despite the input order.
            Assert.Equal(new[] { 0, 1 }, System.Linq.Enumerable.Select(snapshot.Cores, x => x.Index));
            // Tctl/Tdie is chosen over the hotter CCD1 and rounded to a whole degree.
            Assert.Equal("65 C", snapshot.CpuTemperatureText);
            Assert.Equal("RTX 4070", snapshot.GpuName);
            // GPU Core at 58 is chosen over the hot spot at 71.
            Assert.Equal("58 C", snapshot.GpuTemperatureText);
            var fan = Assert.Single(snapshot.GpuFanVisuals);
            // The fan speed and control sensors that share the name GPU Fan 1 are paired into one
            // visual.
            Assert.Equal((1500d, 45d), (fan.Rpm, fan.Percent));
            Assert.Equal(50, snapshot.MemoryUsage);
            // Commas are replaced because the number format follows the current culture's decimal
            // separator.
            Assert.Equal("7.5 GB usados", snapshot.MemoryText.Replace(',', '.'));
            Assert.Equal(12, snapshot.DiskUsage);
            Assert.Equal("NVMe 1TB", Assert.Single(snapshot.StorageTemperatureGroups).Name);
            Assert.Empty(snapshot.TopMemoryProcesses);
            Assert.NotEmpty(snapshot.TopCpuProcesses);
        }

        [Fact]
        public void Red_AgrupaPuertosPorProceso()
        {
            // The local port is derived from the remote one, so each row stays distinct.
            NetworkPortMetricModel Puerto(int pid, string nombre, string remoto, int puertoRemoto, string estado) => new()
            {
                Protocol = "TCP", LocalAddress = "192.168.1.2", LocalPort = 50000 + puertoRemoto, RemoteAddress = remoto,
                RemotePort = puertoRemoto, State = estado, ProcessId = pid, ProcessName = nombre
            };
            // Process 10 has four rows: two identical established connections to the same
            // endpoint, one listener with no remote address, and one TimeWait. Process 20 has one
            // established connection to a private address.
            var puertos = new[]
            {
                Puerto(20, "servicio", "192.168.1.9", 80, "Established"),
                Puerto(10, "juego", "8.8.8.8", 443, "Established"),
                Puerto(10, "juego", "", 0, "Listen"),
                Puerto(10, "juego", "8.8.8.8", 443, "Established"),
                Puerto(10, "juego", "1.1.1.1", 53, "TimeWait")
            };

            var procesos = PerformanceMonitorService.BuildNetworkProcesses(puertos);

            // The process with four connections is listed before the one with a single connection.
            Assert.Equal(new[] { 10, 20 }, System.Linq.Enumerable.Select(procesos, x => x.ProcessId));
            var juego = procesos[0];
            // Duplicate rows are counted, giving 4 connections. The three rows with public remotes
            // count as external, and the listener with an empty remote counts as local.
            Assert.Equal((4, 1, 2, 3, 1), (juego.ConnectionCount, juego.ListeningCount, juego.EstablishedCount, juego.ExternalCount, juego.LocalCount));
            // The main remote is the endpoint that appears twice.
            Assert.Equal("8.8.8.8:443", juego.MainRemoteText);
            Assert.Equal((0, 1), (procesos[1].ExternalCount, procesos[1].LocalCount));
        }

        /// <summary>
        /// Keeps the points in the given order, so tests can pass an unsorted curve.
        /// </summary>
        private static List<GpuFanCurvePoint> Curva(params (double T, double F)[] puntos)
        {
            var lista = new List<GpuFanCurvePoint>();
            foreach (var (t, f) in puntos)
                lista.Add(new GpuFanCurvePoint { TemperatureC = t, FanPercent = f });
            return lista;
        }

        [Fact]
        public void CurvaVentilador_InterpolaEntreVecinosYRespetaLimites()
        {
            var curva = Curva((70, 70), (35, 10), (55, 45), (82, 130));
            // The points are unsorted; at 62 C the neighbours are (55,45) and (70,70).
            // Interpolating gives 45 + 25 × 7/15, about 56.67, compared to six decimals.
            Assert.Equal(45 + 25 * 7 / 15d, GpuFanControlCoordinator.PreviewCurvePercent(curva, 62), 6);
            // Fuera de los extremos la curva es plana, y el porcentaje queda en 20-100.
            Assert.Equal(20, GpuFanControlCoordinator.PreviewCurvePercent(curva, 10));
            Assert.Equal(100, GpuFanControlCoordinator.PreviewCurvePercent(curva, 95));
            // An empty curve gives 55.
            Assert.Equal(55, GpuFanControlCoordinator.PreviewCurvePercent(new List<GpuFanCurvePoint>(), 60));
        }

        [Fact]
        public void CurvaVentilador_NoSeAplicaConVentiladoresATope()
        {
            var curva = Curva((40, 30), (80, 90));
            var aplicados = new List<double>();
            try
            {
                // SetFullBoostForced changes static state, so the finally block turns it off again
                // for other tests.
                GpuFanControlCoordinator.SetFullBoostForced(true);
                // With boost forced, the call returns false and never calls the setter, but it
                // still outputs 60, interpolated halfway between 30 and 90.
                Assert.False(GpuFanControlCoordinator.TryApplyCurve(curva, 60, p => { aplicados.Add(p); return true; }, out var previsto));
                Assert.Equal(60, previsto);
                Assert.Empty(aplicados);

                GpuFanControlCoordinator.SetFullBoostForced(false);
                Assert.True(GpuFanControlCoordinator.TryApplyCurve(curva, 60, p => { aplicados.Add(p); return true; }, out _));
                Assert.Equal(new[] { 60d }, aplicados);
            }
            finally
            {
                GpuFanControlCoordinator.SetFullBoostForced(false);
            }
        }

        [Fact]
        public void PerfilDeJuego_SigueAplicadoTrasDisposeYSeRestauraAlParar()
        {
            // Copia propia del ejecutable, para que ningun otro proceso del equipo coincida con el perfil.
            var exe = System.IO.Path.Combine(TestEnvironment.LocalAppData, "juegoprueba");
            System.IO.File.Copy("/bin/sleep", exe, true);
            System.IO.File.SetUnixFileMode(exe, System.IO.UnixFileMode.UserRead | System.IO.UnixFileMode.UserExecute);
            // The copy sleeps for 60 seconds, long enough for the test, and is killed in finally.
            using var juego = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
            try
            {
                var perfil = new GameOptimizationProfile { Name = "juegoprueba", Path = exe, Mode = "Equilibrado", HighPriority = true };
                var original = juego.PriorityClass;

                var servicio = new GameOptimizationService();
                using (servicio)
                {
                    // ApplyProfileNow reports one process matched and raised.
                    Assert.Equal(1, servicio.ApplyProfileNow(perfil));
                }

                // Refresh is needed because Process keeps cached property values. The priority is
                // still High after Dispose, so disposing does not undo the profile.
                juego.Refresh();
                Assert.Equal(ProcessPriorityClass.High, juego.PriorityClass);
                // Stop is what restores the priority the process had before, even after the
                // service was disposed.
                servicio.Stop();
                juego.Refresh();
                Assert.Equal(original, juego.PriorityClass);
            }
            finally
            {
                juego.Kill();
            }
        }
    }
}
