namespace IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

/// <summary>
/// One returned purchase line, tied to the purchased line through PurchaseInvoiceDetailId; Id is
/// empty for a new line.
/// </summary>
public class InputModel
{
    public Guid Id { get; set; }

    public Guid PurchaseInvoiceDetailId { get; set; }

    public Guid ItemId { get; set; }

    public string? ItemName { get; set; }

    public Guid MeasureUnitId { get; set; }

    public decimal Quantity { get; set; }

    public decimal Price { get; set; }
}
