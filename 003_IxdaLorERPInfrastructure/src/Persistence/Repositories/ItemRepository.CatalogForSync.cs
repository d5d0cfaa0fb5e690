/*
 * Builds a paged, read-only catalog query for sync. Each optional filter in turn narrows the same
 * item query. The query is then sorted and handed to the pagination helper along with a projection
 * from the sellable set. That set also decides whether items with zero quantities are left out.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Infrastructure.Persistence.Extensions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class ItemRepository : Repository<Item>, IItemRepository
{
    public async Task<PaginationModel<CatalogSyncItemModel>> CatalogForSyncAsync(
    CatalogSyncFilterModel filter,
    CancellationToken cancellationToken)
    {
        // The sellable set is built once here and reused twice: by the quantity filter and by the
        // projection given to pagination.
        var sellable = SellableForSync();

        IQueryable<Item> query = _context.Items.AsNoTracking();

        if (!filter.IncludeDeleted)
            query = query.Where(i => !i.IsDeleted);

        if (!string.IsNullOrWhiteSpace(filter.Barcode))
        {
            // Both the input and the stored barcode values are lowered, so matching is
            // case-insensitive. An item matches if any barcode on any of its measure units equals
            // the input.
            var barcode = filter.Barcode.Trim().ToLower();
            query = query.Where(i => i.ItemMeasureUnits.Any(mu =>
                mu.BarcodesV2.Any(b => b.Value.ToLower() == barcode)));
        }

        if (!string.IsNullOrWhiteSpace(filter.Name))
        {
            // Each term adds its own Where, so the terms are ANDed. An item must contain every
            // term in its lowered name.
            foreach (var term in SearchTerms(filter.Name))
                query = query.Where(i => i.NameLower.Contains(term));
        }

        // Keeps only items that have at least one row in the sellable set.
        if (!filter.IncludeZeroQuantities)
            query = query.Where(i => sellable.Any(d => d.ItemId == i.Id));

        // Id breaks ties between equal names, which keeps page boundaries stable when several
        // items share a name.
        return await query
            .OrderBy(i => i.Name)
            .ThenBy(i => i.Id)
            .ToPaginatedAsync(filter, sellable.CatalogSyncModel(), cancellationToken);
    }
}
