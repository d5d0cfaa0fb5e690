/*
 * Handles expense records behind permission checks, and gives each new expense its own expense
 * ledger account under a fixed parent node of the accounts tree. Creating, renaming and deleting
 * an expense also write an account event to the outbox through PersistAsync. In each method, one
 * final UnitOfWork.CompleteAsync call commits the entity changes and that event together. Sequence
 * numbers keep these events in order: creation stores event 1 and sets the account's sequence to
 * 1, and later renames and deletions take their numbers from NextSequence.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.Expenses;
using IxdaLor.ERP.Core.Extensions.Expenses;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Extensions;
using ExpenseClassifications = IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;

namespace IxdaLor.ERP.Application.Business.Expenses;

public class ExpenseBusiness : Business
{
    // تايب معين عشان التحقق

    private readonly ExpenseValidation _validation;

    // constructor
    public ExpenseBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new(parameters);
    }


    /// <summary>
    /// Returns the expenses projected through AsExpense.Model, with the AsExpense.IgnoreDeleted
    /// filter applied to the search.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> PreloadAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewExpense))
            return _validation.Response;
        var model = await UnitOfWork.Expenses.SearchAsync(AsExpense.Model, AsExpense.IgnoreDeleted);
        return Response.Success(model);
    }

    #region Expense Core Operation

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddExpense))
            return _validation.Response;
        // تسوي خطوات متسلسلة للتاكد من البيانات وارجاع طلبات صحيحة
        // Create Account
        AccountData accountData = new();
        // Shipping expenses go under tree node 401 and every other classification goes under 402;
        // the two branches differ only in AccountsTreeNumber.
        if (model.Classification == ExpenseClassifications.Classification.ShippingExpenses)
        {
            accountData = new()
            {
                AccountsTreeNumber = "401",
                Name = model.Name,
                AccountType = AccountType.Expenses,
                IsActive = true
            };
        }
        else
        {
            accountData = new()
            {
                AccountsTreeNumber = "402",
                Name = model.Name,
                AccountType = AccountType.Expenses,
                IsActive = true
            };
        }

        var parentAccount = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
        var childAccountsCount =
            await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(parentAccount.Id);
        // The new account's index is one more than the parent's current child count, padded to
        // five digits and appended to the parent number. For example, with 12 children under 401
        // the index is 13 and the number is 40100013. Five digits allow at most 99,999 children,
        // so a higher index is refused instead of producing a longer number.
        var accountChildNumber = childAccountsCount + 1;
        if (accountChildNumber > 99_999)
            return Response.Fail(ResponseState.BadRequest, Messages.AccountsTreeIsFull);
        var accountNumber = parentAccount.Number + accountChildNumber.ToString().PadLeft(5, '0');
        var account = new Account(accountData.Name, accountNumber, accountData.AccountType, accountData.IsActive, parentAccount, default, await UnitOfWork.Currencies.GetBaseCurrencyAsync());


        var expense = new Expense(model.Classification, account);

        await UnitOfWork.Expenses.AddAsync(expense);

        // ------------------------------------------------------------
        // Persist Event to Outbox
        await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
        account.SetSequence(1);
        // ------------------------------------------------------------
        await UnitOfWork.CompleteAsync();
        return Response.SuccessCreate(expense.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditExpense))
            return _validation.Response;


        var expense = await UnitOfWork.Expenses.FindAsync(id, true);

        if (expense == null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.ExpenseNotFound);
        // The old name is captured before Modify so the update event can carry both the old and
        // new values; when the name is unchanged, no account event is written.
        string priorName = expense.Account.Name;
        if (expense.Account.Name != model.Name)
        {
            expense.Account.Modify(model.Name);

            // ------------------------------------------------------------
            // Persist Event to Outbox
            await expense.Account.ToUpdatedDto(priorName).PersistAsync(expense.Account.Id, expense.Account.NextSequence(), CurrentUser, UnitOfWork);
            // ------------------------------------------------------------
        }



        // Classification is updated on every edit, but the account stays under the parent node
        // chosen when the expense was created.
        expense.Modify(model.Classification);
        await UnitOfWork.CompleteAsync();
        return Response.SuccessEdit(expense.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteExpense))
            return _validation.Response;

        var expense = await UnitOfWork.Expenses.FindAsync(id, true);
        if (expense == null)
            return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);

        // Deletion keeps the account and disables it, while Remove is called on the expense; the
        // outbox records a disabled event, not a deletion.
        expense.Account.Disable();
        expense.Remove();

        // ------------------------------------------------------------
        // Persist Event to Outbox - Account Disabled
        await expense.Account.ToDisabledDto().PersistAsync(expense.Account.Id, expense.Account.NextSequence(), CurrentUser, UnitOfWork);
        // ------------------------------------------------------------
        await UnitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }
    #endregion

    public async Task<Response<OutputModel>> FindAsync(Guid ExpenseId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewExpense))
            return _validation.Response;
        var expense = await UnitOfWork.Expenses.FindAsync(ExpenseId, true);
        if (expense == null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.ExpenseNotFound);

        var model = expense.ToModel();

        return Response.Success(model);
    }
}
