namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// Search criteria for purchase returns; a number filter of zero is the int default.
/// </summary>
public class FilterModel
{
    public DateTime DateFrom { get; set; } = DateTime.Now;

    public DateTime DateTo { get; set; } = DateTime.Now;

    public Guid? DepartmentId { get; set; }
    public bool IncludeSubDepartments { get; set; }
    public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }

    public int Number { get; set; }

    public int PurchaseInvoiceNumber { get; set; }
}
