/*
 * Allocates a required decimal quantity across inventory detail rows into a BatchAllocationResult.
 * startingOrderNumber defaults to zero.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IBatchAllocationStrategy
    {
        BatchAllocationResult Allocate(IEnumerable<InventoryDetail> inventoryDetails, decimal requiredQuantity,
                                       int startingOrderNumber = 0);
    }
}
