/*
 * A sales invoice line in the shape used by the recovered-sale editor. It holds invoice, inventory
 * and sales detail ids, item and unit, quantity, prices and unit options.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class RecoveredModel
{
    public Guid SalesInvoiceId { get; set; }

    public Guid InventoryId { get; set; }

    public Guid SalesDetailId { get; set; }

    public KeyValuePair? Item { get; set; }

    public KeyValuePair? MeasureUnit { get; set; }

    private decimal quantity;

    public decimal Quantity
    {
        // The same divide-by-one read as in OutputModel, with a longer divisor. The numeric value
        // of the stored quantity is never changed, only its scale.
        get { return quantity / 1.000000000000000m; }
        set
        {

            quantity = value;
        }
    }

    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }

    /// <summary>
    /// Starts as an empty HashSet of ItemUnitsModel.
    /// </summary>
    public IEnumerable<ItemUnitsModel> MeasureUnites { get; set; } = new HashSet<ItemUnitsModel>();
}
