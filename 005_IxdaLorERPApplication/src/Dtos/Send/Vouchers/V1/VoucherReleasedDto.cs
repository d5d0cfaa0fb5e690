/*
 * Carries the release of a reserved voucher as a version-1 audit event, logged as an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;
using Titles = IxdaLor.ERP.Core.Resources.Titles;

namespace IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;

public class VoucherReleasedDto : IAuditableEvent
{
    public string AggregateType => "Voucher";
    public string EventType => "Released";
    public int Version => 1;

    public Guid Id { get; set; }
    public int Number { get; set; }
    public bool IsReserved { get; set; }
    public bool IsReleased { get; set; }
    public DateTime? ReleasedDate { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Edit;

    /// <summary>
    /// Built by interpolation rather than a message template: the release title, " - ", a fixed
    /// Arabic label, then " #" and the number. For Number 42 the text ends in " #42".
    /// </summary>
    public string BuildAuditDescription()
        => $"{Titles.ReleaseReservedReceipt} - {"واصل قبض"} #{Number}";
}
