using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;

namespace IxdaLor.ERP.Web.Infrastructure.Auth;

/// <summary>
/// Dynamic policies: every permission name is usable as an
/// <c>[Authorize(Policy = &lt;permission&gt;)]</c> on a page, matching the backend's own
/// naming without registering every policy name up front. The API stays
/// the source of truth—a client-side policy only mirrors the grants carried in the JWT for
/// navigation purposes.
/// </summary>
public sealed class PermissionPolicyProvider : IAuthorizationPolicyProvider
{
    private readonly DefaultAuthorizationPolicyProvider _fallback;

    public PermissionPolicyProvider(IOptions<AuthorizationOptions> options)
    {
        _fallback = new DefaultAuthorizationPolicyProvider(options);
    }

    /// <summary>
    /// Default and fallback policies still come from registered options; only named policies are
    /// made here.
    /// </summary>
    public Task<AuthorizationPolicy> GetDefaultPolicyAsync() => _fallback.GetDefaultPolicyAsync();

    public Task<AuthorizationPolicy?> GetFallbackPolicyAsync() => _fallback.GetFallbackPolicyAsync();

    public Task<AuthorizationPolicy?> GetPolicyAsync(string policyName)
    {
        // Built fresh for every name, and null is never returned, so any policy string demands a
        // signed-in user holding a permission claim with exactly that value.
        var policy = new AuthorizationPolicyBuilder()
            .RequireAuthenticatedUser()
            .RequireClaim(JwtParser.PermissionClaim, policyName)
            .Build();
        return Task.FromResult<AuthorizationPolicy?>(policy);
    }
}
