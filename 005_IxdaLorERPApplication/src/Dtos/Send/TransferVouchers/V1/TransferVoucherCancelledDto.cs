/*
 * Carries the cancellation of a transfer voucher as a version-1 audit event, holding only its
 * identity, number, stored type and department. BuildAuditDescription casts the integer Type back
 * to VoucherType: Exchange picks the first Arabic label and every other value picks the second.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.TransferVouchers.V1;

public class TransferVoucherCancelledDto : IAuditableEvent
{
    public string AggregateType => "TransferVoucher";
    public string EventType => "Cancelled";
    public int Version => 1;

    public Guid Id { get; set; }
    public int Number { get; set; }
    public int Type { get; set; }
    public bool IsCancel { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Cancel;

    public string BuildAuditDescription()
        => string.Format(Messages.CancelMessageNumber,
            (VoucherType)Type == VoucherType.Exchange ? "واصل صرف مناقلة" : "واصل قبض مناقلة",
            Number);
}
