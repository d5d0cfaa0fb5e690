using IxdaLor.ERP.Core.Entities.InventoryDetails;
using System;
using System.Linq;

namespace IxdaLor.ERP.Core.Entities.ManufacturingProcesses
{
    /// <summary>
    /// One draw of a raw material line from a single stock bucket. A detail that takes from several
    /// buckets has several of these entries.
    /// </summary>
    public class ManufacturingDetailLocation
    {
        private ManufacturingDetailLocation() { } // EF Core

        /// <summary>
        /// Creates a new location entry for a manufacturing raw material detail.
        /// </summary>
        /// <param name="manufacturingDetail">The parent manufacturing detail.</param>
        /// <param name="inventoryDetail">The stock-bucket this quantity is drawn from.</param>
        /// <param name="quantity">Quantity taken from this bucket.</param>
        /// <param name="orderNumber">The order number of this entry.</param>
        public ManufacturingDetailLocation(
            ManufacturingDetail manufacturingDetail,
            InventoryDetail inventoryDetail,
            decimal quantity,
            int orderNumber)
        {
            // Only the navigation properties are assigned; the foreign key values are expected to
            // follow from them when the entity is saved.
            ManufacturingDetail = manufacturingDetail;
            InventoryDetail = inventoryDetail;
            // No sign or range check is done. For example, drawing 10 from bucket A and 5 from
            // bucket B produces two entries with quantities 10 and 5.
            Quantity = quantity;
            // OrderNumber is stored as given; the shown code enforces neither uniqueness nor a
            // sequence.
            OrderNumber = orderNumber;
        }

        /// <summary>Gets the unique identifier for the location entry.</summary>
        public Guid Id { get; private set; }

        /// <summary>Gets the ID of the related manufacturing detail.</summary>
        public Guid ManufacturingDetailId { get; private set; }

        /// <summary>Gets the parent manufacturing detail.</summary>
        public ManufacturingDetail ManufacturingDetail { get; private set; }

        /// <summary>Gets the ID of the related inventory detail this quantity was taken from.</summary>
        public Guid InventoryDetailId { get; private set; }

        /// <summary>Gets the stock-bucket this location entry is drawn from.</summary>
        public InventoryDetail InventoryDetail { get; private set; }

        /// <summary>
        /// Quantity taken from <see cref="InventoryDetail"/>.
        /// Used during return to re-add exactly this amount to the same bucket.
        /// </summary>
        public decimal Quantity { get; private set; }

        /// <summary>
        /// Gets the Order Number of quantity taken from <see cref="InventoryDetail"/>.
        /// </summary>
        public int OrderNumber { get; private set; }
    }
}
