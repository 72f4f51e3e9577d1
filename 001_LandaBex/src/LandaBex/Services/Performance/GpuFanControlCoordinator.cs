/*
 * Punto comun de control de los ventiladores GPU: calcula el porcentaje de la curva para una
 * temperatura y aplica ese porcentaje salvo cuando Calmezo ha forzado los ventiladores a tope.
 * El panel de rendimiento, GpuFanCurveService y MainWindow pasan todos por aqui.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LandaBex.Models.Performance;

namespace LandaBex.Services.Performance
{
    public static class GpuFanControlCoordinator
    {
        private static readonly object Sync = new();
        private static volatile bool _fullBoostForced;

        public static bool IsFullBoostForced => _fullBoostForced;

        public static void SetFullBoostForced(bool forced)
        {
            _fullBoostForced = forced;
        }

        /// <summary>
        /// Interpolacion lineal entre los dos puntos vecinos, plana fuera de los extremos y
        /// limitada a 20-100 %. Sin puntos devuelve 55.
        /// </summary>
        public static double PreviewCurvePercent(IReadOnlyList<GpuFanCurvePoint> points, double temperature)
        {
            var ordered = (points ?? Array.Empty<GpuFanCurvePoint>()).OrderBy(x => x.TemperatureC).ToList();
            if (ordered.Count == 0)
                return 55;

            double percent;
            if (temperature <= ordered[0].TemperatureC)
                percent = ordered[0].FanPercent;
            else if (temperature >= ordered[^1].TemperatureC)
                percent = ordered[^1].FanPercent;
            else
            {
                percent = ordered[^1].FanPercent;
                for (var i = 0; i < ordered.Count - 1; i++)
                {
                    var left = ordered[i];
                    var right = ordered[i + 1];
                    if (temperature < left.TemperatureC || temperature > right.TemperatureC)
                        continue;

                    var ratio = (temperature - left.TemperatureC) / Math.Max(1, right.TemperatureC - left.TemperatureC);
                    percent = left.FanPercent + ((right.FanPercent - left.FanPercent) * ratio);
                    break;
                }
            }

            return Math.Max(20, Math.Min(100, percent));
        }

        /// <summary>
        /// Calcula el porcentaje de la curva y lo aplica con <paramref name="apply"/>. Con los
        /// ventiladores forzados a tope no se aplica nada y devuelve false.
        /// </summary>
        public static bool TryApplyCurve(IReadOnlyList<GpuFanCurvePoint> points, double temperature, Func<double, bool> apply, out double percent)
        {
            percent = PreviewCurvePercent(points, temperature);
            if (_fullBoostForced)
                return false;

            lock (Sync)
            {
                return apply(percent);
            }
        }
    }
}
