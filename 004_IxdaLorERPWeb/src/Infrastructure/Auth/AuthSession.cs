using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using IxdaLor.ERP.Web.Contracts.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Auth;

namespace IxdaLor.ERP.Web.Infrastructure.Auth;

/// <summary>
/// The client-side session: login persists the bearer token and
/// refresh token through the <see cref="TokenStore"/> and broadcasts the authentication change
/// so the guards re-evaluate. The server never refreshes on the client's behalf.
/// </summary>
public sealed class AuthSession
{
    /// <summary>
    /// Matched only when the value is the exact string "true"; any other value means no forced
    /// change.
    /// </summary>
    private const string ForcedChangeClaim = "must_change_password";

    private readonly IAuthApi _authApi;
    private readonly TokenStore _tokenStore;
    private readonly AuthenticationStateProvider _authStateProvider;

    public AuthSession(IAuthApi authApi, TokenStore tokenStore, AuthenticationStateProvider authStateProvider)
    {
        _authApi = authApi;
        _tokenStore = tokenStore;
        _authStateProvider = authStateProvider;
    }

    /// <summary>
    /// The signed-in user's transport identity. UI rendering is still claim-driven—the JWT
    /// carries the same data—so no route or page ever denies from this.
    /// </summary>
    public LoginUser? CurrentUser { get; private set; }

    /// <summary>True while the current access token carries the forced-password-change claim.</summary>
    public bool MustChangePassword
    {
        get
        {
            // Parse returns null for an expired token, so the flag reads false once the token has
            // expired.
            var claims = JwtParser.Parse(_tokenStore.Token ?? string.Empty);
            return claims != null
                   && claims.Any(c => c.Type == ForcedChangeClaim && c.Value == "true");
        }
    }

    /// <summary>
    /// Records a token renewed out-of-band (by the transport's refresh-on-demand):
    /// updates the store and propagates the change like a fresh login.
    /// </summary>
    public async Task ApplyRefreshedTokenAsync(string token)
    {
        // Keeps the current refresh token; if none is held, an empty one is stored.
        await _tokenStore.SetAsync(token, _tokenStore.RefreshToken ?? string.Empty);
        Notify();
    }

    /// <summary>
    /// Authenticates with the given credentials. On success the session is live; on failure
    /// the result carries the reason for the page to render.
    /// </summary>
    public async Task<ApiResult<LoginResult>> LoginAsync(string username, string password, CancellationToken ct = default)
    {
        var result = await _authApi.LoginAsync(new LoginRequest { Username = username, Password = password }, ct);
        if (result.IsSuccess)
            await ApplySessionAsync(result.Value!);
        return result;
    }

    /// <summary>
    /// Re-issues the session token scoped to another granted branch without a password
    /// prompt. On success the store is updated and the change propagated the same way a login does.
    /// </summary>
    public async Task<ApiResult<LoginResult>> SwitchBranchAsync(Guid branchId, CancellationToken ct = default)
    {
        var result = await _authApi.SwitchBranchAsync(branchId, ct);
        if (result.IsSuccess)
            await ApplySessionAsync(result.Value!);
        return result;
    }

    /// <summary>
    /// Ends the session on both halves: the server retires the refresh token first, then the
    /// client store is cleared and guards send the user back to login.
    /// </summary>
    public async Task LogoutAsync()
    {
        var refresh = _tokenStore.RefreshToken;
        // The server is told first while the refresh token is still known; the local clear below
        // runs only after that call returns.
        if (!string.IsNullOrEmpty(refresh))
            await _authApi.LogoutAsync(refresh);
        CurrentUser = null;
        await _tokenStore.ClearAsync();
        Notify();
    }

    private async Task ApplySessionAsync(LoginResult login)
    {
        CurrentUser = login.User;
        await _tokenStore.SetAsync(login.Token, login.RefreshToken);
        Notify();
    }

    private void Notify()
    {
        // Only this provider type can be notified; any other registered provider is never told of
        // the change.
        if (_authStateProvider is JwtAuthStateProvider provider)
            provider.NotifyAuthChanged();
    }
}
