/*
 * Stores vouchers numbered separately within each voucher type. Numbering helpers give the next
 * free number and check whether a number is already taken. Lookups load the bank and both
 * accounts, and the generic methods take a caller-supplied projection expression that is applied
 * inside the database query.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Vouchers;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Vouchers
{
    public class VoucherRepository : Repository<Voucher>, IVoucherRepository
    {
        private readonly ERPDbContext _context;
        public VoucherRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }
        /// <summary>
        /// The next number is the highest one for the type plus one, e.g. 41 gives 42. The Any
        /// check comes first because MaxAsync over an empty set of ints throws, so a type with no
        /// vouchers starts at 1.
        /// </summary>
        public async Task<int> GetMaxNumberAsync(VoucherType type)
        {
            if (await _context.Vouchers.AnyAsync(v => v.Type == type))
                return await _context.Vouchers.Where(r => r.Type == type).MaxAsync(r => r.Number) + 1;
            return await Task.FromResult(1);
        }
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(VoucherType type, FilterModel model, Expression<Func<Voucher, TResult>> target)
        {
            // The date range is inclusive at both ends and compares calendar dates only.
            var select = _context.Vouchers.AsNoTracking()
                .Include(v => v.Bank)
                .Include(v => v.TargetAccount)
                .Include(v => v.PaymentAccount)
                .Where(v => v.Type == type && v.Date.Date >= model.StartDate.Date && v.Date.Date <= model.EndDate.Date)
                .AsQueryable();
            // A null IsReserved keeps both reserved and unreserved vouchers.
            if (model.IsReserved.HasValue)
                select = select.Where(v => v.IsReserved == model.IsReserved.Value);
            select = select.OrderBy(v => v.Number);
            return await select.Select(target)
                .ToListAsync();
        }
        /// <summary>
        /// Returns the default of TResult when no voucher of that type has the number.
        /// </summary>
        public async Task<TResult> GetVoucherByNumberAsync<TResult>(VoucherType type, int number, Expression<Func<Voucher, TResult>> target)
        {
            return await _context.Vouchers
                .Where(v => v.Type==type && v.Number == number)
                .Select(target)
                .FirstOrDefaultAsync();
        }
        /// <summary>
        /// Loads the bank and both accounts together with their details. Yields null for an unknown
        /// id.
        /// </summary>
        public async Task<Voucher> GetAccountByVoutcherIdAsync(Guid id)
        {
            return await _context.Vouchers
                .Include(v => v.Bank)
                .Include(v => v.TargetAccount)
                .ThenInclude(v => v.AccountDetails)
                .Include(v => v.PaymentAccount)
                .ThenInclude(v => v.AccountDetails)
                .Where(v=>v.Id==id)
                .OrderBy(v => v.Number)
                .FirstOrDefaultAsync();
        }
        public async Task<bool> IsExistAsync(int number, VoucherType type) => await _context.Vouchers.Where(r => r.Type == type).AnyAsync(r => r.Number == number);
        /// <summary>
        /// Same check, but it ignores the voucher with the given id, so an edited voucher does not
        /// clash with its own number.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, int number, VoucherType type) => await _context.Vouchers.Where(r => r.Type == type).AnyAsync(r => r.Number == number && r.Id != id);

        /// <summary>
        /// A voucher matches only when its operation type, its reference and both account ids are
        /// all equal. The first match or null is returned as an unawaited task.
        /// </summary>
        public Task<Voucher> GetVoucherByRefrenceAsync(RefrenceFilterModel refrenceFilterModel)
        {
            return _context.Vouchers.Include(r=>r.TargetAccount).Include(r=>r.PaymentAccount).Where(r => r.OperationType == refrenceFilterModel.OperationType && r.OperationRefrence == refrenceFilterModel.OperationRefrence&&r.PaymentAccount.Id==refrenceFilterModel.PaymentAccountId&&r.TargetAccount.Id == refrenceFilterModel.TargetAccountId).FirstOrDefaultAsync();
        }
    }
}
