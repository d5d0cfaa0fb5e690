/*
 * Supplier client: lists suppliers through a SupplierFilter turned into a query string, fetches,
 * creates and updates SupplierDetail records, and deletes by id. Create and update send a
 * SupplierForm and read the reply back as a SupplierDetail.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class SupplierApi : ApiClientBase, ISupplierApi
{
    public SupplierApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    public Task<ApiResult<SupplierListResult>> ListAsync(SupplierFilter filter, CancellationToken ct = default)
        => SendAsync<SupplierListResult>(new HttpRequestMessage(HttpMethod.Get, "api/Supplier" + filter.ToQueryString()), ct);
    public Task<ApiResult<SupplierDetail>> GetAsync(Guid id, CancellationToken ct = default)
        => SendAsync<SupplierDetail>(new HttpRequestMessage(HttpMethod.Get, $"api/Supplier/{id}"), ct);
    public Task<ApiResult<SupplierDetail>> CreateAsync(SupplierForm form, CancellationToken ct = default)
        => SendAsync<SupplierDetail>(new HttpRequestMessage(HttpMethod.Post, "api/Supplier") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<SupplierDetail>> UpdateAsync(Guid id, SupplierForm form, CancellationToken ct = default)
        => SendAsync<SupplierDetail>(new HttpRequestMessage(HttpMethod.Put, $"api/Supplier/{id}") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Supplier/{id}"), ct);
}
