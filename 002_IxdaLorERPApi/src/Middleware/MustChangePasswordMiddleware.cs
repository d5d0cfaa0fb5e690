/*
 * Blocks authenticated users whose principal carries must_change_password with the value "true"
 * from every endpoint except a short list of auth and health paths. Blocked requests get a 403
 * with an X-Must-Change-Password header and a JSON body. It reads context.User, so it has an
 * effect only where authentication has already populated the user.
 */
using System.Security.Claims;
using System.Text.Json;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Middleware;

public class MustChangePasswordMiddleware
{
    public const string ClaimName = "must_change_password";
    public const string ResponseHeader = "X-Must-Change-Password";

    /// <summary>
    /// These are matched as prefixes of the lower-cased path, so a sub-path such as /health/ready
    /// also passes.
    /// </summary>
    private static readonly string[] AllowedPaths = new[]
    {
        "/api/auth/change-password",
        "/api/auth/login",
        "/api/auth/forgot-password",
        "/api/auth/reset-password",
        "/api/auth/refresh",
        "/api/auth/logout",
        "/health",
    };

    private readonly RequestDelegate _next;

    public MustChangePasswordMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        if (!IsBlocked(context))
        {
            await _next.Invoke(context);
            return;
        }
        context.Response.StatusCode = StatusCodes.Status403Forbidden;
        context.Response.Headers[ResponseHeader] = "1";
        context.Response.ContentType = "application/json; charset=utf-8";
        var body = Response.Fail(ResponseState.Forbidden,
            "كلمة المرور مؤقّتة — يجب تغييرها قبل استخدام النظام.");
        // Only State, as its integer value, and Message are taken from the Fail result. They are
        // serialized with default Pascal-case names.
        await context.Response.WriteAsync(JsonSerializer.Serialize(new
        {
            Success = false,
            State = (int)body.State,
            body.Message
        }));
    }

    private static bool IsBlocked(HttpContext context)
    {
        var user = context.User;
        if (user is null || user.Identity?.IsAuthenticated != true) return false;
        // The claim value must be exactly "true"; "True" or "1" does not block.
        if (!context.User.HasClaim(c => c.Type == ClaimName && c.Value == "true")) return false;
        var path = context.Request.Path.Value?.ToLowerInvariant() ?? string.Empty;
        return !AllowedPaths.Any(allowed => path.StartsWith(allowed, StringComparison.Ordinal));
    }
}
