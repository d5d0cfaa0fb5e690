/*
 * Sends category tree requests through the inherited SendAsync: children lookups by an optional
 * parent, plus create, update and delete, with untyped object results for the writes.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Categories;

public sealed class CategoryApi : ApiClientBase, ICategoryApi
{
    public CategoryApi(HttpClient http, TokenStore tokenStore) : base(http, tokenStore) { }

    /// <summary>
    /// With a parent, the Guid goes into the query in its hyphenated form after children?parentId=.
    /// A null parent omits the parameter entirely.
    /// </summary>
    public Task<ApiResult<List<KeyValueOption>>> GetChildrenAsync(Guid? parentId = null, CancellationToken ct = default)
        => SendAsync<List<KeyValueOption>>(new HttpRequestMessage(HttpMethod.Get,
            parentId is Guid pid ? $"api/Category/children?parentId={pid}" : "api/Category/children"), ct);

    // Create يستدعي POST /api/Category.
    public Task<ApiResult<object>> CreateAsync(string name, Guid? parentId, int level, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, "api/Category")
        { Content = JsonBody(new { Name = name, ParentId = parentId, CategoryLevel = level }) }, ct);

    /// <summary>
    /// The id travels both in the route and in the body, and level is sent as CategoryLevel,
    /// matching CreateAsync.
    /// </summary>
    public Task<ApiResult<object>> UpdateAsync(Guid id, string name, Guid? parentId, int level, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Put, $"api/Category/{id}")
        { Content = JsonBody(new { Id = id, Name = name, ParentId = parentId, CategoryLevel = level }) }, ct);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Category/{id}"), ct);
}
