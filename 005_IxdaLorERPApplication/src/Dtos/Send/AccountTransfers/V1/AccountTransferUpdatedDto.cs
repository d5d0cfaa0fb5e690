/*
 * Event payload for an edited transfer voucher, with the same fields as the created payload but
 * logged as an edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountTransfers.V1
{
    public class AccountTransferUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "AccountTransfer";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public decimal Value { get; set; }
        public string? Note { get; set; }
        public Guid DebitAccountId { get; set; }
        public Guid CreditAccountId { get; set; }
        public Guid UserId { get; set; }
        public bool IsCancel { get; set; }
        public Guid? DepartmentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Only Number appears in the log text; unlike the account and bank updates, no old value
        /// is included.
        /// </summary>
        public string BuildAuditDescription() =>
            $"تم تعديل سند تحويل رقم {Number}";
    }
}
