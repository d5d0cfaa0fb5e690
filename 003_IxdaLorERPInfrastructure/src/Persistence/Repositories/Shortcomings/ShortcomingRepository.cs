/*
 * Reads shortcoming records through the EF Core context. It fetches today's record with its
 * details, pages records within a date range, and pairs each detail's item name with the target
 * account of that item's most recent purchase invoice. The base repository gets the same context,
 * which this class also keeps in _context for its own queries.
 */
namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Shortcomings
{
    using Microsoft.EntityFrameworkCore;
    using IxdaLor.ERP.Application.IRepositories.Shortcomings;
    using IxdaLor.ERP.Core.Entities.Shortcomings;
    using IxdaLor.ERP.Core.Models.Pagination;
    using IxdaLor.ERP.Core.Models.Shortcomings;
    using System.Linq.Expressions;

    public class ShortcomingRepository : Repository<Shortcoming>, IShortcomingRepository
    {
        public ERPDbContext _context { get; }

        public ShortcomingRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }
        /// <summary>
        /// Matches on the local clock's calendar day, ignoring time. No order is applied, so if
        /// several records share today's date, any one of them may come back; returns null when
        /// there is none.
        /// </summary>
        public async Task<Shortcoming> GetShortcomingByDateAsync()
        {
            return await _context.Shortcomings
                .Include(i => i.ShortcomingDetails)
                .Where(i => i.Date.Date == DateTime.Now.Date).FirstOrDefaultAsync();
        }

        public async Task<PaginationModel<OutputModel>> SearchAsync(FilterModel model)

        {
            // Pages start at 1: page 3 with a page size of 20 skips 40 rows.
            int skip = (model.CurrentPage - 1) * model.PageSize;

            var listBalance = _context.Shortcomings.AsNoTracking()
                .Where(i => i.Date.Date >= model.From.Date && i.Date.Date <= model.To.Date)
                .OrderBy(i => i.Date).ThenBy(i => i.Id)
                .Select(i =>
                    new OutputModel
                    {
                        Date = i.Date.Date,
                        Id = i.Id
                    }).AsQueryable();

            // The page and the total come from two separate queries over the same filtered set;
            // the total counts every row in the range, not just this page.
            var accountData = await listBalance.Skip(skip).Take(model.PageSize).ToListAsync();

            int count = await listBalance.CountAsync();

            PaginationModel<OutputModel> todoPaginationModel = new PaginationModel<OutputModel>()
            {
                Data = accountData,
                Total = count
            };

            return todoPaginationModel;
        }

        public async Task<List<ItemWithSupplierModel>> GetItemsByShortcomingId(Guid ShortcomingId)
        {
            List<ItemWithSupplierModel> itemWithCustomerModels = new List<ItemWithSupplierModel>();
            // One supplier lookup runs per item name, each awaited before the next; an item with
            // no matching purchase invoice line gets a null supplier name.
            List<string> items = await _context.ShortcomingDetails.Where(i => i.ShortcomingId == ShortcomingId).Select(i => i.ItemName).ToListAsync();

            foreach (var item in items)
            {
                itemWithCustomerModels.Add(new ItemWithSupplierModel
                {
                    ItemName = item,
                    SupplierName = await _context.PurchaseInvoicedetails.Where(i => i.ItemMeasureUnit.Item.Name == item).OrderByDescending(i => i.PurchaseInvoice.Date).Select(i => i.PurchaseInvoice.TargetAccount.Name).FirstOrDefaultAsync()
                });
            }

            return itemWithCustomerModels;
        }

        /// <summary>
        /// Same lookup as in GetItemsByShortcomingId, for one name; returns null when no invoice
        /// line matches.
        /// </summary>
        public async Task<string> GetLastSupplierByItemName(string name)
        {
            return await _context.PurchaseInvoicedetails.Where(i => i.ItemMeasureUnit.Item.Name == name).OrderByDescending(i => i.PurchaseInvoice.Date).Select(i => i.PurchaseInvoice.TargetAccount.Name).FirstOrDefaultAsync();
        }
    }
}
