/*
 * Maps a TransferVoucher entity onto its created and cancelled event DTOs by straight field copy,
 * turning the enum Type into an int on the way.
 */
using IxdaLor.ERP.Core.Entities.TransferVouchers;

namespace IxdaLor.ERP.Application.Dtos.Send.TransferVouchers.V1;

public static class TransferVoucherDtoExtensions
{
    public static TransferVoucherCreatedDto ToCreatedDto(this TransferVoucher tv) => new()
    {
        Id = tv.Id,
        Number = tv.Number,
        Type = (int)tv.Type,
        Date = tv.Date,
        Value = tv.Value,
        Paid = tv.Paid,
        Balance = tv.Balance,
        Note = tv.Note,
        TargetAccountId = tv.TargetAccountId,
        PaymentAccountId = tv.PaymentAccountId,
        UserId = tv.UserId,
        IsCancel = tv.IsCancel,
        DepartmentId = tv.DepartmentId,
    };

    /// <summary>
    /// Copies only what the cancellation event holds; the date, amounts, note, account ids and user
    /// are left out.
    /// </summary>
    public static TransferVoucherCancelledDto ToCancelledDto(this TransferVoucher tv) => new()
    {
        Id = tv.Id,
        Number = tv.Number,
        Type = (int)tv.Type,
        IsCancel = tv.IsCancel,
        DepartmentId = tv.DepartmentId,
    };
}
