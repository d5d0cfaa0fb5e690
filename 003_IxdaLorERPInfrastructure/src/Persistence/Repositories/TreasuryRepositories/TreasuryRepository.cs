/*
 * Reads treasuries through EF Core, where a treasury's name is stored on its linked Account.
 * FindAsync either defers to the base repository or eagerly loads that account. The name checks
 * consider only treasuries that are not deleted and whose account has the Treasury type.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.TreasuryRepository;
using IxdaLor.ERP.Core.Entities.Treasuries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.TreasuryRepositories;

public class TreasuryRepository : Repository<Treasury>, ITreasuryRepository
{
    private readonly ERPDbContext _context;
    public TreasuryRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }
    /// <summary>
    /// When includeRelated is false, the base lookup is used. Otherwise the Account is loaded, and
    /// the result is null if no treasury matches.
    /// </summary>
    public override async Task<Treasury> FindAsync(Guid id, bool includeRelated = false)
    {
        if (!includeRelated)
            return await base.FindAsync(id, includeRelated);

        return await _context.Treasuries
            .Include(t => t.Account)
            .FirstOrDefaultAsync(t => t.Id == id);
    }

    /// <summary>
    /// The filter runs before the projection. Deleted treasuries are returned unless the caller's
    /// predicate excludes them.
    /// </summary>
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<Treasury, TResult>> target, Expression<Func<Treasury, bool>> predicate)
    {
        return await _context.Treasuries
                   .Where(predicate)
                   .Select(target)
                   .ToListAsync();
    }

    public Task<bool> IsExistAsync(string name)
    {
        return _context.Treasuries
              .Include(t => t.Account)
              .AnyAsync(t => !t.IsDelete && t.Account.Type == Core.Models.Enums.BonodAccount.AccountType.Treasury && t.Account.Name == name);
    }

    /// <summary>
    /// Leaves out the treasury with the given id, so keeping a treasury's current name while
    /// editing it is not reported as a clash.
    /// </summary>
    public Task<bool> IsExistAsync(Guid id, string name)
    {
        return _context.Treasuries
              .Include(t => t.Account)
              .AnyAsync(t => !t.IsDelete && t.Account.Type == Core.Models.Enums.BonodAccount.AccountType.Treasury && t.Account.Name == name && t.Id != id);
    }
}
