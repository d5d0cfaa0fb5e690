/*
 * Read-only: lists recovered sale rows between the start and end dates.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IRecoveredSaleApi
{
    Task<ApiResult<List<RecoveredSaleRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default);
}
