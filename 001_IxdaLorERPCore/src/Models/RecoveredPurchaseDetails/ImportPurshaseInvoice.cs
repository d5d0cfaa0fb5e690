namespace IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

/// <summary>
/// One purchase row read from an import sheet: piece and box quantities and prices for one item,
/// found by number or barcode. ExpiryParseFailed and RawExpiryCellText keep an expiry cell that
/// could not be read as a date; Index is the sheet row.
/// </summary>
public class ImportPurshaseInvoice
{
    public Guid Id { get; set; }
    public int Index { get; set; }
    public int ItemNumber { get; set; }
    public string Name { get; set; }
    public string Barcode { get; set; }
    public decimal PiceQuantity { get; set; }
    public decimal PicePrice { get; set; }
    public decimal BoxQuantity { get; set; }
    public decimal BoxPrice { get; set; }
    public int SecondQuantity { get; set; }
    public decimal Reduction { get; set; }
    public DateTime ExpiryDate { get; set; }
    public bool ExpiryParseFailed { get; set; }
    public string? RawExpiryCellText { get; set; }
}
