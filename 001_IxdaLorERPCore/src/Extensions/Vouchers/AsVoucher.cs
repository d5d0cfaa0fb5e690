/*
 * Projects vouchers to the index output model, including discount, cheque and bank details,
 * reservation and release state, and foreign-currency value and rate. Placeholders fill in where
 * optional data is absent.
 */
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Resources;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Vouchers;

public static class AsVoucher
{
    public static Expression<Func<Voucher, OutputModel>> IndexModel
        => voucher => new OutputModel()
        {
            Id = voucher.Id,
            Number = voucher.Number,
            Date = voucher.Date,
            Value = voucher.Value,
            Discount = voucher.Discount,
            Paid = voucher.Paid,
            TargetAccountName = voucher.TargetAccount.Name,
            PaymentAccountName = voucher.PaymentAccount.Name,
            Note = voucher.Note,
            CheckNumber = voucher.CheckNumber ?? Titles.ThereIsNo,
            BankName = voucher.Bank == null ? Titles.ThereIsNo : voucher.Bank.Name,
            UserName = voucher.User.Name,
            Type = voucher.Type,
            Balance = voucher.Balance,
            IsCancel = voucher.IsCancel,
            IsReserved = voucher.IsReserved,

            IsReleased = voucher.IsReleased,
            ReleasedDate = voucher.ReleasedDate,

            CurrencyId = voucher.CurrencyId,
            ExchangeRate = voucher.ExchangeRate,
            ForeignValue = voucher.ForeignValue,
            CurrencyName = voucher.Currency != null ? voucher.Currency.Name : null
        };

    public static OutputModel ToModel(this Voucher voucher)
        => IndexModel.Compile()(voucher);
}
