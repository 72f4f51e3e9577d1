/*
 * Monitor de fondo de la curva de ventilador GPU. MainWindow lo arranca cuando el modo guardado es
 * "Curva": cada pocos segundos lee la temperatura de la GPU y fija el porcentaje que marca la curva
 * guardada por el panel de rendimiento (gpu_fan_curve.json).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using LandaBex.Models.Performance;

namespace LandaBex.Services.Performance
{
    public sealed class GpuFanCurveService : IDisposable
    {
        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

        private readonly PerformanceMonitorService _monitor;
        private readonly object _sync = new();
        private Timer? _timer;
        private List<GpuFanCurvePoint> _points = new();
        private int _busy;

        public GpuFanCurveService() : this(new PerformanceMonitorService())
        {
        }

        public GpuFanCurveService(PerformanceMonitorService monitor)
        {
            _monitor = monitor;
        }

        public static string CurvePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher",
            "gpu_fan_curve.json");

        public void Start()
        {
            lock (_sync)
            {
                if (_timer != null)
                    return;

                _points = LoadCurve(CurvePath);
                _timer = new Timer(_ => ApplyOnce(), null, TimeSpan.Zero, Interval);
            }
        }

        public void Reload()
        {
            lock (_sync)
            {
                _points = LoadCurve(CurvePath);
            }

            Start();
        }

        public void Stop()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Una pasada del monitor: sin lectura de temperatura o con los ventiladores forzados a
        /// tope no toca nada.
        /// </summary>
        public bool ApplyOnce()
        {
            if (Interlocked.Exchange(ref _busy, 1) == 1)
                return false;

            try
            {
                if (GpuFanControlCoordinator.IsFullBoostForced)
                    return false;

                var temperature = _monitor.ReadGpuTemperature();
                if (temperature <= 0)
                    return false;

                List<GpuFanCurvePoint> points;
                lock (_sync)
                {
                    points = new List<GpuFanCurvePoint>(_points);
                }

                return GpuFanControlCoordinator.TryApplyCurve(points, temperature, percent => _monitor.SetGpuFanManual(percent), out _);
            }
            catch
            {
                return false;
            }
            finally
            {
                Interlocked.Exchange(ref _busy, 0);
            }
        }

        /// <summary>
        /// Lee la curva guardada; sin fichero o con un fichero ilegible usa la curva por defecto
        /// del panel.
        /// </summary>
        public static List<GpuFanCurvePoint> LoadCurve(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    var points = JsonSerializer.Deserialize<List<GpuFanCurvePoint>>(File.ReadAllText(path));
                    if (points != null && points.Count > 0)
                        return points;
                }
            }
            catch
            {
            }

            return new List<GpuFanCurvePoint>
            {
                new() { TemperatureC = 35, FanPercent = 30 },
                new() { TemperatureC = 55, FanPercent = 45 },
                new() { TemperatureC = 70, FanPercent = 70 },
                new() { TemperatureC = 82, FanPercent = 95 }
            };
        }
    }
}
