using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Web.Contracts.Auth;

/// <summary>
/// التاريخ: 01/05/2026 — يطابق شكل المستخدم المسجّل في الباك.
/// الخطر المتوقع: أي تغيير في الباك يستلزم التزامن.
/// </summary>
public sealed class LoginUser
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Nullable: a user may have no department.
    /// </summary>
    public Guid? DepartmentId { get; set; }
    public string? DepartmentName { get; set; }
    public bool IsMainDepartment { get; set; }

    /// <summary>
    /// التاريخ: 2026-06-01 — أسماء الصلاحيات كنصوص؛ نتحقق باسم الصلاحية.
    /// الخطر المتوقع: لو غيّر الباك الشكل يحتاج تزامن مماثل.
    /// </summary>
    public List<string> PermissionsNames { get; set; } = [];
}
