using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using IxdaLor.ERP.Web.Services.Auth;

namespace IxdaLor.ERP.Web.Infrastructure.Auth;

/// <summary>
/// Projects the stored token into Blazor's authentication state, which drives
/// <c>AuthorizeView</c> and <c>AuthorizeRouteView</c>. It only
/// reflects what the token claims; authorization is decided by the API on every call.
/// </summary>
public sealed class JwtAuthStateProvider : AuthenticationStateProvider
{
    private static readonly AuthenticationState Anonymous =
        new(new ClaimsPrincipal(new ClaimsIdentity()));

    // Match all three spellings of the name claim so User.Identity.Name resolves
    // regardless of how the issuer names the claim.
    private static readonly string[] NameClaimCandidates =
    [
        "unique_name",
        "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name",
        "name"
    ];

    // Same renewal margin the transport uses, so the guards and the transport agree on
    // when a token counts as effectively expired.
    private static readonly TimeSpan RenewalMargin = TimeSpan.FromSeconds(60);

    private readonly TokenStore _tokenStore;
    private readonly IAuthApi _authApi;

    public JwtAuthStateProvider(TokenStore tokenStore, IAuthApi authApi)
    {
        _tokenStore = tokenStore;
        _authApi = authApi;
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        await _tokenStore.EnsureLoadedAsync();

        var token = _tokenStore.Token;
        if (string.IsNullOrEmpty(token))
            return Anonymous;

        // Guards run before any API call can renew, so a near-expiry token is renewed here
        // too; an unrenewable or rejected session stays anonymous and the guard redirects to login.
        if (JwtParser.IsExpiringWithin(token, RenewalMargin)
            && !string.IsNullOrEmpty(_tokenStore.RefreshToken)
            && await _authApi.TryRefreshSessionAsync())
            token = _tokenStore.Token;

        var claims = JwtParser.Parse(token ?? string.Empty);
        if (claims is null)
            return Anonymous;

        // The first candidate found in the token wins, in this order; if none is present, the
        // XML-schema name type is used so Name resolves to null instead of throwing.
        var nameType = NameClaimCandidates.FirstOrDefault(c => claims.Any(cl => cl.Type == c))
                       ?? NameClaimCandidates[1];
        var identity = new ClaimsIdentity(claims,
            authenticationType: "jwt",
            nameType: nameType,
            roleType: ClaimTypes.Role);
        return new AuthenticationState(new ClaimsPrincipal(identity));
    }

    /// <summary>Broadcasts a session change after login or logout so guards re-evaluate.</summary>
    public void NotifyAuthChanged()
        => NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
}
