/*
 * Warehouses: an unfiltered list, plus create, update by Guid and delete, with writes taking a
 * WarehouseForm and returning untyped results.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IWarehouseApi
{
    Task<ApiResult<List<WarehouseRow>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(WarehouseForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, WarehouseForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
