using Microsoft.EntityFrameworkCore;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Extensions.ItemDamages;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Batches of one inventory for damage and adjustment entry, oldest first. With getAll
        /// false, number 0 keeps the batches in stock and any other number the batches that
        /// adjustment number produced. The locker is the item's; null applies no locker filter.
        /// </summary>
        public async Task<IEnumerable<CustomDamageModelV2>> GetInventoryDetailsAsync(bool getAll, Guid? inventoryId, Guid? lockerId, int number = 0,
            Expression<Func<InventoryDetail, bool>>? predicate = null)
        {
            return await InventoryDetailsFor(getAll, inventoryId, lockerId, number, predicate)
                .Select(AsItemDamage.DamageModelV2)
                .ToListAsync();
        }



        private IQueryable<InventoryDetail> InventoryDetailsFor(bool getAll, Guid? inventoryId, Guid? lockerId, int number,
            Expression<Func<InventoryDetail, bool>>? predicate)
        {
            var query = _context.InventoryDetails.Where(x => x.InventoryId == inventoryId);
            if (lockerId.HasValue)
                query = query.Where(x => x.Item.LockerId == lockerId);
            if (!getAll)
                query = number == 0
                    ? query.Where(x => x.AvailableQuantity > 0)
                    : query.Where(x => x.ItemDamageDetail != null && x.ItemDamageDetail.ItemDamage.Number == number);
            return query.Where(predicate ?? (x => true)).OrderBy(x => x.Id);
        }

        public async Task<IEnumerable<CustomDamageModelV3>> GetInventoryDetailsV3Async(bool getAll, Guid? inventoryId, Guid? lockerId, int number = 0,
            Expression<Func<InventoryDetail, bool>>? predicate = null)
        {
            return (await GetInventoryDetailsAsync(getAll, inventoryId, lockerId, number, predicate)).Select(ToV3).ToList();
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

        /// <summary>
        /// The adjustment batches matching the filter (see AdjustmentSourceAsync), one page of
        /// rows ordered by item name and expiry.
        /// </summary>
        public async Task<PaginationModel<CustomDamageModelV3>> SearchItemV3Async(FilterModelV3 model)
        {
            var source = await AdjustmentSourceAsync(model);
            var total = await source.CountAsync();
            var rows = await source
                .OrderBy(i => i.Item.Name).ThenBy(i => i.ItemExpiryDate)
                .Skip((model.CurrentPage - 1) * model.PageSize)
                .Take(model.PageSize)
                .Select(AsItemDamage.DamageModelV2)
                .ToListAsync();

            return new PaginationModel<CustomDamageModelV3> { Data = rows.Select(ToV3).ToList(), Total = total, CurrentPage = model.CurrentPage, PageSize = model.PageSize };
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
            // Only rows whose ItemName (the sort key) differs from the item's name, or is null, get
            // updated. A null itemId updates all items.
            await _context.Database.ExecuteSqlInterpolatedAsync(
            $@"
UPDATE id
SET    id.ItemName   = i.Name
FROM   [InventoryDetails] id
JOIN   [Items]           i  ON i.Id  = id.ItemId
WHERE  ({itemId} IS NULL OR id.ItemId = {itemId})
  AND  (id.ItemName IS NULL OR ISNULL(id.ItemName,N'')         <> i.Name)"
            );
        }
    }
}
