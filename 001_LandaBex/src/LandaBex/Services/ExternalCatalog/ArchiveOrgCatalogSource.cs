using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models.ExternalCatalog;
using LandaBex.Services.Http;

namespace LandaBex.Services.ExternalCatalog;

/// <summary>
/// Catálogo de archive.org: busca software por texto (advancedsearch) y lee la ficha de un
/// elemento (metadata). Un elemento con licencia Creative Commons o de dominio público se marca
/// como candidato seguro.
/// </summary>
public class ArchiveOrgCatalogSource : IGameExternalCatalogSource
{
    private readonly IHttpClientFactory _httpFactory;

    public ArchiveOrgCatalogSource(IHttpClientFactory httpFactory)
    {
        _httpFactory = httpFactory;
    }

    public string SourceName => "Archive.org";

    public async Task<IReadOnlyList<ExternalGameSearchResultDto>> SearchAsync(
        string query,
        int page,
        int pageSize,
        CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(query))
            return Array.Empty<ExternalGameSearchResultDto>();

        var client = _httpFactory.CreateClient(LauncherHttpClientFactory.ArchiveOrgClientName);
        string q = Uri.EscapeDataString($"({query.Trim()}) AND mediatype:(software)");
        string fields = string.Concat(new[] { "identifier", "title", "description", "mediatype", "collection", "year", "licenseurl" }
            .Select(f => "&fl[]=" + f));
        string url = $"advancedsearch.php?q={q}{fields}&rows={pageSize}&page={Math.Max(1, page)}&output=json";

        using var doc = JsonDocument.Parse(await client.GetStringAsync(url, ct));
        if (!doc.RootElement.TryGetProperty("response", out var response) ||
            !response.TryGetProperty("docs", out var docs) || docs.ValueKind != JsonValueKind.Array)
            return Array.Empty<ExternalGameSearchResultDto>();

        var resultados = new List<ExternalGameSearchResultDto>();
        foreach (var d in docs.EnumerateArray())
        {
            string id = Texto(d, "identifier");
            if (string.IsNullOrWhiteSpace(id))
                continue;

            resultados.Add(new ExternalGameSearchResultDto
            {
                ExternalId = id,
                Title = string.IsNullOrWhiteSpace(Texto(d, "title")) ? id : Texto(d, "title"),
                Description = Texto(d, "description"),
                MediaType = Texto(d, "mediatype"),
                Collection = Texto(d, "collection"),
                Year = Texto(d, "year"),
                ThumbnailUrl = Absoluta(client, $"services/img/{id}"),
                ExternalUrl = Absoluta(client, $"details/{id}"),
                TorrentUrl = Absoluta(client, $"download/{id}/{id}_archive.torrent"),
                IsSafeCandidate = EsLicenciaLibre(Texto(d, "licenseurl"))
            });
        }
        return resultados;
    }

    public async Task<ExternalGameDetailsDto> GetDetailsAsync(
        string externalId,
        CancellationToken ct = default)
    {
        var client = _httpFactory.CreateClient(LauncherHttpClientFactory.ArchiveOrgClientName);
        using var doc = JsonDocument.Parse(await client.GetStringAsync($"metadata/{Uri.EscapeDataString(externalId)}", ct));
        if (!doc.RootElement.TryGetProperty("metadata", out var meta))
            return null;

        var detalles = new ExternalGameDetailsDto
        {
            ExternalId = externalId,
            Title = Texto(meta, "title"),
            Description = Texto(meta, "description"),
            Year = string.IsNullOrWhiteSpace(Texto(meta, "year")) ? Texto(meta, "date") : Texto(meta, "year"),
            LicenseUrl = Texto(meta, "licenseurl"),
            ExternalUrl = Absoluta(client, $"details/{externalId}"),
            TorrentUrl = Absoluta(client, $"download/{externalId}/{externalId}_archive.torrent")
        };
        if (doc.RootElement.TryGetProperty("files", out var files) && files.ValueKind == JsonValueKind.Array)
            detalles.Files = files.EnumerateArray().Select(f => Texto(f, "name")).Where(n => n != "").ToList();
        return detalles;
    }

    /// <summary>
    /// archive.org devuelve cada campo como texto, número o lista; una lista se une con comas.
    /// </summary>
    private static string Texto(JsonElement e, string campo)
    {
        if (!e.TryGetProperty(campo, out var v))
            return "";
        return v.ValueKind switch
        {
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.GetRawText(),
            JsonValueKind.Array => string.Join(", ", v.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.String ? x.GetString() : x.GetRawText())),
            _ => ""
        };
    }

    private static string Absoluta(HttpClient client, string ruta)
        => new Uri(client.BaseAddress ?? new Uri("https://archive.org/"), ruta).ToString();

    private static bool EsLicenciaLibre(string licencia)
        => licencia.Contains("creativecommons.org", StringComparison.OrdinalIgnoreCase)
        || licencia.Contains("publicdomain", StringComparison.OrdinalIgnoreCase);
}
