/*
 * Projects transfer vouchers to the index output model. It copies amounts, type, balance and
 * cancel state, and resolves the target account, payment account and user to their names. ToModel
 * compiles this projection to map one voucher in memory.
 */
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.TransferVouchers;

public static class AsTransferVoucher
{
    public static Expression<Func<TransferVoucher, OutputModel>> IndexModel
        => transferVoucher => new OutputModel()
        {
            Id = transferVoucher.Id,
            Number = transferVoucher.Number,
            Date = transferVoucher.Date,
            Value = transferVoucher.Value,
            Paid = transferVoucher.Paid,
            TargetAccountName = transferVoucher.TargetAccount.Name,
            PaymentAccountName = transferVoucher.PaymentAccount.Name,
            Note = transferVoucher.Note,
            UserName = transferVoucher.User.Name,
            Type = transferVoucher.Type,
            Balance = transferVoucher.Balance,
            IsCancel = transferVoucher.IsCancel
        };

    public static OutputModel ToModel(this TransferVoucher TransferVoucher)
        => IndexModel.Compile()(TransferVoucher);
}
