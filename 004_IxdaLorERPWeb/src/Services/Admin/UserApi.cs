/*
 * Typed client for user endpoints on api/User. It covers a key/value list, a preload call, a
 * single UserDetail fetch, and create, update and delete. Each method builds a new
 * HttpRequestMessage and passes it to the base SendAsync with the caller's cancellation token and
 * auth: true.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public sealed class UserApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), IUserApi
{
    public Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default) =>
        SendAsync<List<KeyValueOption>>(
            new HttpRequestMessage(HttpMethod.Get, "api/User"), ct, auth: true);

    /// <summary>
    /// The preload call is a fixed GET on api/User/preload with no id, and it returns a
    /// UserPreload.
    /// </summary>
    public Task<ApiResult<UserPreload>> PreloadAsync(CancellationToken ct = default) =>
        SendAsync<UserPreload>(
            new HttpRequestMessage(HttpMethod.Get, "api/User/preload"), ct, auth: true);

    public Task<ApiResult<UserDetail>> GetAsync(Guid id, CancellationToken ct = default) =>
        SendAsync<UserDetail>(
            new HttpRequestMessage(HttpMethod.Get, $"api/User/{id}"), ct, auth: true);

    /// <summary>
    /// Create and update both serialize the UserForm with JsonBody. Create posts to the collection
    /// route, and update puts to the id route.
    /// </summary>
    public Task<ApiResult<object>> CreateAsync(UserForm form, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/User")
            { Content = JsonBody(form) }, ct, auth: true);

    public Task<ApiResult<object>> UpdateAsync(Guid id, UserForm form, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, $"api/User/{id}")
            { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Delete sends no body, and only the id in the path names the user.
    /// </summary>
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Delete, $"api/User/{id}"), ct, auth: true);
}
