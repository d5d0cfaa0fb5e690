namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 29/05/2026 — نموذج إضافة/تعديل مجموعة. يطابق
/// AddGroupCommand/UpdateGroupCommand في الداينمو:
/// GroupForm: { Name, PermissionNames: string[] }.
/// </summary>
public sealed class GroupForm
{
    public string? Name { get; set; }
    /// <summary>
    /// Sent as given; duplicates are not removed here.
    /// </summary>
    public List<string> PermissionNames { get; set; } = [];
}
