/*
 * Orders batches for the base allocation loop: dated batches first, earliest expiry leading, and
 * undated batches last.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;

namespace IxdaLor.ERP.Application.Services
{
    public sealed class AutoFefoStrategy : AutoBatchAllocationStrategyBase
    {
        protected override IEnumerable<InventoryDetail> Order(IEnumerable<InventoryDetail> details) =>
            details
                .OrderByDescending(d => d.ItemExpiryDate.HasValue)
                .ThenBy(d => d.ItemExpiryDate);
    }
}
