/*
 * Item groups: an unfiltered list of ItemGroupRow, plus form-based create, update by Guid and
 * delete, all writes returning untyped results.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IItemGroupApi
{
    Task<ApiResult<List<ItemGroupRow>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(ItemGroupForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, ItemGroupForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
