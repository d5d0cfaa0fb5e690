/*
 * Carries one item's quantity, purchase price and optional expiry date for an inventory, with no
 * behaviour of its own.
 */
using System;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class CloseOutputModel
    {
        public Guid ItemId { get; set; }
        public decimal Quantity { get; set; }
        public decimal PurchasePrice { get; set; }
        public DateTime? ItemExpiryDate { get; set; }
        public Guid InventoryId { get; set; }
    }
}
