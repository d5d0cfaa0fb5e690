/*
 * Customer client in which the list call sends a filter as a query string. Create and update send
 * the form as a JSON body. Update and delete address one customer by the id in the path.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class CustomerApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), ICustomerApi
{
    public Task<ApiResult<CustomerListResult>> ListAsync(CustomerFilter filter, CancellationToken ct = default)
        => SendAsync<CustomerListResult>(
            new HttpRequestMessage(HttpMethod.Get, "api/Customer" + filter.ToQueryString()), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(CustomerForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/Customer") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> UpdateAsync(Guid id, CustomerForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, $"api/Customer/{id}") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Customer/{id}"), ct, auth: true);
}
