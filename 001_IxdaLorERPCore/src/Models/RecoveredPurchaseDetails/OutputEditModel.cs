using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

/// <summary>
/// A purchase return line for editing, with the units its item can use.
/// </summary>
public class OutputEditModel
{
    public Guid Id { get; set; }

    public Guid PurchaseInvoiceDetailId { get; set; }

    public KeyValuePair? Item { get; set; }

    public KeyValuePair? MeasureUnit { get; set; }

    public decimal Quantity { get; set; }

    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }

    public IEnumerable<ItemUnitsModel> MeasureUnites { get; set; } = new HashSet<ItemUnitsModel>();
}
