/*
 * Read-only lookup that returns measure units as key/value options, with no filter or paging.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.MeasureUnits;

public interface IMeasureUnitApi
{
    Task<ApiResult<List<KeyValueOption>>> GetAllAsync(CancellationToken ct = default);
}
