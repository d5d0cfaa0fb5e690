/*
 * Reads transfer vouchers through the EF Core context, with every query except the lookup by id
 * scoped to one voucher type, so numbering, search and existence checks are all per type.
 * GetMaxNumberAsync and IsExistAsync both work on the Number field within a type. The search and
 * number lookups take a caller-supplied projection, so the shape of the result is decided by the
 * caller. The search and id lookup eagerly load the target and payment accounts together with
 * their account details.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.TransferVouchers;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.TransferVouchers;

public class TransferVoucherRepository : Repository<TransferVoucher>, ITransferVoucherRepository
{
    private readonly ERPDbContext _context;
    public TransferVoucherRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }
    /// <summary>
    /// Returns the next number for the type: the highest existing number plus one, so numbers 1 to
    /// 7 give 8. A type with no vouchers starts at 1. The AnyAsync check comes first because
    /// MaxAsync on an empty set throws.
    /// </summary>
    public async Task<int> GetMaxNumberAsync(VoucherType type)
    {
        if (await _context.TransferVouchers.AnyAsync(v => v.Type == type))
            return await _context.TransferVouchers.Where(r => r.Type == type).MaxAsync(r => r.Number) + 1;

        return await Task.FromResult(1);
    }

    /// <summary>
    /// Only the date parts are compared, so vouchers at any time on StartDate or EndDate are
    /// included. Results are ordered by number and not tracked by the context.
    /// </summary>
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(VoucherType type, FilterModel model, Expression<Func<TransferVoucher, TResult>> target)
    {
        IQueryable<TransferVoucher> vouchers = _context.TransferVouchers
            .AsNoTracking()
              .Include(v => v.TargetAccount)
                    .ThenInclude(v => v.AccountDetails)
              .Include(v => v.PaymentAccount)
                    .ThenInclude(v => v.AccountDetails)
              .Where(v => v.Type == type && (v.Date.Date >= model.StartDate.Date) && (v.Date.Date <= model.EndDate.Date))
              .OrderBy(v => v.Number)
              .AsQueryable();

        return await vouchers.Select(target).ToListAsync();

    }

    /// <summary>
    /// Returns the default of TResult when no voucher of that type has the number.
    /// </summary>
    public async Task<TResult> GetTransferVoucherByNumberAsync<TResult>(VoucherType type, int number, Expression<Func<TransferVoucher, TResult>> target)
    {
        return await _context.TransferVouchers
            .Where(v => v.Type == type && v.Number == number)
            .Select(target)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// The voucher comes back tracked, with both accounts and their details loaded, or null if the
    /// id is unknown.
    /// </summary>
    public async Task<TransferVoucher> GetAccountByVoutcherIdAsync(Guid id)
    {
        return await _context.TransferVouchers
                .Where(v => v.Id == id)
                .Include(v => v.TargetAccount)
                         .ThenInclude(v => v.AccountDetails)
                .Include(v => v.PaymentAccount)
                         .ThenInclude(v => v.AccountDetails)
                .OrderBy(v => v.Number)
                .FirstOrDefaultAsync();

    }

    /// <summary>
    /// The same number may exist under a different type without counting as a match.
    /// </summary>
    public async Task<bool> IsExistAsync(int number, VoucherType type)
    {
        return await _context.TransferVouchers
                  .Where(r => r.Type == type)
                  .AnyAsync(r => r.Number == number);
    }
}
