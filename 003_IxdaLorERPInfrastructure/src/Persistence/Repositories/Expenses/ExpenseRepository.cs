/*
 * Reads expense records through EF Core and answers the name checks used before an expense is
 * saved. Lookups can optionally load the linked Account, and searches let the caller pass both the
 * filter and the projection. The two name checks query different sets: the name-only overload
 * searches Accounts of type Expenses, while the id overload searches Expenses through their
 * Account's name.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Expenses;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Expenses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Expenses
{
    public class ExpenseRepository : Repository<Expense>, IExpenseRepository
    {
        private readonly ERPDbContext _context;

        public ExpenseRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Without includeRelated this defers to the base lookup; otherwise it loads the Account
        /// eagerly and returns null when no expense has the id.
        /// </summary>
        public override async Task<Expense> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
            {
                return await base.FindAsync(id, includeRelated);
            }

            var query = _context.Expenses
                .Include(c => c.Account)
                .Where(c => c.Id == id);

            return await query.FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<Expense, TResult>> target,
            Expression<Func<Expense, bool>> predicate)
        {
            // The predicate runs before the projection, so it filters on Expense fields and the
            // database returns only the selected shape.
            return await _context.Expenses.Where(predicate).Select(target).ToListAsync();
        }

        public async Task<bool> IsExistAsync(string name)
        {
            // Both sides are lowercased, so "Rent" matches an existing "rent"; accounts of any
            // other type are ignored.
            return await _context.Accounts.AnyAsync(a => a.Name.ToLower() == name.ToLower() && a.Type == AccountType.Expenses);
        }

        public async Task<bool> IsExistAsync(Guid id, string name)
        {
            // The expense with the given id is excluded, so keeping an expense's own name on
            // update is not a conflict.
            return await _context.Expenses.Include(c => c.Account).AnyAsync(c => c.Account.Name.ToLower() == name.ToLower() && c.Id != id);
        }
    }
}
