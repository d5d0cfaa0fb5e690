/*
 * Reads customer commission records. SearchAsync applies the caller's filter, sorts by the linked
 * sales invoice number and then projects each record. GetByIdAsync returns a commission only while
 * it is unpaid.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.CustomerCommissions
{
    public class CustomerCommissionRepository : Repository<CustomerCommission>, ICustomerCommissionRepository
    {
        private readonly ERPDbContext _context;
        public CustomerCommissionRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<CustomerCommission, TResult>> target, Expression<Func<CustomerCommission, bool>> predicate)
        {
            // Sorting happens before the projection, so the target does not need to include the
            // invoice number.
            return await _context.CustomerCommissions
                .Where(predicate)
                .OrderBy(c => c.SalesInvoice.Number)
                .Select(target)
                .ToListAsync();
        }

        public async Task<CustomerCommission?> GetByIdAsync(Guid id)
        {
            // A paid commission with this id returns null, the same as an id that does not exist.
            return await _context.CustomerCommissions.Where((c) => !c.IsPaid && c.Id == id).FirstOrDefaultAsync();
        }
    }
}
