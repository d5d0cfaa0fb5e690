namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 20/05/2026 — يطابق Daynamo KeyValueDto&lt;Guid&gt;.
/// مُستخدم لأي قائمة مفتاح-قيمة (مجموعات/فروع).
/// </summary>
public sealed class KeyValueDto
{
    /// <summary>
    /// Shared by group and department lists; Key is the id sent back.
    /// </summary>
    public Guid Key { get; set; }
    public string? Value { get; set; }
}
