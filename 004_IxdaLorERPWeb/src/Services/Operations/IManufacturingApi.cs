/*
 * Manufacturing calls: list rows, get one by Guid, preload form data, and create from a
 * ManufacturingForm.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IManufacturingApi
{
    /// <summary>
    /// Both date bounds are optional and default to null; CreateAsync returns a KeyValueRef rather
    /// than the created row.
    /// </summary>
    Task<ApiResult<List<ManufacturingRow>>> ListAsync(DateTime? from = null, DateTime? to = null, CancellationToken ct = default);
    Task<ApiResult<ManufacturingRow>> GetAsync(Guid id, CancellationToken ct = default);
    Task<ApiResult<ManufacturingPreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<KeyValueRef>> CreateAsync(ManufacturingForm form, CancellationToken ct = default);
}
