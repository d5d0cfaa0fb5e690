/*
 * Treasury create, read, update and delete calls over api/Treasury, with write results left as
 * untyped objects.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class TreasuryApi : ApiClientBase, ITreasuryApi
{
    public TreasuryApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    public Task<ApiResult<List<TreasuryRow>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<TreasuryRow>>(new HttpRequestMessage(HttpMethod.Get, "api/Treasury"), ct);

    /// <summary>
    /// Create and update send only a Name in the body, and update carries the id in the route
    /// alone.
    /// </summary>
    public Task<ApiResult<object>> CreateAsync(string name, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/Treasury")
        { Content = JsonBody(new { Name = name }) }, ct);

    public Task<ApiResult<object>> UpdateAsync(Guid id, string name, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Put, $"api/Treasury/{id}")
        { Content = JsonBody(new { Name = name }) }, ct);

    /// <summary>
    /// Delete sends no body; the id goes only in the route.
    /// </summary>
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Treasury/{id}"), ct);
}
