using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Extensions.ItemMovements;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// Stamps the balance-before / balance-after snapshot on stock movements
/// via <see cref="ItemMovement.SetBalances"/>.
/// </summary>
/// <remarks>
/// The "balance before" for a movement is the item's global on-hand base
/// stock (<see cref="IInventoryDetailRepository.GetGlobalOnHandBaseQuantityAsync"/>):
/// <list type="bullet">
/// <item><description>First movement per item → reads global stock and
/// opens the chain at that value.</description></item>
/// <item><description>Subsequent movements for the same item → chain
/// off the in-memory running value.</description></item>
/// </list>
/// </remarks>
public static class ItemMovementBalanceStamper
{
    /// <summary>
    /// Movements for one item must come in posting order, since each chains off the previous
    /// balance.
    /// </summary>
    public static async Task StampAsync(
        IEnumerable<ItemMovement> movements,
        IInventoryDetailRepository inventoryDetails,
        CancellationToken cancellationToken = default)
    {
        // Missing key = this item's chain was not opened yet.
        var livePerItem = new Dictionary<Guid, decimal>();

        foreach (var movement in movements)
        {
            // Already stamped → preserve the snapshot.
            if (movement.QuantityAfter != null) continue;

            // Skip movements without a measure unit or without a known direction.
            if (movement.ItemMeasureUnit == null ||
                !ItemMovementDirection.TryGetSign(movement.ItemMovementType, out var sign))
            {
                // Skipped movements neither get balances nor change the running value for their
                // item.
                continue;
            }

            var itemId = movement.ItemMeasureUnit.ItemId;

            if (!livePerItem.TryGetValue(itemId, out var globalBefore))
            {
                // Only the first movement per item reads stock from the repository; later ones use
                // the in-memory running value.
                globalBefore = await inventoryDetails
                    .GetGlobalOnHandBaseQuantityAsync(itemId, cancellationToken);
            }

            // Balances are in base units: selling 3 boxes of 12 from 100 gives 100 − 36 = 64.
            decimal globalAfter = globalBefore
                + sign * movement.Quantity * movement.ItemMeasureUnit.Quantity;

            movement.SetBalances(globalBefore, globalAfter);
            livePerItem[itemId] = globalAfter;
        }
    }
}
