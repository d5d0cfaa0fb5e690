/*
 * Entity Framework repository for claims menus that lists menu records, finds the active account
 * tied to a supplier or purchase invoice number, and computes the next menu number. Every query
 * goes through the context stored in _context.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ClaimsMenus;
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ClaimsMenus
{
    public class ClaimsMenuRepository : Repository<ClaimsMenu>, IClaimsMenuRepository
    {

        private readonly ERPDbContext _context;
        public ClaimsMenuRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<List<TResult>> GetCalimsMenuAsync<TResult>(Expression<Func<ClaimsMenu, TResult>> target)
        {
            // Rows are ordered by descending Number before the caller's selector shapes each one.
            return await _context.ClaimsMenus.OrderByDescending(c => c.Number).Select(target).ToListAsync();
        }

        public async Task<KeyValuePair> GetSupplierAsync(ClaimsMenuSupplierSearchType searchType, int number)
        {
            // Any other search type looks up a purchase invoice's target account instead; if no
            // active account matches, the default value is returned.
            if (searchType == ClaimsMenuSupplierSearchType.BySupplierNumber)
            {
                return await _context.Suppliers.Where(s => s.Number == number && s.Account.IsActive == true).Select(s => new KeyValuePair
                {
                    Key = s.AccountId,
                    Value = s.Account.Name
                }).FirstOrDefaultAsync();
            }
            else
            {
                return await _context.PurchaseInvoices.Where(p => p.Number == number && p.TargetAccount.IsActive == true).Select(p => new KeyValuePair
                {
                    Key = p.TargetAccountId,
                    Value = p.TargetAccount.Name
                }).FirstOrDefaultAsync();
            }
        }

        public async Task<int> GetLastClaimsMenuNumberAsync()
        {
            // With rows present the next number is the maximum plus one, e.g. numbers 3 and 7 give
            // 8; an empty table starts at 1.
            if (await _context.ClaimsMenus.CountAsync() > 0)
                return await _context.ClaimsMenus.MaxAsync(i => i.Number) + 1;
            return await Task.FromResult(1);
        }

        public async Task<ClaimsMenu> GetClaimMenuByNumber(int number)
        {
            // Returns null when no menu has that number.
            return await _context.ClaimsMenus.Where(i => i.Number == number).FirstOrDefaultAsync();
        }
    }
}
