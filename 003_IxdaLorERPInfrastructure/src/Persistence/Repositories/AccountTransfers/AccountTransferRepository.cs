/*
 * Reads account transfers on top of the generic repository: the next free number, a date-range
 * search projected to the caller's shape, one transfer loaded with both accounts for change, and
 * number-uniqueness checks.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.AccountTransfers;
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountTransfers;

public class AccountTransferRepository(ERPDbContext context)
    : Repository<AccountTransfer>(context), IAccountTransferRepository
{
    private readonly ERPDbContext _context = context;

    #region Queries

    /// <summary>
    /// Returns the highest number plus one, or 1 when there are no transfers; numbers 1, 2 and 5
    /// give 6. The AnyAsync check keeps MaxAsync off an empty set.
    /// </summary>
    public async Task<int> GetMaxNumberAsync()
    {
        if (await _context.AccountTransfers.AnyAsync())
            return await _context.AccountTransfers.MaxAsync(t => t.Number) + 1;

        return 1;
    }

    /// <summary>
    /// Compares date parts only, so a transfer late on the end day still matches. Results are
    /// ordered by number before being projected through target.
    /// </summary>
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(
        FilterModel model,
        Expression<Func<AccountTransfer, TResult>> target)
        => await _context.AccountTransfers
            .AsNoTracking()
            .Include(t => t.DebitAccount)
            .Include(t => t.CreditAccount)
            .Include(t => t.User)
            .Where(t => t.Date.Date >= model.StartDate.Date
                && t.Date.Date <= model.EndDate.Date)
            .OrderBy(t => t.Number)
            .Select(target)
            .ToListAsync();

    /// <summary>
    /// Tracked query that loads both accounts' wallets, so changes to them can be saved. Returns
    /// null when no transfer has the id.
    /// </summary>
    public async Task<AccountTransfer?> GetByIdWithAccountsAsync(Guid id)
        => await _context.AccountTransfers
            .Include(t => t.DebitAccount)
                .ThenInclude(a => a.Wallets)
            .Include(t => t.CreditAccount)
                .ThenInclude(a => a.Wallets)
            .Include(t => t.User)
            .FirstOrDefaultAsync(t => t.Id == id);

    public async Task<bool> IsExistAsync(int number)
        => await _context.AccountTransfers.AnyAsync(t => t.Number == number);

    /// <summary>
    /// Skips the transfer with this id, so updating a transfer that keeps its own number is not a
    /// clash.
    /// </summary>
    public async Task<bool> IsExistAsync(Guid id, int number)
        => await _context.AccountTransfers
            .AnyAsync(t => t.Number == number && t.Id != id);
    #endregion Queries
}
