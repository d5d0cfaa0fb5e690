/*
 * Serves item movement records from the database through Entity Framework Core. SearchAsync
 * filters movements by date, department, product, type and inventory, then returns one projected
 * page together with the full match count and value total. StampRunningBalancesAsync then fills
 * on-hand quantities before and after each returned row. It starts from each item's current
 * inventory total and walks back through every stored movement of that item. The Find methods look
 * up movements by type, operation number and measure unit or source detail, and
 * IsItemHasMovementAsync reports whether an item has any movement.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Extensions.ItemMovements;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemMovements
{
    public class ItemMovementRepository : Repository<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement>, IItemMovementRepository
    {
        /// <summary>
        /// Holds the same context passed to the base repository, for the queries below.
        /// </summary>
        private readonly ERPDbContext _context;

        public ItemMovementRepository(ERPDbContext context) : base(context) { _context = context; }

        public async Task<PaginationModel<TResult>> SearchAsync<TResult>(IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement.FilterModel model, Expression<Func<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement, TResult>> target)
        {

            // Pages are numbered from 1: CurrentPage 3 with PageSize 20 skips 40 rows, and page 1
            // skips none.
            var skip = (model.CurrentPage - 1) * model.PageSize;
            // The barcode field is used only for barcode searches. Every other search mode reads
            // SearchItem.
            var SearchValue = model.ProductSearch == Core.Models.Enums.ItemDamages.ProductSearch.ByBarcode ? model.ItemBarcode : model.SearchItem;


            // The parsed number lets the barcode filter also match an item number exactly. Text
            // that is not numeric leaves barcodeInt at 0.
            int.TryParse(SearchValue, out var barcodeInt);
            // The order is fixed before any filter so that Skip and Take page through a stable
            // sequence: calendar day, then creation time, then Id as the final tie-break.
            IQueryable<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement> itemMovements = _context.ItemMovements.AsNoTracking().Include(i => i.ItemMeasureUnit).ThenInclude(i => i.Item).OrderBy(i => i.Date.Date).ThenBy(i => i.CreatedAt).ThenBy(i => i.Id);


            // Only the date parts are compared, inclusive at both ends. A DateFrom of the 1st at
            // 15:00 still admits movements from the 1st at 00:00.
            itemMovements = itemMovements.Where(i => i.Date.Date >= model.DateFrom.Date && i.Date.Date <= model.DateTo.Date);
            if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
            {
                var ids = model.DepartmentIds.ToList();
                // Movements with no department are dropped whenever a department filter is given.
                itemMovements = itemMovements.Where(i => i.DepartmentId.HasValue && ids.Contains(i.DepartmentId.Value));
            }

            // Case-insensitive prefix match on the item name.
            if (model.ProductSearch == Core.Models.Enums.ItemDamages.ProductSearch.ByName && !string.IsNullOrEmpty(SearchValue))
                itemMovements = itemMovements.Where(i => i.ItemMeasureUnit.Item.Name.ToLower().StartsWith(SearchValue.ToLower()));

            // A movement matches if any barcode of its measure unit starts with the trimmed,
            // lowercased search text, or if the item number equals the parsed value.
            if (model.ProductSearch == Core.Models.Enums.ItemDamages.ProductSearch.ByBarcode && !string.IsNullOrEmpty(SearchValue))
                itemMovements = itemMovements.Where(i => i.ItemMeasureUnit.BarcodesV2.Any(b => b.Value.ToLower().Trim().StartsWith(SearchValue.ToLower().Trim())) || i.ItemMeasureUnit.Item.ItemNumber == barcodeInt);

            if (model.ItemId.HasValue)
                itemMovements = itemMovements.Where(i => i.ItemMeasureUnit.ItemId == model.ItemId.Value);

            // All means no filter on movement type.
            if (model.ItemMovementType != Core.Models.Enum.ItemMovements.ItemMovementType.All)
                itemMovements = itemMovements.Where(i => i.ItemMovementType == model.ItemMovementType);

            if (model.InventoryId.HasValue)
                itemMovements = itemMovements.Where(i => i.InventoryId == model.InventoryId.Value);

            // Count and value total cover the whole filtered set, not just the page. The cast to
            // decimal? makes an empty set sum to null, which becomes 0.
            var total = await itemMovements.CountAsync();
            var totalValue = await itemMovements.SumAsync(i => (decimal?)i.Value) ?? 0;
            // Projects through the caller's expression, then takes the requested page.
            var t = await itemMovements.Select(target).Skip(skip).Take(model.PageSize).ToListAsync();
            return new PaginationModel<TResult>() { Data = t, Total = total, TotalValue = totalValue, CurrentPage = model.CurrentPage, PageSize = model.PageSize };
        }

        /// <summary>
        /// Limits how many ledger rows StampRunningBalancesAsync loads into memory.
        /// </summary>
        private const int MaxLedgerRowsForRunningBalance = 50000;

        /// <summary>
        ///     Fills QuantityBefore/QuantityAfter on each row with the item's on-hand stock before/after that movement,
        ///     in database units, walking back from the item's current stock through its movements, newest first.
        /// </summary>
        public async Task StampRunningBalancesAsync(IEnumerable<IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement.OutputModel> rows)
        {
            // The balances are written onto the objects held in list.
            var list = rows as ICollection<IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement.OutputModel> ?? rows.ToList();
            var itemIds = list.Select(r => r.ItemId).Distinct().ToList();
            if (itemIds.Count == 0) return;

            // Loads every movement of the affected items, ignoring global query filters and the
            // search's date range, because the walk back from current stock must pass through all
            // of them. Taking one row over the cap shows when the cap is exceeded.
            var ledger = await _context.ItemMovements
                .IgnoreQueryFilters()
                .Where(m => itemIds.Contains(m.ItemMeasureUnit.ItemId))
                .Select(m => new LedgerEntry
                {
                    Id = m.Id,
                    ItemId = m.ItemMeasureUnit.ItemId,
                    ItemMovementType = m.ItemMovementType,
                    Quantity = m.Quantity,
                    PiecesPerUnit = m.ItemMeasureUnit.Quantity,
                    Date = m.Date,
                    CreatedAt = m.CreatedAt,
                    StoredBefore = m.QuantityBefore,
                    StoredAfter = m.QuantityAfter,
                })
                .Take(MaxLedgerRowsForRunningBalance + 1)
                .ToListAsync();

            // Beyond the cap the balances are left blank rather than approximated.
            if (ledger.Count > MaxLedgerRowsForRunningBalance) return;

            // Each item's current total stock, in database units.
            var currentStock = await _context.InventoryDetails
                .IgnoreQueryFilters()
                .Where(d => itemIds.Contains(d.ItemId))
                .GroupBy(d => d.ItemId)
                .Select(g => new { ItemId = g.Key, Quantity = g.Sum(d => d.AvailableQuantity) })
                .ToDictionaryAsync(g => g.ItemId, g => g.Quantity);

            // Maps a movement Id to its stock before and after that movement.
            var balances = new Dictionary<Guid, (decimal Before, decimal After)>();

            foreach (var itemGroup in ledger.GroupBy(m => m.ItemId))
            {
                // Same order as SearchAsync. CreatedAt falls back to Date when missing, and
                // SqlGuid orders Ids the way SQL Server compares uniqueidentifier values.
                var sorted = itemGroup.OrderBy(m => m.Date.Date)
                    .ThenBy(m => m.CreatedAt ?? m.Date)
                    .ThenBy(m => new SqlGuid(m.Id))
                    .ToList();

                // An item with no inventory detail rows starts from 0.
                decimal running = currentStock.TryGetValue(itemGroup.Key, out var start) ? start : 0m;

                // Walks from newest to oldest. Stock 10 with a newest delta of +4 gives (6, 10);
                // an older delta of −2 then gives (8, 6).
                for (int i = sorted.Count - 1; i >= 0; i--)
                {
                    // The first movement with no derivable delta ends the walk for this item,
                    // leaving it and all older movements unstamped.
                    if (!TryGetBaseDelta(sorted[i], out var delta))
                        break;

                    var before = running - delta;
                    balances[sorted[i].Id] = (before, running);
                    running = before;
                }
            }

            // Rows whose movement got no balance keep their existing values.
            foreach (var row in list)
            {
                if (balances.TryGetValue(row.Id, out var balance))
                {
                    row.QuantityBefore = balance.Before;
                    row.QuantityAfter = balance.After;
                }
            }
        }

        /// <summary>
        ///     True when <paramref name="entry"/> carries a signed net change in database units: either from its
        ///     movement type's direction, or from its stored quantity-before/after pair.
        /// </summary>
        private static bool TryGetBaseDelta(LedgerEntry entry, out decimal delta)
        {
            // With a known direction, 3 units of 12 pieces under sign −1 give a delta of −36.
            if (ItemMovementDirection.TryGetSign(entry.ItemMovementType, out var sign))
            {
                delta = sign * entry.Quantity * entry.PiecesPerUnit;
                return true;
            }
            // Otherwise the stored before/after pair gives the change, but only when both values
            // are present.
            if (entry.StoredBefore.HasValue && entry.StoredAfter.HasValue)
            {
                delta = entry.StoredAfter.Value - entry.StoredBefore.Value;
                return true;
            }
            delta = 0;
            return false;
        }

        /// <summary>
        /// Returns the first matching movement, or null. No ordering is applied.
        /// </summary>
        public async Task<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement> FindAsync(ItemMovementType itemMovementType, int operationNumber, Guid itemMeasureUnitId)
        {
            return await _context.ItemMovements.FirstOrDefaultAsync(im => im.ItemMovementType == itemMovementType && im.OperationNumber == operationNumber && im.ItemMeasureUnitId == itemMeasureUnitId);
        }

        public async Task<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement> FindBySourceDetailAsync(ItemMovementType itemMovementType, int operationNumber, Guid sourceDetailId, Guid itemMeasureUnitId)
        {
            // An exact source-detail match is preferred.
            var bySourceDetail = await _context.ItemMovements.FirstOrDefaultAsync(im => im.ItemMovementType == itemMovementType && im.OperationNumber == operationNumber && im.SourceDetailId == sourceDetailId);
            if (bySourceDetail != null)
                return bySourceDetail;

            // The fallback considers only rows without a source detail that share the measure
            // unit.
            return await _context.ItemMovements.FirstOrDefaultAsync(im => im.ItemMovementType == itemMovementType && im.OperationNumber == operationNumber && im.ItemMeasureUnitId == itemMeasureUnitId && im.SourceDetailId == null);
        }

        public async Task<List<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement>> FindAllBySourceDetailsAsync(ItemMovementType itemMovementType, int operationNumber, List<Guid> sourceDetailIds, List<Guid> itemMeasureUnitIds)
        {
            // Batch form of FindBySourceDetailAsync. Rows with a source detail match by that id
            // list, and rows without one match by measure unit list.
            return await _context.ItemMovements
                .Where(im => im.ItemMovementType == itemMovementType && im.OperationNumber == operationNumber
                    && ((im.SourceDetailId != null && sourceDetailIds.Contains(im.SourceDetailId.Value))
                        || (im.SourceDetailId == null && itemMeasureUnitIds.Contains(im.ItemMeasureUnitId))))
                .ToListAsync();
        }

        public async Task<List<IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements.ItemMovement>> FindAllAsync(ItemMovementType itemMovementType, int operationNumber, List<Guid> itemMeasureUnitIds)
        {
            // Matches the given type and operation number on any of the listed measure units.
            return await _context.ItemMovements
                .Where(im => im.ItemMovementType == itemMovementType && im.OperationNumber == operationNumber && itemMeasureUnitIds.Any(ui => ui == im.ItemMeasureUnitId))
                .ToListAsync();
        }

        public async Task<bool> IsItemHasMovementAsync(Guid itemId)
        {
            // Checks movements across all measure units of the item.
            return await _context.ItemMovements.AnyAsync(im => im.ItemMeasureUnit.ItemId == itemId);
        }

        /// <summary>
        /// In-memory row for the balance walk. PiecesPerUnit holds the measure unit's Quantity,
        /// which converts movement quantities into database units.
        /// </summary>
        private sealed class LedgerEntry
        {
            public Guid Id { get; set; }
            public Guid ItemId { get; set; }
            public ItemMovementType ItemMovementType { get; set; }
            public decimal Quantity { get; set; }
            public decimal PiecesPerUnit { get; set; }
            public DateTime Date { get; set; }
            public DateTime? CreatedAt { get; set; }
            public decimal? StoredBefore { get; set; }
            public decimal? StoredAfter { get; set; }
        }
    }
}
