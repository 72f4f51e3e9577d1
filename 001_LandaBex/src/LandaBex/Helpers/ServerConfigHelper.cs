/*
 * Exposes static shortcuts onto one shared ServidoresApiClient covering a server's config files,
 * logs, power state and updates; each method forwards its arguments and returns the client's
 * result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LandaBex.Domain;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Helper para hablar con ServidoresApiClient.
    /// </summary>
    public static class ServerConfigHelper
    {
        /// <summary>
        /// Created once when the class is first used and reused, together with its HttpClient, by
        /// every call.
        /// </summary>
        private static readonly ServidoresApiClient _api = new(new System.Net.Http.HttpClient());

        public static async Task<List<ServidorConfigArchivoDto>> ObtenerConfigsAsync(string servidorId)
        {
            return await _api.ObtenerConfigsAsync(servidorId);
        }

        public static async Task<ServidorConfigContenidoDto?> ObtenerContenidoAsync(int archivoId)
        {
            return await _api.ObtenerContenidoAsync(archivoId);
        }

        public static async Task<bool> GuardarContenidoAsync(ServidorConfigContenidoDto dto)
        {
            return await _api.GuardarContenidoAsync(dto);
        }

        public static async Task<string?> ObtenerLogAsync(string servidorId)
        {
            return await _api.ObtenerLogAsync(servidorId);
        }

        /// <summary>
        /// Overload that asks only for the last lineas lines instead of the whole log.
        /// </summary>
        public static async Task<string?> ObtenerLogAsync(string servidorId, int lineas)
        {
            return await _api.ObtenerUltimasLineasLogAsync(servidorId, lineas);
        }

        public static async Task<bool> LimpiarLogAsync(string servidorId)
        {
            return await _api.LimpiarLogAsync(servidorId);
        }

        /// <summary>
        /// Maps one flag onto two calls: true starts the server through IniciarAsync, false stops
        /// it through DetenerAsync.
        /// </summary>
        public static async Task<bool> CambiarEstadoServidorAsync(string servidorId, bool encender)
        {
            if (encender)
                return await _api.IniciarAsync(servidorId);
            else
                return await _api.DetenerAsync(servidorId);
        }

        public static async Task<bool> ActualizarServidorAsync(string servidorId)
        {
            return await _api.ActualizarAsync(servidorId);
        }
    }
}
