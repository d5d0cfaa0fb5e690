/*
 * Searches non-deleted items whose lowercase name contains every space-separated word of the
 * input, optionally narrowed by status, and returns up to 50 of them with at most two measure
 * units each. Matching item rows are loaded first, ordered by lowercase name. Their ids drive a
 * second query for unit prices and default barcodes. Those are grouped by item in memory and
 * attached in the same order. Blank input, no matches, cancellation and any exception all give an
 * empty list instead of an error.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using ItemModel = IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class ItemRepository : Repository<Item>, IItemRepository
    {

        public async Task<ICollection<ItemModel.MeasureUnitWQuntityModelCostom>> SearchItemsByNameForItemGenaricDropdownAsync(
    string itemName,
    

                        Core.Models.Enum.ItemStatus? itemStatus,
    
    CancellationToken cancellationToken
)
        {
            try
            {
                // A null name becomes empty here, so the blank check below also covers null.
                itemName = itemName?.Trim() ?? string.Empty;

                if (string.IsNullOrWhiteSpace(itemName))
                    return new List<ItemModel.MeasureUnitWQuntityModelCostom>();

                // Splits on the space character only and lowercases each part, so "  Red  Shirt "
                // becomes ["red", "shirt"] for comparison against NameLower.
                var words = itemName
                    .Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(w => w.ToLower())
                    .ToArray();

                if (words.Length == 0)
                    return new List<ItemModel.MeasureUnitWQuntityModelCostom>();

                // Read-only query without change tracking, because the entities are only projected
                // and never saved.
                IQueryable<Item> baseQuery = _context.Items
                    .Where(i => !i.IsDeleted)
                    .AsNoTracking();

                // ---- Apply ItemStatus if provided ----
    
                if (itemStatus.HasValue)
                    baseQuery = baseQuery.Where(i => (int)i.ItemStatus == (int)itemStatus.Value);

                // Each word adds another AND filter, so "red shirt" also matches "Shirt Red XL":
                // word order and adjacency are not checked.
                foreach (var localWord in words)
                {
                    baseQuery = baseQuery.Where(i => i.NameLower.Contains(localWord));
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Ordering before Take makes the 50 returned rows the alphabetically first matches
                // rather than an arbitrary subset.
                var itemsQuery = baseQuery
                    .OrderBy(i => i.NameLower)
                    .Take(50);

                // Projects only the columns needed for the result, not whole item entities.
                var rows = await itemsQuery
                    .Select(item => new
                    {
                        item.Id,
                        item.Name,
                        item.ItemColor,
                        item.ItemSize,
                        item.AlertInPurchase,
                        item.IsSizing,
                    })
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                // Skips the measure-unit query entirely when nothing matched.
                if (!rows.Any())
                    return new List<ItemModel.MeasureUnitWQuntityModelCostom>();

                cancellationToken.ThrowIfCancellationRequested();

                var itemIds = rows.Select(i => i.Id).ToList();

                // One query fetches units for all found items through the id list. defaultBarcode
                // is the value of the first barcode flagged default, or null when there is none.
                var measureUnitRows = await _context.ItemMeasureUnits
                    .Where(mu => itemIds.Contains(mu.ItemId))
                    .Select(mu => new
                    {
                        itemId = mu.ItemId,
                        quantity = mu.Quantity,
                        price = mu.Price,
                        secondPrice = mu.SecondPrice,
                        thirdPrice = mu.ThirdPrice,
                        lastPurchase = mu.LastPurchasePrice,
                        measureUnitId = mu.MeasureUnit.Id,
                        measureUnitName = mu.MeasureUnit.Name,
                        defaultBarcode =
                            mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault()
                    })
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                // Keeps the first two units per item in the order the query returned them. That
                // query has no ordering, so which two are kept is not fixed here.
                var measureUnitsByItem = measureUnitRows
                    .GroupBy(mu => mu.itemId)
                    .ToDictionary(
                        g => g.Key,
                        g => g.Take(2).ToList()
                    );

                // Builds results in the item order from the first query. Items with no units get
                // an empty list, and a missing barcode becomes an empty string.
                return rows
                    .Select(row => new ItemModel.MeasureUnitWQuntityModelCostom()
                    {
                        ItemId = row.Id,
                        Name = row.Name,

                        ItemColor = row.ItemColor,
                        ItemSize = row.ItemSize,
                        IsForSizing = row.IsSizing,

                        MeasureUnitsWQuntity = measureUnitsByItem.TryGetValue(row.Id, out var units)
                            ? units
                                .Select(u => new ItemModel.MeasureUnitWQuntity
                                {
                                    MeasureUnitId = u.measureUnitId,
                                    MeasureUnitName = u.measureUnitName,
                                    Quantity = u.quantity,
                                    Price = u.price,
                                    SecondPrice = u.secondPrice,
                                    ThirdPrice = u.thirdPrice,
                                    LastPurchase = u.lastPurchase,
                                    BarCode = u.defaultBarcode ?? "",
                                    ItemId = row.Id,
                                })
                                .ToList()
                            : new()
                    })
                    .ToList();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is absorbed and reported as an empty result rather than rethrown to
                // the caller.
                return new List<ItemModel.MeasureUnitWQuntityModelCostom>();
            }
            catch (Exception)
            {
                // Any other failure, such as a database error, is also turned into an empty list,
                // so callers see the same result as a search with no matches.
                return new List<ItemModel.MeasureUnitWQuntityModelCostom>();
            }
        }
    }
}
