/*
 * Marketers follow the same call set as markets: a paged name-filtered list, detail by Guid, a
 * preload, and create, update and delete.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IMarketerApi
{
    Task<ApiResult<PagedData<MarketerRow>>> ListAsync(string? name, int page, int size, CancellationToken ct = default);
    Task<ApiResult<MarketerDetail>> GetAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// PreloadAsync returns MarketPreload, the same type the market calls preload, rather than a
    /// marketer-specific type.
    /// </summary>
    Task<ApiResult<MarketPreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<MarketerDetail>> CreateAsync(MarketerForm form, CancellationToken ct = default);
    Task<ApiResult<MarketerDetail>> UpdateAsync(Guid id, MarketerForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
