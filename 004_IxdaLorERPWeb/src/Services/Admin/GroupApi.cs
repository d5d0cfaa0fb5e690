/*
 * Typed client for groups on api/Group. The list call returns key/value options, the single fetch
 * returns a GroupDetail, create and update send a GroupForm, and delete sends only an id. Every
 * call is a new HttpRequestMessage handed to the base SendAsync with auth: true.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public sealed class GroupApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), IGroupApi
{
    public Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default) =>
        SendAsync<List<KeyValueOption>>(
            new HttpRequestMessage(HttpMethod.Get, "api/Group"), ct, auth: true);

    /// <summary>
    /// Reads a GroupDetail rather than a GroupForm, so the read shape and the write shape are
    /// separate types.
    /// </summary>
    public Task<ApiResult<GroupDetail>> GetAsync(Guid id, CancellationToken ct = default) =>
        SendAsync<GroupDetail>(
            new HttpRequestMessage(HttpMethod.Get, $"api/Group/{id}"), ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(GroupForm form, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/Group")
            { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Update uses PUT on the id route, so the id in the path, not the form, chooses the group.
    /// </summary>
    public Task<ApiResult<object>> UpdateAsync(Guid id, GroupForm form, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, $"api/Group/{id}")
            { Content = JsonBody(form) }, ct, auth: true);

    /// <summary>
    /// Delete carries no content, and its reply is typed only as object.
    /// </summary>
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default) =>
        SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Delete, $"api/Group/{id}"), ct, auth: true);
}
