using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.SalesInvoices;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Represents the outcome of a batch allocation operation.
    /// </summary>
    public sealed class BatchAllocationResult
    {
        /// <summary>
        /// One detail per allocated batch. Empty when <see cref="UnallocatedQuantity"/>
        /// equals the original request (nothing could be allocated).
        /// </summary>
        public List<SalesDetailLocation> Locations { get; init; } = [];

        /// <summary>
        /// Amount that could not be fulfilled because no available stock remained.
        /// Zero when the full requested quantity was allocated.
        /// </summary>
        public decimal UnallocatedQuantity { get; init; }

        /// <summary>True when the full requested quantity was allocated.</summary>
        public bool IsFullyAllocated => UnallocatedQuantity <= 0;
    }

    /// <summary>
    /// Defines the contract for any strategy that, given a pool of inventory batches,
    /// decides which batches to consume in order to fulfill a sales movement request.
    /// Each concrete implementation encapsulates a specific allocation policy
    /// (Open Closed Principle — add new strategies without modifying existing ones).
    /// </summary>
    public interface IBatchAllocationStrategy
    {
        /// <summary>
        /// Allocates inventory batches to cover <paramref name="requiredQuantity"/>.
        /// The batches are selected and ordered by the concrete strategy's own policy.
        /// Available quantities on the consumed batches are decremented in-place.
        /// <paramref name="startingOrderNumber"/> lets callers continue an existing
        /// numbering sequence (e.g. for additional batches added during NeedToEditSales).
        /// </summary>
        /// <param name="inventoryDetails">
        /// Pool of candidate batches, pre-loaded with the relationships needed for
        /// ordering and for the resulting <see cref="SalesDetailLocation"/> (e.g.
        /// <c>PurchaseInvoicedetail.PurchaseInvoice</c>, <c>Inventory</c>).
        /// </param>
        /// <param name="requiredQuantity">
        /// The total quantity that must be allocated.  If all batches are fully
        /// consumed before this quantity is satisfied the result will have
        /// <see cref="BatchAllocationResult.UnallocatedQuantity"/> &gt; 0.
        /// </param>
        /// <param name="startingOrderNumber">
        /// Value from which OrderNumber values begin (exclusive). Defaults to 0.
        /// </param>
        /// <returns>
        /// A <see cref="BatchAllocationResult"/> containing the allocated locations and
        /// any unallocated remainder.
        /// </returns>
        BatchAllocationResult Allocate(
            IEnumerable<InventoryDetail> inventoryDetails,
            decimal requiredQuantity,
            int startingOrderNumber = 0);
    }
}
