/*
 * Loads purchase invoice lines through EF Core, selected by the parent invoice's number or id, and
 * eagerly loads each line's measure unit and item via ItemMeasureUnit. Each method runs one query
 * with ToListAsync and returns the list, which is empty when nothing matches.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Infrastructure.Persistence;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.PurchaseInvoices
{
    public class PurchaseInvoicedetailRepository : Repository<PurchaseInvoicedetail>, IPurchaseInvoicedetailRepository
    {
        /// <summary>
        /// The same context passed to the base repository, kept here to query the
        /// PurchaseInvoicedetails set directly.
        /// </summary>
        private readonly ERPDbContext _context;
        public PurchaseInvoicedetailRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Select applies the caller's projection inside the query; unlike the overload below, this
        /// one matches invoices of any status.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetPurchaseDetailsByNumber<TResult>(int number, Expression<Func<PurchaseInvoicedetail, TResult>> target)
        {
            return await _context.PurchaseInvoicedetails
                .Include(p => p.ItemMeasureUnit)
                  .ThenInclude(im => im.MeasureUnit)
                 .Include(p => p.ItemMeasureUnit)
                 .ThenInclude(im => im.Item)
                 .Where(m => m.PurchaseInvoice.Number == number)
                .Select(target)
                .ToListAsync();
        }



        /// <summary>
        /// Repeating Include(p =&gt; p.ItemMeasureUnit) starts a new ThenInclude chain from the
        /// same navigation, so each line loads both the measure unit and the item's units; only
        /// Received invoices match.
        /// </summary>
        public async  Task<IEnumerable<PurchaseInvoicedetail>> GetPurchaseDetailsByNumber(int number)
        {
            return await _context.PurchaseInvoicedetails
               .Include(p => p.ItemMeasureUnit)
               .ThenInclude(im => im.MeasureUnit)
               .Include(p => p.ItemMeasureUnit)
               .ThenInclude(im => im.Item)
               .ThenInclude(im => im.ItemMeasureUnits)
               .ThenInclude(im => im.MeasureUnit)
               .Include(p => p.PurchaseInvoice)
               .ThenInclude(p=>p.TargetAccount)
                .Where(m => m.PurchaseInvoice.Number == number &&
                ( m.PurchaseInvoice.Status== Core.Models.Enums.PurchaseInvoice.InvoiceStatus.Received)
                )
               .ToListAsync();


        }

        /// <summary>
        /// Filters on the foreign key PurchaseInvoiceId with no status check, and also loads
        /// barcodes and the parent invoice.
        /// </summary>
        public async Task<IEnumerable<PurchaseInvoicedetail>> GetPurchaseDetailsById(Guid id)
        {
            return await _context.PurchaseInvoicedetails
                .Include(p => p.ItemMeasureUnit)
                .ThenInclude(im => im.MeasureUnit)
                 .Include(p => p.ItemMeasureUnit)
                 .ThenInclude(im => im.Item)
                 .ThenInclude(im => im.ItemMeasureUnits)
                 .Include(p => p.ItemMeasureUnit)
                 .ThenInclude(im => im.BarcodesV2)
                 .Include(p => p.PurchaseInvoice)
                 .Where(m => m.PurchaseInvoiceId == id)
                .ToListAsync();
        }
    }
}
