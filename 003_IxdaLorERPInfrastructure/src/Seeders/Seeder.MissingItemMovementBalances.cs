/*
 * Backfills missing before/after stock balances on item movements. For each affected item, it
 * takes current stock from inventory details and orders the item's movements chronologically. It
 * then walks from newest to oldest, subtracting each movement's delta to recover earlier balances,
 * and saves everything at the end.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using System.Data.SqlTypes;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        public static async Task TrySeedMissingItemMovementBalancesAsync(ERPDbContext context)
        {
            // Nothing to do when every movement already has its balances
            bool hasMissingBalances = await context.ItemMovements
                .IgnoreQueryFilters()
                .AnyAsync(m => m.QuantityAfter == null);

            if (!hasMissingBalances)
                return;

            // Items that have at least one movement without balances
            List<Guid> itemIds = await context.ItemMovements
                .IgnoreQueryFilters()
                .Where(m => m.QuantityAfter == null)
                .Select(m => m.ItemMeasureUnit.ItemId)
                .Distinct()
                .ToListAsync();

            // Loaded once and reused for every item's delta lookups.
            Dictionary<(int, Guid?, Guid), decimal> adjustmentDeltas = await Seeder.LoadAdjustmentDeltasAsync(context);

            foreach (Guid itemId in itemIds)
            {
                // Current stock is the balance after the latest movement
                decimal currentQuantity = await context.InventoryDetails
                    .IgnoreQueryFilters()
                    .Where(d => d.ItemId == itemId)
                    .SumAsync(d => d.AvailableQuantity);

                List<ItemMovement> loadedMovements = await context.ItemMovements
                    .IgnoreQueryFilters()
                    .Include(m => m.ItemMeasureUnit)
                    .Where(m => m.ItemMeasureUnit.ItemId == itemId)
                    .ToListAsync();

                // Sorted in memory; SqlGuid compares in SQL Server's uniqueidentifier order, which
                // settles ties between movements on the same day and timestamp.
                List<ItemMovement> movements = loadedMovements
                    .OrderBy(m => m.Date.Date)
                    .ThenBy(m => m.CreatedAt ?? m.Date)
                    .ThenBy(m => new SqlGuid(m.Id))
                    .ToList();

                if (movements.Count == 0)
                    continue;

                // Walk backwards from the current quantity to rebuild the balances
                decimal quantityAfter = currentQuantity;

                // Example: with stock 10, a newest delta of +4 gives before 6 and after 10; a
                // prior delta of -2 then gives before 8 and after 6.
                for (int index = movements.Count - 1; index >= 0; index--)
                {
                    ItemMovement movement = movements[index];

                    // The walk stops when no delta is found, so this movement and all older ones
                    // for the item stay unfilled.
                    if (!Seeder.TryGetBackfillDelta(movement, adjustmentDeltas, out decimal delta))
                        break;

                    decimal quantityBefore = quantityAfter - delta;

                    // Balances that already exist are kept but still advance the running quantity.
                    if (movement.QuantityAfter == null)
                        movement.SetBalances(quantityBefore, quantityAfter);

                    quantityAfter = quantityBefore;
                }
            }

            // One save covers every item, so nothing is persisted until all items are processed.
            await context.SaveChangesAsync();
        }
    }
}
