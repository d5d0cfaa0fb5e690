using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Dtos.Send.FiscalYears.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Linq;

namespace IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Close;

/// <summary>
/// Closes a fiscal year:
///   1. Per-branch close — for every department, sum the balance on each
///      revenue/expense account within the fiscal year and post a
///      closing entry that zeroes it out.
///   2. Net profit/loss posts to the profit retained-earnings account
///      per branch and is transferred to the share-capital account.
///   3. Reject if the fiscal year is already closed.
/// </summary>
public record CloseFiscalYearCommand(Guid FiscalYearId) : ICommand;

public class CloseFiscalYearCommandHandler : ICommandHandler<CloseFiscalYearCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public CloseFiscalYearCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async System.Threading.Tasks.Task<Response> Handle(CloseFiscalYearCommand request, System.Threading.CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddClosethefincialyear))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        var fy = await _unitOfWork.FiscalYears.FindAsync(request.FiscalYearId);
        if (fy is null)
            return Response.Fail(ResponseState.NotFound, "FiscalYear not found.");

        // Closing twice would post a second set of closing entries, so a closed year is rejected
        // as Conflict.
        if (fy.Status == Core.Domains.FiscalYears.FiscalYearStatus.Closed)
            return Response.Fail(ResponseState.Conflict, "FiscalYear already closed.");

        // Pre-resolve the two system-equity accounts the close posts to.
        // Both must already exist; if not, fail loudly rather than
        // silently creating a malformed audit entry.
        var profitAccount = await _unitOfWork.Accounts.GetByNumberAsync("20300001");
        if (profitAccount is null)
            return Response.Fail(ResponseState.NotFound, $"Profit account not found.");

        var shareCapital = await _unitOfWork.Accounts.GetByNumberAsync("20200001");
        if (shareCapital is null)
            return Response.Fail(ResponseState.NotFound, $"ShareCapital account not found.");

        // Per-branch close: every revenue/expense account gets a single
        // closing AccountDetail dated at fy.EndDate, in the branch's
        // department, that zeroes the balance. Net profit/loss for the
        // branch posts to the profit retained-earnings account in the same
        // department and is then transferred to ShareCapital.
        var departments = (await _unitOfWork.Departments.GetAllAsync()).ToList();
        // The user entity is loaded once and reused as the author of every closing detail.
        var user = await _unitOfWork.Users.FindAsync(_currentUser.Id);

        // Each department is closed on its own; its net result drives only that department's
        // profit and share-capital entries.
        foreach (var dept in departments)
        {
            var net = await CloseRevenueAndExpensesAsync(fy, dept.Id, profitAccount, user, cancellationToken);
            // A department whose revenue and expense balances net to zero gets no transfer to
            // share capital.
            if (net != 0m)
                await TransferToShareCapitalAsync(fy, dept.Id, profitAccount, shareCapital, net, user);
        }

        // The year is marked closed only after every department's entries are added; all of it
        // commits in the single CompleteAsync below.
        fy.Close(_currentUser.Id);
        // NextSequence follows the sequence last set on the aggregate, so the closed event comes
        // after the created one.
        await fy.ToClosedDto().PersistAsync(aggregateId: fy.Id, sequence: fy.NextSequence(), _currentUser, _unitOfWork);
        await _unitOfWork.CompleteAsync();

        return Response.SuccessEdit(Messages.SuccessComplete);
    }

    /// <summary>
    /// For every revenue/expense account, sum the balance for the branch
    /// within the fiscal year; if non-zero, post a single closing detail
    /// that zeroes the balance and credit/debit the profit account.
    /// Returns the branch's net profit (positive = revenue surplus,
    /// negative = expense surplus).
    /// </summary>
    private async System.Threading.Tasks.Task<decimal> CloseRevenueAndExpensesAsync(
        Core.Domains.FiscalYears.FiscalYear fy, Guid departmentId, Account profitAccount, Core.Entities.User user, System.Threading.CancellationToken ct)
    {
        // Only revenue (3) and expense (4) accounts are closed; accounts with a null number are
        // skipped.
        var revenueOrExpenseAccounts = (await _unitOfWork.Accounts.GetAllAsync(account => account))
            .Where(a => a.Number is not null
                     && (a.Number.StartsWith("3") || a.Number.StartsWith("4"))
                     && a.Number != "20300001"
                     && a.Number != "20200001")
            .ToList();

        decimal netProfit = 0m;
        foreach (var account in revenueOrExpenseAccounts)
        {
            // Sum all details for this account in this branch within the
            // fiscal-year range; the resulting signed balance dictates
            // whether the close-file is debit or credit and by how much.
            var balanceAcrossDates = await _unitOfWork.AccountDetails.CalculateBalanceForBranchInRangeAsync(
                account.Id, departmentId, fy.StartDate, fy.EndDate);

            // A zero balance needs no closing entry and adds nothing to the net result.
            if (balanceAcrossDates == 0m) continue;

            var closeNumber = await _unitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(account.Id, departmentId);

            // Reverse the balance: positive balance gets a credit close;
            // negative balance gets a debit close.
            var debit = balanceAcrossDates < 0m ? Math.Abs(balanceAcrossDates) : 0m;
            var credit = balanceAcrossDates > 0m ? balanceAcrossDates : 0m;

            var detail = new Core.Entities.AccountingComponent.BonodAccount.AccountDetail(
                number: closeNumber,
                debtor: debit,
                creditor: credit,
                $"إقفال {fy.Code}",
                operationType: OperationType.CloseYear,
                -1,
                0m,
                account: account,
                user,
                departmentId: departmentId,
                fy.EndDate);

            await AddWalletStampedDetailAsync(detail);

            // Balances are debit minus credit, so net profit is their negated sum: -150 and 80 give 70.
            netProfit -= balanceAcrossDates;
        }

        // When the branch nets to zero, the profit account gets no entry here.
        if (netProfit != 0m)
        {
            var profitNumber = await _unitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(profitAccount.Id, departmentId);

            // Net profit: credit profit account by netProfit; net loss: debit.
            var debit = netProfit < 0m ? Math.Abs(netProfit) : 0m;
            var credit = netProfit > 0m ? netProfit : 0m;

            var profitDetail = new Core.Entities.AccountingComponent.BonodAccount.AccountDetail(
                number: profitNumber,
                debtor: debit,
                creditor: credit,
                $"صافي ربح/خسارة {fy.Code}",
                operationType: OperationType.CloseYear,
                -1,
                netProfit,
                account: profitAccount,
                user,
                departmentId: departmentId,
                fy.EndDate);

            await AddWalletStampedDetailAsync(profitDetail);
        }

        return netProfit;
    }

    private async System.Threading.Tasks.Task TransferToShareCapitalAsync(
        Core.Domains.FiscalYears.FiscalYear fy, Guid departmentId, Account profitAccount, Account shareCapital,
        decimal netProfit, Core.Entities.User user)
    {
        // Reverse the profit-account credit (or debit for net loss) and
        // post the counter-entry on ShareCapital.
        var profitNumber = await _unitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(profitAccount.Id, departmentId);
        // These are the reverse of the sides used for the profit-account entry: net 70 was
        // credited and is now debited 70, which leaves the profit account's close entries summing
        // to zero.
        var debit = netProfit > 0m ? netProfit : 0m;
        var credit = netProfit < 0m ? Math.Abs(netProfit) : 0m;

        var profitClose = new Core.Entities.AccountingComponent.BonodAccount.AccountDetail(
            number: profitNumber,
            debtor: debit,
            creditor: credit,
            $"تحويل ربح {fy.Code} إلى رأس المال",
            operationType: OperationType.CloseYear,
            -1,
            0m,
            account: profitAccount,
            user,
            departmentId: departmentId,
            fy.EndDate);

        await AddWalletStampedDetailAsync(profitClose);

        var capitalNumber = await _unitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(shareCapital.Id, departmentId);
        // Share capital takes the same side the profit account first received: profit 70 credits
        // it 70, and a loss of 70 debits it 70.
        var capitalDebit = netProfit < 0m ? Math.Abs(netProfit) : 0m;
        var capitalCredit = netProfit > 0m ? netProfit : 0m;

        var capitalDetail = new Core.Entities.AccountingComponent.BonodAccount.AccountDetail(
            number: capitalNumber,
            debtor: capitalDebit,
            creditor: capitalCredit,
            $"رصيد {fy.Code} المُحوَّل من الأرباح",
            operationType: OperationType.CloseYear,
            -1,
            0m,
            account: shareCapital,
            user,
            departmentId: departmentId,
            fy.EndDate);

        await AddWalletStampedDetailAsync(capitalDetail);
    }

    /// <summary>
    /// Resolve the per-account ledger Wallet, stamp <c>WalletId</c> on
    /// the detail, persist it, then publish the wallet transaction event
    /// when event sourcing is enabled.
    /// </summary>
    private async System.Threading.Tasks.Task AddWalletStampedDetailAsync(
        Core.Entities.AccountingComponent.BonodAccount.AccountDetail detail)
    {
        // The wallet is resolved before the detail is added, so every closing detail carries a
        // WalletId when it is added.
        var wallet = await _unitOfWork.WalletResolver.EnsureDenarWalletAsync(detail.Account);
        detail.SetWalletId(wallet.Id);

        await _unitOfWork.AccountDetails.AddAsync(detail);

        // The wallet event is published only when event sourcing is on; the detail is added either
        // way.
        if (_unitOfWork.IsEventSourcingEnabled)
            await WalletTransactionPublisher.PublishTransactionAsync(
                detail, wallet, _currentUser, _unitOfWork);
    }
}
