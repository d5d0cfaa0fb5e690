using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Api.Services;

public class CurrentUser : ICurrentUser
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CurrentUser(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// Missing or unparsable identifiers read as Guid.Empty rather than throwing.
    /// </summary>
    public Guid Id =>
        Guid.TryParse(_httpContextAccessor.HttpContext?.User.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var id)
            ? id
            : Guid.Empty;

    public string Name =>
        _httpContextAccessor.HttpContext?.User.FindFirst(ClaimTypes.Name)?.Value ?? string.Empty;

    public string TenantId =>
        _httpContextAccessor.HttpContext?.User.FindFirst("tenant_id")?.Value ?? string.Empty;

    // قسم المستخدم — غياب الـ claim بعد token صالح خطأ بيانات (تُرمى)
    public Guid? DepartmentId
    {
        get
        {
            if (Guid.TryParse(
                    _httpContextAccessor.HttpContext?.User.FindFirst("departmentId")?.Value,
                    out var id))
            {
                return id;
            }

            // Authenticated user without departmentId claim = data corruption.
            // Reject explicitly rather than silently return null.
            // Unauthenticated callers (anonymous requests) get null normally.
            if (IsAuthenticated)
            {
                throw new InvalidOperationException(
                    "Authenticated user is missing 'departmentId' claim — token invalid. Re-login required.");
            }

            return null;
        }
    }

    // الفرع التشغيلي الحالي من claim التوكن (لا تغيير صلاحيات/
    // هوية عند التبديل، فقط selectedBranchId يتغيّر)
    public Guid? CurrentBranchId
    {
        get
        {
            // Non-main users always operate in their own department, ignoring any selectedBranchId
            // claim.
            if (!IsMainDepartment)
            {
                return DepartmentId;
            }

            // A main-department user with no parsable selected branch falls back to the
            // department.
            return Guid.TryParse(
                _httpContextAccessor.HttpContext?.User.FindFirst("selectedBranchId")?.Value,
                out var id)
                ? id
                : DepartmentId;
        }
    }

    public bool IsAuthenticated =>
        _httpContextAccessor.HttpContext?.User.Identity?.IsAuthenticated ?? false;

    /// <summary>
    /// Missing or unparsable claim counts as false.
    /// </summary>
    public bool IsMainDepartment =>
        bool.TryParse(_httpContextAccessor.HttpContext?.User.FindFirst("isMainDepartment")?.Value, out bool result)
        && result;

    // الصلاحيات: تأتي كـ claims في التوكن عند الدخول الجديد
    public bool HasPermission(EnumPermission permission)
        =>
            _httpContextAccessor.HttpContext?.User
                .HasClaim("permission", permission.ToString()) ?? false;

    public string? IpAddress =>
        _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();

    public string? UserAgent =>
        _httpContextAccessor.HttpContext?.Request.Headers.UserAgent.ToString();
}

// Authentication-enforced view over the current request user: the non-nullable
// department and operating branch throw instead of returning null when the
// claims needed to resolve them are missing.
public sealed class AuthenticatedCurrentUser : CurrentUser, IAuthenticatedUser
{
    public AuthenticatedCurrentUser(IHttpContextAccessor httpContextAccessor)
        : base(httpContextAccessor)
    {
    }

    Guid IAuthenticatedUser.DepartmentId =>
        DepartmentId
        ?? throw new InvalidOperationException(
            "Authenticated user is missing 'departmentId' claim — token invalid. Re-login required.");

    Guid IAuthenticatedUser.CurrentBranchId =>
        CurrentBranchId
        ?? throw new InvalidOperationException(
            "Authenticated user has no operating branch (selectedBranchId/departmentId claims missing).");
}
