/*
 * Wraps the authentication endpoints as POST calls that are handed to the inherited SendAsync,
 * with bodies built by JsonBody. Login and logout pass auth: false, while branch switching and the
 * password calls leave that argument at its default. Session refresh first makes sure the
 * TokenStore has loaded, then renews through the inherited TryRenewAsync only when a refresh token
 * is present.
 */
using System.Net.Http;
using System.Net.Http.Json;
using IxdaLor.ERP.Web.Contracts.Auth;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Auth;

// عميل Auth: تسجيل الدخول/الخروج/تجديد الجلسة.
public sealed class AuthApi : ApiClientBase, IAuthApi
{
    /// <summary>
    /// Same TokenStore instance that is passed to the base class, kept here so
    /// TryRefreshSessionAsync can read its values directly.
    /// </summary>
    private readonly TokenStore _ts;

    public AuthApi(HttpClient http, TokenStore ts) : base(http, ts) { _ts = ts; }

    public Task<ApiResult<LoginResult>> LoginAsync(LoginRequest request, CancellationToken ct = default)
        => SendAsync<LoginResult>(new HttpRequestMessage(HttpMethod.Post, "api/Auth/login")
        { Content = JsonBody(request) }, ct, auth: false);

    public Task<ApiResult<string>> LogoutAsync(string refreshToken, CancellationToken ct = default)
        => SendAsync<string>(new HttpRequestMessage(HttpMethod.Post, "api/Auth/logout")
        { Content = JsonBody(new RefreshRequest { RefreshToken = refreshToken }) }, ct, auth: false);

    public async Task<bool> TryRefreshSessionAsync(CancellationToken ct = default)
    {
        // Awaited before RefreshToken and Token are read, so both are read only after the store's
        // load step.
        await _ts.EnsureLoadedAsync();

        // A null or empty refresh token returns false without any request being sent.
        if (string.IsNullOrEmpty(_ts.RefreshToken))
        {
            return false;
        }

        // Hands the current access token, not the refresh token, to TryRenewAsync and returns its
        // outcome.
        return await TryRenewAsync(_ts.Token, ct);
    }

    public Task<ApiResult<LoginResult>> SwitchBranchAsync(Guid branchId, CancellationToken ct = default)
        => SendAsync<LoginResult>(new HttpRequestMessage(HttpMethod.Post, "api/Auth/switch-branch")
        { Content = JsonBody(new SwitchBranchRequest { BranchId = branchId }) }, ct);

    public Task<ApiResult<string>> ForgotPasswordAsync(string username, CancellationToken ct = default)
        => SendAsync<string>(new HttpRequestMessage(HttpMethod.Post, "api/Auth/forgot-password")
        { Content = JsonBody(new ForgotPasswordRequest { Username = username }) }, ct);

    public Task<ApiResult<string>> ResetPasswordAsync(ResetPasswordRequest request, CancellationToken ct = default)
        => SendAsync<string>(new HttpRequestMessage(HttpMethod.Post, "api/Auth/reset-password")
        { Content = JsonBody(request) }, ct);

    // تغيير كلمة المرور للمستخدم الحالي عبر POST /api/Auth/change-password.
    public Task<ApiResult<string>> ChangePasswordAsync(ChangePasswordRequest request, CancellationToken ct = default)
        => SendAsync<string>(new HttpRequestMessage(HttpMethod.Post, "api/Auth/change-password")
        { Content = JsonBody(request) }, ct);
}
