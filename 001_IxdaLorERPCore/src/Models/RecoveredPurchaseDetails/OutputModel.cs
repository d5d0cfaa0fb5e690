namespace IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

/// <summary>
/// A purchase return line for display, with item and unit as names.
/// </summary>
public class OutputModel
{
    public string? ItemName { get; set; }

    public string? MeasureUnitName { get; set; }

    public decimal Quantity { get; set; }

    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }
}
