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

/// <summary>Sign-in body (POST api/Auth/login).</summary>
public sealed class LoginRequest
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

/// <summary>The session handed back by login, refresh and branch switch.</summary>
public sealed class LoginResult
{
    public string Token { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
    public LoginUser? User { get; set; }
}

/// <summary>Reset with the code sent by mail (POST api/Auth/reset-password).</summary>
public sealed class ResetPasswordRequest
{
    public string Username { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string NewPassword { get; set; } = string.Empty;
}

/// <summary>The signed-in user's own password change (POST api/Auth/change-password).</summary>
public sealed class ChangePasswordRequest
{
    public string CurrentPassword { get; set; } = string.Empty;
    public string NewPassword { get; set; } = string.Empty;
    public string ConfirmNewPassword { get; set; } = string.Empty;
    public string? Email { get; set; }
}
