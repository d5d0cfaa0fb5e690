/*
 * Searches items for a sales screen within one inventory by name words and barcode prefix, and
 * returns each match with stock figures, average purchase prices and measure-unit prices. The item
 * query is first scoped by the inclusive flag, then narrowed by name words combined with OR or
 * AND, and then unioned with items whose barcode starts with the typed text. The result is ordered
 * by lowercase name and cut to 30 rows. One database projection gathers sums, price lists and unit
 * data per item. The averages and box prices are then worked out in memory while mapping to
 * SalesModel.
 */
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Application.Models.ItemComponent.Item.Query;
using IxdaLor.ERP.Controllers.Persistance.Repositories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Enums;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// name must not be null because it is trimmed straight away. If name is only whitespace,
        /// the search has no terms and no barcode filter is added: with AnyWord the false-seeded
        /// predicate matches nothing, and otherwise the true-seeded predicate returns the first 30
        /// items in scope.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetSalesItemsAsync(
           Guid inventoryId,
           string name,
           bool inclusive,
           bool AnyWord,
           CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Start item query based on inclusive flag
            var today = DateTime.Now.Date;

            // Words are lowercased to match NameLower, so "Aspirin  500" becomes ["aspirin",
            // "500"].
            var searchTerms = name.Trim().ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);

            cancellationToken.ThrowIfCancellationRequested();
            // The result is read only on the non-inclusive path, where it decides whether the join
            // below is built.
            bool inventoryExists = await _context.InventoryDetails
                .AnyAsync(inv => inv.InventoryId == inventoryId, cancellationToken);


            IQueryable<Item> itemQuery;

            if (!inclusive)
            {
                if (!inventoryExists)
                {
                    // A query that can never match keeps the rest of the chain composable and
                    // yields an empty list instead of throwing.
                    itemQuery = _context.Items.Where(i => false); // handle missing inventory
                }
                else
                {
                    var validItems = _context.Items
                        .Where(i => !i.IsDeleted)
                        .AsNoTracking();

                    // The join keeps only items that have at least one open, in-stock, unexpired
                    // batch in this inventory. Distinct is needed because an item with three such
                    // batches would otherwise come back three times.
                    itemQuery = validItems
                        .Join(_context.InventoryDetails
                                .Where(inv =>inv.InventoryId == inventoryId &&
                                             inv.State == (int)InventoryStatus.Opened &&
                                             inv.AvailableQuantity > 0 &&
                                             (inv.ItemExpiryDate == null || inv.ItemExpiryDate.Value.Date > today)),
                              item => item.Id,
                              inv => inv.ItemId,
                              (item, inv) => item)
                        .Distinct();
                }
            }
            else
            {
                // Inclusive mode shows every non-deleted item, even with no stock in this
                // inventory.
                itemQuery = _context.Items
                    .Where(i => !i.IsDeleted)
                    .AsNoTracking();
            }

            var itemsByNameQuery = itemQuery;

            // Apply search logic based on AnyWord
            if (AnyWord)
            {
                // With one word, a plain Contains avoids building a predicate.
                if (searchTerms.Count() == 1)
                {
                    var term = searchTerms[0];
                    itemsByNameQuery = itemsByNameQuery.Where(i => i.NameLower.Contains(term));
                }
                else
                {
                    // The predicate is seeded with false so that it matches only through the OR
                    // terms added below. Any single word is enough, so "aspirin 500" matches
                    // "Aspirin Forte" and "Ibuprofen 500".
                    var predicate = PredicateBuilder.New<Item>(false);
                    foreach (var term in searchTerms)
                    {
                        var localTerm = term;
                        predicate = predicate.Or(i => i.NameLower.Contains(localTerm));
                    }

                    itemsByNameQuery = itemsByNameQuery.Where(predicate);
                }
            }
            else
            {
                if (searchTerms.Count() == 1)
                {
                    var term = searchTerms[0];
                    itemsByNameQuery = itemsByNameQuery.Where(i => i.NameLower.Contains(term));
                }
                else
                {
                    // The predicate is seeded with true and AND-ed, so every word must appear
                    // somewhere in the name, in any order. "aspirin 500" matches "Aspirin Forte
                    // 500mg" but not "Aspirin Forte".
                    var predicate = PredicateBuilder.New<Item>(true);
                    foreach (var term in searchTerms)
                    {
                        var localTerm = term;
                        predicate = predicate.And(i => i.NameLower.Contains(localTerm));
                    }

                    itemsByNameQuery = itemsByNameQuery.Where(predicate);
                }
            }

            // Check for barcode match
            var barcodeTerm = name.Trim();
            IQueryable<Item> finalQuery;

            // The barcode search uses the whole trimmed text with its original case and is not
            // split into words. It matches barcodes by prefix.
            if (!string.IsNullOrWhiteSpace(barcodeTerm))
            {
                var localBarcode = barcodeTerm;
                var itemIdsByBarcode = _context
                    .Set<Barcode>()
                    .Where(b => b.Value.StartsWith(localBarcode))
                    .Select(b => b.ItemMeasureUnit.ItemId)
                    .Distinct();

                // Barcode hits are filtered by itemQuery, not by the name filter, so they still
                // respect the inclusive and stock scope. The Union then adds items found by either
                // route.
                var itemsByBarcodeQuery = itemQuery
                    .Where(i => itemIdsByBarcode.Contains(i.Id));

                finalQuery = itemsByNameQuery.Union(itemsByBarcodeQuery).Distinct();
            }
            else
            {
                finalQuery = itemsByNameQuery;
            }

            cancellationToken.ThrowIfCancellationRequested();
            // Ordering happens before Take(30), so the result is the first 30 matches
            // alphabetically by lowercase name.
            var filteredItems = finalQuery.OrderBy(i => i.NameLower)
                                 .Take(30)
                                 .AsNoTracking();

            // The three sum pairs use different filters. AllAvailableQuantity counts only open,
            // unexpired batches with stock. TotalAvailableQty and TotalWeightedPrice keep any
            // positive-quantity row whatever its state or expiry. The Unfiltered pair takes every
            // row of this inventory, including zero and negative quantities.
            var newitems = await filteredItems.Select(i => new
            {
            ItemId = i.Id,
            ItemName = i.Name,
            LockerName = i.Locker.Name,
            IsAlertInSale = i.AlertInSales,
            CategoryName = i.Category.Name,
            AllAvailableQuantity = i.InventoryDetails
            .Where(inv =>inv.InventoryId == inventoryId
                && inv.State == (int)InventoryStatus.Opened
                && inv.AvailableQuantity > 0
                && (inv.ItemExpiryDate == null || inv.ItemExpiryDate.Value.Date > today))
            .Sum(inv => inv.AvailableQuantity),

            PiecePrices = i.InventoryDetails
            .Where(inv => inv.InventoryId == inventoryId
                && inv.State == (int)InventoryStatus.Opened
                && inv.AvailableQuantity > 0
                && (inv.ItemExpiryDate == null || inv.ItemExpiryDate.Value.Date > today))
            .Select(inv => inv.PurchasePrice)
            .ToList(),
            TotalAvailableQty = i.InventoryDetails
            .Where(inv => inv.InventoryId == inventoryId
                        && inv.AvailableQuantity > 0)
            .Sum(c => c.AvailableQuantity),

            TotalWeightedPrice = i.InventoryDetails
            .Where(inv => inv.InventoryId == inventoryId
                        && inv.AvailableQuantity > 0)
            .Sum(g => g.PurchasePrice * g.AvailableQuantity),

            // ✅ Без филтриране
            TotalQtyUnfiltered = i.InventoryDetails
            .Where(inv => inv.InventoryId == inventoryId)
            .Sum(c => c.AvailableQuantity),

            TotalWeightedPriceUnfiltered = i.InventoryDetails
            .Where(inv => inv.InventoryId == inventoryId)
            .Sum(g => g.PurchasePrice * g.AvailableQuantity),

            BoxSizeQuantity = i.ItemMeasureUnits
                    .Where(im => im.Quantity > 1)
                    .Select(im => im.Quantity)
                    .FirstOrDefault(),
                            SalePrice = i.ItemMeasureUnits
                        .Select(mu => mu.Price)
                        .FirstOrDefault(),

            MeasureUnits = i.ItemMeasureUnits
                .Select(mu => new
                {
                    mu.Id,
                    mu.Quantity,
                    mu.Price,
                    mu.SecondPrice,
                    mu.ThirdPrice,
                    MeasureUnitId = mu.MeasureUnit.Id,
                    MeasureUnitName = mu.MeasureUnit.Name,
                    Barcode = mu.BarcodesV2
                                .Where(b => b.IsDefault == true)
                                .Select(c => c.Value)
                                .FirstOrDefault()
                })
                .ToList(),

            MeasureUnitsCount = i.ItemMeasureUnits.Count()
        })
        .ToListAsync(cancellationToken)
        .ConfigureAwait(false);

                // The mapping runs in memory on the fetched rows. PurchasePrice is a weighted
                // average: batches of 10 at 2.00 and 30 at 3.00 give (20 + 90) / 40 = 2.75, and
                // the result is 0 when there is no positive stock. PurchasePriceBoxSize averages
                // over the unfiltered rows and scales the result by the box size, so an average of
                // 2.75 with a box of 12 gives 33. It is 0 when the item has no unit larger than
                // one or the unfiltered quantity is not positive. SalePriceBoxSize takes the first
                // unit with quantity above one when the item has several units, and otherwise the
                // single-piece unit's price.
                var result = newitems.Select(x => new SalesModel
                {
                    Locker = x.LockerName,
                    Item = new KeyValuePair
                    {
                        Key = x.ItemId,
                        Value = x.ItemName
                    },
                    IsAlertInSale = x.IsAlertInSale,
                    ThirdCategory = x.CategoryName,
                    BoxSizeQuantity = x.BoxSizeQuantity,
                    AllAvailableQuantity = x.AllAvailableQuantity.TrimDecimal(),
                    PiecePrices = x.PiecePrices,
                    PurchasePrice = x.TotalAvailableQty > 0
                ? x.TotalWeightedPrice / x.TotalAvailableQty
                : 0m,
                    PurchasePriceBoxSize = x.BoxSizeQuantity > 0
                ? (x.TotalQtyUnfiltered > 0
                    ? (x.TotalWeightedPriceUnfiltered / x.TotalQtyUnfiltered) * x.BoxSizeQuantity
                    : 0m)
                : 0m,
                    MeasureUnites = x.MeasureUnits.Select(itemUnit => new ItemUnitsModel
                    {
                        Id = itemUnit.MeasureUnitId,
                        Name = itemUnit.MeasureUnitName,
                        Barcode = itemUnit.Barcode,
                        Price = itemUnit.Price,
                        PiceQuantity = itemUnit.Quantity,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    }).ToList(),
                    SalePrice = x.SalePrice,
                    SalePriceBoxSize = x.MeasureUnitsCount > 1
                                        ? x.MeasureUnits.Where(mu => mu.Quantity > 1).Select(mu => mu.Price).FirstOrDefault()
                                        : x.MeasureUnits.Where(mu => mu.Quantity == 1).Select(mu => mu.Price).FirstOrDefault()
                }).ToList();

                // The list is empty, not null, when nothing matches.
                return result;
        }
    }

}
