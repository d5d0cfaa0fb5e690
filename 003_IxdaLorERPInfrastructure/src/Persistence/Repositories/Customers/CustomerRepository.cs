/*
 * Queries and validates customers, with department-scoped paging for users who include
 * sub-departments. SearchAsync builds one query step by step: type, caller predicate,
 * internal-branch and department limits, then number, completion, name, search and phone filters.
 * It counts the matches before it sorts and pages them. ResolveDepartmentScopeAsync gives the
 * department ids it uses. The IsExist overloads check that a name or number is unique among
 * non-deleted customers, and the overloads with an id skip that customer so an edit does not clash
 * with itself.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Customers;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Customers
{
    public class CustomerRepository : Repository<Customer>, ICustomerRepository
    {
        private readonly ERPDbContext _context;
        public CustomerRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// With includeRelated set, the customer's Account is loaded eagerly; otherwise the base
        /// lookup is used.
        /// </summary>
        public override async Task<Customer?> FindAsync(Guid id, bool includeRelated = false)
        {
            if (includeRelated)
                return await _context.Customers.Where(c => c.Id == id).Include(c => c.Account).FirstOrDefaultAsync();
            else
                return await base.FindAsync(id, includeRelated);
        }
        /// <summary>
        /// Returns the next number for a type: the maximum plus one, or 1 if that type has no
        /// customers. For example, existing numbers 3 and 7 give 8.
        /// </summary>
        public async Task<int> GetMaxNumberAsync(CustomerType type)
        {
            if (await _context.Customers.Where(c => c.Type == type).AnyAsync())
                return await _context.Customers.Where(c => c.Type == type).MaxAsync(c => c.Number) + 1;
            else
                return await Task.FromResult(1);
        }

        public async Task<PaginationModel<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Customer, TResult>> target, Expression<Func<Customer, bool>>? predicate = null, bool includeInternalBranches = false)
        {
            // For example, page 3 with page size 20 skips 40 rows.
            var skip = (model.CurrentPage - 1) * model.PageSize;
            List<TResult> data;
            var scope = await ResolveDepartmentScopeAsync();
            // When a scope is resolved, global query filters are bypassed and the department
            // restriction comes from the scope list below instead.
            var baseSet = scope != null ? _context.Customers.IgnoreQueryFilters() : _context.Customers;
            var customers = baseSet.AsNoTracking().Include(c => c.Account)
                .Where(c => c.Type == CustomerType.Customer)
                .Where(predicate ?? (i => true));
            // By default, customers linked to a department are left out.
            if (!includeInternalBranches)
                customers = customers.Where(c => c.LinkedDepartmentId == null);
            if (scope != null && scope.Count > 0)
                customers = customers.Where(c => c.DepartmentId.HasValue && scope.Contains(c.DepartmentId.Value));
            // A positive Number overrides the completion flag; otherwise only complete or only
            // incomplete customers are returned.
            if (model.Number > 0)
                customers = customers.Where(c => c.Number == model.Number);
            else if (model.IsCompletedData)
                customers = customers.Where(c => c.IsCompletedData == true);
            else
                customers = customers.Where(c => c.IsCompletedData == false);
            if (!string.IsNullOrWhiteSpace(model.Name))
                customers = customers.Where(c => c.Account.Name.Contains(model.Name));
            if (!string.IsNullOrWhiteSpace(model.Search))
            {
                var term = model.Search;
                // The number is matched as text, so the term "12" matches 12, 112 and 1203.
                customers = customers.Where(c => c.Account.Name.Contains(term)
                    || c.Number.ToString().Contains(term)
                    || (c.PhoneNumber != null && c.PhoneNumber.Contains(term))
                    || (c.SecondPhoneNumber != null && c.SecondPhoneNumber.Contains(term)));
            }
            if (!string.IsNullOrWhiteSpace(model.PhoneNumber))
                customers = customers.Where(c => c.PhoneNumber == model.PhoneNumber || c.SecondPhoneNumber == model.PhoneNumber);
            // The count is taken before paging, so Total covers every page.
            var total = await customers.CountAsync();
            // Rows are ordered by account name before Skip and Take, so the pages stay stable.
            data = await customers.OrderBy(c => c.Account.Name).Select(target).Skip(skip).Take(model.PageSize).ToListAsync();
            return new PaginationModel<TResult>
            {
                Data = data,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize
            };
        }

        /// <summary>
        /// Returns the ids of the current branch's department and of every
        /// department whose number starts with its number, when the
        /// authenticated user includes sub-departments; otherwise null.
        /// </summary>
        private async Task<IReadOnlyCollection<Guid>?> ResolveDepartmentScopeAsync()
        {
            // A null result tells SearchAsync to use the normal filtered set.
            if (_context._currentUser is not Application.Contracts.IAuthenticatedUser auth || !auth.IncludeSubDepartments)
                return null;

            // Reads the department number string of the current branch.
            var currentNumber = await _context.Departments
                .IgnoreQueryFilters()
                .Where(d => d.Id == auth.CurrentBranchId).Select(d => d.Number)
                .FirstOrDefaultAsync();
            // If the branch is not found, no scope is applied.
            if (currentNumber == null)
                return null;

            // A prefix match includes the current department itself. For example, "01" matches
            // "01" and "0102".
            return await _context.Departments
                .IgnoreQueryFilters()
                .Where(d => d.Number.StartsWith(currentNumber))
                .Select(d => d.Id)
                .ToListAsync();
        }

        public async Task<TResult?> GetByAccountIdAsync<TResult>(Guid accountId, Expression<Func<Customer, TResult>> target)
        {
            // Soft-deleted customers are skipped; when no customer matches, the default value of
            // TResult is returned.
            return await _context.Customers.Where(c => c.AccountId == accountId && !c.IsDeleted).Select(target).FirstOrDefaultAsync();
        }
        public async Task<bool> IsExist(string name)
        {
            // Here the name check uses the Account type and ignores CustomerType.
            return await _context.Customers.Include(c => c.Account).AnyAsync(c => !c.IsDeleted && c.Account.Type == AccountType.Customer && c.Account.Name == name);
        }
        public async Task<bool> IsExist(int number, CustomerType type)
        {
            return await _context.Customers.AnyAsync(c => !c.IsDeleted && c.Type == type && c.Number == number);
        }
        public async Task<bool> IsExist(Guid id, string name, CustomerType type)
        {
            return await _context.Customers.Include(c => c.Account).AnyAsync(c => !c.IsDeleted && c.Type == type && c.Account.Name == name && c.Id != id);
        }
        public async Task<bool> IsExist(Guid id, int number, CustomerType type)
        {
            return await _context.Customers.AnyAsync(c => !c.IsDeleted && c.Type == type && c.Number == number && c.Id != id);
        }
    }
}
