/*
 * Item calls under api/Item, all routed through the inherited SendAsync: a preload, a filtered
 * list, a single item by id, and create, update and delete.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Items;

public sealed class ItemApi : ApiClientBase, IItemApi
{
    public ItemApi(HttpClient http, TokenStore tokenStore) : base(http, tokenStore) { }

    public Task<ApiResult<ItemCreatePreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<ItemCreatePreload>(new HttpRequestMessage(HttpMethod.Get, "api/Item/preload"), ct);

    /// <summary>
    /// The filter's query text is appended straight after "api/Item" with no separator, so when it
    /// is not empty it has to begin with its own "?".
    /// </summary>
    public Task<ApiResult<ItemPreload>> GetAllAsync(ItemFilter filter, CancellationToken ct = default)
        => SendAsync<ItemPreload>(new HttpRequestMessage(HttpMethod.Get, "api/Item" + filter.ToQueryString()), ct);

    public Task<ApiResult<ItemDetail>> GetAsync(Guid id, CancellationToken ct = default)
        => SendAsync<ItemDetail>(new HttpRequestMessage(HttpMethod.Get, $"api/Item/{id}"), ct);

    /// <summary>
    /// Create and update post the whole form as JSON and read an ItemForm back rather than an id.
    /// </summary>
    public Task<ApiResult<ItemForm>> CreateAsync(ItemForm form, CancellationToken ct = default)
        => SendAsync<ItemForm>(new HttpRequestMessage(HttpMethod.Post, "api/Item")
        { Content = JsonBody(form) }, ct);

    public Task<ApiResult<ItemForm>> UpdateAsync(Guid id, ItemForm form, CancellationToken ct = default)
        => SendAsync<ItemForm>(new HttpRequestMessage(HttpMethod.Put, $"api/Item/{id}")
        { Content = JsonBody(form) }, ct);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(new HttpRequestMessage(HttpMethod.Delete, $"api/Item/{id}"), ct);
}
