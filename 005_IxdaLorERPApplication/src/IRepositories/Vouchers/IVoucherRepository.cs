/*
 * Declares data access for Voucher records, where numbering, search, by-number lookup and
 * existence checks each take a VoucherType so numbers are handled within one type.
 */
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.Vouchers;

public interface IVoucherRepository : IRepository<Voucher>
{
    Task<int> GetMaxNumberAsync(VoucherType type);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(VoucherType type, FilterModel model, Expression<Func<Voucher, TResult>> target);

    Task<TResult?> GetVoucherByNumberAsync<TResult>(VoucherType type, int number, Expression<Func<Voucher, TResult>> target);

    Task<Voucher?> GetAccountByVoutcherIdAsync(Guid id);

    Task<bool> IsExistAsync(int number, VoucherType type);

    Task<bool> IsExistAsync(Guid id, int number, VoucherType type);
    /// <summary>
    /// Looks a voucher up by reference through a RefrenceFilterModel instead of by id or number;
    /// the nullable result allows for no match.
    /// </summary>
    Task<Voucher?> GetVoucherByRefrenceAsync(RefrenceFilterModel refrenceFilterModel);
}
