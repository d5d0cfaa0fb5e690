/*
 * Search criteria for listing sales invoices by number, date range, customer name and department
 * scope.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;

namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class FilterModel
{
    /// <summary>
    /// An int with no default, so an unset number reads as 0.
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Both dates default to DateTime.Now, read at construction, with the time of day included.
    /// </summary>
    public DateTime StartDate { get; set; } = DateTime.Now;

    public DateTime EndDate { get; set; } = DateTime.Now;

    public string? TargetAccountName { get; set; }

    /// <summary>
    /// DepartmentId, IncludeSubDepartments and DepartmentIds are independent inputs; this type does
    /// not derive any one of them from the others.
    /// </summary>
    public Guid? DepartmentId { get; set; }
    public bool IncludeSubDepartments { get; set; }
    public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
}
