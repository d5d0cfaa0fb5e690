/*
 * Editable sales invoice line. It holds the item and unit as Shared KeyValuePair values, quantity,
 * prices, line and invoice-percentage reductions, net value, and the item's unit options.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class ExtendOutputModel
{
    public Guid Id { get; set; }

    public KeyValuePair? Item { get; set; }

    public KeyValuePair? MeasureUnit { get; set; }

    public decimal Quantity { get; set; }

    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }

    public decimal Reduction { get; set; }

    public decimal InvoicePercentageReduction { get; set; }

    public decimal NetValue { get; set; }

    /// <summary>
    /// Starts as an empty HashSet of ItemUnitsModel.
    /// </summary>
    public IEnumerable<ItemUnitsModel> MeasureUnites { get; set; } = new HashSet<ItemUnitsModel>();
}
