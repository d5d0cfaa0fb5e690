/*
 * Create, read, update and delete calls for item groups. The list and create calls use
 * api/ItemGroup itself, while update and delete add the group id to the path; create and update
 * send an ItemGroupForm as the body.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class ItemGroupApi : ApiClientBase, IItemGroupApi
{
    public ItemGroupApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    /// <summary>
    /// Each call builds a new HttpRequestMessage because a request message can be sent only once.
    /// </summary>
    public Task<ApiResult<List<ItemGroupRow>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<ItemGroupRow>>(new HttpRequestMessage(HttpMethod.Get, "api/ItemGroup"), ct);
    public Task<ApiResult<object>> CreateAsync(ItemGroupForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/ItemGroup") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<object>> UpdateAsync(Guid id, ItemGroupForm form, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Put, $"api/ItemGroup/{id}") { Content = JsonBody(form) }, ct);
    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/ItemGroup/{id}"), ct);
}
