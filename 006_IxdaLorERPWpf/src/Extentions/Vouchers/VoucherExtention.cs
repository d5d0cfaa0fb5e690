/*
 * Converts voucher output models to voucher grid rows, copying number, date, amounts, accounts,
 * check and bank details, user, balance and the cancel, reserved and released flags.
 */
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;

namespace IxdaLor.ERP.Wpf.Extentions.Vouchers;

public static class VoucherExtention
{
    /// <summary>
    /// Type is assigned directly here, while the transfer voucher mapping converts its type through
    /// DisplayName, so the two grids can show the type in different forms.
    /// </summary>
    public static VoucherGridRow ToGrid(this OutputModel model)
    {
        return new VoucherGridRow
        {
            Id = model.Id,
            Number = model.Number,
            Date = model.Date,
            Value = model.Value,
            Discount = model.Discount,
            Paid = model.Paid,
            TargetAccountName = model.TargetAccountName,
            PaymentAccountName = model.PaymentAccountName,
            Note = model.Note,
            CheckNumber = model.CheckNumber,
            BankName = model.BankName,
            Type = model.Type,
            UserName = model.UserName,
            Balance = model.Balance,
            IsCancel = model.IsCancel,
            IsReserved = model.IsReserved,
            IsReleased = model.IsReleased,

        };
    }

    /// <summary>
    /// Select is deferred; rows are created only when the sequence is enumerated.
    /// </summary>
    public static IEnumerable<VoucherGridRow> ToGrids(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.ToGrid());
    }
}
