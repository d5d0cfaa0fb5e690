/*
 * Read-only: lists recovered purchase rows between the from and to dates.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IRecoveredPurchaseApi
{
    Task<ApiResult<List<RecoveredPurchaseRow>>> ListAsync(DateTime from, DateTime to, CancellationToken ct = default);
}
