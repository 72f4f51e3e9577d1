/*
 * Static front over one shared API client for remote game-server management: listing, reading and
 * saving configuration files, reading and clearing logs, starting or stopping a server and
 * updating it. Every method forwards to the client and returns its result unchanged.
 */
using LandaBex.Domain;
using System.Net.Http;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.Helpers
{
    public static class ServerConfigHelper
    {
        /// <summary>
        /// Created once and shared by all methods for the lifetime of the process.
        /// </summary>
        private static readonly ServidoresApiClient _api =
            new ServidoresApiClient(new HttpClient());

        public static async Task<List<ServidorConfigArchivoDto>> ObtenerConfigsAsync(string servidorId) =>
            await _api.ObtenerConfigsAsync(servidorId);

        public static async Task<ServidorConfigContenidoDto?> ObtenerContenidoAsync(int archivoId) =>
            await _api.ObtenerContenidoAsync(archivoId);

        public static async Task<bool> GuardarContenidoAsync(ServidorConfigContenidoDto dto) =>
            await _api.GuardarContenidoAsync(dto);

        public static async Task<string?> ObtenerLogAsync(string servidorId) =>
            await _api.ObtenerLogAsync(servidorId);

        /// <summary>
        /// This overload fetches only the last lineas lines through a separate client call.
        /// </summary>
        public static async Task<string?> ObtenerLogAsync(string servidorId, int lineas) =>
            await _api.ObtenerUltimasLineasLogAsync(servidorId, lineas);

        public static async Task<bool> LimpiarLogAsync(string servidorId) =>
            await _api.LimpiarLogAsync(servidorId);

        /// <summary>
        /// True starts the server and false stops it.
        /// </summary>
        public static async Task<bool> CambiarEstadoServidorAsync(string servidorId, bool encender)
        {
            return encender
                ? await _api.IniciarAsync(servidorId)
                : await _api.DetenerAsync(servidorId);
        }

        /// <summary>
        /// The returned flag comes straight from the client's update call.
        /// </summary>
        public static async Task<bool> ActualizarServidorAsync(string servidorId)
        {
            return await _api.ActualizarAsync(servidorId);
        }

    }
}
