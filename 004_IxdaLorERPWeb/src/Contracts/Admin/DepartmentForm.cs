namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 05/06/2026 — يطابق حقول AddDepartmentCommand (إضافة فرع جديد).
/// ParentNumber = رقم الفرع الأب (خانة النص في الصفحة، مثال: "3234").
/// NumberSuffix = خانة الرقم في الصفحة؛ الرقم الظاهر يجمع ParentNumber + NumberSuffix.
/// </summary>
public sealed class DepartmentForm
{
    public string? Name { get; set; }
    public bool IsMain { get; set; }

    // الافتراضي = true: ينشئ الفرع الجديد مخزنه وخزينته وعميله النقدي ما لم تُعطَّل في الصفحة.
    public bool CreateInventory { get; set; } = true;
    public bool CreateTreasury { get; set; } = true;
    public bool CreateCashCustomer { get; set; } = true;
    /// <summary>
    /// Kept as text so leading digits survive; the shown number is the two parts joined, e.g.
    /// "3234" and "5".
    /// </summary>
    public string? ParentNumber { get; set; }
    public string? NumberSuffix { get; set; }
}
