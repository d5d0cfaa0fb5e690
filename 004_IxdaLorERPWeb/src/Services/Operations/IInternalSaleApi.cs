/*
 * Write-only: submits an internal sale form and offers no list or read call.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IInternalSaleApi
{
    Task<ApiResult<object>> CreateAsync(InternalSaleForm form, CancellationToken ct = default);
}
