/*
 * Finds items by barcode, item number or item id, and builds paged catalog listings, catalog sync
 * pages and stock-delta batches from the shared _context. A barcode matches when the trimmed,
 * lowercased input equals any barcode of any measure unit of the item. SellableForSync supplies
 * the sellable-stock subquery that the catalog, sync and delta queries use both to filter items
 * and to sum their stock. NameMatchesAnyTerm turns a search string into an OR of name-contains
 * tests through SearchTerms. GetStockDeltaAsync pages through item movements with a time-and-item
 * cursor that FormatCursor writes and TryParseCursor reads back.
 */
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
    /// <summary>
    /// A positive integer input also matches an item whose ItemNumber equals it, so "0042" parses
    /// to 42 and finds item number 42. Non-numeric, zero or negative input matches by barcode only.
    /// No order is applied, so when several items match, which one FirstOrDefaultAsync returns is
    /// not fixed.
    /// </summary>
    public async Task<TResult> GetItemByBarCodeAsync<TResult>(string barcode, Expression<Func<Item, TResult>> target)
    {
        var barcodeInt = 0;
        // TryParse leaves barcodeInt at 0 on failure, so "ABC" and "0" both take the barcode-only
        // query below.
        int.TryParse(barcode, out barcodeInt);
        if (barcodeInt > 0)
            return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) || i.ItemNumber == barcodeInt).Select(target).FirstOrDefaultAsync();

        return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim()))).Select(target).FirstOrDefaultAsync();
    }


    /// <summary>
    /// Returns every match as an id/name pair sorted by name. The term is normalised once outside
    /// the query, and the barcodeInt &gt; 0 guard inside the query turns the item-number test off
    /// for non-numeric input.
    /// </summary>
    public async Task<IEnumerable<KeyValuePair>> GetItemsByBarCodeAsync(string barcode)
    {
        var barcodeInt = 0;
        var term = barcode.ToLower().Trim();
        int.TryParse(barcode, out barcodeInt);
        return await _context.Items
            .AsNoTracking()
            .Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == term)) ||
                        (barcodeInt > 0 && i.ItemNumber == barcodeInt))
            .OrderBy(i => i.Name)
            .Select(i => new KeyValuePair { Key = i.Id, Value = i.Name })
            .ToListAsync();
    }

    /// <summary>
    /// A non-empty GUID is looked up only in the item's ItemIds collection, not in Item.Id, unlike
    /// the overload below. Any other string, including an all-zero GUID, falls through to the
    /// barcode match.
    /// </summary>
    public async Task<TResult> GetItemByBarcodeOrItemIdAsync<TResult>(string barcodeOrId, Expression<Func<Item, TResult>> target)
    {
        if (Guid.TryParse(barcodeOrId, out var itemId) && itemId != Guid.Empty)
            return await _context.Items.Where(i => i.ItemIds.Any(mid => mid.Id == itemId)).Select(target).FirstOrDefaultAsync();

        return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcodeOrId.ToLower().Trim()))).Select(target).FirstOrDefaultAsync();
    }

    /// <summary>
    /// A non-empty id wins: it matches Item.Id or an ItemIds entry, and the barcode is ignored even
    /// when the id finds nothing. When id is empty and barcode is blank, no query runs and default
    /// is returned.
    /// </summary>
    public async Task<TResult> GetItemByBarcodeOrItemIdAsync<TResult>(Guid id, string barcode, Expression<Func<Item, TResult>> target)
    {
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

        return default;
    }

    /// <summary>
    /// Unlike the generic overload, this one skips deleted items and does not match by item number.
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

    /// <summary>
    /// Filters combine with AND: the barcode, the name terms and the stock requirement each narrow
    /// the same query.
    /// </summary>
    public async Task<PaginationModel<CatalogItemModel>> SearchCatalogAsync(CatalogFilterModel filter, CancellationToken cancellationToken = default)
    {
        var itemQuery = _context.Items.Where(i => !i.IsDeleted);

        if (!string.IsNullOrWhiteSpace(filter.Barcode))
        {
            // Normalised once here, so only the stored barcode values are trimmed and lowercased
            // inside the query.
            var barcode = filter.Barcode.Trim().ToLower();
            itemQuery = itemQuery.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode)));
        }

        if (!string.IsNullOrWhiteSpace(filter.Name))
            itemQuery = itemQuery.Where(NameMatchesAnyTerm(filter.Name));

        var sellable = SellableForSync();
        // Without IncludeZeroQuantities only items with sellable stock are listed.
        if (!filter.IncludeZeroQuantities)
            itemQuery = itemQuery.Where(i => sellable.Any(d => d.ItemId == i.Id));

        // The total is counted before Skip/Take, so it covers every matching item. In the
        // projection, AvailablePieces sums through a nullable cast so that an item with no
        // sellable rows gets 0 rather than failing. BoxSizeQuantity is the smallest unit quantity
        // above 1: units of 1, 6 and 24 give 6, and 0 when no unit exceeds 1.
        var totalCount = await itemQuery.CountAsync(cancellationToken);

        // CurrentPage is one-based: page 3 with size 20 skips 40 items.
        var page = await itemQuery
            .OrderBy(i => i.Name).ThenBy(i => i.Id)
            .Skip((filter.CurrentPage - 1) * filter.PageSize)
            .Take(filter.PageSize)
            .Select(i => new CatalogItemModel
            {
                Item = new KeyValuePair { Key = i.Id, Value = i.Name },
                IsSizing = i.IsSizing,
                AvailablePieces = sellable.Where(d => d.ItemId == i.Id).Sum(d => (decimal?)d.AvailableQuantity) ?? 0,
                BoxSizeQuantity = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => mu.Quantity).FirstOrDefault(),
                MeasureUnites = i.ItemMeasureUnits.OrderBy(mu => mu.Quantity).Select(mu => new UnitsModel
                {
                    MeasureUnitId = mu.MeasureUnit.Id,
                    Name = mu.MeasureUnit.Name,
                    Barcode = mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                    Price = mu.Price,
                    PiceQuantity = mu.Quantity,
                    SecondPrice = mu.SecondPrice,
                    ThirdPrice = mu.ThirdPrice
                }).ToList()
            })
            .ToListAsync(cancellationToken);

        return new PaginationModel<CatalogItemModel> { Data = page, Total = totalCount, CurrentPage = filter.CurrentPage, PageSize = filter.PageSize };
    }

    /// <summary>
    /// Returns items whose barcode matches and that have at least one detail row in inventoryId
    /// with positive available quantity. Deleted items are not excluded, and results have no order.
    /// </summary>
    public async Task<IEnumerable<TResult>> GetItemsByBarCodeAsync<TResult>(string barcode, Guid inventoryId, System.Linq.Expressions.Expression<Func<Item, TResult>> target)
    {
        var query = _context.Items
            .Where(i => i.ItemMeasureUnits.Any(iu =>
                _context.InventoryDetails.Any(id => id.InventoryId == inventoryId && id.ItemId == i.Id && id.AvailableQuantity > 0) &&
                iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())))
            .Select(target);

        return await query.ToListAsync();
    }

    /// <summary>
    /// Returns an unexecuted query that callers embed as a subquery. It keeps details that pass
    /// AsInventoryDetails.Sellable and whose InventoryId has a row in Inventories.
    /// </summary>
    private IQueryable<InventoryDetail> SellableForSync() =>
        _context.InventoryDetails
            .Where(AsInventoryDetails.Sellable)
            .Where(d => _context.Inventories.Any(inv => inv.Id == d.InventoryId));

    /// <summary>
    /// Splits only on the space character, so tabs stay inside a word. Distinct keeps the first
    /// occurrence, and MaxSearchTerms then caps the count.
    /// </summary>
    internal static IEnumerable<string> SearchTerms(string name) =>
        name.Trim()
            .ToLower()
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Distinct()
            .Take(MaxSearchTerms);

    /// <summary>
    /// An empty id list returns at once without a database call. Deleted items are included, since
    /// there is no IsDeleted filter here.
    /// </summary>
    public async Task<List<CatalogSyncItemModel>> SyncCatalogByIdsAsync(IReadOnlyCollection<Guid> ids, CancellationToken cancellationToken = default)
    {
        if (ids.Count == 0)
            return new List<CatalogSyncItemModel>();

        return await _context.Items
            .AsNoTracking()
            .Where(i => ids.Contains(i.Id))
            .Select(AsItem.CatalogSyncModel(SellableForSync()))
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Follows SearchCatalogAsync, but deleted items can be included and pages are ordered by item
    /// number. Rows are projected by AsItem.CatalogSyncModel over the same sellable subquery.
    /// </summary>
    public async Task<PaginationModel<CatalogSyncItemModel>> SyncCatalogAsync(CatalogSyncFilterModel filter, CancellationToken cancellationToken = default)
    {
        var itemQuery = _context.Items.AsNoTracking();

        if (!filter.IncludeDeleted)
            itemQuery = itemQuery.Where(i => !i.IsDeleted);

        if (!string.IsNullOrWhiteSpace(filter.Barcode))
        {
            var barcode = filter.Barcode.Trim().ToLower();
            itemQuery = itemQuery.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode)));
        }

        if (!string.IsNullOrWhiteSpace(filter.Name))
            itemQuery = itemQuery.Where(NameMatchesAnyTerm(filter.Name));

        var sellable = SellableForSync();
        if (!filter.IncludeZeroQuantities)
            itemQuery = itemQuery.Where(i => sellable.Any(d => d.ItemId == i.Id));

        var totalCount = await itemQuery.CountAsync(cancellationToken);

        // Item number then Id gives a stable order for Skip/Take across calls.
        var page = await itemQuery
            .OrderBy(i => i.ItemNumber).ThenBy(i => i.Id)
            .Skip((filter.CurrentPage - 1) * filter.PageSize)
            .Take(filter.PageSize)
            .Select(AsItem.CatalogSyncModel(sellable))
            .ToListAsync(cancellationToken);

        return new PaginationModel<CatalogSyncItemModel> { Data = page, Total = totalCount, CurrentPage = filter.CurrentPage, PageSize = filter.PageSize };
    }

    /// <summary>
    /// Name search: at most eight distinct lowercase words, ORed; "Red red  cup" matches names
    /// holding "red" or "cup". A name that splits into no words matches nothing.
    /// </summary>
    private static Expression<Func<Item, bool>> NameMatchesAnyTerm(string name)
    {
        // The seed false is neutral for Or, so each added term only widens the match.
        var predicate = PredicateBuilder.New<Item>(false);
        foreach (var term in SearchTerms(name))
        {
            // Copied into a local so each expression captures its own term.
            var word = term;
            // Matches against the stored NameLower column, which the lowercased terms are compared
            // with.
            predicate = predicate.Or(i => i.NameLower.Contains(word));
        }
        return predicate;
    }

    /// <summary>
    /// A full batch's cursor also names its last item after the time ("time_itemId").
    /// </summary>
    private static string FormatCursor(DateTime value, Guid? afterItemId = null) => afterItemId is null ? value.ToString("O") : $"{value:O}_{afterItemId}";

    private static bool TryParseCursor(string cursor, out DateTime value, out Guid? afterItemId)
    {
        // A plain time gives one part, and a full-batch cursor gives time and item id. A second
        // part that is not a GUID makes afterItemId null, so the cursor is rejected. Three or more
        // parts are rejected too.
        var parts = cursor.Split('_');
        afterItemId = parts.Length == 2 && Guid.TryParse(parts[1], out var itemId) ? itemId : null;
        // RoundtripKind keeps the DateTimeKind written by the "O" format. A parsed default
        // DateTime still counts as unreadable and returns false.
        if ((parts.Length == 1 || afterItemId != null) && DateTime.TryParse(parts[0], null, System.Globalization.DateTimeStyles.RoundtripKind, out value))
            return value != default(DateTime);

        value = default;
        return false;
    }

    /// <summary>
    /// Items whose stock moved after the cursor, each with its current sellable stock. The window
    /// ends StockDeltaOverlapSeconds before now, so movements still being written are left to the
    /// next call; a missing or unreadable cursor asks the client for a full baseline.
    /// </summary>
    public async Task<StockDeltaResultModel> GetStockDeltaAsync(StockDeltaFilterModel filter, CancellationToken cancellationToken = default)
    {
        // Uses local time, so movement CreatedAt values are compared as local times.
        var upperBound = DateTime.Now.AddSeconds(-StockDeltaOverlapSeconds);

        // The baseline response carries no items. Its cursor starts the next call at upperBound.
        if (string.IsNullOrWhiteSpace(filter.Cursor) || !TryParseCursor(filter.Cursor, out var since, out var afterItemId))
            return new StockDeltaResultModel { Cursor = FormatCursor(upperBound), BaselineRequired = true };

        // Many movements of one item collapse to one row carrying its latest movement time, so
        // the cursor advances monotonically; rows of the cursor's time come after its item.
        var changed = await _context.ItemMovements.AsNoTracking()
            .Where(m => m.CreatedAt != null && (m.CreatedAt > since || afterItemId != null && m.CreatedAt == since && m.ItemMeasureUnit.ItemId.CompareTo(afterItemId.Value) > 0) && m.CreatedAt <= upperBound)
            .GroupBy(m => m.ItemMeasureUnit.ItemId)
            .Select(g => new { ItemId = g.Key, LastMovedAt = g.Max(m => m.CreatedAt!.Value) })
            .OrderBy(x => x.LastMovedAt).ThenBy(x => x.ItemId)
            .Take(filter.MaxItems + 1)
            .ToListAsync(cancellationToken);

        // The row beyond MaxItems only tells that more remain.
        var hasMore = changed.Count > filter.MaxItems;
        // Example: with MaxItems 100, a 101st row sets hasMore, and only the first 100 are kept.
        if (hasMore)
            changed = changed.Take(filter.MaxItems).ToList();

        // A full batch resumes after its last row, so each changed item is reached once.
        var nextCursor = hasMore && changed.Count > 0 ? FormatCursor(changed[^1].LastMovedAt, changed[^1].ItemId) : FormatCursor(upperBound);

        // The stock rows are fetched without ordering, so they need not follow the LastMovedAt
        // order of changed.
        var ids = changed.Select(x => x.ItemId).ToList();
        var sellable = SellableForSync();
        // Deleted items are kept and flagged, so a client can remove them locally.
        var rows = await _context.Items.AsNoTracking()
            .Where(i => ids.Contains(i.Id))
            .Select(i => new StockDeltaItemModel
            {
                Item = new KeyValuePair { Key = i.Id, Value = i.Name },
                IsDeleted = i.IsDeleted,
                StockQuantity = sellable.Where(d => d.ItemId == i.Id).Sum(d => (decimal?)d.AvailableQuantity) ?? 0
            })
            .ToListAsync(cancellationToken);

        // When nothing changed, Items is empty, and the cursor moves up to upperBound without an
        // item id.
        return new StockDeltaResultModel { Items = rows, Cursor = nextCursor, HasMore = hasMore };
    }

}
