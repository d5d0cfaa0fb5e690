/*
 * Carries one account movement posted against a wallet as a version-1 audit event under the Wallet
 * aggregate, and it is persisted under the wallet's id.
 * WalletDtoExtensions.ToTransactionCreatedDto copies its values from an AccountDetail, and the
 * audit entry is an Add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;

public class WalletTransactionCreatedDto : IAuditableEvent
{
    public string AggregateType => "Wallet";
    public string EventType => "TransactionCreated";
    public int Version => 1;

    public Guid WalletId { get; set; }
    public Guid AccountDetailId { get; set; }
    public Guid AccountId { get; set; }
    /// <summary>
    /// Supplied by the caller rather than read from the detail; the publisher passes the wallet's
    /// CurrencyId, which may be null.
    /// </summary>
    public Guid? CurrencyId { get; set; }
    public int Number { get; set; }
    public int Year { get; set; }
    public decimal Debtor { get; set; }
    public decimal Creditor { get; set; }
    public decimal Balance { get; set; }
    public decimal? ForeignDebtor { get; set; }
    public decimal? ForeignCreditor { get; set; }
    public decimal? ExchangeRate { get; set; }
    public decimal? ForeignBalance { get; set; }
    public DateTime Date { get; set; }
    public DateTime? OperationDate { get; set; }
    public string? Note { get; set; }
    /// <summary>
    /// Integer form of the detail's OperationType enum.
    /// </summary>
    public int OperationType { get; set; }
    public int? OperationNumber { get; set; }
    public Guid? UserId { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Add;

    /// <summary>
    /// Formats the detail's Number with a fixed Arabic label; nothing about the wallet or currency
    /// goes into the text.
    /// </summary>
    public string BuildAuditDescription()
        => string.Format(Messages.InsertMessageNumber, "حركة حساب", Number);
}
