/*
 * Item catalogue calls: a create-screen preload, a filtered list returned as an ItemPreload,
 * single-item detail, and create, update and delete.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Items;

public interface IItemApi
{
    Task<ApiResult<ItemCreatePreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<ItemPreload>> GetAllAsync(ItemFilter filter, CancellationToken ct = default);
    Task<ApiResult<ItemDetail>> GetAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Create and update return an ItemForm, while delete returns only an untyped result.
    /// </summary>
    Task<ApiResult<ItemForm>> CreateAsync(ItemForm form, CancellationToken ct = default);
    Task<ApiResult<ItemForm>> UpdateAsync(Guid id, ItemForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
