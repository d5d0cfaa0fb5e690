/*
 * Carries an edited voucher as a version-1 audit event with the same full snapshot as
 * VoucherCreatedDto, filled by VoucherDtoExtensions.ToUpdatedDto. It records only the state after
 * the edit, with no previous values, and logs an Edit described through the update-by-number
 * template.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;

public class VoucherUpdatedDto : IAuditableEvent
{
    public string AggregateType => "Voucher";
    public string EventType => "Updated";
    public int Version => 1;

    public Guid Id { get; set; }
    public int Number { get; set; }
    public VoucherType Type { get; set; }
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
    public decimal Paid { get; set; }
    public decimal Discount { get; set; }
    public decimal Balance { get; set; }
    public string? Note { get; set; }
    public string? ImagePath { get; set; }
    public string? CheckNumber { get; set; }
    public string? OperationRefrence { get; set; }
    public OperationType OperationType { get; set; }
    public Guid TargetAccountId { get; set; }
    public Guid PaymentAccountId { get; set; }
    public Guid UserId { get; set; }
    public Guid? BankId { get; set; }
    public bool IsCancel { get; set; }
    public Guid? CurrencyId { get; set; }
    public decimal? ExchangeRate { get; set; }
    public decimal? ForeignValue { get; set; }
    public bool IsReserved { get; set; }
    public bool IsReleased { get; set; }
    public DateTime? ReleasedDate { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Edit;

    /// <summary>
    /// The update template gets only the type label and Number, not old and new names as the
    /// treasury and user update events do. Exchange picks the first label and any other type the
    /// second.
    /// </summary>
    public string BuildAuditDescription()
        => string.Format(Messages.UpdateMessageNumber,
            Type == VoucherType.Exchange ? "واصل صرف" : "واصل قبض",
            Number);
}
