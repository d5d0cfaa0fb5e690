/*
 * Builds two paged, filtered inventory reports from inventory detail rows: one for type 1 entries
 * joined to user, product, optional product detail and reason, and one for type 2 entries joined
 * to user and reason. Each method composes its query, adds only the filters whose values are set
 * in the shared filter model, counts the matches, then orders them newest first and takes one
 * page. The count and the page are returned together in a pagination model, and the filter and
 * paging steps are identical in both methods.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Infrastructure.Persistence.DBContext;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        public async Task<PaginationModel<CustomDamageModelV3>> GetAllDamageByFilterV3(FilterModelV3 model)
        {
            // The user, product and reason joins are inner joins, so an entry appears only if those
            // rows exist; the product detail join is a left join. Type 1 entries are damage write-offs.
            var query = from i in _context.InventoryDetails
                        join u in _context.Users on i.UserId equals u.Id
                        join p in _context.Products on i.ProductId equals p.Id
                        join pd in _context.ProductDetails on i.ProductDetailId equals pd.Id into pdGroup
                        from pd in pdGroup.DefaultIfEmpty()
                        join iR in _context.InventoryReasons on i.ReasonId equals iR.Id
                        where i.InventoryTypeId == 1
                        select new
                        {
                            // IsOnline is "Yes" only when the entry references a product detail;
                            // otherwise the left join gives no detail row, ProductSKU is null, and
                            // the page projection shows "-" in its place.
                            InventoryDetail = i,
                            UserFullName = u.FullName,
                            ProductDescription = p.Description,
                            ProductSKU = pd.SKU,
                            DamageType = iR.Reason,
                            IsOnline = i.ProductDetailId == null ? "No" : "Yes"
                        };

            // The date range applies only when both bounds are set, so one bound on its own is
            // ignored; comparing whole dates makes both ends inclusive, e.g. 3 March to 5 March
            // keeps an entry at 5 March 23:59.
            if (model.FromDate.HasValue && model.ToDate.HasValue)
                query = query.Where(x => x.InventoryDetail.ActionDate.Date >= model.FromDate.Value.Date &&
                                       x.InventoryDetail.ActionDate.Date <= model.ToDate.Value.Date);

            // Each optional filter narrows the query further, so all set filters must hold
            // together.
            if (model.UserId.HasValue)
                query = query.Where(x => x.InventoryDetail.UserId == model.UserId.Value);

            if (model.LocationId.HasValue)
                query = query.Where(x => x.InventoryDetail.LocationId == model.LocationId.Value);

            if (model.ProductId.HasValue)
                query = query.Where(x => x.InventoryDetail.ProductId == model.ProductId.Value);

            // The count runs before Skip and Take, so RecordsFound covers every filtered match,
            // not just the returned page.
            var totalRecords = await query.CountAsync();

            // PageNumber is one-based: page 3 with PageSize 20 skips 40 rows and takes the next
            // 20, with newest ActionDate first.
            var items = await query
                .OrderByDescending(x => x.InventoryDetail.ActionDate)
                .Skip((model.PageNumber - 1) * model.PageSize)
                .Take(model.PageSize)
                .Select(x => new CustomDamageModelV3
                {
                    InventoryId = x.InventoryDetail.Id,
                    ProductId = x.InventoryDetail.ProductId,
                    UserFullName = x.UserFullName,
                    Description = x.ProductDescription,
                    SKU = x.IsOnline == "No" ? "-" : x.ProductSKU,
                    DamageType = x.DamageType,
                    IsOnline = x.IsOnline,
                    From = x.InventoryDetail.From,
                    To = x.InventoryDetail.To,
                    ActionDate = x.InventoryDetail.ActionDate
                })
                .ToListAsync();

            // TotalPages rounds up, e.g. 45 records at 20 per page gives 2.25, which becomes 3; no
            // records gives 0.
            return new PaginationModel<CustomDamageModelV3>
            {
                Records = items,
                RecordsFound = totalRecords,
                TotalPages = (int)Math.Ceiling(totalRecords / (double)model.PageSize),
                CurrentPage = model.PageNumber,
                RecordsPerPage = model.PageSize,
            };
        }

        public async Task<PaginationModel<CustomAdjustmentModelV3>> GetAllAdjustmentByFilterV3(FilterModelV3 model)
        {
            // Only user and reason are inner-joined here, so an adjustment is listed only when
            // both rows exist; the product filter below compares the stored ProductId directly,
            // without any product join.
            var query = from i in _context.InventoryDetails
                        join u in _context.Users on i.UserId equals u.Id
                        join iR in _context.InventoryReasons on i.ReasonId equals iR.Id
                        where i.InventoryTypeId == 2
                        select new
                        {
                            InventoryDetail = i,
                            UserFullName = u.FullName,
                            AdjustmentType = iR.Reason
                        };

            if (model.FromDate.HasValue && model.ToDate.HasValue)
                query = query.Where(x => x.InventoryDetail.ActionDate.Date >= model.FromDate.Value.Date &&
                                       x.InventoryDetail.ActionDate.Date <= model.ToDate.Value.Date);

            if (model.UserId.HasValue)
                query = query.Where(x => x.InventoryDetail.UserId == model.UserId.Value);

            if (model.LocationId.HasValue)
                query = query.Where(x => x.InventoryDetail.LocationId == model.LocationId.Value);

            if (model.ProductId.HasValue)
                query = query.Where(x => x.InventoryDetail.ProductId == model.ProductId.Value);

            // As in the damage report, counting before paging keeps RecordsFound the total number
            // of filtered matches.
            var totalRecords = await query.CountAsync();

            // Paging follows the same one-based rule as the damage report, newest entries first.
            var items = await query
                .OrderByDescending(x => x.InventoryDetail.ActionDate)
                .Skip((model.PageNumber - 1) * model.PageSize)
                .Take(model.PageSize)
                .Select(x => new CustomAdjustmentModelV3
                {
                    InventoryId = x.InventoryDetail.Id,
                    UserFullName = x.UserFullName,
                    Quantity = x.InventoryDetail.Action == "Remove" ?
                          $"-{x.InventoryDetail.Quantity}" : $"+{x.InventoryDetail.Quantity}",
                    AdjustmentType = x.AdjustmentType,
                    ProductId = x.InventoryDetail.ProductId,
                    ActionDate = x.InventoryDetail.ActionDate
                })
                .ToListAsync();

            // Page totals round up in the same way, e.g. 41 records at 20 per page gives 3 pages.
            return new PaginationModel<CustomAdjustmentModelV3>
            {
                Records = items,
                RecordsFound = totalRecords,
                TotalPages = (int)Math.Ceiling(totalRecords / (double)model.PageSize),
                CurrentPage = model.PageNumber,
                RecordsPerPage = model.PageSize,
            };
        }
    }
}
