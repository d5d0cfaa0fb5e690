namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 29/05/2026 — نموذج إضافة مستخدم. يطابق AddUserCommand الداينمو:
/// { Name, Number, Password, GroupId, DepartmentId }.
/// الخطر المتوقع: Password غير مشفر في العميل؛ السيرفر يعتمد HTTPS.
/// </summary>
public sealed class UserForm
{
    public string? Name { get; set; }
    public int Number { get; set; }
    /// <summary>
    /// Held as plain text in memory until posted.
    /// </summary>
    public string? Password { get; set; }
    public Guid GroupId { get; set; }
    public Guid DepartmentId { get; set; }
}
