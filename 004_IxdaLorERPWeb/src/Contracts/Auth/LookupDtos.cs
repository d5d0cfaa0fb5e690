namespace IxdaLor.ERP.Web.Contracts.Auth;

/// <summary>
/// التاريخ: 11/06/2026 — طلب تبديل الفرع.
/// </summary>
public sealed class SwitchBranchRequest
{
    public Guid BranchId { get; set; }
}

/// <summary>
/// التاريخ: 11/06/2026 — body تجديد التوكن: refreshToken في JSON body
/// بدل query param — أنظف وأأمن.
/// </summary>
public sealed class RefreshRequest
{
    /// <summary>
    /// Defaults to empty rather than null, so the body always serialises as a string.
    /// </summary>
    public string RefreshToken { get; set; } = string.Empty;
}

/// <summary>
/// التاريخ: 11/06/2026 — طلب نسيت كلمة المرور؛ الاسم فقط.
/// </summary>
public sealed class ForgotPasswordRequest
{
    /// <summary>
    /// Only the user name is sent; nothing else identifies the account.
    /// </summary>
    public string Username { get; set; } = string.Empty;
}
