/*
 * Carries a newly created transfer voucher as a version-1 audit event, with its amounts, accounts,
 * user and department, filled by TransferVoucherDtoExtensions.ToCreatedDto. It logs an Add and
 * formats the insert-by-number template with a type label and Number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.TransferVouchers.V1;

public class TransferVoucherCreatedDto : IAuditableEvent
{
    public string AggregateType => "TransferVoucher";
    public string EventType => "Created";
    public int Version => 1;

    public Guid Id { get; set; }
    public int Number { get; set; }
    /// <summary>
    /// Holds the integer value of the voucher type. BuildAuditDescription casts it back, so any
    /// integer not equal to Exchange gets the second label, even one outside the enum.
    /// </summary>
    public int Type { get; set; }
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
    public decimal Paid { get; set; }
    public decimal Balance { get; set; }
    public string? Note { get; set; }
    public Guid TargetAccountId { get; set; }
    public Guid PaymentAccountId { get; set; }
    public Guid UserId { get; set; }
    public bool IsCancel { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Add;

    public string BuildAuditDescription()
        => string.Format(Messages.InsertMessageNumber,
            (VoucherType)Type == VoucherType.Exchange ? "واصل صرف مناقلة" : "واصل قبض مناقلة",
            Number);
}
