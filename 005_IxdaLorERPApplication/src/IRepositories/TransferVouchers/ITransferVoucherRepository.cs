/*
 * Declares data access for TransferVoucher records, where the numbering, search, by-number lookup
 * and existence methods each take a VoucherType, so numbers are queried within one type; the
 * by-number lookup projects through a selector and may return null.
 */
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.TransferVouchers;

public interface ITransferVoucherRepository : IRepository<TransferVoucher>
{
    Task<int> GetMaxNumberAsync(VoucherType type);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(VoucherType type, FilterModel model, Expression<Func<TransferVoucher, TResult>> target);

    Task<TResult?> GetTransferVoucherByNumberAsync<TResult>(VoucherType type, int number, Expression<Func<TransferVoucher, TResult>> target);

    Task<TransferVoucher?> GetAccountByVoutcherIdAsync(Guid id);

    Task<bool> IsExistAsync(int number, VoucherType type);

}
