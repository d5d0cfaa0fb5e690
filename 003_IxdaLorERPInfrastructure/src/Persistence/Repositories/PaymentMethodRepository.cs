/*
 * Loads payment methods with their Bank and Account, and checks whether an account name or bank
 * account number is already taken, ignoring case by lowercasing both sides. FindAsync uses the
 * base lookup unless related data is asked for. The overloads that take an id leave out that
 * record, so an edit can keep its own values.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.PaymentMethods;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class PaymentMethodRepository : Repository<PaymentMethod>, IPaymentMethodsRepository
    {
        private readonly ERPDbContext _context;

        public PaymentMethodRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// With includeRelated false this defers to the base lookup; otherwise Bank and Account are
        /// loaded eagerly.
        /// </summary>
        public override async Task<PaymentMethod?> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
            {
                return await base.FindAsync(id, includeRelated);
            }

            return await _context.PaymentMethods
                .Include(p => p.Bank)
                .Include(p => p.Account)
                .FirstOrDefaultAsync(p => p.Id == id);
        }

        /// <summary>
        /// A null predicate becomes p =&gt; true, so all rows come back, untracked and ordered by
        /// account name.
        /// </summary>
        public async Task<ICollection<PaymentMethod>> SearchAsync(FilterModel model, System.Linq.Expressions.Expression<Func<PaymentMethod, bool>>? predicate = null)
        {
            return await _context.Set<PaymentMethod>()
                .Include(p => p.Bank)
                .Include(p => p.Account)
                .AsNoTracking()
                .Where(predicate ?? (p => true))
                .OrderBy(p => p.Account.Name)
                .ToListAsync();
        }

        public async Task<bool> IsExistAsync(string name)
        {
            return await _context.PaymentMethods
                .Include(p => p.Account)
                .AnyAsync(p => p.Account.Name.ToLower() == name.ToLower());
        }

        public async Task<bool> IsNumberExist(string bankAccountNumber)
        {
            return await _context.PaymentMethods
                .AnyAsync(p => p.BankAccountNumber.ToLower() == bankAccountNumber.ToLower());
        }

        /// <summary>
        /// Leaving out id lets an update keep its current name while still rejecting a name that
        /// another record uses.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, string name)
        {
            return await _context.PaymentMethods
                .Include(p => p.Account)
                .AnyAsync(p => p.Account.Name.ToLower() == name.ToLower() && p.Id != id);
        }

        public async Task<bool> IsNumberExist(Guid id, string bankAccountNumber)
        {
            return await _context.PaymentMethods
                .AnyAsync(p => p.BankAccountNumber.ToLower() == bankAccountNumber.ToLower() && p.Id != id);
        }
    }
}
