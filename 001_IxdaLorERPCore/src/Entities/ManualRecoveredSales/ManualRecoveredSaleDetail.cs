using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.ManualRecoveredSales
{
    /// <summary>
    /// One line of a manual sale return, tied to the stock bucket the items go back into.
    /// </summary>
    public class ManualRecoveredSaleDetail
    {
        private ManualRecoveredSaleDetail() { } // EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualRecoveredSaleDetail"/> class.
        /// </summary>
        public ManualRecoveredSaleDetail(
            Guid itemMeasureUnitId,
            decimal quantity,
            decimal price,
            decimal totalPrice,
            InventoryDetail inventoryDetail)
        {
            // The unit is passed as an ID while the bucket is passed as an object, so the two are
            // wired in different ways.
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            Price = price;
            // TotalPrice is not derived from Quantity times Price; for example, 3 at 10 can still
            // be stored with any total.
            TotalPrice = totalPrice;
            InventoryDetail = inventoryDetail;
        }
        // ---------------------------
        // Properties
        // ---------------------------

        /// <summary>Gets the unique identifier.</summary>
        public Guid Id { get; private set; }

        /// <summary>Gets the manual recovered sale ID.</summary>
        public Guid ManualRecoveredSaleId { get; private set; }
        public ManualRecoveredSale ManualRecoveredSale { get; private set; } = default!;

        /// <summary>Gets the item measure unit ID.</summary>
        public Guid ItemMeasureUnitId { get; private set; }
        public ItemMeasureUnit ItemMeasureUnit { get; private set; } = default!;

        /// <summary>Gets the quantity sold.</summary>
        public decimal Quantity { get; private set; }

        /// <summary>Gets the unit price.</summary>
        public decimal Price { get; private set; }

        /// <summary>Gets the total price.</summary>
        public decimal TotalPrice { get; private set; }

        /// <summary>Gets the inventory detail ID.</summary>
        public Guid InventoryDetailId { get; private set; }
        public InventoryDetail InventoryDetail { get; private set; } = default!;

        /// <summary>
        /// Modifies the manual recovered sale detail quantities and prices.
        /// </summary>
        public void Modify(decimal quantity, decimal price, decimal totalPrice)
        {
            // The bucket and the unit stay fixed; only the amounts change.
            Quantity = quantity;
            Price = price;
            TotalPrice = totalPrice;
        }
    }
}
