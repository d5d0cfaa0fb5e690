/*
 * Carries a voucher cancellation as a version-1 audit event with the id, number, typed VoucherType
 * and department. BuildAuditDescription fills the cancel-by-number template with one Arabic label
 * for Exchange, the other for every other type, then the voucher Number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;

public class VoucherCancelledDto : IAuditableEvent
{
    public string AggregateType => "Voucher";
    public string EventType => "Cancelled";
    public int Version => 1;

    public Guid Id { get; set; }
    public int Number { get; set; }
    public Core.Models.Enums.Vouchers.VoucherType Type { get; set; }
    public bool IsCancel { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Cancel;

    public string BuildAuditDescription()
        => string.Format(Messages.CancelMessageNumber,
            Type == Core.Models.Enums.Vouchers.VoucherType.Exchange ? "واصل صرف" : "واصل قبض",
            Number);
}
