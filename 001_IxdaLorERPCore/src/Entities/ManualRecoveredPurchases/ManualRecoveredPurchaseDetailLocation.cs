using IxdaLor.ERP.Core.Entities.InventoryDetails;

namespace IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases
{
    /// <summary>
    /// The part of a purchase return line that belongs to one stock bucket.
    /// </summary>
    public class ManualRecoveredPurchaseDetailLocation
    {
        private ManualRecoveredPurchaseDetailLocation() { } // EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualRecoveredPurchaseDetailLocation"/> class.
        /// </summary>
        public ManualRecoveredPurchaseDetailLocation(
            InventoryDetail inventoryDetail,
            decimal quantity)
        {
            // Only the navigation is set; the bucket and parent IDs are filled in on save.
            InventoryDetail = inventoryDetail;
            Quantity = quantity;
        }
        // ---------------------------
        // Properties
        // ---------------------------

        /// <summary>Gets the unique identifier.</summary>
        public Guid Id { get; private set; }

        /// <summary>Gets the manual recovered purchase detail ID.</summary>
        public Guid ManualRecoveredPurchaseDetailId { get; private set; }
        public ManualRecoveredPurchaseDetail ManualRecoveredPurchaseDetail { get; private set; } = default!;

        /// <summary>Gets the inventory detail ID.</summary>
        public Guid InventoryDetailId { get; private set; }
        public InventoryDetail InventoryDetail { get; private set; } = default!;

        /// <summary>Gets the quantity received at this location.</summary>
        public decimal Quantity { get; private set; }

        /// <summary>
        /// Modifies the manual recovered purchase detail location quantity.
        /// </summary>
        public void Modify(decimal quantity)
        {
            // The sum across the line's locations is not checked against the line's Quantity.
            Quantity = quantity;
        }
    }
}
