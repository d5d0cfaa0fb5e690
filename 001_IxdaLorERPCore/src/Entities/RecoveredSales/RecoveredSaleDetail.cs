/*
 * One returned line of a sales return: an item measure unit id, a quantity, a unit price and a
 * line total, linked to its RecoveredSale by RecoveredSaleId.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using System;

namespace IxdaLor.ERP.Core.Entities.RecoveredSales
{
    public class RecoveredSaleDetail
    {
        private RecoveredSaleDetail() { }

        /// <summary>
        /// TotalPrice is stored as passed, and nothing here checks it against Quantity times Price.
        /// A quantity of 3 at a price of 10 with a total of 25 is kept as 25.
        /// </summary>
        public RecoveredSaleDetail(Guid itemMeasureUnitId, decimal quantity, decimal price, decimal totalPrice)
        {
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            Price = price;
            TotalPrice = totalPrice;
        }
        public Guid Id { get; private set; }
        public Guid RecoveredSaleId { get; private set; }
        public RecoveredSale RecoveredSale { get; private set; }

        public Guid ItemMeasureUnitId { get; private set; }
        public ItemMeasureUnit ItemMeasureUnit { get; private set; }
        public decimal Quantity { get; private set; }
        public decimal Price { get; private set; }
        public decimal TotalPrice { get; private set; }

        public void Modify(Guid itemMeasureUnitId, decimal quantity, decimal price, decimal totalPrice)
        {
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            Price = price;
            TotalPrice = totalPrice;
        }
    }
}
