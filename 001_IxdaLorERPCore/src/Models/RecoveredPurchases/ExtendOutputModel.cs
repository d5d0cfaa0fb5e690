using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// Full view of one purchase return, showing the invoice number it refers to.
/// </summary>
public class ExtendOutputModel
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    public int PurchaseInvoiceNumber { get; set; }

    public string? SupplierName { get; set; }

    public decimal TotelPrice { get; set; }

    public DateTime Date { get; set; }

    public string? UserName { get; set; }

    public IEnumerable<RecoveredPurchaseDetails.OutputModel> RecoveredPurchaseDetails { get; set; } = new List<RecoveredPurchaseDetails.OutputModel>();
}
