/*
 * Lists inventory adjustment rows by page and size as a plain list with no totals.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IInventoryAdjustmentApi
{
    Task<ApiResult<List<InvAdjustRow>>> ListAsync(int page, int size, CancellationToken ct = default);
}
