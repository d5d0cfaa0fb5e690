/*
 * Carries a newly created wallet as a version-1 audit event with its account, currency and opening
 * balance. WalletTransactionPublisher persists it at sequence 1, ahead of the transaction event,
 * when a wallet's Sequence is still 0.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Wallets.V1
{
    /// <summary>
    /// حدث إنشاء محفظة جديدة
    /// </summary>
    public class WalletCreatedDto : IAuditableEvent
    {
        public string AggregateType => "Wallet";
        public string EventType => "Created";
        public int Version => 1;

        public Guid WalletId { get; set; }
        public Guid AccountId { get; set; }
        public Guid CurrencyId { get; set; }
        public decimal Balance { get; set; }
        public string? CurrencyCode { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// CurrencyCode is null when the wallet's Currency navigation was not loaded, and
        /// string.Format then leaves the name slot empty.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, "محفظة", CurrencyCode);
    }
}
