namespace IxdaLor.ERP.Core.Models.SalesInvoice;

/// <summary>
/// One picked batch row over one inventory-detail row.
/// </summary>
public sealed class BatchPick
{
    /// <summary>
    /// Immutable once built, so a pick cannot be changed after it is attached to a detail line.
    /// </summary>
    public BatchPick(Guid inventoryDetailId, decimal quantity)
    {
        InventoryDetailId = inventoryDetailId;
        Quantity = quantity;
    }

    public Guid InventoryDetailId { get; }
    public decimal Quantity { get; }
}
