/*
 * Builds point-of-sale lookups and a damage-candidate report from inventory detail rows, each a
 * stock batch with a quantity, a value and an optional expiry date. The two sales lookups load
 * every available, unexpired batch of one inventory with its item graph, keep the batches of one
 * item (matched by name or barcode) in memory, and project each kept batch into a SalesModel with
 * quantities and prices aggregated over the item's batches. The damage lookup groups qualifying
 * batches per item and inventory in the database, then loads the matching items and inventories in
 * two more queries. It joins them to the groups in memory through dictionaries keyed by id.
 */
using Infrastructure.SeedData;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Application.Report;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.OverProportion;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    /// <summary>
    /// Partial repository over inventory detail entities; the methods here read through the shared
    /// _dbContext and never write.
    /// </summary>
    public class InventoryDetailRepository : Repository<Core.Entities.InventoryDetails.InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Returns one SalesModel per matching batch, so an item stocked in three batches yields
        /// three models carrying the same aggregate figures; Item.Key is the batch id, not the item
        /// id.
        /// </summary>
        public async Task<IEnumerable<SalesModel>?> GetForSalesByName(string name, Guid inventoryId)
        {

            // Taken once so every filter below compares against the same day; a batch expiring
            // today already counts as expired because the test is strictly greater than.
            DateTime today = DateTime.Now.Date;
            // Only the inventory, state, quantity and expiry filters run in SQL; the name match
            // follows in memory after the whole item graph is loaded.
            var inventoryDetails = await _dbContext.Set<Core.Entities.InventoryDetails.InventoryDetail>()
                .Where(x => x.InventoryId == inventoryId && x.State == Core.Models.Enums.InventoryDetails.ItemState.Available && x.AvailableQuantity > 0 && (!x.ItemExpiryDate.HasValue || x.ItemExpiryDate.Value.Date > today))
                .Include(c => c.ItemMeasure)
                .Include(c => c.Item).ThenInclude(x => x.ItemMeasureUnits)
                .Include(c => c.Item).ThenInclude(x => x.Category)
                .Include(c => c.Item).ThenInclude(x => x.Locker)
                .Include(c => c.Item).ThenInclude(x => x.InventoryDetails).ThenInclude(x => x.ItemMeasure)
                .ToListAsync();

            // Name matching ignores case and surrounding spaces, so " Milk " matches "milk"; the
            // projection is deferred LINQ over the loaded list and runs when the caller enumerates
            // it.
            return inventoryDetails.Where(x => x.Item.Name.Trim().ToLower() == name.Trim().ToLower()).Select(item =>
            {
                // Uses the same rules as the query, but over the item's loaded InventoryDetails
                // collection, so the totals cover all qualifying batches of the item in this
                // inventory, not just the current row.
                var availableDetails = item.Item.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).ToList();
                // Batches whose measure has FormulaBase 1 feed the purchase price; this filter has
                // no inventory condition, so qualifying batches from any inventory loaded for the
                // item are included.
                var baseMeasureDetails = item.Item.InventoryDetails.Where(inv => inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.ItemMeasure.FormulaBase == 1 && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > DateTime.Now.Date)).ToList();
                var availableQuantity = availableDetails.Sum(x => x.AvailableQuantity);
                var piecePrices = availableDetails.Select(x => x.Value).ToList();
                // Purchase price is total value over total base quantity: values 20 and 30 with
                // quantities 4 and 6 give 50 / 10 = 5, and the box price below multiplies that by
                // the base unit Value, so a Value of 12 gives 60.
                var baseQuantity = baseMeasureDetails.Sum(x => x.AvailableQuantity);
                var baseValue = baseMeasureDetails.Sum(x => x.Value);
                var measureUnits = item.Item.ItemMeasureUnits.ToList();
                // FirstOrDefault yields 0 when no unit is marked base, which makes
                // PurchasePriceBoxSize 0 through the guard below.
                var baseUnitValue = measureUnits.Where(x => x.IsBaseMeasure).Select(x => x.Value).FirstOrDefault();

                // SalePrice takes the first measure unit in collection order; SalePriceBoxSize
                // takes the first non-base unit with Value above 1 when the item has several
                // units, otherwise the base unit only if its Value exceeds 1, and 0 when nothing
                // matches.
                return new SalesModel()
                {
                    Item = new KeyValuePair() { Key = item.Id, Value = item.Item.Name },
                    Locker = item.Item.Locker?.Name,
                    IsAlertInSale = item.Item.AlertInSales,
                    ThirdCategory = item.Item.Category?.Name,
                    AllAvailableQuantity = availableQuantity.TrimDecimal(),
                    PiecePrices = piecePrices,
                    PurchasePrice = baseQuantity > 0 ? baseValue / baseQuantity : 0,
                    PurchasePriceBoxSize = baseUnitValue > 0 && baseQuantity > 0 ? baseValue / baseQuantity * baseUnitValue : 0,
                    MeasureUnites = measureUnits.Select(x => new ItemUnitsModel()
                    {
                        Id = x.ItemMeasureId,
                        Value = x.Value,
                        Name = x.ItemMeasure.Name,
                        IsBaseMeasure = x.IsBaseMeasure
                    }).ToList(),
                    SalePrice = measureUnits.Select(x => x.Price).FirstOrDefault(),
                    SalePriceBoxSize = measureUnits.Count > 1 ? measureUnits.Where(x => !x.IsBaseMeasure && x.Value > 1).Select(x => x.Price).FirstOrDefault() : measureUnits.Where(x => x.IsBaseMeasure && x.Value > 1).Select(x => x.Price).FirstOrDefault(),
                };
            });

        }

        /// <summary>
        /// Barcode variant of the sales lookup; it returns null when no measure unit carries the
        /// barcode, while a known barcode with no stock gives an empty sequence.
        /// </summary>
        public async Task<IEnumerable<SalesModel>?> GetForSalesByBarcode(string barcode, Guid inventoryId)
        {

            DateTime today = DateTime.Now.Date;



            // Barcode comparison is exact, and only the first matching measure unit is used; its
            // ItemId then selects the batches.
            var itemMeasureUnit = await _dbContext.Set<ItemMeasureUnit>().Where(x => x.Barcode == barcode).FirstOrDefaultAsync();

            if (itemMeasureUnit != null)
            {
                // Same load as the name lookup, so both methods work from an identical set of
                // available, unexpired batches in this inventory.
                var inventoryDetails = await _dbContext.Set<Core.Entities.InventoryDetails.InventoryDetail>()
                .Where(x => x.InventoryId == inventoryId && x.State == Core.Models.Enums.InventoryDetails.ItemState.Available && x.AvailableQuantity > 0 && (!x.ItemExpiryDate.HasValue || x.ItemExpiryDate.Value.Date > today))
                .Include(c => c.ItemMeasure)
                .Include(c => c.Item).ThenInclude(x => x.ItemMeasureUnits)
                .Include(c => c.Item).ThenInclude(x => x.Category)
                .Include(c => c.Item).ThenInclude(x => x.Locker)
                .Include(c => c.Item).ThenInclude(x => x.InventoryDetails).ThenInclude(x => x.ItemMeasure)
                .ToListAsync();

                // Aggregates are recomputed inline for every batch row; SalePrice here is the base
                // unit's price rather than the first unit's.
                return inventoryDetails.Where(x => x.ItemId == itemMeasureUnit.ItemId).Select(item => new SalesModel()
                {
                    Item = new KeyValuePair() { Key = item.Id, Value = item.Item.Name },
                    Locker = item.Item.Locker?.Name,
                    IsAlertInSale = item.Item.AlertInSales,
                    ThirdCategory = item.Item.Category?.Name,
                    AllAvailableQuantity = item.Item.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).Sum(x => x.AvailableQuantity).TrimDecimal(),
                    PiecePrices = item.Item.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).ToList().Select(x => x.Value).ToList(),
                    PurchasePrice = item.Item.InventoryDetails.Where(inv => inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.ItemMeasure.FormulaBase == 1 && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).Sum(x => x.Value) / item.Item.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).Sum(x => x.AvailableQuantity),
                    PurchasePriceBoxSize = item.Item.ItemMeasureUnits.Where(x => x.IsBaseMeasure).Select(x => x.Value).FirstOrDefault() == 0 || item.Item.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).Sum(x => x.AvailableQuantity) == 0 ? 0 : (item.Item.InventoryDetails.Where(inv => inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.ItemMeasure.FormulaBase == 1 && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).Sum(x => x.Value) / item.Item.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == Core.Models.Enums.InventoryDetails.ItemState.Available && inv.AvailableQuantity > 0 && (!inv.ItemExpiryDate.HasValue || inv.ItemExpiryDate.Value.Date > today)).Sum(x => x.AvailableQuantity)) * item.Item.ItemMeasureUnits.Where(x => x.IsBaseMeasure).Select(x => x.Value).FirstOrDefault(),
                    MeasureUnites = item.Item.ItemMeasureUnits.ToList().Select(x => new ItemUnitsModel()
                    {
                        Id = x.ItemMeasureId,
                        Value = x.Value,
                        Name = x.ItemMeasure.Name,
                        IsBaseMeasure = x.IsBaseMeasure
                    }).ToList(),
                    SalePrice = item.Item.ItemMeasureUnits.Where(x => x.IsBaseMeasure).Select(x => x.Price).FirstOrDefault(),
                    SalePriceBoxSize = item.Item.ItemMeasureUnits.Count() > 1 ? item.Item.ItemMeasureUnits.Where(x => !x.IsBaseMeasure && x.Value > 1).Select(x => x.Price).FirstOrDefault() : item.Item.ItemMeasureUnits.Where(x => x.IsBaseMeasure && x.Value > 1).Select(x => x.Price).FirstOrDefault(),
                });

            }
            // Reached only when no measure unit has the barcode.
            return null;
        }

        /// <summary>
        /// Lists items whose stock has at least 90 days left before expiry as of model.Date, one
        /// row per item and inventory; empty itemIds or inventoryIds mean no filter on that
        /// dimension.
        /// </summary>
        public async Task<List<CustomDamageModelV3>> GetForDamageCustom(FilterModelV3 model, int availableQuantity, List<Guid> itemIds, List<Guid> inventoryIds)
        {
            // Builds an IQueryable that has not run yet; a batch qualifies if its inventory is
            // active, it was dated on or before model.Date, and it either has no expiry or expires
            // at least 90 days after model.Date, e.g. 2 January against an expiry of 1 April
            // qualifies.
            var inventoryDetails = _dbContext.Set<InventoryDetail>()
                .Where(inv =>
                    inv.Inventory.IsActive &&
                    inv.AvailableQuantity > 0 &&
                    model.Date >= inv.Date && (!inv.ItemExpiryDate.HasValue || (model.Date < inv.ItemExpiryDate.Value.Date && inv.ItemExpiryDate.Value.Date - model.Date >= TimeSpan.FromDays(90))) &&
                    (itemIds.Count == 0 || itemIds.Contains(inv.ItemId)) &&
                    (inventoryIds.Count == 0 || inventoryIds.Contains(inv.InventoryId)));

            // The threshold applies to each batch before grouping, so with availableQuantity 5,
            // batches of 3 and 8 leave a group total of 8, not 11; NearestExpiry is null when no
            // batch in the group has an expiry date.
            var grouped = inventoryDetails
                .Where(inv => inv.AvailableQuantity > availableQuantity)
                .GroupBy(inv => new { inv.ItemId, inv.InventoryId })
                .Select(g => new
                {
                    ItemId = g.Key.ItemId,
                    InventoryId = g.Key.InventoryId,
                    TotalQuantity = g.Sum(x => x.AvailableQuantity),
                    NearestExpiry = g.Where(f => f.ItemExpiryDate.HasValue).Min(f => f.ItemExpiryDate)
                });

            // This single query carries both the filters and the grouping to the database; the
            // later lookups depend only on its ids.
            var data = await grouped.ToListAsync();

            // Distinct ids keep the two follow-up queries to one fetch per item and per inventory,
            // however many groups share them.
            var itemIdsSelected = data.Select(d => d.ItemId).Distinct().ToList();
            var inventoryIdsSelected = data.Select(d => d.InventoryId).Distinct().ToList();

            // Locker and measure units with their measure names are included because the map below
            // reads them without further queries.
            var items = await _dbContext.Set<Item>()
                .Include(c => c.Locker)
                .Include(c => c.ItemMeasureUnits)
                    .ThenInclude(c => c.ItemMeasure)
                .Where(i => itemIdsSelected.Contains(i.Id))
                .ToListAsync();

            var inventories = await _dbContext.Set<Inventory>()
                .Where(inv => inventoryIdsSelected.Contains(inv.Id))
                .ToListAsync();

            // Precomputes each item's display data once, so groups sharing an item reuse it; a
            // missing locker becomes an empty id and empty name rather than null.
            var itemMap = items.ToDictionary(i => i.Id, i => new
            {
                i.Id,
                i.Name,
                Barcodes = (i.ItemMeasureUnits ?? new List<Core.Entities.ItemComponent.ItemMeasureUnit>()).Select(z => z.Barcode).ToList(),
                OrigenName = i.OrigenName!.Name,
                Locker = new KeyValuePair
                {
                    Key = i.Locker != null ? i.Locker.Id : Guid.Empty,
                    Value = i.Locker != null ? i.Locker.Name : ""
                },
                MeasureUnits = (i.ItemMeasureUnits ?? new List<Core.Entities.ItemComponent.ItemMeasureUnit>()).Select(x => new ItemMeasureUnitModel
                {
                    ItemMeasureId = x.ItemMeasureId,
                    ItemMeasureItemName = x.ItemMeasure != null ? x.ItemMeasure.Name : "",
                    Barcode = x.Barcode,
                    IsBaseMeasure = x.IsBaseMeasure,
                    CanSale = x.CanSale,
                    Value = x.Value
                }).ToList(),
                i.HasAdjustmentOnNumber
            });

            // Only id and name are kept, as the result needs no other inventory data.
            var invMap = inventories.ToDictionary(inv => inv.Id, inv => new
            {
                inv.Id,
                inv.Name
            });

            // InventoryDetailId is Guid.Empty because each row aggregates several batches;
            // ItemAdjustment is 1 for any HasAdjustmentOnNumber value other than false, and 0 for
            // false.
            var result = data.Select(g => new CustomDamageModelV3
            {
                Item = new ItemDamageModel()
                {
                    Item = new Core.Shared.KeyValuePair
                    {
                        Key = itemMap[g.ItemId].Id,
                        Value = itemMap[g.ItemId].Name
                    },
                    Barcodes = itemMap[g.ItemId].Barcodes,
                    OrigenNumber = itemMap[g.ItemId].OrigenName
                },
                Locker = itemMap[g.ItemId].Locker,
                MeasureUnits = itemMap[g.ItemId].MeasureUnits,
                Quantity = g.TotalQuantity.TrimDecimal(),
                InventoryDetailId = Guid.Empty,
                ExpirationDate = g.NearestExpiry,
                Inventory = new Core.Shared.KeyValuePair
                {
                    Key = invMap[g.InventoryId].Id,
                    Value = invMap[g.InventoryId].Name
                },
                ItemAdjustment = itemMap[g.ItemId].HasAdjustmentOnNumber != false ? 1 : 0
            }).ToList();

            // Row order follows the grouped query, which has no OrderBy, so the caller should not
            // rely on any sort.
            return result;
        }
    }
}
