/*
 * Event payload for cancelling a transfer voucher, carrying only its id, number, cancel flag and
 * department; AuditProcessType marks it as a cancel.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountTransfers.V1
{
    public class AccountTransferCancelledDto : IAuditableEvent
    {
        public string AggregateType => "AccountTransfer";
        public string EventType => "Cancelled";
        public int Version => 1;

        public Guid Id { get; set; }
        public int Number { get; set; }
        public bool IsCancel { get; set; }
        public Guid? DepartmentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Cancel;

        /// <summary>
        /// Interpolates Number into a fixed Arabic sentence rather than using a Messages resource
        /// format.
        /// </summary>
        public string BuildAuditDescription() =>
            $"تم إلغاء سند تحويل رقم {Number}";
    }
}
