/*
 * Category calls: list the children of a parent, and create, update or delete categories that
 * carry a parent and a level.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Categories;

public interface ICategoryApi
{
    /// <summary>
    /// parentId defaults to null, and create and update take the level as a separate argument
    /// instead of deriving it from the parent.
    /// </summary>
    Task<ApiResult<List<KeyValueOption>>> GetChildrenAsync(Guid? parentId = null, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(string name, Guid? parentId, int level, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, string name, Guid? parentId, int level, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
