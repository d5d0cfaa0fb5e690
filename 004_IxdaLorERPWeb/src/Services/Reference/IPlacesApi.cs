/*
 * Place reference data calls: places are read by an int place type, and a place's children are
 * read as key-value options under the parent's Guid; create and update take a PlaceForm.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

public interface IPlacesApi
{
    Task<ApiResult<List<PlaceRow>>> GetByTypeAsync(int placeType, CancellationToken ct = default);
    Task<ApiResult<List<KeyValueOption>>> GetChildrenAsync(Guid parentId, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(PlaceForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, PlaceForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
