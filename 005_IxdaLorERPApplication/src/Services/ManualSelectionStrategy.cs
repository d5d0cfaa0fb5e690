using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// Allocates a sale against operator-selected batches
/// (<see cref="BatchPick.InventoryDetailId"/>).
/// <para>
/// Selected batches are consumed in the given order, each capped at its available
/// quantity; picks for batches not in the given set are skipped. Any remainder of the
/// requested quantity is reported as <see cref="BatchAllocationResult.UnallocatedQuantity"/>.
/// </para>
/// </summary>
public sealed class ManualSelectionStrategy : IBatchAllocationStrategy
{
    private readonly IReadOnlyList<BatchPick> _picks;

    /// <summary>
    /// A null pick list allocates nothing and reports the whole quantity as unallocated.
    /// </summary>
    public ManualSelectionStrategy(IReadOnlyList<BatchPick> picks)
    {
        _picks = picks ?? new List<BatchPick>();
    }

    public BatchAllocationResult Allocate(
        IEnumerable<InventoryDetail> inventoryDetails,
        decimal requiredQuantity,
        int startingOrderNumber = 0)
    {
        var locations = new List<SalesDetailLocation>();
        int orderNumber = startingOrderNumber;
        decimal allocated = 0m;

        // Map id → batch for O(1) lookup while honouring selection order. A given id
        // appears at most once in the input enumeration.
        var byId = inventoryDetails.ToDictionary(d => d.Id);

        foreach (var pick in _picks)
        {
            // Zero or negative picks are ignored.
            if (pick.Quantity <= 0) continue;
            if (!byId.TryGetValue(pick.InventoryDetailId, out var detail)) continue;

            // Caps each pick at the batch's stock, e.g. pick 10 from 6 available takes 6.
            decimal take = pick.Quantity > detail.AvailableQuantity
                ? detail.AvailableQuantity
                : pick.Quantity;
            if (take > requiredQuantity - allocated) take = requiredQuantity - allocated;

            if (take <= 0) continue;

            // Mutates the batch passed in, so its available quantity drops by the amount taken.
            detail.DecrementQuantity(take);
            // Order numbers continue from the starting number, so the first location gets starting
            // + 1.
            orderNumber++;

            locations.Add(new SalesDetailLocation(detail, take, orderNumber));
            allocated += take;
        }

        // Allocation is capped at the required quantity; the unallocated amount is clamped to 0.
        decimal unallocated = requiredQuantity - allocated;
        return new BatchAllocationResult
        {
            Locations = locations,
            UnallocatedQuantity = unallocated > 0 ? unallocated : 0
        };
    }
}
