/*
 * Checks how the seeder replays stock balances. ReplayBalances walks movements in date order in
 * base units. It keeps stamped before/after balances and continues from the last one, and skips
 * movements whose change it cannot work out. BuildAdjustmentDeltas and TryGetBackfillDelta supply
 * changes for unstamped adjustments from recorded adjustments of the same number.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Infrastructure.Seeders;

namespace IxdaLor.ERP.Tests.Infrastructure;

public class SeederStockBalanceTests
{
    /// <summary>
    /// Piece has factor 1 and Box factor 12, so 2 boxes are 24 base units.
    /// </summary>
    private static readonly ItemMeasureUnit Piece = new(1, 1m, 1m, 1m, null!, "P");
    private static readonly ItemMeasureUnit Box = new(12, 10m, 10m, 10m, null!, "B");
    /// <summary>
    /// An empty adjustment map, so no extra adjustment changes are known.
    /// </summary>
    private static readonly Dictionary<(int, Guid?, Guid), decimal> NoAdjustments = new();

    private static ItemMovement Movement(ItemMeasureUnit unit, decimal quantity, ItemMovementType type, int day, int number = 1)
    {
        var movement = new ItemMovement(unit, quantity, "", type, number, 0m, Guid.Empty);
        movement.SetDate(new DateTime(2026, 1, day));
        return movement;
    }

    [Fact]
    public void Unstamped_movements_chain_in_date_order_in_base_units_from_the_last_stamped_balance()
    {
        var sale = Movement(Piece, 1, ItemMovementType.SaleBill, 3);
        var purchase = Movement(Box, 2, ItemMovementType.PurchaseBill, 1);
        var stamped = Movement(Piece, 5, ItemMovementType.SaleBill, 2);
        stamped.SetBalances(35m, 30m);

        // In date order: the purchase goes 0→24, the stamped sale keeps 35→30, and the later sale
        // chains from 30 to 29.
        Seeder.ReplayBalances([sale, purchase, stamped], NoAdjustments);

        Assert.Equal((0m, 24m), (purchase.QuantityBefore, purchase.QuantityAfter));
        Assert.Equal((35m, 30m), (stamped.QuantityBefore, stamped.QuantityAfter));
        Assert.Equal((30m, 29m), (sale.QuantityBefore, sale.QuantityAfter));
    }

    [Fact]
    public void A_movement_with_no_known_change_is_skipped_and_leaves_the_chain_as_it_was()
    {
        var purchase = Movement(Piece, 4, ItemMovementType.PurchaseBill, 1);
        // An unstamped adjustment with no known change cannot be replayed.
        var adjustment = Movement(Piece, 9, ItemMovementType.Adjustment, 2, number: 7);
        var sale = Movement(Piece, 1, ItemMovementType.SaleBill, 3);

        Seeder.ReplayBalances([purchase, adjustment, sale], NoAdjustments);

        Assert.Null(adjustment.QuantityAfter);
        // The sale chains from the purchase's 4 as if the adjustment were absent.
        Assert.Equal((4m, 3m), (sale.QuantityBefore, sale.QuantityAfter));
    }

    [Fact]
    public void An_unstamped_adjustment_takes_half_the_change_another_adjustment_of_its_number_recorded()
    {
        var recorded = Movement(Piece, 5, ItemMovementType.Adjustment, 1, number: 7);
        recorded.SetBalances(10m, 15m);
        var missing = Movement(Piece, 5, ItemMovementType.Adjustment, 2, number: 7);
        var other = Movement(Piece, 5, ItemMovementType.Adjustment, 2, number: 8);

        // The recorded number-7 adjustment moved 10→15, a change of 5.
        var deltas = Seeder.BuildAdjustmentDeltas([recorded, missing, other]);

        Assert.True(Seeder.TryGetBackfillDelta(missing, deltas, out var delta));
        // The unstamped number-7 adjustment gets half of that, 2.5.
        Assert.Equal(2.5m, delta);
        // Number 8 has no recorded adjustment, so no change is found.
        Assert.False(Seeder.TryGetBackfillDelta(other, deltas, out _));
    }
}
