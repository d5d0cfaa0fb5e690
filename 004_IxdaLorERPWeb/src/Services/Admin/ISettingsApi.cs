using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public interface ISettingsApi
{
    /// <summary>
    /// Returns settings for the given scope as a flat key→value map. <paramref name="scope"/>
    /// is one of the <see cref="SettingScopes"/> values.
    /// </summary>
    Task<ApiResult<Dictionary<string, string>>> GetAllAsync(int scope, Guid? scopeId, CancellationToken ct = default);

    /// <summary>
    /// Writes one key within a scope; scopeId pairs with the scope, so the same key can hold
    /// different values per department, user, device or treasury.
    /// </summary>
    Task<ApiResult<object>> SetAsync(string key, string value, int scope, Guid? scopeId, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(string key, int scope, Guid? scopeId, CancellationToken ct = default);
}

/// <summary>
/// Numeric values must align with the backend's SettingsScope enum exactly:
/// Global=0, Department=1, User=2, Device=3, Treasury=4.
/// </summary>
public static class SettingScopes
{
    /// <summary>
    /// These numbers are sent to the backend as they are, so renumbering breaks the mapping.
    /// </summary>
    public const int Global = 0;
    public const int Department = 1;
    public const int User = 2;
    public const int Device = 3;
    public const int Treasury = 4;
}
