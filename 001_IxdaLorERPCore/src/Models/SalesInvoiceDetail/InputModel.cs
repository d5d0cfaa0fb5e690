/*
 * One sales invoice line as submitted: item, unit, quantity, prices, reductions, net value, and an
 * optional foreign price and batch picks.
 */
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class InputModel
{
    public Guid ItemId { get; set; }
    /// <summary>
    /// Optional display name carried next to ItemId; this type does not keep the two in step.
    /// </summary>
    public string? ItemName { get; set; }

    public Guid MeasureUnitId { get; set; }

    public decimal Quantity { get; set; }
 
    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }

    public decimal Reduction { get; set; }

    public decimal InvoicePercentageReduction { get; set; }

    public decimal NetValue { get; set; }

    public decimal? ForeignPrice { get; set; }

    /// <summary>
    /// Read-only list of BatchPick values, each naming one inventory detail row and a quantity;
    /// null is allowed.
    /// </summary>
    public IReadOnlyList<BatchPick>? BatchPicks { get; set; }
}
