/*
 * Builds one shared IHttpClientFactory on first use, from a private service container that
 * registers a single named client for the archive service. Callers request that client by
 * ArchiveOrgClientName and get a JSON Accept header, a fixed user agent and a 12 second timeout.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;

namespace LandaBex.Services.Http
{
    public static class LauncherHttpClientFactory
    {
        public const string ArchiveOrgClientName = "ArchiveOrg";

        /// <summary>
        /// Lazy's default thread-safe mode builds the container only once, even when several first
        /// calls arrive at the same time.
        /// </summary>
        private static readonly Lazy<IHttpClientFactory> Factory = new(CreateFactory);

        public static IHttpClientFactory Instance => Factory.Value;

        private static IHttpClientFactory CreateFactory()
        {
            var services = new ServiceCollection();

            services.AddHttpClient(ArchiveOrgClientName, client =>
            {
                client.BaseAddress = new Uri("https://archive.org/");
                client.Timeout = TimeSpan.FromSeconds(12);
                client.DefaultRequestHeaders.UserAgent.ParseAdd("InutilLauncher/1.0 (+https://launcher-home.example)");
                client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
            });

            return services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
        }
    }
}
