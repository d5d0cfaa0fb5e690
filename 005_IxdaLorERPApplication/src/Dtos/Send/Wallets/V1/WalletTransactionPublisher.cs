/*
 * Publishes an account detail as a wallet transaction event. When the wallet has no events yet, it
 * first writes the wallet's created event. Both events are persisted through PersistAsync under
 * wallet.Id, with sequence numbers taken from the wallet.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;

public static class WalletTransactionPublisher
{
    /// <summary>
    /// نشر حركة عميل على المحفظة (create initial event if new wallet)
    /// </summary>
    public static async Task PublishTransactionAsync(
        this AccountDetail detail,
        Wallet wallet,
        ICurrentUser currentUser,
        IUnitOfWork unitOfWork)
    {
        // With no tenant, nothing is published and neither the detail nor the wallet is changed.
        if (string.IsNullOrWhiteSpace(currentUser.TenantId))
            return;

        // Only missing values are filled: an existing wallet id or department on the detail is
        // kept. The department comes from the current branch only when one is set.
        if (!detail.WalletId.HasValue)
            detail.SetWalletId(wallet.Id);
        if (!detail.DepartmentId.HasValue && currentUser.CurrentBranchId.HasValue)
            detail.SetDepartmentId(currentUser.CurrentBranchId.Value);

        // Sequence 0 means no event exists yet, so the created event takes sequence 1. SetSequence
        // runs only after that persist completes, so a failure leaves it at 0.
        if (wallet.Sequence == 0)
        {
            await wallet.ToCreatedDto().PersistAsync(
                wallet.Id, sequence: 1, currentUser, unitOfWork);
            wallet.SetSequence(1);
        }

        // NextSequence is called after SetSequence(1), so the transaction's sequence is drawn
        // after the created event's.
        await detail.ToTransactionCreatedDto(
            wallet.Id,
            currencyId: wallet.CurrencyId
        ).PersistAsync(
            wallet.Id,
            sequence: wallet.NextSequence(),
            currentUser,
            unitOfWork);
    }
}
