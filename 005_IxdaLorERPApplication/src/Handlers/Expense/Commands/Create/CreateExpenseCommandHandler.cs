/*
 * Creates an expense together with its own ledger account, placed under a parent account-tree node
 * chosen by classification. After the permission check, the handler finds parent "401" or "402"
 * and takes the next child sequence. It then builds a number padded to five digits, creates the
 * account in the base currency and stores the expense. Finally it publishes an account-created
 * event, and only then commits the unit of work. Every failure path returns before AddAsync or
 * CompleteAsync is reached.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Extensions.Expenses;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Commands.Create;
using AccountsTree = IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.AccountsTree;
using ExpenseClassifications = IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;

public class CreateExpenseCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher) : ICommandHandler<CreateExpenseCommand, Core.Models.Expenses.OutputModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;

    public async Task<Response<Core.Models.Expenses.OutputModel>> Handle(CreateExpenseCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddExpense))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        Core.Models.Expenses.InputModel model = request.Input;

        // GeneralExpenses maps to parent "401"; every other classification falls to "402".
        string parentNumber = model.Classification == ExpenseClassifications.Classification.GeneralExpenses ? "401" : "402";
        AccountsTree? accountTree = await _unitOfWork.AccountsTrees.GetByNumberAsync(parentNumber);
        if (accountTree is null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);

        // The new child's sequence is one more than the value GetChildAccountNumbersAsync returns
        // for the parent; for example, a result of 7 yields 8.
        int childAccountNumber = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;
        // The child part is padded to five digits, so 99999 is the last value that fits; 100000
        // would need a sixth digit.
        if (childAccountNumber > 99999)
            return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

        // Parent "401" with child 8 gives "401" + "00008" = "40100008".
        string accountNumber = accountTree.Number + childAccountNumber.ToString().PadLeft(5, '0');
        Core.Entities.Currency currency = await _unitOfWork.Currencies.GetBaseCurrencyAsync();
        Account account = new
        (
            model.Name,
            accountNumber,
            AccountType.Expenses,
            true,
            accountTree,
            default,
            currency
        );

        // The expense is linked to the new account, and only the expense is passed to AddAsync.
        Core.Entities.Expenses.Expense expense = new(model.Classification, account);

        await _unitOfWork.Expenses.AddAsync(expense);

        // The event carries the account's Id and sequence 1, and it is published before
        // CompleteAsync runs.
        await _eventPublisher.PublishAsync<AccountCreatedDto>(account.ToCreatedDto(), account.Id, 1, cancellationToken);

        // Sets the account's sequence to 1, the same value sent with the published event.
        account.SetSequence(1);

        // Changes tracked by the unit of work are committed here, after the event has been
        // published.
        await _unitOfWork.CompleteAsync();

        // SuccessCreate wraps the mapped expense as a creation result rather than a plain success.
        return Response.SuccessCreate(expense.ToModel());
    }
}
