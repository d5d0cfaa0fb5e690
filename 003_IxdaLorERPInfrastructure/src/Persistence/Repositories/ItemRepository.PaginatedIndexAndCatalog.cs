/*
 * Builds two paged item listings for the item repository. The index query starts from a
 * caller-supplied predicate, narrows it with every non-empty filter field, counts the matches and
 * returns one name-ordered page of summary rows. The catalog query applies the filter's ordering
 * spec to non-sizing items and hands their count and full list to TransformToCatalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Infrastructure.Persistence;
using Store = IxdaLor.ERP.Core.Entities.ItemComponent;
using Repositories = IxdaLor.ERP.Application.IRepositories;
using Models = IxdaLor.ERP.Core.Models.ItemComponent;
using System.ComponentModel.Design.Serialization;
using System.Data;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using System.Linq.Expressions;
using MediatR;
using System.Collections.Concurrent;
using EntityFramework.Exceptions.Common;
using System.Threading.Channels;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class ItemRepository : Repository<Store.Item>, IItemRepository
    {
        public async Task<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<Core.Models.ItemComponent.Item.IndexModel>> IndexPaginatedWithModelAsync(Core.Models.ItemComponent.FilterModel model, Expression<Func<Core.Entities.ItemComponent.Item, bool>> predicate)
        {
            // Zero-based row offset, e.g. page 3 with page size 20 gives 40.
            int start = (model.CurrentPage - 1) * model.PageSize;
            // Read-only query with no change tracking, with Category loaded; the caller's
            // predicate applies before any filter below.
            IQueryable<Core.Entities.ItemComponent.Item> query = _context.Items.AsNoTracking().Include(i => i.Category).Where(predicate);
            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // Lowering both sides gives a case-insensitive substring match.
                query = query.Where(c => c.Name.ToLower().Contains(model.Name.ToLower()));
            }
            if (!string.IsNullOrWhiteSpace(model.Search))
            {
                string term = model.Search.ToLower();
                // A row matches if the term appears in its name, in its item number as text, or in
                // any barcode of any of its measure units.
                query = query.Where(c =>
                    c.Name.ToLower().Contains(term) || c.ItemNumber.ToString().Contains(term) || c.ItemMeasureUnits
                    .Any(u => u.BarcodesV2.Any(b => b.Value.ToLower().Contains(term))));
            }
            if (!string.IsNullOrWhiteSpace(model.Country))
            {
                query = query.Where(c => c.Country.ToLower().Contains(model.Country.ToLower()));
            }
            if (!string.IsNullOrWhiteSpace(model.CategoryName))
            {
                // Unlike the other text filters, no lowering is done here.
                query = query.Where(c => c.Category.Name.Contains(model.CategoryName));
            }
            if (!string.IsNullOrWhiteSpace(model.Barcode))
            {
                query = query.Where(a => a.ItemMeasureUnits.Any(b => b.BarcodesV2.Any(b => b.Value.ToLower().Contains(model.Barcode.ToLower()))));
            }
            if (!string.IsNullOrWhiteSpace(model.Tariff))
            {
                query = query.Where(c => c.Tariff.ToLower().Contains(model.Tariff.ToLower()));
            }
            if (model.ItemNumber > 0)
            {
                // Digit substring match, so a filter of 12 also finds items 120 and 312.
                query = query.Where(c => c.ItemNumber.ToString().Contains(model.ItemNumber.ToString()));
            }
            // Only an explicit true turns this filter on.
            if (model.WithoutImage == true)
            {
                query = query.Where(c => c.Image == null);
            }
            // Counted before paging, so Total covers all matches rather than just this page.
            int total = await query.CountAsync();
            // Ordering by name before Skip and Take keeps page contents consistent between
            // requests.
            List<Core.Models.ItemComponent.Item.IndexModel> data = await query.Select(i => new Core.Models.ItemComponent.Item.IndexModel
            {
                Id = i.Id,
                Name = i.Name,
                Number = i.ItemNumber,
                Country = i.Country,
                Sizelevel = i.Sizelevel,
                CategoryName = i.Category.Name,
                Tariff = i.Tariff,
                IsSizing = i.IsSizing
            }).OrderBy(i => i.Name).Skip(start).Take(model.PageSize).ToListAsync();
            IxdaLor.ERP.Core.Models.Pagination.PaginationModel<Core.Models.ItemComponent.Item.IndexModel> let = new IxdaLor.ERP.Core.Models.Pagination.PaginationModel<Core.Models.ItemComponent.Item.IndexModel>
            {
                Data = data,
                Total = total
            };
            return let;
        }

        public async Task<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<CatalogItemModel>> GetCatalogItemsPaginatedAsync(CatalogFilterModel filter, CancellationToken cancellationToken)
        {
            // The query is built twice from the same spec: C# evaluates the arguments left to
            // right, so the count of non-sizing items runs before the list query.
            return await TransformToCatalog(await GetOrderSpec(filter).Apply(_context.Items.AsNoTracking()).Where(i => i.IsSizing == false).CountAsync(), await GetOrderSpec(filter).Apply(_context.Items.AsNoTracking()).Where(i => i.IsSizing == false).ToListAsync(cancellationToken));
        }
    }
}
