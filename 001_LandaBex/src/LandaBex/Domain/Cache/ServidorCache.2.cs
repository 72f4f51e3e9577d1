/*
 * Process-wide cache of the last server list and active-user list, stamped with the UTC time at
 * which Actualizar replaced both; callers can read EstaCaducada to decide whether to refresh.
 */
using System;
using System.Collections.Generic;

namespace LandaBex.Domain.Cache
{
    public static class ServidorCache
    {
        public static List<ServidorSimpleDto>? ServidoresLowInfo { get; private set; }
        public static List<UserGameActiveDto>? Activos { get; private set; }

        public static DateTime UltimaActualizacion { get; private set; } = DateTime.MinValue;

        // Expira a los 30 segundos
        private static readonly TimeSpan TiempoExpiracion = TimeSpan.FromSeconds(30);

        /// <summary>
        /// UltimaActualizacion starts at MinValue, so this is true until the first Actualizar.
        /// After an update at time t it stays false through exactly t+30s and turns true after
        /// that.
        /// </summary>
        public static bool EstaCaducada => (DateTime.UtcNow - UltimaActualizacion) > TiempoExpiracion;

        /// <summary>
        /// Keeps the given list references as they are; they are not copied.
        /// </summary>
        public static void Actualizar(List<ServidorSimpleDto> servidores, List<UserGameActiveDto> activos)
        {
            ServidoresLowInfo = servidores;
            Activos = activos;
            UltimaActualizacion = DateTime.UtcNow;
        }
    }
}
