/*
 * Reads recovered-sale detail rows through the EF Core context, either as caller-shaped
 * projections of the rows for one recovered sale or as one detail loaded together with its sale,
 * invoice and invoice lines.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.RecoveredSales;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredSales
{
    public class RecoveredDetailRepository : Repository<RecoveredSaleDetail>, IRecoveredDetailRepository
    {
        private readonly ERPDbContext _context;

        public RecoveredDetailRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<IEnumerable<TResult>> GetByRecoveredSaleIdAsync<TResult>(
            Guid recoveredSaleId,
            Expression<Func<RecoveredSaleDetail, TResult>> target)
        {
            // The projection is applied in the query and the rows are untracked, so results are
            // read-only snapshots; a sale without details yields an empty list.
            return await _context.RecoveredSaleDetails
                .AsNoTracking()
                .Where(rd => rd.RecoveredSaleId == recoveredSaleId)
                .Select(target)
                .ToListAsync();
        }

        public override async Task<RecoveredSaleDetail> FindAsync(Guid id, bool includeRelated = false)
        {
            // Plain lookups go through the base repository's FindAsync.
            if (!includeRelated) return await base.FindAsync(id, includeRelated);
            // This query is tracked and eagerly loads the sale chain; an unknown id gives null
            // through FirstOrDefaultAsync.
            return await _context.RecoveredSaleDetails
                .Include(sd => sd.RecoveredSale)
                .ThenInclude(dl => dl.SalesInvoice)
                .ThenInclude(dl => dl.SalesInvoiceDetails)
                .Where(sd => sd.Id == id)
                .FirstOrDefaultAsync();
        }
    }
}
