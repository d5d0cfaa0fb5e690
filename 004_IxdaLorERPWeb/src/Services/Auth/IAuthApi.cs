using IxdaLor.ERP.Web.Contracts.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Auth;

public interface IAuthApi
{
    /// <summary>
    /// A successful login returns the session data later used for refresh and branch switching.
    /// </summary>
    Task<ApiResult<LoginResult>> LoginAsync(LoginRequest request, CancellationToken ct = default);
    /// <summary>
    /// Takes the refresh token so that this specific session is ended.
    /// </summary>
    Task<ApiResult<string>> LogoutAsync(string refreshToken, CancellationToken ct = default);

    /// <summary>Refresh the current session. Returns success/failure.</summary>
    Task<bool> TryRefreshSessionAsync(CancellationToken ct = default);

    /// <summary>Switch to a different branch within an existing session.</summary>
    Task<ApiResult<LoginResult>> SwitchBranchAsync(Guid branchId, CancellationToken ct = default);

    /// <summary>Request a password reset for the given username. Returns the server message.</summary>
    Task<ApiResult<string>> ForgotPasswordAsync(string username, CancellationToken ct = default);

    /// <summary>Reset a user's password using a valid reset token. Returns the server message.</summary>
    Task<ApiResult<string>> ResetPasswordAsync(ResetPasswordRequest request, CancellationToken ct = default);

    /// <summary>Change the current user's own password. Returns the server message.</summary>
    Task<ApiResult<string>> ChangePasswordAsync(ChangePasswordRequest request, CancellationToken ct = default);
}
