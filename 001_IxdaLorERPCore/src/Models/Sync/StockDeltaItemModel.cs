/*
 * Stock quantity and deletion flag for one item, identified by a KeyValuePair.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.Sync;

public class StockDeltaItemModel
{
    public KeyValuePair Item { get; set; } = new();

    public decimal StockQuantity { get; set; }

    public bool IsDeleted { get; set; }
}
