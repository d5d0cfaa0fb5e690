/*
 * Handles customer records: permission-checked listing, lookup, creation (single, quick and bulk
 * import), editing and soft deletion. Each customer is backed by a ledger account placed under the
 * accounts tree numbered 10301, and the account number is built from that tree's number. Every
 * write stages the entity changes together with persisted created, updated, disabled or deleted
 * records through the same UnitOfWork. A single CompleteAsync call then saves them together. Every
 * public method first asks CustomerValidation whether the call is allowed and, if not, returns the
 * validator's own Response cast to the method's result type.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Customer;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.Customers;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using InputModel = IxdaLor.ERP.Core.Models.Customer.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.Customer.PreloadModel;
using FilterModel = IxdaLor.ERP.Core.Models.Customer.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.Customer.OutputModel;

namespace IxdaLor.ERP.Application.Business.Customers;

public class CustomerBusiness : Business
{
    /// <summary>
    /// After IsCorrectAsync returns false, its Response holds the failure that the public methods
    /// hand back unchanged.
    /// </summary>
    private readonly CustomerValidation _validation;
    /// <summary>
    /// Captured once when the object is built, so every create, edit and remove call made through
    /// this instance stamps the same user.
    /// </summary>
    private readonly Guid _userId;

    public CustomerBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new CustomerValidation(parameters);
        _userId = parameters.CurrentUser.Id;
    }

    /// <summary>
    /// Returns the first page of customers for an empty filter, together with the current maximum
    /// customer number.
    /// </summary>
    public async Task<Response<PreloadModel>> LoadAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewCustomer, false))
            return (Response<PreloadModel>)_validation.Response;

        var maxNumber = await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Customer);
        // Deleted customers are excluded through AsCustomer.IgnoreDeleted, and rows are projected
        // with AsCustomer.Model.
        var pagination = await UnitOfWork.Customers.SearchAsync(new FilterModel(), AsCustomer.Model,
            AsCustomer.IgnoreDeleted, false);
        var dataModel = new PreloadModel
        {
            Customers = [.. pagination.Data],
            Total = pagination.Total,
            MaxNumber = maxNumber
        };

        return Response.Success(dataModel);
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddCustomer))
            return (Response<OutputModel>)_validation.Response;

        // New customers always hang under tree 10301 with the Customer account type, and the
        // account takes its name and active flag from the input.
        var accountData = new AccountData
        {
            AccountsTreeNumber = "10301",
            Name = model.Name,
            AccountType = Core.Models.Enums.BonodAccount.AccountType.Customer,
            IsActive = model.IsActive
        };
        var accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
        // The new account's position is one past the tree's current child count; for example, 41
        // existing children give position 42.
        var currentAccountCount = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;
        // The position is padded to five digits below, so position 100000 would not fit and the
        // tree is reported full.
        if (currentAccountCount > 99999)
            return (Response<OutputModel>)Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

        // The tree number is followed by the position zero-padded to five digits; tree 10301 at
        // position 42 gives 1030100042.
        var accountNumber = $"{accountTree.Number}{currentAccountCount.ToString().PadLeft(5, '0')}";
        var account = new Account(accountData.Name, accountNumber, accountData.AccountType,
            accountData.IsActive, accountTree, default, await UnitOfWork.Currencies.GetBaseCurrencyAsync());

        if (account is null)
            return (Response<OutputModel>)Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

        var customer = new Customer(account, CustomerType.Customer, model.AllowedValue,
            model.MaximumPaymentPeriod, model.Number, model.PhoneNumber, model.IsVIP,
            model.IsCompletedData, model.Email, model.Note, model.StartDate, _userId,
            model.SecondPhoneNumber, model.DefaultSaleType, model.PriceLevel);

        // Emit Account.Created + Customer.Created facts in the same transaction.
        await UnitOfWork.Customers.AddAsync(customer);
        // The account's created record is persisted at sequence 1, and the in-memory sequence is
        // then set to match, so later edits continue from it.
        await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
        account.SetSequence(1);

        // The customer carries the acting user's current branch.
        if (CurrentUser.CurrentBranchId is null)
            return (Response<OutputModel>)Response.Fail(ResponseState.Conflict, "لا فرع تشغيل محدَّد لإنشاء الزبون");
        // The branch check runs after staging the customer and account, but returns before
        // CompleteAsync, so the staged work is never saved.
        customer.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

        // The customer's created record is written only after SetDepartmentId, so the record
        // carries the branch.
        await customer.ToCreatedDto().PersistAsync(customer.Id, 1, CurrentUser, UnitOfWork);
        customer.SetSequence(1);

        // All staged entities and records are saved in this one call.
        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (Exception ex)
        {
            LogSaveFailure(nameof(CreateAsync), ex);
            // A bare throw rethrows the same exception with its original stack trace, so callers
            // see the real save failure.
            throw;
        }

        return Response.SuccessCreate(customer.ToModel());
    }

    private static void LogSaveFailure(string operation, Exception ex)
    {
        var depth = 0;
        for (var current = ex; current is not null; current = current.InnerException)
            depth++;
    }

    /// <summary>
    /// Imports rows in one batch and returns how many customers were created. Rows whose name
    /// already exists are skipped and not counted.
    /// </summary>
    public async Task<Response<int>> CreateListAsync(List<ImportExcelModel> models)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddCustomer, false))
            return (Response<int>)_validation.Response;

        List<Customer> customers = [];
        // Taken once, so every customer in this import gets the same start date.
        var date = DateTime.Now;

        var accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync("10301");
        if (accountTree is null)
            return (Response<int>)Response.Fail(ResponseState.NotFound, "شجرة الحسابات للزبائن غير موجودة");
        // Read once before the loop, then advanced in memory for each imported row, so the rows in
        // one batch get consecutive account positions.
        var currentAccountCount = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id);
        // Customer numbers start from this value and grow by one per imported row, using
        // post-increment.
        var currentCustomerNumber = await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Customer);

        foreach (var model in models)
        {
            // A row whose name already exists is skipped without using up an account position or a
            // customer number.
            if (await UnitOfWork.Customers.IsExist(model.Name)) continue;

            var accountData = new AccountData
            {
                AccountsTreeNumber = "10301",
                Name = model.Name,
                AccountType = Core.Models.Enums.BonodAccount.AccountType.Customer,
                IsActive = true
            };

            // Pre-increment moves to the next position before the limit check. Passing 99999
            // partway through the batch returns a failure before CompleteAsync, so none of the
            // earlier rows are saved.
            if (++currentAccountCount > 99999)
                return (Response<int>)Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

            var accountNumber = $"{accountTree.Number}{currentAccountCount.ToString().PadLeft(5, '0')}";
            var account = new Account(accountData.Name, accountNumber, accountData.AccountType,
                accountData.IsActive, accountTree, default, await UnitOfWork.Currencies.GetBaseCurrencyAsync());

            if (account is null)
                return (Response<int>)Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

            // Imported customers get a zero allowed value and a zero payment period, empty email
            // and note, and the phone numbers from the row.
            var customer = new Customer(account, CustomerType.Customer, 0.000m, 0,
                currentCustomerNumber++, model.PhoneNumber, false, true, string.Empty, string.Empty,
                date, _userId, model.SecondPhoneNumber);

            customers.Add(customer);

            // Same-transaction emit for imports: every imported customer becomes a domain fact.
            await UnitOfWork.Customers.AddAsync(customer);
            await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
            account.SetSequence(1);

            // Stamp the branch from the acting user's CurrentBranchId.
            if (CurrentUser.CurrentBranchId is null)
                return (Response<int>)Response.Fail(ResponseState.Conflict, "لا فرع تشغيل محدَّد لإنشاء الزبون");
            customer.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
            await customer.ToCreatedDto().PersistAsync(customer.Id, 1, CurrentUser, UnitOfWork);
            customer.SetSequence(1);
        }
        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (Exception ex)
        {
            LogSaveFailure(nameof(CreateListAsync), ex);
            throw;
        }
        // Counts only the customers actually added, not the number of input rows.
        return Response.SuccessCreate(customers.Count);
    }

    /// <summary>
    /// Creates a customer from just a name, with an optional phone number and sale type. It returns
    /// the account's custom model rather than the customer model.
    /// </summary>
    public async Task<Response<CustomerAccountModel>> ShortCreateAsync(string name, string? phoneNumber = default,
        Core.Models.Enums.PurchaseInvoice.PaymentType? defaultSaleType = default)
    {
        // This validation overload takes only the name.
        if (!await _validation.IsCorrectAsync(name, EnumPermission.AddCustomer))
            return (Response<CustomerAccountModel>)_validation.Response;

        var accountData = new AccountData
        {
            AccountsTreeNumber = "10301",
            Name = name,
            AccountType = Core.Models.Enums.BonodAccount.AccountType.Customer,
            IsActive = true
        };
        var accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
        // Same numbering rule as CreateAsync: one past the child count of the 10301 tree, with a
        // limit of 99999.
        var currentAccountCount = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;
        if (currentAccountCount > 99999)
            return (Response<CustomerAccountModel>)Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

        var accountNumber = $"{accountTree.Number}{currentAccountCount.ToString().PadLeft(5, '0')}";
        var account = new Account(accountData.Name, accountNumber, accountData.AccountType,
            accountData.IsActive, accountTree, default, await UnitOfWork.Currencies.GetBaseCurrencyAsync());

        if (account is null)
            return (Response<CustomerAccountModel>)Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

        // The value from GetMaxNumberAsync is used directly as this customer's number.
        var customerNumber = await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Customer);
        var customer = new Customer(account,
            CustomerType.Customer, 0.000m, 0,
            customerNumber, phoneNumber ?? string.Empty, true, true, string.Empty, string.Empty, DateTime.Now, _userId,
            null!, defaultSaleType);

        // Emit Account.Created + Customer.Created in the same transaction.
        // The customer carries the acting user's branch at sale time.
        await UnitOfWork.Customers.AddAsync(customer);
        await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
        account.SetSequence(1);
        // Returns before CompleteAsync when no branch is set, so the staged customer and account
        // are not saved.
        if (CurrentUser.CurrentBranchId is null)
            return (Response<CustomerAccountModel>)Response.Fail(ResponseState.Conflict, "لا فرع تشغيل محدَّد لإنشاء الزبون");
        customer.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
        await customer.ToCreatedDto().PersistAsync(customer.Id, 1, CurrentUser, UnitOfWork);
        customer.SetSequence(1);

        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (Exception ex)
        {
            LogSaveFailure(nameof(ShortCreateAsync), ex);
            throw;
        }
        // The result is built from customer.Account, which is the account created above.
        return Response.SuccessCreate(customer.Account.ToCustomModel());
    }

    /// <summary>
    /// Updates the customer and, only when the name or active flag changed, its account as well.
    /// Both changes are saved in one CompleteAsync call.
    /// </summary>
    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditCustomer))
            return (Response<OutputModel>)_validation.Response;

        var customer = await UnitOfWork.Customers.FindAsync(id, true);
        if (customer is null)
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);
        // 1030100001 is the first position under tree 10301, and the code treats it as the cash
        // customer, which cannot be edited.
        if (customer.Account.Number == "1030100001")
            return (Response<OutputModel>)Response.Fail(ResponseState.Conflict, Messages.CanotEditCashCustomer);

        // The old name is captured before Modify so both updated records can carry the name as it
        // was before the edit.
        var oldName = customer.Account.Name;
        // The account is touched, and an Account.Modified record written, only when the name or
        // the active flag differs.
        if (customer.Account.Name != model.Name || customer.Account.IsActive != model.IsActive)
        {
            customer.Account.Modify(model.Name, model.IsActive);

            // Account.Modified is persisted in the same transaction.
            await customer.Account.ToUpdatedDto(oldName)
                .PersistAsync(customer.Account.Id, customer.Account.NextSequence(), CurrentUser, UnitOfWork);
        }

        customer.Modify(model.AllowedValue, model.MaximumPaymentPeriod, model.Number, model.PhoneNumber,
            model.IsVIP, model.IsCompletedData, model.Email, model.Note, model.StartDate, _userId,
            model.SecondPhoneNumber, model.DefaultSaleType, model.PriceLevel);

        // A customer updated record is always written, even when only customer fields changed, and
        // it also receives the prior account name.
        await customer.ToUpdatedDto(oldName)
            .PersistAsync(customer.Id, customer.NextSequence(), CurrentUser, UnitOfWork);

        // This save has no surrounding try/catch, so save exceptions go straight to the caller.
        await UnitOfWork.CompleteAsync();
        return Response.SuccessEdit(customer.ToModel());
    }

    /// <summary>
    /// Soft-deletes the customer: its account is disabled and the customer is removed with the
    /// current user stamped. Both changes are recorded and saved together.
    /// </summary>
    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteCustomer, false))
            return _validation.Response;

        var customer = await UnitOfWork.Customers.FindAsync(id, true);
        if (customer is null)
            return Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);

        customer.Account.Disable();
        customer.Remove(_userId);

        // Account.Disabled and Customer.Deleted on the same transaction as the soft-delete.
        await customer.Account.ToDisabledDto()
            .PersistAsync(customer.Account.Id, customer.Account.NextSequence(), CurrentUser, UnitOfWork);
        // The deleted record follows the disabled record in the same unit of work, each with its
        // own entity's next sequence.
        await customer.ToDeletedDto()
            .PersistAsync(customer.Id, customer.NextSequence(), CurrentUser, UnitOfWork);

        await UnitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }

    /// <summary>
    /// Same as LoadAsync, except the caller's filter drives the search.
    /// </summary>
    public async Task<Response<PreloadModel>> SearchAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewCustomer, false))
            return (Response<PreloadModel>)_validation.Response;

        var maxNumber = await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Customer);
        var pagination = await UnitOfWork.Customers.SearchAsync(model, AsCustomer.Model,
            AsCustomer.IgnoreDeleted, false);
        
        var dataModel = new PreloadModel
        {
            Customers = [.. pagination.Data],
            Total = pagination.Total,
            MaxNumber = maxNumber
        };
        
        return Response.Success(dataModel);
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        // Reading a single customer needs only ViewCustomer permission.
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewCustomer, false))
            return (Response<OutputModel>)_validation.Response;

        // The same FindAsync call as in EditAsync and DeleteAsync; a missing id becomes a NotFound
        // response.
        var customer = await UnitOfWork.Customers.FindAsync(id, true);
        if (customer is null)
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);

        return Response.Success(customer.ToModel());
    }

    /// <summary>
    /// This read checks AddCustomer rather than ViewCustomer, so only users allowed to add
    /// customers can fetch the number.
    /// </summary>
    public async Task<Response<int>> GetMaxNumberAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddCustomer, false))
            return (Response<int>)_validation.Response;

        var maxNumber = await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Customer);
        return Response.Success(maxNumber);
    }
}
