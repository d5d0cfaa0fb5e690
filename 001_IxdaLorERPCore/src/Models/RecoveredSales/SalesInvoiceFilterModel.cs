/*
 * Criteria for finding sales invoices by number, total, account, product name or barcode, search
 * mode and date range.
 */
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;

namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class SalesInvoiceFilterModel
{

    public int SalesInvoiceNumber { get; set; }

    public decimal SalesInvoiceTotal { get; set; }

    public Guid AccountId { get; set; }

    public string? ProductName { get; set; }

    public string? ItemBarcode { get; set; }

    /// <summary>
    /// ProductSearch comes from the Enums.ItemDamages namespace imported above.
    /// </summary>
    public ProductSearch SearchBy { get; set; }

    /// <summary>
    /// The dates have no defaults, so unset values read as DateTime.MinValue.
    /// </summary>
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
