/*
 * Maps wallet data onto wallet audit events: a Wallet into its created event, and an AccountDetail
 * into a transaction event tagged with a wallet id and currency that the caller supplies.
 * WalletTransactionPublisher uses both and passes the wallet's own Id and CurrencyId.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;

/// <summary>
/// ToCreatedDto uses the Id of a loaded Account or Currency navigation and falls back to the
/// foreign-key field when the navigation is null. CurrencyCode has no fallback and stays null.
/// ToTransactionCreatedDto stores the enum OperationType as an int.
/// </summary>
public static class WalletDtoExtensions
{
    /// <summary>
    /// تحويل المحفظة إلى DTO إنشاء
    /// </summary>
    public static WalletCreatedDto ToCreatedDto(this Wallet w)
        => new()
        {
            WalletId = w.Id,
            AccountId = w.Account?.Id ?? w.AccountId,
            CurrencyId = w.Currency?.Id ?? w.CurrencyId,
            Balance = w.Balance,
            CurrencyCode = w.Currency?.Code,
            CreatedBy = w.CreatedBy,
            CreatedAt = w.CreatedAt,
        };

    /// <summary>
    /// تحويل حركة الحساب إلى DTO إنشاء
    /// </summary>
    public static WalletTransactionCreatedDto ToTransactionCreatedDto(
        this AccountDetail ad, Guid walletId, Guid? currencyId)
        => new()
        {
            WalletId = walletId,
            AccountDetailId = ad.Id,
            AccountId = ad.AccountId,
            CurrencyId = currencyId,
            Number = ad.Number,
            Year = ad.Year,
            Debtor = ad.Debtor,
            Creditor = ad.Creditor,
            Balance = ad.Balance,
            ForeignDebtor = ad.ForeignDebtor,
            ForeignCreditor = ad.ForeignCreditor,
            ExchangeRate = ad.ExchangeRate,
            ForeignBalance = ad.ForeignBalance,
            Date = ad.Date,
            OperationDate = ad.OperationDate,
            Note = ad.Note,
            OperationType = (int)ad.OperationType,
            OperationNumber = ad.OperationNumber,
            UserId = ad.UserId,
            DepartmentId = ad.DepartmentId,
        };
}
