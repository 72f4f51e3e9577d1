/*
 * Contract for an outside game catalog: a named source returns one page of search results for a
 * query, and returns full details for a result's external id. Both calls take an optional
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models.ExternalCatalog;

namespace LandaBex.Services.ExternalCatalog;

public interface IGameExternalCatalogSource
{
    string SourceName { get; }

    Task<IReadOnlyList<ExternalGameSearchResultDto>> SearchAsync(
        string query,
        int page,
        int pageSize,
        CancellationToken ct = default);

    Task<ExternalGameDetailsDto> GetDetailsAsync(
        string externalId,
        CancellationToken ct = default);
}
