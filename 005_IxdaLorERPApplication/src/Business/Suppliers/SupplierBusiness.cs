/*
 * Handles supplier work: listing, suggesting the next number, creating suppliers one at a time,
 * from an import list or by name only, editing, deleting, finding, and two reports. Every public
 * method first calls IsCorrectAsync with a permission, and some also pass the input. When that
 * check fails, the method returns the validator's Response. Each new supplier is paired with a new
 * Account under the accounts tree fetched by number 20101. The account number is the tree number
 * followed by a five-digit child index. The writing methods add or change entities through
 * UnitOfWork, pass created, updated, disabled or deleted DTOs to PersistAsync with a sequence
 * number, and call CompleteAsync once at the end.
 */
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations;
using IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.Account;
using IxdaLor.ERP.Application.Validations.Suplier;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Business.Suppliers
{
    /// <summary>
    /// UnitOfWork and CurrentUser are not declared here; they come from the Business base, which is
    /// built from the same parameters.
    /// </summary>
    public class SupplierBusiness : Business
    {
        /// <summary>
        /// Holds the outcome of the last IsCorrectAsync call, so its Response is only meaningful
        /// right after a check.
        /// </summary>
        private readonly SupplierValidation _validation;
        private readonly ILogger<SupplierBusiness> _logger;
        /// <summary>
        /// Kept so the report methods can build an AccountValidation with the same parameters.
        /// </summary>
        private readonly ApplicationParameters _parameters;

        public SupplierBusiness(ApplicationParameters parameters, ILogger<SupplierBusiness> logger)
            : base(parameters)
        {
            _validation = new SupplierValidation(parameters);
            _logger = logger;
            _parameters = parameters;
        }


        #region Index

        /// <summary>
        /// Preload for the supplier screen: suppliers matching a default FilterModel, the country
        /// list, the matching count and the next suggested supplier number.
        /// </summary>
        public async Task<Response<PreloadModel>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSupplier))
                return _validation.Response;

            var filterModel = new FilterModel();

            var suppliers = await UnitOfWork.Suppliers.SearchAsync(filterModel, AsSupplier.IgnoreDeleted);

            // The suggested number is one above the current highest; for example, a highest number
            // of 57 yields 58.
            var maxNumber = await UnitOfWork.Suppliers.GetMaxNumberAsync();
            ++maxNumber;
            var countries = await UnitOfWork.Places.GetAllAsync<Core.Shared.KeyValuePair>(PlaceType.Country, AsPlace.KeyValuePair);
            // Count uses the same filter and IgnoreDeleted option as the search, so it describes
            // the same set that was listed.
            var count = await UnitOfWork.Suppliers.GetCountAsync(filterModel, AsSupplier.IgnoreDeleted);
            return Response.Success(new PreloadModel
            {
                Suppliers = suppliers.ToModels(),
                Countries = countries,
                MaxNumber = maxNumber,
                Count = count

            });
        }

        /// <summary>
        /// Same as the preload but with the caller's filter and no country list; search and count
        /// share the filter so paging totals agree.
        /// </summary>
        public virtual async Task<Response<IndexModel>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSupplier))
                return _validation.Response;

            var suppliers = await UnitOfWork.Suppliers.SearchAsync(model, AsSupplier.IgnoreDeleted);

            var count = await UnitOfWork.Suppliers.GetCountAsync(model, AsSupplier.IgnoreDeleted);

            var maxNumber = await UnitOfWork.Suppliers.GetMaxNumberAsync();
            ++maxNumber;
            return Response.Success(new IndexModel
            {
                Suppliers = suppliers.ToModels(),
                Count = count,
                MaxNumber = maxNumber
            });
        }

        /// <summary>
        /// Nothing is stored here, so the returned highest-plus-one is only a suggestion and two
        /// callers can receive the same value.
        /// </summary>
        public async Task<Response<int>> GetMaxNumberAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSupplier))
                return _validation.Response;

            var maxNumber = await UnitOfWork.Suppliers.GetMaxNumberAsync();
            return Response.Success(++maxNumber);
        }

        #endregion

        #region Create

        /// <summary>
        /// Validates the input, requires an existing street, then creates an account and a supplier
        /// linked to it and commits both together.
        /// </summary>
        public virtual async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddSupplier))
                return _validation.Response;

            // The id must match a place of type Street; otherwise BadRequest is returned before
            // anything is created.
            var place = await UnitOfWork.Places.FindByTypeAsync(model.StreetId, PlaceType.Street);

            if (place is null)
                return Response.Fail(ResponseState.BadRequest, Messages.StreetNotFound);

            var accountData = new AccountData
            {
                AccountsTreeNumber = "20101",
                Name = model.Name,
                AccountType = AccountType.SupplierCompany,
                IsActive = model.IsActive
            };

            // The new child index is the tree's current child count plus one.
            var tree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
            var childNumbers = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(tree.Id) + 1;
            // Only five digits are appended, so 99999 is the last index that fits; past it the
            // tree is reported full.
            if (childNumbers > 99999)
                return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

            // Example: a tree numbered 20101 with 42 children gives index 43, padded to 00043, so
            // the account number is 2010100043.
            var number = tree.Number + childNumbers.ToString().PadLeft(5, '0');

            // The account is created in the base currency returned by the unit of work.
            var account = new Account(
                accountData.Name,
                number, accountData.AccountType,
                accountData.IsActive,
                tree, Guid.Empty,
                await UnitOfWork.Currencies.GetBaseCurrencyAsync());

            if (account is null)
                return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

            var supplier = new Core.Entities.Supplier(
                account,
                place,
                model.EnglishName,
                model.OwnarName,
                model.Number,
                model.PhoneNumber,
                model.SecondPhoneNumber,
                model.Classification,
                model.Email,
                model.StartDate,
                model.Note,
                CurrentUser.Id);

            // The supplier is queued before any DTOs are persisted; nothing reaches storage until
            // CompleteAsync.
            await UnitOfWork.Suppliers.AddAsync(supplier);



            // The created DTO is persisted with sequence 1, and the entity is then set to 1 so
            // that later edits and deletes continue from NextSequence().
            await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
            account.SetSequence(1);


            // The department comes from the current user's branch and is set before the supplier's
            // created DTO is built.
            supplier.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);

            await supplier.ToCreatedDto().PersistAsync(supplier.Id, 1, CurrentUser, UnitOfWork);
            supplier.SetSequence(1);


            // A single commit covers the account, the supplier and their persisted DTOs; an early
            // return above means this call commits nothing.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate(supplier.ToModel());
        }

        /// <summary>
        /// Bulk import: each row with a new name becomes an account plus a supplier on one fixed
        /// street, with defaults for the fields the row does not carry.
        /// </summary>
        public async Task<Response<int>> CreateListAsync(List<ImportExcelModel> models)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSupplier))
                return _validation.Response;

            // Every imported supplier is attached to this one street place; if it is missing, the
            // whole import fails.
            var place = await UnitOfWork.Places.FindByTypeAsync(Guid.Parse("0dc3651c-82f4-488e-692c-08d89ef28989"), PlaceType.Street);

            if (place is null)
                return Response.Fail(ResponseState.BadRequest, Messages.StreetNotFound);

            var suppliersToAdd = new List<Core.Entities.Supplier>();
            // One timestamp is shared as the start date of every supplier in the batch.
            var date = DateTime.Now;

            var accountData = new AccountData
            {
                AccountsTreeNumber = "20101",
                AccountType = AccountType.SupplierCompany,
                IsActive = true
            };

            var tree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
            // The child count and the highest supplier number are read once and then advanced in
            // memory, so each supplier added in this batch gets a consecutive account index and
            // supplier number.
            int currentAccountCount = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(tree.Id);
            int currentSupplierNumber = await UnitOfWork.Suppliers.GetMaxNumberAsync();

            foreach (var model in models)
            {

                // A row whose name already exists is skipped without consuming an account index or
                // a supplier number.
                if (await UnitOfWork.Suppliers.IsExistAsync(model.Name) == false)
                {
                    currentAccountCount++;

                    // Going past 99999 partway through returns before CompleteAsync, so this call
                    // commits none of the batch.
                    if (currentAccountCount > 99999)
                        return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

                    var number = tree.Number + currentAccountCount.ToString().PadLeft(5, '0');

                    var account = new Account(
                        model.Name,
                        number, accountData.AccountType,
                        accountData.IsActive,
                        tree, Guid.Empty,
                         await UnitOfWork.Currencies.GetBaseCurrencyAsync());

                    if (account is null)
                        return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

                    // Only the name and the phone numbers come from the row; the other fields get
                    // empty strings, the Sweetened classification and the shared date.
                    var supplier = new Core.Entities.Supplier(
                        account,
                        place,
                        string.Empty,
                        string.Empty,
                        ++currentSupplierNumber,
                        model.PhoneNumber,
                        model.SecondPhoneNumber,
                        Core.Models.Enums.Supplier.Classification.Sweetened,
                        string.Empty,
                        date,
                        string.Empty,
                        CurrentUser.Id);

                    suppliersToAdd.Add(supplier);
                    // Each new account gets its created DTO and a user log entry inside the loop;
                    // suppliers are collected and added together after it.
                    await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
                    account.SetSequence(1);

                    // The log text is built from the Messages.InsertMessageName format, filled
                    // with the given label and the account name.
                    await UnitOfWork.UserLogs.AddAsync(new(CurrentUser.Id, Core.Models.Enums.UserLogs.LogProcessType.Add, string.Format(Messages.InsertMessageName, "مورد", supplier.Account.Name)));

                }
            }

            await UnitOfWork.Suppliers.AddRangeAsync(suppliersToAdd);
            await UnitOfWork.CompleteAsync();
            // Returns how many suppliers were added, excluding skipped names, so it is 0 when the
            // list is empty or every name already exists.
            return Response.SuccessCreate(suppliersToAdd.Count);

        }

        /// <summary>
        /// Quick creation from a name and an optional phone number, using the same fixed street and
        /// account numbering as the other create paths.
        /// </summary>
        public async Task<Response<Core.Shared.KeyValuePair>> ShortCreateAsync(string name, string? phoneNumber = null)
        {
            if (!await _validation.IsCorrectAsync(name, EnumPermission.AddSupplier))
                return _validation.Response;

            var place = await UnitOfWork.Places.FindByTypeAsync(Guid.Parse("0dc3651c-82f4-488e-692c-08d89ef28989"), PlaceType.Street);

            if (place is null)
                return Response.Fail(ResponseState.BadRequest, Messages.StreetNotFound);

            var accountData = new AccountData
            {
                AccountsTreeNumber = "20101",
                Name = name,
                AccountType = AccountType.SupplierCompany,
                IsActive = true
            };

            var tree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
            // Same child-index rule as CreateAsync: the child count plus one, capped at 99999.
            var childNumbers = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(tree.Id) + 1;
            if (childNumbers > 99999)
                return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

            var number = tree.Number + childNumbers.ToString().PadLeft(5, '0');

            var account = new Account(
                accountData.Name,
                number, accountData.AccountType,
                accountData.IsActive,
                tree, Guid.Empty,
                await UnitOfWork.Currencies.GetBaseCurrencyAsync());

            if (account is null)
                return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);

            // The supplier number is the current highest plus one, matching what GetMaxNumberAsync
            // suggests.
            int currentSupplierNumber = await UnitOfWork.Suppliers.GetMaxNumberAsync() + 1;
            var supplier = new Core.Entities.Supplier(
                account,
                place,
                string.Empty,
                string.Empty,
                currentSupplierNumber,
                phoneNumber ?? string.Empty,
                string.Empty,
                Core.Models.Enums.Supplier.Classification.Sweetened,
                string.Empty,
                DateTime.Now,
                string.Empty,
                CurrentUser.Id);

            await UnitOfWork.Suppliers.AddAsync(supplier);


            await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
            account.SetSequence(1);

            // Records a user log entry like the import does, queued in the same commit.
            await UnitOfWork.UserLogs.AddAsync(new(CurrentUser.Id, Core.Models.Enums.UserLogs.LogProcessType.Add, string.Format(Messages.InsertMessageName, "مورد", supplier.Account.Name)));
            await UnitOfWork.CompleteAsync();

            // Returns the new account as a key/value pair rather than the supplier model.
            return Response.SuccessCreate(account.ToKeyValuePair());
        }


        #endregion

        #region Edit

        /// <summary>
        /// Validates the id and input, requires both the supplier and the street to exist, then
        /// updates the account and the supplier and persists their updated DTOs.
        /// </summary>
        public virtual async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditSupplier))
                return _validation.Response;

            var supplier = await UnitOfWork.Suppliers.FindAsync(id);

            if (supplier is null)
                return Response.Fail(ResponseState.BadRequest, Messages.SupplierNotFound);

            var place = await UnitOfWork.Places.FindByTypeAsync(model.StreetId, PlaceType.Street);
            if (place is null)
                return Response.Fail(ResponseState.BadRequest, Messages.StreetNotFound);

            // Captured before Modify so that both updated DTOs can carry the previous name.
            var oldName = supplier.Account.Name;
            supplier.Account.Modify(model.Name, model.IsActive, Guid.Empty);
            supplier.Modify(
                place,
                model.EnglishName,
                model.OwnarName,
                model.Number,
                model.PhoneNumber,
                model.SecondPhoneNumber,
                model.Classification,
                model.Email,
                model.StartDate,
                model.Note,
                CurrentUser.Id);

            // The account's DTO is persisted first and then the supplier's, each with its own next
            // sequence number.
            await supplier.Account.ToUpdatedDto(oldName).PersistAsync(supplier.Account.Id, supplier.Account.NextSequence(), CurrentUser, UnitOfWork);
            await supplier.ToUpdatedDto(oldName).PersistAsync(supplier.Id, supplier.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit(supplier.ToModel());
        }

        #endregion

        /// <summary>
        /// Disables the supplier's account, removes the supplier on behalf of the current user, and
        /// persists the matching DTOs in one commit.
        /// </summary>
        public virtual async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteSupplier))
                return _validation.Response;

            var supplier = await UnitOfWork.Suppliers.FindAsync(id);

            if (supplier is null)
                return Response.Fail(ResponseState.BadRequest, Messages.SupplierNotFound);

            // Both changes are applied before their DTOs are built.
            supplier.Account.Disable(Guid.Empty);
            supplier.Remove(CurrentUser.Id);

            await supplier.Account.ToDisabledDto().PersistAsync(supplier.Account.Id, supplier.Account.NextSequence(), CurrentUser, UnitOfWork);
            await supplier.ToDeletedDto().PersistAsync(supplier.Id, supplier.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();

            return Response.SuccessDelete();
        }

        /// <summary>
        /// Needs the same view permission as the listing; an unknown id yields BadRequest rather
        /// than an empty success.
        /// </summary>
        public virtual async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSupplier))
                return _validation.Response;

            var supplier = await UnitOfWork.Suppliers.FindAsync(id);

            if (supplier is null)
                return Response.Fail(ResponseState.BadRequest, Messages.SupplierNotFound);

            return Response.Success(supplier.ToModel());
        }

        /// <summary>
        /// Checked through AccountValidation with the ViewSupplier permission; the filter is passed
        /// through unchanged and the result is materialised into a list.
        /// </summary>
        public async Task<Response<List<Core.Models.Supplier.SupplierReport.OutputModel>>> GetAllSupplierTransactionReportAsync(Core.Models.Supplier.SupplierReport.FilterModel model)
        {
            AccountValidation accountValidation = new AccountValidation(_parameters);
            if (!await accountValidation.IsCorrectAsync(EnumPermission.ViewSupplier))
                return accountValidation.Response;
            return Response.Success((await UnitOfWork.Suppliers.GetAllSupplierTransactionReportAsync(model)).ToList());
        }

        /// <summary>
        /// Same permission check as the transaction report; the ledger result from the repository
        /// is returned as is.
        /// </summary>
        public async Task<Response<Core.Models.Supplier.SupplierReport.SupplierLedgerResult>> GetSupplierLedgerAsync(Core.Models.Supplier.SupplierReport.FilterModel model)
        {
            var accountValidation = new AccountValidation(_parameters);
            if (!await accountValidation.IsCorrectAsync(EnumPermission.ViewSupplier))
                return accountValidation.Response;

            return Response.Success(await UnitOfWork.Suppliers.GetSupplierLedgerAsync(model));
        }

    }
}
