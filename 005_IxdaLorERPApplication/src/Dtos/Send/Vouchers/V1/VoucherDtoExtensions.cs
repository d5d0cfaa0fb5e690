/*
 * Maps a Voucher entity onto its four audit events. The created and updated events get the same
 * full field copy, so a field added to Voucher must be added to both methods and both DTOs to
 * reach either payload. The cancelled and released events take narrow subsets.
 */
using IxdaLor.ERP.Core.Entities.Vouchers;

namespace IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;

public static class VoucherDtoExtensions
{
    public static VoucherCreatedDto ToCreatedDto(this Voucher v) => new()
    {
        Id = v.Id, Number = v.Number, Type = v.Type, Date = v.Date,
        Value = v.Value, Paid = v.Paid, Discount = v.Discount, Balance = v.Balance,
        Note = v.Note, ImagePath = v.ImagePath, CheckNumber = v.CheckNumber,
        OperationRefrence = v.OperationRefrence, OperationType = v.OperationType,
        TargetAccountId = v.TargetAccountId, PaymentAccountId = v.PaymentAccountId,
        UserId = v.UserId, BankId = v.BankId, IsCancel = v.IsCancel,
        CurrencyId = v.CurrencyId, ExchangeRate = v.ExchangeRate, ForeignValue = v.ForeignValue,
        IsReserved = v.IsReserved, IsReleased = v.IsReleased,
        ReleasedDate = v.ReleasedDate, DepartmentId = v.DepartmentId
    };

    /// <summary>
    /// Same copy as ToCreatedDto. Unlike the treasury and user mappers it takes no old value, so
    /// the update event records only the new state.
    /// </summary>
    public static VoucherUpdatedDto ToUpdatedDto(this Voucher v) => new()
    {
        Id = v.Id, Number = v.Number, Type = v.Type, Date = v.Date,
        Value = v.Value, Paid = v.Paid, Discount = v.Discount, Balance = v.Balance,
        Note = v.Note, ImagePath = v.ImagePath, CheckNumber = v.CheckNumber,
        OperationRefrence = v.OperationRefrence, OperationType = v.OperationType,
        TargetAccountId = v.TargetAccountId, PaymentAccountId = v.PaymentAccountId,
        UserId = v.UserId, BankId = v.BankId, IsCancel = v.IsCancel,
        CurrencyId = v.CurrencyId, ExchangeRate = v.ExchangeRate, ForeignValue = v.ForeignValue,
        IsReserved = v.IsReserved, IsReleased = v.IsReleased,
        ReleasedDate = v.ReleasedDate, DepartmentId = v.DepartmentId
    };

    /// <summary>
    /// Keeps Type so the cancel description can pick its label, and drops amounts and accounts.
    /// </summary>
    public static VoucherCancelledDto ToCancelledDto(this Voucher v) => new()
    {
        Id = v.Id, Number = v.Number, Type = v.Type,
        IsCancel = v.IsCancel, DepartmentId = v.DepartmentId
    };

    /// <summary>
    /// Passes no Type, so the released event's description always uses the same label whatever the
    /// voucher type.
    /// </summary>
    public static VoucherReleasedDto ToReleasedDto(this Voucher v) => new()
    {
        Id = v.Id, Number = v.Number,
        IsReserved = v.IsReserved, IsReleased = v.IsReleased,
        ReleasedDate = v.ReleasedDate, DepartmentId = v.DepartmentId
    };
}
