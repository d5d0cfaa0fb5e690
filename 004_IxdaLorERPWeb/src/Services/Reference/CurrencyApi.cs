/*
 * Currency client in which the list call reads the preload endpoint. Create, update and delete go
 * to the plain resource route, addressing one currency by id where needed. Forms are sent as JSON
 * and every call has auth set to true.
 */
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

public sealed class CurrencyApi : ApiClientBase, ICurrencyApi
{
    public CurrencyApi(HttpClient http, TokenStore tokenStore) : base(http, tokenStore) { }

    /// <summary>
    /// Despite the name, this reads api/Currency/preload, so the result is a CurrencyPreload object
    /// rather than a bare list.
    /// </summary>
    public Task<ApiResult<CurrencyPreload>> ListAsync(CancellationToken ct = default)
        => SendAsync<CurrencyPreload>(new HttpRequestMessage(HttpMethod.Get, "api/Currency/preload"), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(CurrencyForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/Currency") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> UpdateAsync(Guid id, CurrencyForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Put, $"api/Currency/{id}") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Currency/{id}"), ct, auth: true);
}
