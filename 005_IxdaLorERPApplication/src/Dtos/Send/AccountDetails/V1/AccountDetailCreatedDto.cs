/*
 * Event payload raised when an account ledger line is created, carrying the line's local debit,
 * credit and balance plus optional foreign-currency amounts. The fixed AggregateType, EventType
 * and Version identify it, AuditProcessType marks it as an add, and BuildAuditDescription yields
 * the log text.
 */
using System.Text.Json.Serialization;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountDetails.V1
{
    public class AccountDetailCreatedDto : IAuditableEvent
    {
        public string AggregateType => "AccountDetail";
        public string EventType => "Created";
        public int Version => 1;

        public Guid Id { get; set; }
        public int Number { get; set; }
        public int Year { get; set; }
        public decimal Debtor { get; set; }
        public decimal Creditor { get; set; }
        public DateTime Date { get; set; }
        public DateTime? OperationDate { get; set; }
        public string? Note { get; set; }
        /// <summary>
        /// Held as int rather than the enum, so the payload carries the numeric operation type; the
        /// mapping casts it.
        /// </summary>
        public int OperationType { get; set; }
        public int? OperationNumber { get; set; }
        public decimal Balance { get; set; }
        public Guid AccountId { get; set; }
        public Guid? UserId { get; set; }
        public Guid? DepartmentId { get; set; }

        // Multi-currency per-line fields.
        public Guid? WalletId { get; set; }
        public Guid? CurrencyId { get; set; }
        public decimal? ForeignDebtor { get; set; }
        public decimal? ForeignCreditor { get; set; }
        public decimal? ExchangeRate { get; set; }
        public decimal? ForeignBalance { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Fills the Messages.InsertMessageNumber resource format with a fixed Arabic entity label
        /// and the line Number.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.InsertMessageNumber, "حركة حساب", Number);
    }
}
