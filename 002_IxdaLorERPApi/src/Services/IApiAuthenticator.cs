/*
 * Defines the authentication contract: logging a user in, issuing tokens optionally tied to a
 * branch and session, and managing refresh-token sessions.
 */
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core.Abstractions;

namespace IxdaLor.ERP.Api.Services;

public interface IApiAuthenticator
{
    Task<IUserLogin> LoginAsync(LoginRequest request, CancellationToken ct);
    Task<string> GenerateTokenAsync(IUserLogin user);
    Task<string> GenerateTokenForBranchAsync(IUserLogin user, Guid? branchId, Guid? sessionId = null);
    Task<bool> ValidateTokenAsync(string token);
    /// <summary>
    /// It takes no user argument, so its value comes from the implementation's own state.
    /// </summary>
    bool MustChangePassword { get; }
    Task<SessionTokens> StartSessionAsync(IUserLogin user, Guid? selectedBranchId, string ip, string userAgent);
    Task<RefreshResult> RefreshAsync(string rawRefreshToken, string ip, string userAgent);
    Task EndSessionAsync(string rawRefreshToken);
    Task SwitchSessionBranchAsync(Guid sessionId, Guid branchId);
}
