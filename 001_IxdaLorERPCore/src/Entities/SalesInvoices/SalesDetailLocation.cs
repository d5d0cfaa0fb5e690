using IxdaLor.ERP.Core.Entities.InventoryDetails;
namespace IxdaLor.ERP.Core.Entities.SalesInvoices
{
    /// <summary>
    /// Represents a mapping between a sales detail and an inventory location (bin).
    /// Allows tracking of which physical locations fulfilled a sales order detail.
    /// </summary>
    public class SalesDetailLocation
    {
        private SalesDetailLocation() { }

        public SalesDetailLocation(InventoryDetail inventoryDetail, decimal quantity, int orderNumber)
        {
            InventoryDetail = inventoryDetail;
            Quantity = quantity;
            OrderNumber = orderNumber;
            // Every new pick location starts with nothing recovered.
            RecoveredQuantity = 0m;
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// The inventory detail (bin) from which items were picked.
        /// </summary>
        public Guid InventoryDetailId { get; private set; }
        public InventoryDetail InventoryDetail { get; private set; } = null!;

        /// <summary>
        /// The sales detail this location mapping belongs to.
        /// </summary>
        public Guid SalesDetailId { get; private set; }
        public SalesInvoiceDetail SalesDetail { get; private set; } = null!;

        /// <summary>
        /// The original quantity picked from this location.
        /// </summary>
        public decimal Quantity { get; private set; }

        /// <summary>
        /// The recovered quantity. Resets to 0 on each new invoice accept.
        /// </summary>
        public decimal RecoveredQuantity { get; private set; }

        /// <summary>
        /// Pick-path order within this sales detail's location assignments.
        /// Preserved from original allocation and invariant across invoice regenerations.
        /// 
        /// Used for FIFO reallocation trimming: when quantity decreases, locations
        /// are released in REVERSE order of OrderNumber (highest order first = last picked = first released).
        /// 
        /// Example (3 locations):
        ///   OrderNumber 0: 15 qty → kept first (FIFO front of queue)
        ///   OrderNumber 1: 10 qty → kept second
        ///   OrderNumber 2:  7 qty → first to be released on reduction
        /// </summary>
        public int OrderNumber { get; private set; }

        /// <summary>
        /// Row version for optimistic concurrency control.
        /// SQL Server automatically manages this value on every update.
        /// </summary>
        public byte[]? RowVersion { get; private set; }

        /// <summary>
        /// Increments the recovered quantity for this location.
        /// </summary>
        public void IncrementRecoveredQuantity(decimal quantity)
        {
            // No bound is checked here; the caller must keep RecoveredQuantity between 0 and
            // Quantity.
            RecoveredQuantity += quantity;
        }

        /// <summary>
        /// Decrements the recovered quantity for this location.
        /// </summary>
        public void DecrementRecoveredQuantity(decimal quantity)
        {
            // No lower bound is checked, so subtracting more than has been recovered makes the
            // value negative. For example, 5 recovered minus 7 gives -2.
            RecoveredQuantity -= quantity;
        }
    }
}
