namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    /// <summary>
    /// Summary of a single item's stock: piece quantity/price and box quantity/price.
    /// </summary>
    public class InventoriesPriceModel
    {
        /// <summary>
        /// Identifies the item that the piece and box figures below describe.
        /// </summary>
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        /// <summary>Quantity in pieces.</summary>
        public decimal PicesQuantity { get; set; }
        /// <summary>Price per piece.</summary>
        public decimal PicesPrice { get; set; }
        /// <summary>Quantity in boxes.</summary>
        public decimal BoxQuantity { get; set; }
        /// <summary>Price per box.</summary>
        public decimal BoxPrice { get; set; }
        /// <summary>Total value in pieces.</summary>
        public decimal TotalPicesPrice { get; set; }
        /// <summary>Total value in boxes.</summary>
        public decimal TotalBoxPrice { get; set; }
    }
}
