using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.SalesInvoices;

namespace IxdaLor.ERP.Application.Services
{
    /// <summary>
    /// Base class for automatic batch-allocation strategies.
    /// The strategy does not depend on the repository.
    /// It operates on a pre-loaded candidate pool supplied by the caller.
    /// The only responsibility here is ordering and the allocation loop.
    /// </summary>
    public abstract class AutoBatchAllocationStrategyBase : IBatchAllocationStrategy
    {
        /// <summary>Returns the candidate batches ordered according to this strategy's policy.</summary>
        protected abstract IEnumerable<InventoryDetail> Order(IEnumerable<InventoryDetail> details);

        /// <summary>
        /// Core allocation loop. Batches without available quantity are skipped
        /// and do not consume an order number.
        /// </summary>
        public BatchAllocationResult Allocate(
            IEnumerable<InventoryDetail> inventoryDetails,
            decimal requiredQuantity,
            int startingOrderNumber = 0)
        {
            // Batches are consumed in the strategy's order until the request is met, and each
            // batch's available quantity is reduced in place.
            List<SalesDetailLocation> locations = [];
            int startedIndex = startingOrderNumber;

            foreach (var item in Order(inventoryDetails))
            {
                // The number is advanced first and rolled back for empty batches, so order numbers
                // stay consecutive. With a start of 5, batches holding 0, 3 and 4 units get
                // numbers 6 and 7.
                startedIndex++;

                if (item.AvailableQuantity <= 0)
                {
                    startedIndex--;
                    continue;
                }

                // This batch covers the rest of the request. Once it is taken, the remainder
                // becomes zero and the loop stops, leaving later batches untouched.
                if (item.AvailableQuantity >= requiredQuantity)
                {
                    item.DecrementQuantity(requiredQuantity);
                    locations.Add(new SalesDetailLocation(item, requiredQuantity, startedIndex));
                    requiredQuantity = default;
                    break;
                }

                // The available amount is captured before the decrement, because DecrementQuantity
                // lowers AvailableQuantity. A request for 10 against 4 units takes 4 and leaves 6
                // still to fill.
                decimal tempQuantity = item.AvailableQuantity;
                requiredQuantity -= tempQuantity;
                locations.Add(new SalesDetailLocation(item, tempQuantity, startedIndex));
                item.DecrementQuantity(tempQuantity);
            }

            // When the pool runs out, whatever is left becomes UnallocatedQuantity, and locations
            // may be partial or empty.
            return new BatchAllocationResult
            {
                Locations = locations,
                UnallocatedQuantity = requiredQuantity
            };
        }
    }
}
