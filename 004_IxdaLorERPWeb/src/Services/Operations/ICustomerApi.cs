/*
 * Customer calls: a filtered list returned as a CustomerListResult, plus create, update and
 * delete.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ICustomerApi
{
    Task<ApiResult<CustomerListResult>> ListAsync(CustomerFilter filter, CancellationToken ct = default);
    /// <summary>
    /// There is no call that gets a single customer, and writes return an untyped
    /// ApiResult&lt;object&gt;.
    /// </summary>
    Task<ApiResult<object>> CreateAsync(CustomerForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, CustomerForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
