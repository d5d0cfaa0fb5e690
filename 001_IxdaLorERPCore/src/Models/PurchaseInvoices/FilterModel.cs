using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Purchase invoice search. The date range applies only when no number, supplier number or
    /// account name is given; the default classification means no classification filter.
    /// </summary>
    public class FilterModel
    {
        public int Number { get; set; }
        public string? SupplierInvoiceNumber { get; set; }
        public string? TargetAccountName { get; set; }
        public DateTime DateFrom { get; set; } = DateTime.Now;
        public DateTime DateTo { get; set; } = DateTime.Now;
        public InvoiceClassification Classification { get; set; }
        public bool IsFirstProductos { get; set; }
        public Guid? DepartmentId { get; set; }
        public bool IncludeSubDepartments { get; set; }
        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
    }
}
