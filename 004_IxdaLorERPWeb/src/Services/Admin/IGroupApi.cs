/*
 * Group calls: a key/value option list, a GroupDetail read by Guid, and form-based create, update
 * and delete.
 */
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public interface IGroupApi
{
    Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<GroupDetail>> GetAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Writes take a GroupForm while reads return a GroupDetail, and writes yield only an untyped
    /// ApiResult&lt;object&gt;.
    /// </summary>
    Task<ApiResult<object>> CreateAsync(GroupForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, GroupForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
