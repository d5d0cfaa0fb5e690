/*
 * Account transfers: list within a start and end date range, preload form data, create from a
 * form, and cancel by Guid.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IAccountTransferApi
{
    Task<ApiResult<List<AccountTransferRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default);
    Task<ApiResult<AccountTransferPreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(AccountTransferForm form, CancellationToken ct = default);
    /// <summary>
    /// There is no update or delete for transfers, and CancelAsync is the only call that takes an
    /// existing id.
    /// </summary>
    Task<ApiResult<object>> CancelAsync(Guid id, CancellationToken ct = default);
}
