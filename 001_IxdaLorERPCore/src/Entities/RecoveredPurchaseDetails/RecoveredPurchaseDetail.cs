/*
 * One line of a purchase return: an item measure unit, a quantity and a unit price, optionally
 * tied to a purchase invoice line by PurchaseInvoiceDetailId. It belongs to a RecoveredPurchase
 * through RecoveredPurchaseId, and the parent's RemoveDetails finds lines by their Id.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using System;
using ItemMeasureUnit = IxdaLor.ERP.Core.Entities.ItemComponent.ItemMeasureUnit;

namespace IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails
{
    public class RecoveredPurchaseDetail
    {
        /// <summary>
        /// Private, so outside this class only reflection-based tooling can create an instance
        /// without the constructor's values.
        /// </summary>
        private RecoveredPurchaseDetail() { }

        public RecoveredPurchaseDetail(
            ItemMeasureUnit itemMeasureUnit,
            decimal quantity,
            decimal price,
            Guid? purchaseInvoiceDetailId = null)
        {
            ItemMeasureUnit = itemMeasureUnit;
            Quantity = quantity;
            Price = price;
            PurchaseInvoiceDetailId = purchaseInvoiceDetailId;
        }

        public Guid Id { get; private set; }

        public ItemMeasureUnit ItemMeasureUnit { get; private set; }
        public Guid ItemMeasureUnitId { get; private set; }

        public Entities.RecoveredPurchases.RecoveredPurchase RecoveredPurchase { get; private set; }
        public Guid RecoveredPurchaseId { get; private set; }

        public decimal Quantity { get; private set; }
        public decimal Price { get; private set; }

        /// <summary>بند فاتورة المشتريات المُرجعة (CORE-36 workbench).</summary>
        public Guid? PurchaseInvoiceDetailId { get; private set; }

        /// <summary>
        /// Overwrites all four editable values at once. The unit is set through its foreign-key id
        /// rather than the ItemMeasureUnit object, and passing null for purchaseInvoiceDetailId
        /// clears the link.
        /// </summary>
        public void Modify(Guid itemMeasureUnitId, decimal quantity, decimal price, Guid? purchaseInvoiceDetailId)
        {
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            Price = price;
            PurchaseInvoiceDetailId = purchaseInvoiceDetailId;
        }
    }
}
