using System.Security.Claims;
using System.Text.Json;

namespace IxdaLor.ERP.Web.Infrastructure.Auth;

/// <summary>Reads the client-side payload claims out of the session JWT (unverified by design: the UI only decides navigation; the API enforces).</summary>
public static class JwtParser
{
    /// <summary>JWT claim carrying a per-permission grant; one claim per held permission.</summary>
    public const string PermissionClaim = "permission";
    public const string SelectedBranchClaim = "selectedBranchId";
    public const string DepartmentClaim = "departmentId";
    public const string IsMainDepartmentClaim = "isMainDepartment";

    /// <summary>
    /// True when the token is missing, undecodable, or within <paramref name="margin"/> of its
    /// expiry—the transport renews through the refresh token ahead of the wire, never mid-flight.
    /// </summary>
    public static bool IsExpiringWithin(string? token, TimeSpan margin)
    {
        // Missing or malformed tokens count as expiring, so callers try to renew them rather than
        // send them as they are.
        if (string.IsNullOrEmpty(token))
            return true;
        var parts = token.Split('.');
        if (parts.Length != 3)
            return true;
        try
        {
            var payload = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Base64UrlDecode(parts[1]));
            if (payload is null || !payload.TryGetValue("exp", out var exp) || !exp.TryGetInt64(out var expSeconds))
                return true;
            // For example, exp 1000 s with margin 60 s counts as expiring from now = 940 s on.
            return DateTimeOffset.FromUnixTimeSeconds(expSeconds) <= DateTimeOffset.UtcNow.Add(margin);
        }
        catch
        {
            return true;
        }
    }

    /// <summary>Decodes the claims, or null when the token is undecodable/expired (the session is treated as signed out).</summary>
    public static IReadOnlyList<Claim>? Parse(string token)
    {
        var parts = token.Split('.');
        if (parts.Length != 3)
            return null;

        Dictionary<string, JsonElement>? payload;
        try
        {
            payload = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Base64UrlDecode(parts[1]));
        }
        catch
        {
            return null;
        }

        if (payload is null)
            return null;

        // A token with no readable exp is treated as never expiring here, unlike IsExpiringWithin.
        if (payload.TryGetValue("exp", out var exp)
            && exp.TryGetInt64(out var expSeconds)
            && DateTimeOffset.FromUnixTimeSeconds(expSeconds) <= DateTimeOffset.UtcNow)
        {
            return null;
        }

        var claims = new List<Claim>();
        foreach (var (key, element) in payload)
        {
            // Array claims are split into one Claim each, which is how several permission grants
            // each become a separate claim.
            if (element.ValueKind == JsonValueKind.Array)
                claims.AddRange(element.EnumerateArray().Select(e => new Claim(key, e.ToString())));
            else
                claims.Add(new Claim(key, element.ToString()));
        }
        return claims;
    }

    private static byte[] Base64UrlDecode(string input)
    {
        var s = input.Replace('-', '+').Replace('_', '/');
        // Restores the padding stripped by base64url. A length of 1 mod 4 is never valid, so it is
        // left to throw.
        switch (s.Length % 4)
        {
            case 2: s += "=="; break;
            case 3: s += "="; break;
        }
        return Convert.FromBase64String(s);
    }
}
