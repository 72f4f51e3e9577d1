// Los modelos de rendimiento de la app cuentan con los usings implicitos del proyecto (System).
global using System;
using System.Collections.Generic;
using System.Diagnostics;
using LandaBex.Models.Performance;
using LandaBex.Services.Performance;
using Xunit;

namespace LandaBex.Tests
{
    public class PerformanceTests
    {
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
            Assert.Equal(45 + 25 * 7 / 15d, GpuFanControlCoordinator.PreviewCurvePercent(curva, 62), 6);
            // Fuera de los extremos la curva es plana, y el porcentaje queda en 20-100.
            Assert.Equal(20, GpuFanControlCoordinator.PreviewCurvePercent(curva, 10));
            Assert.Equal(100, GpuFanControlCoordinator.PreviewCurvePercent(curva, 95));
            Assert.Equal(55, GpuFanControlCoordinator.PreviewCurvePercent(new List<GpuFanCurvePoint>(), 60));
        }

        [Fact]
        public void CurvaVentilador_NoSeAplicaConVentiladoresATope()
        {
            var curva = Curva((40, 30), (80, 90));
            var aplicados = new List<double>();
            try
            {
                GpuFanControlCoordinator.SetFullBoostForced(true);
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
        public void PerfilDeJuego_SeAplicaAlProcesoYSeRestauraAlParar()
        {
            // Copia propia del ejecutable, para que ningun otro proceso del equipo coincida con el perfil.
            var exe = System.IO.Path.Combine(TestEnvironment.LocalAppData, "juegoprueba");
            System.IO.File.Copy("/bin/sleep", exe, true);
            System.IO.File.SetUnixFileMode(exe, System.IO.UnixFileMode.UserRead | System.IO.UnixFileMode.UserExecute);
            using var juego = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
            try
            {
                var perfil = new GameOptimizationProfile { Name = "juegoprueba", Path = exe, Mode = "Equilibrado", HighPriority = true };
                var original = juego.PriorityClass;

                using (var servicio = new GameOptimizationService())
                {
                    Assert.Equal(1, servicio.ApplyProfileNow(perfil));
                    juego.Refresh();
                    Assert.Equal(ProcessPriorityClass.High, juego.PriorityClass);
                }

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
