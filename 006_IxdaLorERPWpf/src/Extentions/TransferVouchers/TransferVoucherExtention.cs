/*
 * Turns transfer voucher output models into grid rows, copying amounts, accounts, bank, user,
 * balance and cancel state. The type is the one field that is not copied as is: it goes through
 * DisplayName from the HelperEnum helpers, so the row holds text for the grid.
 */
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;

namespace IxdaLor.ERP.Wpf.Extentions.TransferVouchers;

public static class TransferVoucherExtention
{
    public static TransferVoucherGridRow ToGrid(this OutputModel model)
    {
        return new TransferVoucherGridRow
        {
            Id = model.Id,
            Number = model.Number,
            Date = model.Date,
            Value = model.Value,
            Paid = model.Paid,
            TargetAccountName = model.TargetAccountName,
            PaymentAccountName = model.PaymentAccountName,
            Note = model.Note,
            BankName = model.BankName,
            Type = model.Type.DisplayName(),
            UserName = model.UserName,
            Balance = model.Balance,
            IsCancel = model.IsCancel,

        };
    }

    /// <summary>
    /// Deferred projection: rows are created only when the sequence is enumerated.
    /// </summary>
    public static IEnumerable<TransferVoucherGridRow> ToGrids(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.ToGrid());
    }
}
