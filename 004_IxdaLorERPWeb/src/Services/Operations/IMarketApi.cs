/*
 * Markets: a paged list filtered by an optional name, detail by Guid, a preload, and create,
 * update and delete.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IMarketApi
{
    Task<ApiResult<PagedData<MarketRow>>> ListAsync(string? name, int page, int size, CancellationToken ct = default);
    Task<ApiResult<MarketDetail>> GetAsync(Guid id, CancellationToken ct = default);
    Task<ApiResult<MarketPreload>> PreloadAsync(CancellationToken ct = default);
    /// <summary>
    /// Create and update return the resulting MarketDetail, while delete returns an untyped result.
    /// </summary>
    Task<ApiResult<MarketDetail>> CreateAsync(MarketForm form, CancellationToken ct = default);
    Task<ApiResult<MarketDetail>> UpdateAsync(Guid id, MarketForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
