/*
 * Department calls: list departments as key/value options, fetch one as an editable
 * DepartmentForm, and create, update or delete by Guid.
 */
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public interface IDepartmentApi
{
    Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<DepartmentForm>> GetAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Writes return ApiResult&lt;object&gt;, so callers learn success or failure but get no typed
    /// payload.
    /// </summary>
    Task<ApiResult<object>> CreateAsync(DepartmentForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, DepartmentForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
