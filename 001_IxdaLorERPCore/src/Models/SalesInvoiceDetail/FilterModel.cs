/*
 * Date range and department scope for querying sales lines.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class FilterModel
{
    /// <summary>
    /// No defaults, unlike the invoice filter, so unset dates read as DateTime.MinValue.
    /// </summary>
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public Guid? DepartmentId { get; set; }
 
    public bool IncludeSubDepartments { get; set; }
    public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
}
