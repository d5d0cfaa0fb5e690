/*
 * Read-only lookup that returns accounts as key/value options and takes no parameters.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IAccountApi
{
    Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default);
}
