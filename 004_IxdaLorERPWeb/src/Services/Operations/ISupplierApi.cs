/*
 * Supplier calls: a filtered list returned as a SupplierListResult, detail by Guid, and create,
 * update and delete.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ISupplierApi
{
    Task<ApiResult<SupplierListResult>> ListAsync(SupplierFilter filter, CancellationToken ct = default);
    Task<ApiResult<SupplierDetail>> GetAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Create and update return SupplierDetail, the same type GetAsync returns, while delete
    /// returns an untyped result.
    /// </summary>
    Task<ApiResult<SupplierDetail>> CreateAsync(SupplierForm form, CancellationToken ct = default);
    Task<ApiResult<SupplierDetail>> UpdateAsync(Guid id, SupplierForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
