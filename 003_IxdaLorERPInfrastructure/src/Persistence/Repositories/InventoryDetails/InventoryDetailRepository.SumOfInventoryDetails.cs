/*
 * Reads inventory detail rows through the EF Core context, both to list an item's stocked lots and
 * to put a value on the stock on hand. GetByItemIdAsync loads the lots of one item in one
 * inventory with their related inventory, group, item and unit data, oldest first. Both valuation
 * methods skip rows whose AvailableQuantity is not positive. GetsumOFInventoryDetails adds up
 * rounded quantity times price for each row. GetInventoryCostByBoxesAsync groups rows by item,
 * averages their prices and then splits the quantities into full boxes and loose units in memory.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Infrastructure.Data;
using IxdaLor.ERP.Infrastructure.Extentions;
using IxdaLor.ERP.Infrastructure.Persistence.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {

        public async Task<IEnumerable<InventoryDetail>> GetByItemIdAsync(Guid itemId, Guid inventoryId)
        {
            // The filtered ThenInclude loads only measure units whose Quantity is 1. Sorting by
            // CreationDate ascending puts the earliest stocked lot first.
            return await _context.InventoryDetails
                .Include(id => id.Inventory)
                .ThenInclude(i => i.ItemGroup)
                .Include(id => id.Item)
                .ThenInclude(item => item.ItemMeasureUnits.Where(im => im.Quantity == 1))
                .Where(id => id.ItemId == itemId 
                && id.AvailableQuantity > 0 
                && id.InventoryId == inventoryId
                ).OrderBy(id => id.CreationDate).ToListAsync();


        }
        public async Task<decimal> GetsumOFInventoryDetails()
        {
                var query = _context.InventoryDetails.AsNoTracking();
                query = query.Where(i => i.AvailableQuantity > 0);

                // Each row is rounded to three decimals before it joins the total, so 2 × 1.2346 =
                // 2.4692 adds 2.469.
                var sum = await query
                            .SumAsync(i => Math.Round(
                                    i.AvailableQuantity * i.PurchasePrice,
                                    3));  // Round each multiplication first
                return sum;
        }

        private async Task<decimal> GetInventoryCostByBoxesAsync()
        {
            var query = _context.InventoryDetails.AsNoTracking();
            query = query.Where(i => i.AvailableQuantity > 0);
            // BoxQuantity is the first measure unit with Quantity above 1, or null when the item
            // has none. AveragePrice is a plain mean of the row prices, not weighted by quantity.
            var result = await query
            .Join(
                _context.Items,
                inv => inv.ItemId,
                item => item.Id,
                (inv, item) => new
                {
                    inv.ItemId,
                    inv.AvailableQuantity,
                    PurchasePrice = inv.PurchasePrice,
                    BoxQuantity = item.ItemMeasureUnits
                            .Where(u => u.Quantity > 1)
                            .Select(u => (decimal?)u.Quantity)
                            .FirstOrDefault()
                })
            .GroupBy(x => new { x.ItemId, x.BoxQuantity })
            .Select(g => new
            {
                g.Key.ItemId,
                g.Key.BoxQuantity,
                TotalAvailableQuantity = g.Sum(x => x.AvailableQuantity),
                AveragePrice = g.Average(x => x.PurchasePrice),
            }).ToListAsync();

            decimal totalCost = 0;

            foreach (var item in result)
            {
                // Apply functions after query materialization
                var availableQuantity = item.TotalAvailableQuantity.TrimDecimal();
                var average = Math.Round(item.AveragePrice, 3);

                // Handle divisible items (with box quantity)
                if (item.BoxQuantity > 0)
                {
                    // This branch runs only for a non-null positive BoxQuantity. A null makes the
                    // lifted comparison false, so items without a box unit go to the else branch.
                    decimal boxQty = item.BoxQuantity.Value;
                    // With 25 units and a box size of 12, this gives 1 loose unit and 2 full
                    // boxes, costed as 1 × average plus 24 × average.
                    decimal singleItemQty = availableQuantity % boxQty; // Single items
                    decimal fullBoxCount = Math.Floor(availableQuantity / boxQty); // Full boxes

                    decimal singleItemCost = Math.Round(singleItemQty * average, 3);
                    decimal fullBoxCost = Math.Round(fullBoxCount * boxQty * average, 3);

                    totalCost += singleItemCost + fullBoxCost;
                }
                else
                {
                    // Normal product (no box)
                    totalCost += Math.Round(availableQuantity * average, 3);
                }
            }

            return totalCost;
        }
    }
}
