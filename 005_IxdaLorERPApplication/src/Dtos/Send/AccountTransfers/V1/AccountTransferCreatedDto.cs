/*
 * Event payload for a new transfer voucher, holding its amount, date, note, debit and credit
 * account ids, user, cancel flag and department; it is logged as an add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountTransfers.V1
{
    public class AccountTransferCreatedDto : IAuditableEvent
    {
        public string AggregateType => "AccountTransfer";
        public string EventType => "Created";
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

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Builds the log text by interpolating Number into a fixed Arabic sentence, not from a
        /// Messages resource.
        /// </summary>
        public string BuildAuditDescription() =>
            $"تم إضافة سند تحويل رقم {Number}";
    }
}
