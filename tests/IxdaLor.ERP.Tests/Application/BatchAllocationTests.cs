/*
 * Checks the batch allocation strategies directly on in-memory batches. The strategies are expiry
 * first (FEFO), oldest first (FIFO) and manual picks. Allocation lowers each batch's
 * AvailableQuantity as it takes from it, so the tests check the batches as well as the returned
 * locations.
 */
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;

namespace IxdaLor.ERP.Tests.Application;

public class BatchAllocationTests
{
    /// <summary>
    /// Only quantity and expiry vary between batches. The other constructor arguments are the same
    /// for every batch.
    /// </summary>
    private static InventoryDetail Batch(decimal quantity, DateTime? expiry = null) =>
        new(null!, Guid.NewGuid(), quantity, 1m, 0m, expiry, ItemState.Available, 1m);

    [Fact]
    public void Fefo_takes_the_nearest_expiry_first_and_undated_batches_last()
    {
        var undated = Batch(5);
        var late = Batch(5, new DateTime(2027, 6, 1));
        var early = Batch(3, new DateTime(2027, 1, 1));

        // 6 are wanted: all 3 of the January batch, then 3 of the June batch's 5. The undated
        // batch is untouched because it sorts last.
        var result = new AutoFefoStrategy().Allocate([undated, late, early], 6);

        Assert.True(result.IsFullyAllocated);
        Assert.Equal([early, late], result.Locations.Select(l => l.InventoryDetail));
        Assert.Equal([3m, 3m], result.Locations.Select(l => l.Quantity));
        Assert.Equal(0m, early.AvailableQuantity);
        Assert.Equal(2m, late.AvailableQuantity);
        Assert.Equal(5m, undated.AvailableQuantity);
    }

    [Fact]
    public void Empty_batches_are_skipped_and_order_numbers_stay_consecutive()
    {
        // 5 are wanted from an empty batch, then 3 and 4. The empty one is skipped, the next two
        // give 3 + 2, and their order numbers follow the third argument 5.
        var result = new AutoFefoStrategy().Allocate(
            [Batch(0, new DateTime(2027, 1, 1)), Batch(3, new DateTime(2027, 2, 1)), Batch(4, new DateTime(2027, 3, 1))], 5, 5);

        Assert.Equal([6, 7], result.Locations.Select(l => l.OrderNumber));
    }

    [Fact]
    public void A_short_pool_leaves_the_rest_unallocated()
    {
        // Only 4 + 2 = 6 exist for 10 wanted, so 4 stay unallocated.
        var result = new AutoFifoStrategy().Allocate([Batch(4), Batch(2)], 10);

        Assert.False(result.IsFullyAllocated);
        Assert.Equal(4m, result.UnallocatedQuantity);
        Assert.Equal(6m, result.Locations.Sum(l => l.Quantity));
    }

    [Fact]
    public void Manual_picks_above_the_sold_quantity_take_only_the_sold_quantity_from_the_batch()
    {
        var batch = Batch(10);

        // A pick of 10 against a sale of 4 takes only 4, leaving 6 in the batch.
        var result = new ManualSelectionStrategy([new IxdaLor.ERP.Core.Models.SalesInvoice.BatchPick(batch.Id, 10)]).Allocate([batch], 4);

        Assert.Equal(4m, result.Locations.Sum(l => l.Quantity));
        Assert.Equal(6m, batch.AvailableQuantity);
    }
}
