/*
 * Values on-hand stock from inventory rows that have a positive available quantity, joined to
 * their items. Both public methods run the same read-only query and load it into memory. They then
 * group the rows by item and box size, summing quantity and averaging purchase price.
 * GetAvailableQuantityAsync folds those groups into one total value by splitting each item's
 * quantity into full boxes and a loose remainder. CalcInventoriesValueAsync instead returns each
 * item's average cost and a retail price built from either a coefficient or an addition.
 */
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
	public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
	{
		#region GetAvailableQuantityAsync
		/// <summary>
		/// Adds up stock value across all grouped items, rounding each part to three places before
		/// it is added to the total.
		/// </summary>
		public async Task<decimal> GetAvailableQuantityAsync()
		{
            // This is an inner join, so inventory rows whose item does not exist are dropped.
            // BoxQuantity is the first measure unit of the item holding more than one piece, or
            // null when the item has none.
            var availableInventories = await _context.InventoryDetails.AsNoTracking()
                .Where(i => i.AvailableQuantity > 0)
                .Join(_context.Items,
                    inv => inv.ItemId,
                    item => item.Id,
                    (inv, item) => new
                    {
                        inv.ItemId,
                        inv.AvailableQuantity,
                        inv.PurchasePrice,
                        BoxQuantity = item.ItemMeasureUnits
                            .Where(u => u.Quantity > 1)
                            .Select(u => (decimal?)u.Quantity)
                            .FirstOrDefault()
                    })
                .ToListAsync();

			// Grouping runs on the loaded list, not in the database. AveragePrice is a plain mean
			// of the rows' purchase prices and is not weighted by their quantities.
			var inventories = availableInventories
				.GroupByLinq(i => new { i.ItemId, i.BoxQuantity })
				.Select(g => new
				{
					g.Key.ItemId,
					g.Key.BoxQuantity,
					TotalAvailableQuantity = g.Sum(x => x.AvailableQuantity),
					AveragePrice = g.Average(x => x.PurchasePrice)
				})
				.ToList();

            decimal totalValue = 0;
            foreach (var item in inventories)
            {
                var totalQuantity = item.TotalAvailableQuantity.TrimDecimal();
                var averagePrice = Math.Round(item.AveragePrice, 3);
                // Example: 25 units, box size 12, average price 2 gives remainder 1 and 2 full
                // boxes, so the value is round(1*2) + round(24*2) = 50.
                if (item.BoxQuantity != null && item.BoxQuantity > 0)
                {
                    var boxSize = item.BoxQuantity.Value;
                    var remainder = totalQuantity % boxSize;
                    var fullBoxes = Math.Floor(totalQuantity / boxSize);
                    var remainderValue = Math.Round(remainder * averagePrice, 3);
                    var fullBoxesValue = Math.Round(fullBoxes * boxSize * averagePrice, 3);
                    totalValue += remainderValue + fullBoxesValue;
                }
                else
                {
                    // Items with no box unit are valued as the whole quantity times the rounded
                    // average price.
                    totalValue += Math.Round(totalQuantity * averagePrice, 3);
                }
            }

            return totalValue.TrimDecimal();
        }
        #endregion

        public async Task<IEnumerable<SalesModel>> GetSalesForecastAsync(
     DateOnly fromDate, DateOnly toDate, int months, decimal minTurnoverRate, int minSalesCountInPeriod)
        {		
            return new List<SalesModel>();
        }

        #region CalcInventoriesValueAsync
        public async Task<IEnumerable<InventoriesPriceModel>> CalcInventoriesValueAsync(CalculationType calculationType, decimal coefficientValue)
		{
            var availableInventories = await _context.InventoryDetails.AsNoTracking()
                .Where(i => i.AvailableQuantity > 0)
                .Join(_context.Items,
                    inv => inv.ItemId,
                    item => item.Id,
                    (inv, item) => new
                    {
                        inv.ItemId,
                        inv.AvailableQuantity,
                        inv.PurchasePrice,
                        BoxQuantity = item.ItemMeasureUnits
                            .Where(u => u.Quantity > 1)
                            .Select(u => (decimal?)u.Quantity)
                            .FirstOrDefault()
                    })
                .ToListAsync();

            // Same grouping as GetAvailableQuantityAsync, but the averaged price keeps full
            // precision until the retail price has been computed from it.
            var inventories = availableInventories
            .GroupByLinq(i => new { i.ItemId, i.BoxQuantity })
            .Select(g => new
            {
                ItemId = g.Key.ItemId,
                BoxQuantity = g.Key.BoxQuantity,
                AvailableQuantity = g.Sum(x => x.AvailableQuantity),
                PurchasePrice = g.Average(x => x.PurchasePrice)
            })
            .ToList();

            // With Coefficient, retail is average cost times coefficientValue; any other type adds
            // tax and the value. Both are rounded to three places.
            var result = inventories.Select(item => new InventoriesPriceModel
            {
                ItemId = item.ItemId,
                AveragePurchasePrice = Math.Round(item.PurchasePrice, 3),
                RetailPrice = Math.Round(
                    calculationType == CalculationType.Coefficient
                        ? item.PurchasePrice * coefficientValue
                        : GetRetailPriceByAddition(item.PurchasePrice, coefficientValue),
                    3
                ),
                AvailableQuantity = item.AvailableQuantity.TrimDecimal()
            }).ToList();

			return result;
		}
        #endregion

        /// <summary>
        /// Example: cost 100, addition 5 and an SD.TaxValue of 0.15 give 100 + 15 + 5 = 120.
        /// </summary>
        private decimal GetRetailPriceByAddition(decimal purchasePrice, decimal additionValue)
        {
            var tax = purchasePrice * SD.TaxValue;
            return purchasePrice + tax + additionValue;
        }
    }
}
