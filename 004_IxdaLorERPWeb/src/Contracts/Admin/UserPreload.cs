namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 29/05/2026 — بيانات تجهيز إضافة مستخدم.
/// يطابق AddUserPreload الداينمو (MaxNumber, Groups, Departments).
/// </summary>
public sealed class UserPreload
{
    /// <summary>
    /// Highest user number so far, from which the next number can be proposed.
    /// </summary>
    public int MaxNumber { get; set; }
    public List<KeyValueDto> Groups { get; set; } = [];
    public List<KeyValueDto> Departments { get; set; } = [];
}
