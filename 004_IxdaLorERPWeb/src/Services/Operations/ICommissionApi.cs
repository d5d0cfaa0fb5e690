/*
 * GetAllAsync returns a CommissionPreload, and ExchangeAsync submits a CommissionExchangeForm and
 * returns no typed payload.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ICommissionApi
{
    Task<ApiResult<CommissionPreload>> GetAllAsync(CancellationToken ct = default);
    Task<ApiResult<object>> ExchangeAsync(CommissionExchangeForm form, CancellationToken ct = default);
}
