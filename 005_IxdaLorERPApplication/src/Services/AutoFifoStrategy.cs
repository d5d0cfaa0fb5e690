/*
 * Orders batches for the base allocation loop by the date of the document that brought each batch
 * in, oldest first.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;

namespace IxdaLor.ERP.Application.Services
{
    public sealed class AutoFifoStrategy : AutoBatchAllocationStrategyBase
    {
        protected override IEnumerable<InventoryDetail> Order(IEnumerable<InventoryDetail> details) =>
            details.OrderBy(ResolveEntryDate);

        /// <summary>
        /// Checks the sources in a fixed order and takes the first one that is loaded. A batch with
        /// none gets DateTime.MaxValue, so it sorts last and is consumed last.
        /// </summary>
        private static DateTime ResolveEntryDate(InventoryDetail d)
        {
            if (d.PurchaseInvoicedetail?.PurchaseInvoice != null)
                return d.PurchaseInvoicedetail.PurchaseInvoice.Date;
            if (d.ManufacturingDetail?.Manufacturing != null)
                return d.ManufacturingDetail.Manufacturing.Date;
            if (d.InventoryMovementDetail?.InventoryMovement != null)
                return d.InventoryMovementDetail.InventoryMovement.Date;
            if (d.ItemDamageDetail?.ItemDamage != null)
                return d.ItemDamageDetail.ItemDamage.Date;
            return DateTime.MaxValue;
        }
    }
}
