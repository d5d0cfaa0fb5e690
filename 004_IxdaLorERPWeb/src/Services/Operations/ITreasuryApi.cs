/*
 * Treasuries: list rows, create or update with a bare name string instead of a form, and delete by
 * Guid.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ITreasuryApi
{
    Task<ApiResult<List<TreasuryRow>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(string name, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, string name, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
