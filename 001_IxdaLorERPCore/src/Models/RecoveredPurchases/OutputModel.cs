namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// One row of the purchase returns list, with the supplier taken from the purchase invoice.
/// </summary>
public class OutputModel
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    public int PurchaseInvoiceNumber { get; set; }

    public string? SupplierName { get; set; }

    public decimal TotelPrice { get; set; }

    public DateTime Date { get; set; }

    public string? UserName { get; set; }
}
