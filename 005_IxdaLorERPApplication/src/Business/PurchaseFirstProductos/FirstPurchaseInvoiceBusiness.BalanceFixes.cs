/*
 * Posts a one-sided correcting ledger entry to an account after a purchase invoice is updated. The
 * two Fix methods differ only in which side a positive amount lands on: the creditor variant
 * debits it, and the debtor variant credits it. Each method asks AccountDetails for the resulting
 * balance and the entry number, then builds an AccountDetail dated and numbered from the invoice.
 * AddWalletStampedDetailAsync then attaches a wallet and a department, stores the entry, and
 * publishes a wallet transaction when event sourcing is enabled.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos;

public partial class FirstPurchaseInvoiceBusiness : Business
{

    private async Task FixAccountBalanceForCreditorAfterUpdate(
        User user,
        PurchaseInvoice purchaseInvoice,
        Account targetAccount,
        decimal newValue,
        string debtorMessage, 
        string creditorMessage,
        OperationType operationType
        )
    {
        decimal calculateBalanceValue = newValue;

        // A zero difference needs no correcting entry, so nothing is written.
        if (calculateBalanceValue == decimal.Zero)
        {
            return;
        }

        // The sign picks the side. For example, a newValue of -150 becomes a Creditor process with
        // Value 150.
        var calculateBalance = new CalculateBalanceModel
        {
            AccountId = targetAccount.Id,
            ProcessType = calculateBalanceValue > 0
                ? AccountNature.Debtor
                : AccountNature.Creditor,
            Value = Math.Abs(calculateBalanceValue)
        };

        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);
        //EL NUMERO MAXIMO

        var maxNumberValueDetail = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

        // Only one of debit or credit is non-zero. For example, a newValue of 200 gives debit 200,
        // credit 0 and the debtor message. CurrentBranchId.Value throws if no branch is set.
        AccountDetail accountDetail = new AccountDetail(
            maxNumberValueDetail,
            calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : Math.Abs(decimal.Zero),
            calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : Math.Abs(decimal.Zero),
            calculateBalanceValue > 0 ? debtorMessage : creditorMessage,
            operationType,
            purchaseInvoice.Number,
            targetNewBalance,
            targetAccount,
            user,
            CurrentUser.CurrentBranchId.Value,
            purchaseInvoice.Date);

        await AddWalletStampedDetailAsync(accountDetail, targetAccount);
    }

    private async Task FixAccountBalanceForDebtorAfterUpdate(
        PurchaseInvoice purchaseInvoice,
        Account targetAccount,
        decimal newValue,
        string debtorMessage,
        string creditorMessage,
        OperationType operationType,
        User user)
    {
        decimal calculateBalanceValue = newValue;

        if (calculateBalanceValue == decimal.Zero)
        {
            return;
        }

        // This is the mirror of the creditor variant: a positive value is processed as Creditor,
        // and a negative one as Debtor.
        var calculateBalance = new CalculateBalanceModel
        {
            AccountId = targetAccount.Id,
            ProcessType = calculateBalanceValue > 0 
                ? AccountNature.Creditor 
                : AccountNature.Debtor,
            Value = Math.Abs(calculateBalanceValue)
        };

        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);
        //EL NUMERO MAXIMO

        var maxNumberValueDetail = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

        // For example, a newValue of 200 gives debit 0, credit 200 and the creditor message. A
        // newValue of -200 gives debit 200 and the debtor message.
        AccountDetail accountDetail = new AccountDetail(
            maxNumberValueDetail,
            calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : Math.Abs(decimal.Zero),
            calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : Math.Abs(decimal.Zero),
            calculateBalanceValue < 0 ? debtorMessage : creditorMessage,
            operationType,
            purchaseInvoice.Number,
            targetNewBalance,
            targetAccount,
            user,
            CurrentUser.CurrentBranchId.Value,
            purchaseInvoice.Date);

        await AddWalletStampedDetailAsync(accountDetail, targetAccount);
    }

    private async Task AddWalletStampedDetailAsync(AccountDetail detail, Account account)
    {
        var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);

        // The wallet id must be set before AddAsync so that the stored entry carries it.
        detail.SetWalletId(wallet.Id);
        // A department already on the detail is kept. Otherwise the current branch is used.
        if (!detail.DepartmentId.HasValue)
        {
            detail.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
        }

        await UnitOfWork.AccountDetails.AddAsync(detail);

        // Publishing happens only after the entry has been added, and only when event sourcing is
        // enabled.
        if (UnitOfWork.IsEventSourcingEnabled)
        {
            await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(
                detail, wallet, CurrentUser, UnitOfWork);
        }
    }
}
