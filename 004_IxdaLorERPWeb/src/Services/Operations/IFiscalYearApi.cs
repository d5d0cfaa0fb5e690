/*
 * Fiscal years can only be listed and created; there is no update or delete call.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IFiscalYearApi
{
    Task<ApiResult<List<FiscalYearRow>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(FiscalYearForm form, CancellationToken ct = default);
}
