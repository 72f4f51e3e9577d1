using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LandaBex.Tests
{
    // The app keeps its files under %LocalAppData%; on Linux .NET takes that folder from
    // XDG_DATA_HOME, so every test run gets its own empty one before any app class is touched.
    internal static class TestEnvironment
    {
        public static string LocalAppData { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            LocalAppData = Path.Combine(Path.GetTempPath(), "landabex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(LocalAppData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", LocalAppData);
        }
    }

    // Answers every request with the responder's reply and keeps each request with its body read.
    internal sealed class HandlerGrabador : HttpMessageHandler
    {
        private readonly Func<HttpRequestMessage, HttpResponseMessage> _responder;
        public List<(HttpRequestMessage Peticion, string Cuerpo)> Peticiones { get; } = new();

        public HandlerGrabador(Func<HttpRequestMessage, HttpResponseMessage> responder) => _responder = responder;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            var cuerpo = request.Content == null ? null : await request.Content.ReadAsStringAsync(ct);
            Peticiones.Add((request, cuerpo));
            return _responder(request);
        }

        public static HttpResponseMessage Json(string json, HttpStatusCode estado = HttpStatusCode.OK) =>
            new(estado) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
    }
}
