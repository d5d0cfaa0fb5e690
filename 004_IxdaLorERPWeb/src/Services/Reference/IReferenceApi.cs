/*
 * Calls for the plain named lookups: the route string chooses the lookup, entries are read back as
 * key-value options, and each entry is written through a NameForm.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

public interface IReferenceApi
{
    Task<ApiResult<List<KeyValueOption>>> ListAsync(string route, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(string route, NameForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(string route, Guid id, NameForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(string route, Guid id, CancellationToken ct = default);
}
