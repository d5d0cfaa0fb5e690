/*
 * User calls: a key/value option list, a preload, a UserDetail read by Guid, and UserForm-based
 * create, update and delete by Guid.
 */
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public interface IUserApi
{
    Task<ApiResult<List<KeyValueOption>>> ListAsync(CancellationToken ct = default);
    /// <summary>
    /// PreloadAsync takes no id, so the UserPreload it returns is not tied to any one user.
    /// </summary>
    Task<ApiResult<UserPreload>> PreloadAsync(CancellationToken ct = default);
    Task<ApiResult<UserDetail>> GetAsync(Guid id, CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(UserForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, UserForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
