/*
 * Inter-branch transfers: preload form data, fetch target accounts for a department, and create a
 * transfer from a form.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IInterBranchTransferApi
{
    Task<ApiResult<InterBranchPreload>> PreloadAsync(CancellationToken ct = default);
    /// <summary>
    /// Target accounts need the target department's Guid, so they come from a separate call rather
    /// than from the preload.
    /// </summary>
    Task<ApiResult<List<KeyValueRef>>> TargetAccountsAsync(Guid targetDepartmentId, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(InterBranchTransferForm form, CancellationToken ct = default);
}
