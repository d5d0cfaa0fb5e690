using Microsoft.EntityFrameworkCore;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        public async Task<IEnumerable<CustomDamageModelV2>> GetInventoryDetailsAsync(bool getAll, Guid? inventoryId, Guid? lockerId, int number = 0,
            Expression<Func<InventoryDetail, bool>>? predicate = null)
        {
            // Rows are ordered by DateCreated and loaded before projecting, so the mapping runs in
            // memory. With getAll false, number 0 keeps only rows that are not Removed or
            // Complete; any other number keeps only rows with that Number. Null inventoryId or
            // lockerId still goes into the equality test.
            var details = (await _context.InventoryDetails
            .Where(x => (x.InventoryId == inventoryId) && (x.LockerId == lockerId) && (getAll ? true : (number == 0 ? x.StatusI != Status.Removed && x.StatusI != Status.Complete : x.Number == number)))
            .Where(predicate ?? (x => true))
            .OrderBy(x => x.DateCreated).ToListAsync()).Select(inv => new CustomDamageModelV2()
            {
                Id = inv.Id,
                ItemId = inv.ItemId,
                ItemImage = inv.Item.ItemImage,
                ItemName = inv.Item.Name,
                NameUnitMeasure = inv.ItemMeasureUnit.NameWithFactor,
                Quantity = inv.Quantity,
                Date = inv.DateCreated,
                OrigenNumber = inv.Item.OrigenNumber?.Name,
                Status = inv.StatusI,
                Category = inv.Item.Category.Name,
                IsKit = inv.Item.IsKit == true,
            }).ToList();
            return details;
        }

        public async Task<IEnumerable<CustomDamageModelV3>> GetInventoryDetailsV3Async(bool getAll, Guid? inventoryId, Guid? lockerId, int number = 0,
            Expression<Func<InventoryDetail, bool>>? predicate = null)
        {
            // This uses the same filter and order as GetInventoryDetailsAsync, and also fills the
            // quantity and DateCreated fields.
            var sourceQuery =  _context.InventoryDetails
            .Where(x => (x.InventoryId == inventoryId) && (x.LockerId == lockerId) && (getAll ? true : (number == 0 ? x.StatusI != Status.Removed && x.StatusI != Status.Complete : x.Number == number)))
            .Where(predicate ?? (x => true))
            .OrderBy(x => x.DateCreated);

            var details = (await  sourceQuery.ToListAsync()).Select(inv => new CustomDamageModelV3()
            {
                Id = inv.Id,
                ItemId = inv.ItemId,
                ItemImage = inv.Item.ItemImage,
                ItemName = inv.Item.Name,
                NameUnitMeasure = inv.ItemMeasureUnit.NameWithFactor,
                Quantity = inv.Quantity,
                Date = inv.DateCreated,
                OrigenNumber = inv.Item.OrigenNumber?.Name,
                Status = inv.StatusI,
                Category = inv.Item.Category.Name,
                IsKit = inv.Item.IsKit == true,
                DateCreated = inv.DateCreated,
                QuantityIssued = inv.QuantityIssued,
                QuantityReceived = inv.QuantityReceived,
                QuantityPending = inv.QuantityPending
            }).ToList();
            return details;
        }

        /// <summary>
        /// Search inventory detail by item search term (name, barcode, origen number).
        ///
        ///   Stage 0 (exact barcode): equality-only EXISTS over the barcode Value column.
        ///   Stage 1 (prefix barcode): LIKE 'X%'.
        ///   Stage 2-4 (catalog-decomposition): if Stages 0/1 return zero, decompose the search into
        ///   three queries that build the matching ItemId set in C#, then run a
        ///   `WHERE i.ItemId IN (@list)` against InventoryDetails. The multi-EXISTS over
        ///   the joined graph is only executed when the matching ItemId set has more than
        ///   <see cref="SearchDecompositionIdCap"/> entries. The barcode branch is skipped when the
        ///   search term contains non-digit characters and every stored barcode Value is numeric.
        /// </summary>
        private async Task<IQueryable<InventoryDetail>> ApplyItemSearchAsync(IQueryable<InventoryDetail> source, string searchItem)
        {
            // The term is trimmed and lowercased once. Every stage compares against this
            // lowercased form, including barcode Value, which is not lowercased.
            var searchTerm = searchItem.Trim().ToLower();
            if (searchTerm.Length == 0)
                return source;

            // Stage 0: Exact barcode match — covers the most common scan-input.
            var exact = source.Where(i => i.Item.ItemMeasureUnits.Any(c => c.BarcodesV2.Any(b => b.Value == searchTerm)));
            // Each stage returns as soon as it finds any row, so a single exact barcode hit hides
            // the prefix and name matches.
            if (await exact.AnyAsync())
                return exact;

            // Stage 1: Prefix barcode match.
            var byBarcodePrefix = source.Where(i =>
                i.Item.ItemMeasureUnits.Any(c => c.BarcodesV2.Any(
                    b => b.Value.StartsWith(searchTerm))));
            // A prefix match on barcode also wins over name and origin-number matches.
            if (await byBarcodePrefix.AnyAsync())
                return byBarcodePrefix;

            // Stage 2: Catalog-driven decomposition. Three single-purpose queries.
            var byNameIds = await _context.Items
                .AsNoTracking()
                .Where(i => i.NameLower.Contains(searchTerm))
                .Select(i => i.Id)
                .Take(SearchDecompositionIdCap + 1)
                .ToListAsync();

            // Skip the barcode query when the term has non-digit characters and every stored barcode is numeric.
            var tokenHasAlpha = searchTerm.Any(c => !char.IsDigit(c));
            // The probe only runs when the term holds a non-digit. A term of all digits never
            // skips the barcode query and never touches the cache.
            var skipBarcodeBranch = tokenHasAlpha && await AllBarcodesNumericAsync();

            // Each id list takes one more than SearchDecompositionIdCap. If the merged, distinct
            // list is then longer than the cap, the search falls through to Stage 4.
            List<Guid> byBarcodeIds = skipBarcodeBranch ? [] :
                await _context.Set<Barcode>()
                .AsNoTracking()
                .Where(b => b.Value.Contains(searchTerm))
                .Select(b => b.ItemMeasureUnit.ItemId)
                .Distinct()
                .Take(SearchDecompositionIdCap + 1)
                .ToListAsync();

            var byOriginNumberIds = await _context.Items
                .AsNoTracking()
                .Where(i => i.OrigenNumber != null && i.OrigenNumber.Name.Contains(searchTerm))
                .Select(i => i.Id)
                .Take(SearchDecompositionIdCap + 1)
                .ToListAsync();

            // Duplicates are removed before the cap check, so an item that matches by name and by
            // barcode counts once.
            var matchedItemIds = byNameIds.Concat(byBarcodeIds).Concat(byOriginNumberIds).Distinct().ToList();

            // Stage 3 (fast): catalog matches a bounded number of items → IN-list query.
            if (matchedItemIds.Count <= SearchDecompositionIdCap)
                return source.Where(i => matchedItemIds.Contains(i.ItemId));

            // Stage 4 (fallback): high-cardinality catalog match — keep the original WHERE
            // shape for unusual searches (e.g. very generic prefixes).
            if (skipBarcodeBranch)
                return source.Where(i =>
                    i.Item.NameLower.Contains(searchTerm) ||
                    (i.Item.OrigenNumber != null && i.Item.OrigenNumber.Name.Contains(searchTerm)));

            return source.Where(i =>
                i.Item.NameLower.Contains(searchTerm) ||
                // Do not use LOWER(): LOWER(b.Value) blocks the index on Value
                i.Item.ItemMeasureUnits.Any(c => c.BarcodesV2.Any(b => b.Value.Contains(searchTerm))) ||
                (i.Item.OrigenNumber != null && i.Item.OrigenNumber.Name.Contains(searchTerm)));
        }

        /// <summary>FilterModelV3-based search using ItemId decomposition + InventoryDetail.ItemId IN (...).</summary>
        public async Task<PaginationModel<CustomDamageModelV3>> SearchItemV3Async(FilterModelV3 model)
        {
            const int badgeCapDistinctItems = 25;
            const int badgeMaxScanRows = 8_000;

            // A given model.Status filters on that status alone. Without one, Removed and Complete
            // rows are left out.
            var source = _context.InventoryDetails
                .Where(i => i.InventoryId == model.InventoryId && i.LockerId == model.LockerId
                    && (model.Status != null || (i.StatusI != Status.Removed && i.StatusI != Status.Complete)))
                .Where(i => model.Status == null || (i.StatusI == model.Status));

            // Adjust runs before SearchItem and the paging values are read, so the search and the
            // slice use the adjusted model.
            model.Adjust();
            if (!string.IsNullOrWhiteSpace(model.SearchItem))
                source = await ApplyItemSearchAsync(source, model.SearchItem);

            var filtered = source
                .Where(i => (model.OriginNumber == null || model.OriginNumber == ""
                        || i.Item.OrigenNumber.Name.ToLower().Contains(model.OriginNumber.ToLower()))
                    && (model.Category == null || model.Category == ""
                        || i.Item.Category.Name.ToLower().Contains(model.Category.ToLower()))
                    && (model.Kit == null || model.Kit == string.Empty
                        || (model.Kit == "1" && i.Item.IsKit == true)
                        || (model.Kit == "0" && i.Item.IsKit != true)));

            // Validamos largos conjuntos sin `CountAsync` irrestricto.
            const int countDetailRowsProbeLimit = 2_000_001;
            // The count stops at countDetailRowsProbeLimit, so rowsThisLocker is never more than
            // 2,000,001 even when more rows match.
            int rowsThisLocker = await filtered.Take(countDetailRowsProbeLimit).CountAsync();

            // Paging is newest first, while the list methods above return oldest first. Without
            // values, Skip defaults to 0 and Take to 50.
            var sliceItems = filtered
                .OrderByDescending(i => i.DateCreated)
                .Skip(model.Skip ?? 0)
                .Take(model.Take ?? 50)
                .AsNoTracking();

            var watchPageMaterialize = System.Diagnostics.Stopwatch.StartNew();

            // Rows are loaded first and mapped in memory. The navigation properties read here
            // (Item, ItemMeasureUnit, Category, BarcodesV2) must be loaded by then.
            var list = (await sliceItems.ToListAsync()).Select(inv => new CustomDamageModelV3
            {
                Id = inv.Id,
                ItemId = inv.ItemId,
                ItemImage = inv.Item.ItemImage,
                ItemName = inv.Item.Name,
                NameUnitMeasure = inv.ItemMeasureUnit.NameWithFactor,
                Quantity = inv.Quantity,
                Date = inv.DateCreated,
                OrigenNumber = inv.Item.OrigenNumber?.Name,
                Status = inv.Status,
                Category = inv.Item.Category.Name,
                IsKit = inv.Item.IsKit == true,
                DateCreated = inv.DateCreated,
                QuantityIssued = inv.QuantityIssued,
                QuantityReceived = inv.QuantityReceived,
                QuantityPending = inv.QuantityPending,
                ReadOnly = (inv.ItemMeasureUnit.BarcodesV2.Count == 0 && inv.Item.IsKit == null) || (KitsDetails.Where(x => x.Count != 0 && x.Item != null && x.Item.IsKit != null && x.Count == x.Item.KitsDetails.Where(i => i.Child != null && i.Child.IsKit == null && i.ParentId == x.ParentId).Count()).Select(i => i.Item).Contains(inv.Item)) == true
            }).ToList();

            var mat = watchPageMaterialize.ElapsedMilliseconds;
            System.Diagnostics.Trace.TraceInformation(
                "SearchItemV3Async materialize {0} ms rows={1}.", mat, list.Count);

            // The distinct-item count is run only for small result sets. Above badgeMaxScanRows
            // (8,000) rows, or when more than badgeCapDistinctItems (25) distinct items are
            // probed, the row count is returned instead. The total is then the number of detail
            // rows, not the number of items.
            int totalItems = rowsThisLocker > badgeMaxScanRows
                    ? rowsThisLocker
                    : await filtered
                        .Select(i => (Guid?)i.ItemId)
                        .Distinct()
                        .Take(badgeCapDistinctItems + 1)
                        .CountAsync() is var distinctCap
                        && distinctCap > badgeCapDistinctItems
                    ? rowsThisLocker
                    : await filtered.Select(i => i.ItemId).Distinct().CountAsync();

            return new PaginationModel<CustomDamageModelV3>(list, totalItems);
        }

        /// <summary>
        /// Clears the cached probe for every database. Call it after barcodes change so the numeric
        /// check runs again.
        /// </summary>
        public static void InvalidateBarcodeCharsetCache() => _barcodesNumericByDatabase.Clear();

        /// <summary>
        /// Probe once per connection string: are all barcode codes numeric-only? This matches a
        /// catalog profile where the token search can safely skip the barcode branch.
        /// Invalidation is explicit via <see cref="InvalidateBarcodeCharsetCache"/>.
        /// </summary>
        private async Task<bool> AllBarcodesNumericAsync()
        {
            // The cache is keyed by connection string, so each database gets its own probe result.
            // A null connection string shares the key of an empty one.
            var ck = _context.Database.GetConnectionString() ?? string.Empty;

            if (_barcodesNumericByDatabase.TryGetValue(ck, out var existing))
                return existing == 1;

            int result;
            try
            {
                // The LIKE pattern matches any Value holding a character outside 0-9. Finding even
                // one row gives -1, so the barcode branch can no longer be skipped.
                result = await _context.Set<Barcode>()
                    .AsNoTracking()
                    .Where(b => EF.Functions.Like(b.Value, "%[^0-9]%"))
                    .AnyAsync()
                    ? -1
                    : 1;
            }
            catch
            {
                // A failed probe is stored as -1, the same as "not all numeric". The barcode
                // branch then stays on until InvalidateBarcodeCharsetCache is called.
                result = -1;
            }

            _barcodesNumericByDatabase[ck] = result;
            return result == 1;
        }

        public async Task ResyncItemNamesAsync(Guid? itemId = null)
        {
            // Only rows whose Name, NameLower or IsKit differ from the item, or are null, get
            // updated. Rows whose Name starts with cache_miss_ are never touched. A null itemId
            // updates all items. IsKit is set to 1 whenever the item's IsKit is not null.
            await _context.Database.ExecuteSqlInterpolatedAsync(
            $@"
UPDATE id
SET    id.Name       = i.Name,
       id.NameLower  = i.NameLower,
       id.IsKit      = CAST(CASE WHEN i.IsKit IS NULL THEN 0 ELSE 1 END AS bit)
FROM   [IxdaLor.ERP].[InventoryDetails] id
JOIN   [IxdaLor.ERP].[Items]           i  ON i.Id  = id.ItemId
WHERE  ({itemId} IS NULL OR id.ItemId = {itemId})
  AND  ISNULL(id.Name, N'') NOT LIKE  N'cache_miss_%'
  AND  (id.Name   IS NULL OR ISNULL(id.Name,N'')               <> i.Name
       OR id.NameLower IS NULL OR ISNULL(id.NameLower,N'')     <> i.NameLower
       OR id.IsKit    <> CAST(CASE WHEN i.IsKit IS NULL THEN 0 ELSE 1 END AS bit))"
            );
        }
    }
}
