/*
 * Describes one stock batch: the inventory detail it belongs to, an optional expiry date and batch
 * code, the quantity still available and its source.
 */
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;

namespace IxdaLor.ERP.Core.Models.InventoryDetails;

public class BatchInfoModel
{
    public Guid InventoryDetailId { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public decimal AvailableQuantity { get; set; }
    public InventorySource Source { get; set; }
    public string? BatchCode { get; set; }
}
