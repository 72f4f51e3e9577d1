/*
 * Process-wide holder for the last fetched server list and active user games, with a 30-second
 * window for judging whether they are stale.
 */
using System;
using System.Collections.Generic;

namespace LandaBex.Domain.Cache
{
    public static class ServidorCache
    {
        public static List<ServidorSimpleDto> ServidoresLowInfo { get; private set; }
        public static List<UserGameActiveDto> Activos { get; private set; }

        /// <summary>
        /// MinValue keeps EstaCaducada true until the first Actualizar call.
        /// </summary>
        public static DateTime UltimaActualizacion { get; private set; } = DateTime.MinValue;

        private static readonly TimeSpan TiempoExpiracion = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Both times are UTC; e.g. an update 31 seconds ago gives true, while one exactly 30
        /// seconds ago gives false.
        /// </summary>
        public static bool EstaCaducada =>
            (DateTime.UtcNow - UltimaActualizacion) > TiempoExpiracion;

        public static void Actualizar(
            List<ServidorSimpleDto> servidores,
            List<UserGameActiveDto> activos)
        {
            // Stores the caller's list references as given, so later changes to those lists show
            // through the cache.
            ServidoresLowInfo = servidores;
            Activos = activos;
            UltimaActualizacion = DateTime.UtcNow;
        }
    }
}
