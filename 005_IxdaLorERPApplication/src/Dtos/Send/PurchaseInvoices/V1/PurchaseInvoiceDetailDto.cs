/*
 * Holds one purchase invoice line inside the created and batch-added payloads: item measure unit,
 * quantity, price, reductions, expenses, LibyPrice and an optional expiry date.
 */
namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceDetailDto
{
    public Guid DetailId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal TotelReduction { get; set; }
    public decimal Reduction { get; set; }
    public decimal TotalExpenses { get; set; }
    public decimal Price { get; set; }
    public decimal LibyPrice { get; set; }
    public DateTime? ExpiryDate { get; set; }
}
