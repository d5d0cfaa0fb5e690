/*
 * Currency reference data calls: a list read that returns one CurrencyPreload, plus create, update
 * and delete by Guid id, each result wrapped in an ApiResult.
 */
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

public interface ICurrencyApi
{
    Task<ApiResult<CurrencyPreload>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(CurrencyForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, CurrencyForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
