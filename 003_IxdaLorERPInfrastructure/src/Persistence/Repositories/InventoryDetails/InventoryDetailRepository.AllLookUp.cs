/*
 * Builds one page of stock lookup rows, each grouping inventory detail records by item and
 * inventory. It sums available quantity and finds the earliest expiry date for each group. The
 * filters, grouping and paging are composed as a single database query. Names, barcodes, measure
 * units, locker and damage flags are then fetched only for the items and inventories on that page,
 * and merged in memory into CustomDamageModelV3 rows.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Enums;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure.Persistence.Context;


namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Returns a page whose Total is counted exactly only when it cannot be inferred from the
        /// page itself.
        /// </summary>
        public async Task<PaginationModel<CustomDamageModelV3>> GetAllLookUpV3(FilterModelV3 model)
        {
            // Minimum summed quantity a group must reach. With ShowFinishedQuntity the threshold
            // is 0, so groups that sum to zero are kept. Otherwise groups below 1 are dropped, and
            // negative sums are dropped in both cases.
            int availableQuantity = model.ShowFinishedQuntity ? 0 : 1;

            // Each filter below adds to this queryable, and nothing reaches the database until
            // ToListAsync or CountAsync runs.
            var query = _context.InventoryDetails.AsQueryable();

            // Guid.Empty means no inventory filter.
            if (model.InventoryId != Guid.Empty)
            {
                query = query.Where(i => i.InventoryId == model.InventoryId);
            }

            if (model.LockerId != Guid.Empty)
            {
                if (model.LockerId != null)
                    query = query.Where(i => i.Item.LockerId != null && i.Item.LockerId == model.LockerId);
            }

            // This flag pair keeps only items that have a damage record matching model.Number with
            // DamageState 2. The next block keeps only items without one. If both flags are set or
            // both are clear, neither filter applies.
            if (model.ShowEditItem && !model.ShowNotEditItem)
            {
                query = query.Where(i => i.Item.ItemDamageDetails
                    .Any(d => d.ItemDamage.Number == model.Number
                           && (int)d.ItemDamage.DamageState == 2)
                );
            }

            if (!model.ShowEditItem && model.ShowNotEditItem)
            {
                query = query.Where(i => !i.Item.ItemDamageDetails
                    .Any(d => d.ItemDamage.Number == model.Number
                           && (int)d.ItemDamage.DamageState == 2)
                );
            }
            if (!string.IsNullOrEmpty(model.SearchItem))
            {
                // The awaited result replaces the query, so the search is combined with the
                // filters above.
                query = await ApplyItemSearchAsync(query, model.SearchItem);
            }

            // The cast to DateTime? lets Min yield null for a group that has no dated rows,
            // instead of requiring a value.
            var groupedQuery = query
                .GroupBy(d => new { d.ItemId, d.InventoryId })
                .Select(g => new
                {
                    g.Key.ItemId,
                    g.Key.InventoryId,
                    TotalQuantity = g.Sum(x => x.AvailableQuantity),
                    NearestExpiry = g
                        .Where(x => x.ItemExpiryDate.HasValue)
                        .Min(x => (DateTime?)x.ItemExpiryDate)
                })
       .Where(g => g.TotalQuantity >= availableQuantity);

            // For example, CurrentPage 3 and PageSize 20 give skip 40, and 21 rows are requested.
            // The extra row only signals that a next page exists.
            var skip = (model.CurrentPage - 1) * model.PageSize;
            var page = await groupedQuery
            .OrderBy(i => i.ItemId)
            .Skip(skip)
            .Take(model.PageSize + 1)
            .ToListAsync();
            // Total is counted only when needed. If the page is not full, it is the last page, so
            // skip 40 with 7 rows gives a total of 47 without a second query. A full page, or an
            // empty page past the first, gives no such bound, so CountAsync runs.
            int total;
            var hasNext = page.Count > model.PageSize;
            if (hasNext) page.RemoveAt(page.Count - 1);
            if (hasNext || (page.Count == 0 && skip > 0))
            {
                total = await groupedQuery.CountAsync();
            }
            else
            {
                total = skip + page.Count;
            }

            // Returning early skips the item and inventory lookups when there are no rows to
            // enrich.
            if (page.Count == 0)
                return new PaginationModel<CustomDamageModelV3>
                {
                    Data = Array.Empty<CustomDamageModelV3>(),
                    Total = total,
                    CurrentPage = model.CurrentPage,
                    PageSize = model.PageSize
                };

            // The same item can appear in several inventories on one page, so the IDs are
            // de-duplicated before use in the Contains filters.
            var itemIds = page.Select(g => g.ItemId).Distinct().ToList();
            var inventoryIds = page.Select(g => g.InventoryId).Distinct().ToList();

            // Barcodes holds one entry per measure unit: that unit's default barcode value, or
            // null when it has none. The nulls are filtered out later.
            var joined = await _context.Items
                .Where(i => itemIds.Contains(i.Id))
                .Select(i => new
                {
                    i.Id,
                    i.Name,
                    OrigenName = i.OrigenNumber != null
                                    ? i.OrigenNumber.Name
                                    : null,
                    Barcodes = i.ItemMeasureUnits
                                    .Select(it => it.BarcodesV2
                                        .Where(c => c.IsDefault)
                                        .Select(c => c.Value)
                                        .FirstOrDefault())
                                    .ToList(),
                    MeasureUnits = i.ItemMeasureUnits
                                    .Select(t => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                                    {
                                        Barcode = t.BarcodesV2
                                                    .Where(c => c.IsDefault)
                                                    .Select(c => c.Value)
                                                    .FirstOrDefault(),
                                        MeasureUnit = new KeyValuePair
                                        {
                                            Key = t.MeasureUnit.Id,
                                            Value = t.MeasureUnit.Name
                                        },
                                        Price = t.Price,
                                        Quantity = t.Quantity,
                                        LastPurchasePrice = t.LastPurchasePrice
                                    })
                                    .ToList(),
                    Locker = i.Locker != null
                                    ? new KeyValuePair { Key = i.Locker.Id, Value = i.Locker.Name }
                                    : null,
                    HasAdjustmentOnNumber = i.ItemDamageDetails
                                    .Any(d => d.ItemDamage.Number == model.Number
                                           && (int)d.ItemDamage.DamageState == 2)
                })
                .ToListAsync();

            // Only the names of inventories on this page are loaded.
            var invList = await _context.Inventories
                .Where(i => inventoryIds.Contains(i.Id))
                .Select(i => new { i.Id, i.Name })
                .ToListAsync();

            // Items are read from this map with its indexer, so every grouped ItemId needs a
            // matching Item row. Inventory names use TryGetValue instead and fall back to an empty
            // string.
            var itemMap = joined.ToDictionary(x => x.Id);
            var invMap = invList.ToDictionary(x => x.Id);

            // Number and AvailableQuantity both carry the group's summed quantity. The database
            // chose the page's rows by ItemId order, but this step reorders only those rows by
            // item name.
            var models = page
                .Select(g => new CustomDamageModelV3
                {
                    Item = new()
                    {
                        Value = g.ItemId,
                        Item = new KeyValuePair
                        {
                            Key = itemMap[g.ItemId].Id,
                            Value = itemMap[g.ItemId].Name
                        },
                        ItemBarcodes = itemMap[g.ItemId]
                            .Barcodes
                            .Where(b => !string.IsNullOrEmpty(b))
                            .Cast<string>()
                            .ToList(),
                        ItemMeasureUnits = itemMap[g.ItemId]
                            .MeasureUnits
                            .Select(mu => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                            {
                                Barcode = mu.Barcode,
                                MeasureUnit = mu.MeasureUnit,
                                Price = mu.Price,
                                Quantity = mu.Quantity,
                                LastPurchasePrice = mu.LastPurchasePrice,
                            })
                            .ToList(),
                        ItemOrigenName = itemMap[g.ItemId].OrigenName,
                    },
                    AvailableQuantity = g.TotalQuantity,
                    Number = g.TotalQuantity,
                    Inventory = new KeyValuePair
                    {
                        Key = g.InventoryId,
                        Value = invMap.TryGetValue(g.InventoryId, out var inv)
                                ? inv.Name
                                : string.Empty
                    },
                    ExpiryDate = g.NearestExpiry,
                    AdjusmentItemDamageNumberExits = itemMap[g.ItemId].HasAdjustmentOnNumber,
                    Locker = itemMap[g.ItemId].Locker,
                })
                .OrderBy(x => x.Item.Item.Value)
                .ToList();

            // CurrentPage and PageSize are echoed from the request, and Total is the value
            // computed above.
            return new PaginationModel<CustomDamageModelV3>
            {
                Data = models,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize
            };
        }
    }
}
