using System.Linq.Expressions;
using System.Threading;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.InventoryDetails;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class ItemRepository : Repository<Item>, IItemRepository
{
    public async Task<TResult> GetItemByBarCodeAsync<TResult>(string barcode, Expression<Func<Item, TResult>> target)
    {
        // Only a positive integer also matches ItemNumber; zero, negative or non-numeric input is
        // matched against barcodes alone.
        var barcodeInt = 0;
        int.TryParse(barcode, out barcodeInt);
        if (barcodeInt > 0)
            return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) || i.ItemNumber == barcodeInt).Select(target).FirstOrDefaultAsync();

        return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim()))).Select(target).FirstOrDefaultAsync();
    }


    public async Task<IEnumerable<KeyValuePair>> GetItemsByBarCodeAsync(string barcode)
    {
        var barcodeInt = 0;
        // Barcode comparison ignores case and surrounding spaces on both sides.
        var term = barcode.ToLower().Trim();
        int.TryParse(barcode, out barcodeInt);
        // Unlike the single-item lookup, this returns every match, sorted by name, as id and name
        // pairs.
        return await _context.Items
            .AsNoTracking()
            .Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == term)) ||
                        (barcodeInt > 0 && i.ItemNumber == barcodeInt))
            .OrderBy(i => i.Name)
            .Select(i => new KeyValuePair { Key = i.Id, Value = i.Name })
            .ToListAsync();
    }

    public async Task<TResult> GetItemByBarcodeOrItemIdAsync<TResult>(string barcodeOrId, Expression<Func<Item, TResult>> target)
    {
        // An empty Guid is treated as not an id, so it falls through to a barcode match.
        if (Guid.TryParse(barcodeOrId, out var itemId) && itemId != Guid.Empty)
            return await _context.Items.Where(i => i.ItemIds.Any(mid => mid.Id == itemId)).Select(target).FirstOrDefaultAsync();

        return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcodeOrId.ToLower().Trim()))).Select(target).FirstOrDefaultAsync();
    }

    public async Task<TResult> GetItemByBarcodeOrItemIdAsync<TResult>(Guid id, string barcode, Expression<Func<Item, TResult>> target)
    {
        // The id is checked both as the item's own Id and among its ItemIds; the barcode is used
        // only when the id is empty.
        if (id != Guid.Empty)
            return await _context.Items
                .Where(i => i.Id == id || i.ItemIds.Any(mid => mid.Id == id))
                .Select(target)
                .FirstOrDefaultAsync();

        if (!string.IsNullOrWhiteSpace(barcode))
            return await _context.Items
                .Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())))
                .Select(target)
                .FirstOrDefaultAsync();

        // Returns default when both id and barcode are missing, without querying.
        return default;
    }

    /// <summary>
    /// Unlike the generic overloads, deleted items are excluded here.
    /// </summary>
    public async Task<BarcodeReaderModel> GetItemByBarCodeAsync(string barcode) =>
        await _context.Items
            .AsNoTracking()
            .Where(i => !i.IsDeleted &&
                        i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())))
            .Select(ToBarcodeReaderModel)
            .FirstOrDefaultAsync();

    public async Task<BarcodeReaderModel> GetCatalogItemAsync(Guid itemId) =>
        await _context.Items
            .AsNoTracking()
            .Where(i => !i.IsDeleted && i.Id == itemId)
            .Select(ToBarcodeReaderModel)
            .FirstOrDefaultAsync();

    public async Task<PaginationModel<CatalogItemModel>> SearchCatalogAsync(CatalogFilterModel filter, CancellationToken cancellationToken = default)
    {
        var itemQuery = _context.Items.Where(i => !i.IsDeleted);

        // A null or empty category list applies no category filter.
        if (filter.ItemCategoryIds != null && filter.ItemCategoryIds.Count > 0)
            itemQuery = itemQuery.Where(i => filter.ItemCategoryIds.Contains(i.ItemCategory.Id));

        if (!string.IsNullOrWhiteSpace(filter.Term))
        {
            var term = filter.Term.Trim().ToLower();
            itemQuery = itemQuery.Where(i =>
                i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == term)) ||
                i.Name.ToLower().Contains(term) ||
                (i.InternalReference != null && i.InternalReference.ToLower().Contains(term)));
        }

        // Total count is taken before paging so the caller can compute page numbers.
        var totalCount = await itemQuery.CountAsync(cancellationToken);

        var pageQuery = itemQuery.OrderBy(i => i.Name);
        // PageNumber is zero-based: page 2 with size 20 skips 40 items.
        var page = await pageQuery
            .Skip(filter.PageNumber * filter.PageSize)
            .Take(filter.PageSize)
            .Select(i => new CatalogItemModel
            {
                Id = i.Id,
                WarehouseId = null,
                MeasureUnitId = i.ItemMeasureUnits.Select(iu => iu.MeasureUnit.Id).FirstOrDefault(),
                MainBarcode = i.ItemMeasureUnits.SelectMany(iu => iu.BarcodesV2.Select(b => b.Value)).FirstOrDefault()
                    ?? i.ItemMeasureUnits.Select(iu => iu.MeasureUnit.Name).FirstOrDefault(),
                ItemNumber = i.ItemNumber,
                Name = i.Name,
                SalePrice = i.SalePrice,
                TaxRate = i.TaxRate ?? i.ItemCategory.TaxRate ?? 0,
                QuantityAvailable = 0,
                AngleImageUrl = i.AngleImageUrl,
                FrontImageUrl = i.FrontImageUrl,
                Description = i.Name,
                ItemCategoryId = i.ItemCategory.Id,
                ItemCategoryName = i.ItemCategory.Name,
                ItemCategoryNumber = i.ItemCategory.Number,
                UnitPerPackage = i.ItemMeasureUnits.Select(iu => (decimal?)iu.PackageSize).FirstOrDefault(),
                DisplayText = i.Name + (i.ItemNumber.HasValue ? " [" + i.ItemNumber + "]" : string.Empty) +
                    (!string.IsNullOrWhiteSpace(i.InternalReference) ? " " + i.InternalReference : string.Empty),
                IsFrequentlySearched = i.Favorites != null
            })
            .ToListAsync(cancellationToken);

        return new PaginationModel<CatalogItemModel> { DataCollection = page, Count = totalCount };
    }

    public async Task<IEnumerable<TResult>> GetItemsByBarCodeAsync<TResult>(string barcode, Guid inventoryId, System.Linq.Expressions.Expression<Func<Item, TResult>> target)
    {
        // An item matches only if it is held in the given inventory and one of its units carries
        // the barcode.
        var query = _context.Items
            .Where(i => i.ItemMeasureUnits.Any(iu =>
                _context.InventoryDetails.Any(id => id.InventoryId == inventoryId && id.ItemId == i.Id && id.IsInInventory) &&
                iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())))
            .Select(target);

        return await query.ToListAsync();
    }

    /// <summary>
    /// Sellable inventory details whose inventory row still exists; used as the source for stock
    /// figures in the sync projection.
    /// </summary>
    private IQueryable<InventoryDetail> SellableForSync() =>
        _context.InventoryDetails
            .Where(AsInventoryDetails.Sellable)
            .Where(d => _context.Inventories.Any(inv => inv.Id == d.InventoryId));

    /// <summary>
    /// Internal static so the word splitting can be called without a repository instance.
    /// </summary>
    internal static IEnumerable<string> SearchTerms(string name) =>
        name.Trim()
            .ToLower()
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Distinct()
            .Take(8);

    public async Task<List<CatalogSyncItemModel>> SyncCatalogByIdsAsync(IReadOnlyCollection<Guid> ids, CancellationToken cancellationToken = default)
    {
        // An empty id list returns at once without querying.
        if (ids.Count == 0)
            return new List<CatalogSyncItemModel>();

        return await _context.Items
            .AsNoTracking()
            .Where(i => ids.Contains(i.Id))
            .Select(SellableForSync().CatalogSyncModel())
            .ToListAsync(cancellationToken);
    }

    public async Task<PaginationModel<CatalogSyncItemModel>> SyncCatalogAsync(CatalogSyncFilterModel filter, CancellationToken cancellationToken = default)
    {
        var itemQuery = _context.Items.AsQueryable();

        if (filter.ItemCategoryIds != null && filter.ItemCategoryIds.Count > 0)
            itemQuery = itemQuery.Where(i => filter.ItemCategoryIds.Contains(i.ItemCategory.Id));

        if (!string.IsNullOrWhiteSpace(filter.Term))
        {
            // At most eight distinct lowercase words are used; "Red red  cup" gives "red" and
            // "cup".
            var terms = SearchTerms(filter.Term);

            // Guards the case where splitting yields no words, so the filter matches nothing
            // rather than everything.
            if (!terms.Any())
            {
                itemQuery = itemQuery.Where(_ => false);
            }
            else
            {
                Expression<Func<Item, bool>> termPredicate = null;

                foreach (var term in terms)
                {
                    // Copied into a local so each expression captures its own term instead of the
                    // loop variable.
                    var query = term;

                    var expression = ((Expression<Func<Item, bool>>)
                        (i => i.Name.ToLower().Contains(query) ||
                              (i.InternalReference != null && i.InternalReference.ToLower().Contains(query))));

                    // The prior predicate is captured before reassignment; referring to
                    // termPredicate inside the lambda would make it call itself.
                    var previous = termPredicate;
                    // Terms are ORed: an item matches if any single word is in its name or
                    // internal reference.
                    termPredicate = previous == null
                        ? expression
                        : (Expression<Func<Item, bool>>)
                            (i => (previous.Invoke(i) || expression.Invoke(i)));
                }

                // Expand inlines the Invoke calls so EF Core can translate the combined predicate
                // to SQL.
                if (termPredicate != null)
                    itemQuery = itemQuery.Where(termPredicate.Expand());
            }
        }

        // The count is taken before the IsDeleted filter below, so Count includes deleted items
        // that never appear in any page.
        var totalCount = await itemQuery.CountAsync(cancellationToken);

        // CreatedAt then Id gives a stable order for Skip/Take; items with the same CreatedAt are
        // split only by Id.
        var pageQuery = itemQuery.Where(i => !i.IsDeleted).OrderBy(i => i.CreatedAt).ThenBy(i => i.Id);

        var page = await pageQuery
            .Skip(filter.PageNumber * filter.PageSize)
            .Take(filter.PageSize)
            .Select(i => new CatalogSyncItemModel
            {
                Id = i.Id,
                WarehouseId = null,
                MeasureUnitId = i.ItemMeasureUnits.Select(iu => iu.MeasureUnit.Id).FirstOrDefault(),
                MainBarcode = i.ItemMeasureUnits.SelectMany(iu => iu.BarcodesV2.Select(b => b.Value)).FirstOrDefault() ?? i.ItemMeasureUnits.Select(iu => iu.MeasureUnit.Name).FirstOrDefault(),
                ItemNumber = i.ItemNumber,
                Name = i.Name,
                SalePrice = i.SalePrice,
                TaxRate = i.TaxRate ?? i.ItemCategory.TaxRate ?? 0,
                QuantityAvailable = 0,
                AngleImageUrl = i.AngleImageUrl,
                FrontImageUrl = i.FrontImageUrl,
                Description = i.Name,
                ItemCategoryId = i.ItemCategory.Id,
                ItemCategoryName = i.ItemCategory.Name,
                ItemCategoryNumber = i.ItemCategory.Number,
                UnitPerPackage = i.ItemMeasureUnits.Select(iu => (decimal?)iu.PackageSize).FirstOrDefault(),
                DisplayText = i.Name + (i.InternalReference != null ? (" " + i.InternalReference) : string.Empty),
                IsFrequentlySearched = i.Favorites != null,
                CursorKey = i.CreatedAt ?? DateTime.MinValue
            })
            .ToListAsync(cancellationToken);

        // A next cursor is issued only when the page came back full; a short or empty page ends
        // the feed. It carries CreatedAt of the last row, MinValue when that was null.
        var nextCursor = page.Count > 0 && page.Count == filter.PageSize
            ? page[page.Count - 1].CursorKey.ToString("O")
            : null;

        return new PaginationModel<CatalogSyncItemModel> { DataCollection = page, Count = totalCount, NextCursor = nextCursor };
    }

    private static string FormatCursor(DateTime value) => value.ToString("O");

    /// <summary>
    /// Returns false for unparseable text and for the default DateTime, so a row whose CreatedAt
    /// fell back to MinValue cannot serve as a cursor.
    /// </summary>
    private static bool TryParseCursor(string cursor, out DateTime value)
    {
        // RoundtripKind keeps the offset or UTC marker written by the "O" format; a cursor that
        // parses to DateTime.MinValue counts as no cursor.
        if (DateTime.TryParse(cursor, null, System.Globalization.DateTimeStyles.RoundtripKind, out value))
            return value != default(DateTime);

        return false;
    }

    public async Task<StockDeltaResultModel> GetStockDeltaAsync(StockDeltaFilterModel filter, CancellationToken cancellationToken = default)
    {
        // A page size of zero or less falls back to 100.
        var pageSize = filter.PageSize <= 0 ? 100 : filter.PageSize;
        // One extra row is fetched so a full page can be told apart from the last one; with
        // pageSize 100, 101 rows mean more remain.
        var take = pageSize + 1;

        var query = _context.InventoryMovements
            .Where(m => !m.IsDeleted);

        if (filter.AfterSyncId.HasValue)
        {
            var afterSyncId = filter.AfterSyncId.Value;
            DateTime cursorTick = default;
            var hasCursor = !string.IsNullOrWhiteSpace(filter.Cursor) && TryParseCursor(filter.Cursor!, out cursorTick);
            // Rows sharing afterSyncId are kept only when a parsed cursor exists and they are
            // strictly older than it; without a cursor, every row at that SyncId is dropped and
            // only higher SyncIds pass.
            query = query.Where(m =>
                m.SyncId > afterSyncId ||
                (m.SyncId == afterSyncId && hasCursor && m.CreatedAt < cursorTick));
        }
        else if (!string.IsNullOrWhiteSpace(filter.Cursor))
        {
            if (TryParseCursor(filter.Cursor!, out var cursorTick))
                query = query.Where(m => m.CreatedAt < cursorTick);
        }

        if (filter.FromSyncDate.HasValue)
            query = query.Where(m => m.CreatedAt >= filter.FromSyncDate.Value);

        // Newest first by SyncId, then CreatedAt, then Id; Id gives a total order so equal
        // timestamps do not shuffle between pages.
        var invalidations = await query
            .OrderByDescending(m => m.SyncId)
            .ThenByDescending(m => m.CreatedAt)
            .ThenByDescending(m => m.Id)
            .Take(take)
            .Select(m => new StockInvalidationRecordModel
            {
                ItemId = m.ItemId,
                InventoryId = m.ToEntityId,
                SyncDate = m.CreatedAt ?? DateTime.MinValue,
                SyncId = m.SyncId,
                Reason = m.Reason ?? "InventoryMovement",
                EntityId = m.Id
            })
            .ToListAsync(cancellationToken);

        var hasMore = invalidations.Count > pageSize;

        // The probe row is dropped before the cursor is taken, so the cursor is the SyncDate of
        // the last row actually returned.
        if (hasMore)
            invalidations.RemoveAt(invalidations.Count - 1);

        var nextCursor = hasMore && invalidations.Count > 0
            ? invalidations[invalidations.Count - 1].SyncDate.ToString("O")
            : null;

        return new StockDeltaResultModel
        {
            Invalidations = invalidations,
            NextCursor = nextCursor
        };
    }

}
