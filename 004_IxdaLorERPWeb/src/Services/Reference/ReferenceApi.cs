/*
 * One generic client serves many simple reference resources by taking the controller segment as an
 * argument on every call. List, create, update and delete all build their URL from that argument,
 * and create and update share the NameForm body sent as JSON.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

/// <summary>
/// Single API client used by every simple name+code reference page.
/// `route` is the controller segment, e.g. "LaborType", "PaymentMethod".
/// </summary>
public sealed class ReferenceApi : ApiClientBase, IReferenceApi
{
    public ReferenceApi(HttpClient http, TokenStore tokenStore) : base(http, tokenStore) { }

    /// <summary>
    /// route is placed into the URL as is, without escaping, so it has to be a single plain path
    /// segment. A value containing a slash or a question mark would change which endpoint is
    /// called.
    /// </summary>
    public Task<ApiResult<List<KeyValueOption>>> ListAsync(string route, CancellationToken ct = default)
        => SendAsync<List<KeyValueOption>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/{route}"), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(string route, NameForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, $"api/{route}") { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Update and delete add the id after the route as a further segment, so route PaymentMethod
    /// with a given id targets api/PaymentMethod/ followed by that id.
    /// </summary>
    public Task<ApiResult<object>> UpdateAsync(string route, Guid id, NameForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, $"api/{route}/{id}") { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> DeleteAsync(string route, Guid id, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Delete, $"api/{route}/{id}"), ct, auth: true);
}
