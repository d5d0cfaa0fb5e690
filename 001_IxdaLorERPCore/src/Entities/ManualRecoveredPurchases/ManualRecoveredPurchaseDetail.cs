using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases
{
    /// <summary>
    /// A line of a manual purchase return. The affected buckets are listed in Locations rather than
    /// held on the line itself.
    /// </summary>
    public class ManualRecoveredPurchaseDetail
    {
        private ManualRecoveredPurchaseDetail() { } // EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualRecoveredPurchaseDetail"/> class.
        /// </summary>
        public ManualRecoveredPurchaseDetail(
            Guid itemMeasureUnitId,
            decimal quantity,
            decimal price,
            decimal totalPrice)
        {
            // No check ties TotalPrice to Quantity times Price.
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            Price = price;
            TotalPrice = totalPrice;
        }
        // ---------------------------
        // Properties
        // ---------------------------

        /// <summary>Gets the unique identifier.</summary>
        public Guid Id { get; private set; }

        /// <summary>Gets the manual recovered purchase ID.</summary>
        public Guid ManualRecoveredPurchaseId { get; private set; }
        public ManualRecoveredPurchase ManualRecoveredPurchase { get; private set; } = default!;

        /// <summary>Gets the item measure unit ID.</summary>
        public Guid ItemMeasureUnitId { get; private set; }
        public ItemMeasureUnit ItemMeasureUnit { get; private set; } = default!;

        /// <summary>Gets the quantity purchased.</summary>
        public decimal Quantity { get; private set; }

        /// <summary>Gets the unit price.</summary>
        public decimal Price { get; private set; }

        /// <summary>Gets the total price.</summary>
        public decimal TotalPrice { get; private set; }

        /// <summary>Gets the purchase locations.</summary>
        public ICollection<ManualRecoveredPurchaseDetailLocation> Locations { get; private set; } = new HashSet<ManualRecoveredPurchaseDetailLocation>();

        /// <summary>
        /// Modifies the manual recovered purchase detail quantities and prices.
        /// </summary>
        public void Modify(decimal quantity, decimal price, decimal totalPrice)
        {
            // Existing Locations are left unchanged, so their quantities may no longer add up to
            // Quantity.
            Quantity = quantity;
            Price = price;
            TotalPrice = totalPrice;
        }

        /// <summary>
        /// Adds a location to this detail.
        /// </summary>
        public void AddLocation(ManualRecoveredPurchaseDetailLocation location)
        {
            // The set is a HashSet, so adding the same instance twice has no effect.
            Locations.Add(location);
        }
    }
}
