/*
 * Searches non-deleted items for a paged catalog view: it narrows the item query by barcode, name
 * terms and availability, orders it by name, and projects each page row with summed available
 * pieces, a box size and its measure units with prices. The sellable source from SellableForSync
 * is used both as the availability filter and in the projection, so the two agree on what counts
 * as available.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Infrastructure.Persistence.Extensions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class ItemRepository(ApplicationDbContext context) : Repository<Item>(context), IItemRepository
    {
        public async Task<PaginationModel<CatalogItemModel>> SearchCatalogItems(CatalogFilterModel filter, CancellationToken cancellationToken)
        {

            DateTime now = DateTime.Now;
            var today = now.Date;
            var sellable = SellableForSync();


            var query = _context.Items.AsNoTracking()
                .Where(i => !i.IsDeleted);

            if (!string.IsNullOrWhiteSpace(filter.Barcode))
            {
                // The input is trimmed and lowercased, and stored barcode values are lowercased in
                // the query, so matching ignores case; " AB12 " matches "ab12".
                string barcode = filter.Barcode.Trim().ToLower();
                query = query.Where(i => i.ItemMeasureUnits.Any(mu => mu.BarcodesV2.Any(b => b.Value.ToLower() == barcode)));
            }

            if (!string.IsNullOrWhiteSpace(filter.Name))
            {
                // Each term from SearchTerms adds its own Where, so an item is kept only if its
                // NameLower contains every term.
                foreach (var term in SearchTerms(filter.Name!))
                    query = query.Where(i => i.NameLower.Contains(term));
            }

            // Unless IncludeZeroQuantities is set, only items with at least one row in the
            // sellable source are kept.
            if (!filter.IncludeZeroQuantities)
            {
                query = query.Where(i => sellable.Any(d => d.ItemId == i.Id));
            }

            var queryOrdered = query
                .OrderBy(i => i.Name);

            // AvailablePieces falls back to 0 when the sum is null. BoxSizeQuantity takes the
            // first unit quantity above 1, or the default value when there is none.
            var result = await queryOrdered.ToPaginatedAsync(filter, x => new CatalogItemModel
            {
                Item = new()
                {
                    Key = x.Id,
                    Value = x.Name
                },
                IsSizing = x.IsSizing,
                AvailablePieces = sellable
                    .Where(d => d.ItemId == x.Id)
                    .Sum(d => d.AvailableQuantity) ?? 0,
                BoxSizeQuantity = x
                    .ItemMeasureUnits
                    .Where(mu => mu.Quantity > 1)
                    .Select(mu => mu.Quantity)
                    .FirstOrDefault(),
                MeasureUnites = x.ItemMeasureUnits.Select(mu => new UnitsModel
                {
                    MeasureUnitId = mu.MeasureUnitId,
                    Name = mu.MeasureUnit.Name,
                    Barcode = mu.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                    PiceQuantity = mu.Quantity,
                    Price = mu.Price,
                    SecondPrice = mu.SecondPrice,
                    ThirdPrice = mu.ThirdPrice
                }).ToList()
            }, cancellationToken);

            return result;
        }
    }
}
