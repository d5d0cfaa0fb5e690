namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 29/05/2026 — لتحميل بيانات مجموعة للتعديل.
/// يطابق GetGroupResponseDto الداينمو.
/// الخطر المتوقع: GroupPermissions مسطح → PermissionNames List&lt;string&gt;.
/// </summary>
public sealed class GroupDetail
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// A flat list of names, the same shape GroupForm sends back.
    /// </summary>
    public List<string> PermissionNames { get; set; } = [];
}
