using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Domain.Comunidad;
using LandaBex.Services.Api;
using WinIU3_Dalletro_Launcher.Helpers.Cache;

namespace LandaBex.Services.Comunidad
{
    /// <summary>
    /// Pregunta al servidor cada minuto por posts y comentarios nuevos desde los últimos ids vistos
    /// (guardados en ComunidadPostCache) y avisa con OnNovedadesDetectadas, en el hilo que creó el
    /// servicio, para que la ventana principal muestre el aviso y el contador. La primera comprobación
    /// sin ids guardados solo apunta los últimos ids, sin avisar de todo lo publicado hasta entonces.
    /// </summary>
    public sealed class ComunidadNovedadesService
    {
        private static readonly TimeSpan Intervalo = TimeSpan.FromMinutes(1);

        private readonly ComunidadApiClient _api;
        private readonly SynchronizationContext? _contexto;
        private CancellationTokenSource? _cts;

        public event Action<ComunidadNovedadesDto>? OnNovedadesDetectadas;

        public ComunidadNovedadesService(ComunidadApiClient? api = null)
        {
            _api = api ?? new ComunidadApiClient(new HttpClient());
            _contexto = SynchronizationContext.Current;
        }

        public void Start()
        {
            if (_cts != null)
                return;

            _cts = new CancellationTokenSource();
            CancellationToken ct = _cts.Token;

            _ = Task.Run(async () =>
            {
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        await ComprobarAsync(ct);
                        await Task.Delay(Intervalo, ct);
                    }
                    catch (OperationCanceledException) { }
                    catch (Exception ex)
                    {
                        Console.WriteLine("❌ Error comprobando novedades comunidad: " + ex.Message);
                    }
                }
            });
        }

        public void Stop()
        {
            _cts?.Cancel();
            _cts = null;
        }

        public async Task<ComunidadNovedadesDto> ComprobarAsync(CancellationToken ct = default)
        {
            ComunidadPostCache cache = ComunidadPostCache.Load();
            bool primeraVez = cache.LastPostId == 0 && cache.LastComentarioId == 0;

            ComunidadNovedadesDto novedades = await _api.ObtenerNovedadesAsync(cache.LastPostId, cache.LastComentarioId, ct);

            cache.LastPostId = Math.Max(cache.LastPostId, novedades.UltimoPostId);
            cache.LastComentarioId = Math.Max(cache.LastComentarioId, novedades.UltimoComentarioId);
            cache.LastCheckUtc = DateTime.UtcNow;
            cache.Save();

            if (!primeraVez && novedades.TotalNuevos > 0)
            {
                if (_contexto != null)
                    _contexto.Post(_ => OnNovedadesDetectadas?.Invoke(novedades), null);
                else
                    OnNovedadesDetectadas?.Invoke(novedades);
            }

            return novedades;
        }
    }
}
