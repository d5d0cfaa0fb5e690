/*
 * Search criteria for listing recovered sales by date range, department scope, recovered-sale
 * number or sales invoice number.
 */
namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class FilterModel
{
    /// <summary>
    /// Both dates default to DateTime.Now, read when the object is built, with the time of day
    /// included.
    /// </summary>
    public DateTime StartDate { get; set; } = DateTime.Now;

    public DateTime EndDate { get; set; } = DateTime.Now;

    public Guid? DepartmentId { get; set; }
    public bool IncludeSubDepartments { get; set; }
    public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }


    public int RecoveredSalesInvoiceNumber { get; set; }

    public int SalesInvoiceNumber { get; set; }
}
