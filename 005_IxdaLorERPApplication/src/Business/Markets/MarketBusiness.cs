/*
 * Handles markets: it loads the add form, lists, finds, creates, edits and soft-deletes them. Each
 * public method first awaits MarketValidation.IsCorrectAsync with a permission (and, for create
 * and edit, the input model) and returns the validator's Response if it fails. Create builds a
 * chain of Account, Customer and Market, numbering the account from its accounts tree. Create,
 * edit and delete each pass a DTO per touched entity to PersistAsync with a sequence number and
 * end with a single UnitOfWork.CompleteAsync.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Markets;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Application.Validations.Markets;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Dtos.Send.Markets.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using ExtendOutputModel = IxdaLor.ERP.Core.Models.Markets.ExtendOutputModel;
using InputModel = IxdaLor.ERP.Core.Models.Markets.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.Markets.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.Markets.FilterModel;

namespace IxdaLor.ERP.Application.Business.Markets
{
    public class MarketBusiness : IxdaLor.ERP.Application.Business.Business
    {
        /// <summary>
        /// Holds the validator; after a failed IsCorrectAsync its Response carries the failure,
        /// which callers return unchanged.
        /// </summary>
        private readonly MarketValidation _validation;
        /// <summary>
        /// Captured once at construction and used as createdBy/updatedBy/remover for the market and
        /// for customer edits and removal; CreateAsync passes CurrentUser.Id to the new Customer
        /// instead.
        /// </summary>
        private readonly Guid _userId;

        public MarketBusiness(ApplicationParameters parameters)
            : base(parameters)
        {
            _validation = new(parameters);
            _userId = parameters.CurrentUser.Id;
        }

        /// <summary>
        /// Prepares the add form with the next market customer number and the list of cities.
        /// </summary>
        public async Task<Response<PreLoadModel>> LoadAsync()
        {
            // Checks the add permission rather than the view permission, since this data feeds the
            // add form.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarket))
                return _validation.Response;

            var number = await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Market);

            var cities = await UnitOfWork.Places.GetAllAsync(PlaceType.City, AsPlace.KeyValuePair);

            return Response.Success(new PreLoadModel()
            {
                Number = number,
                Cities= cities
            });
        }

        /// <summary>
        /// Same as the filtered overload called with a default FilterModel, so deleted markets are
        /// left out here too.
        /// </summary>
        public async Task<Response<PaginationModel<OutputModel>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewMarket))
                return _validation.Response;

            return Response.Success(await UnitOfWork.Markets.SearchAsync(new(), AsMarket.Model, AsMarket.IgnoreDeleted));
        }

        public async Task<Response<PaginationModel<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewMarket))
                return _validation.Response;

            return Response.Success(await UnitOfWork.Markets.SearchAsync(model, AsMarket.Model, AsMarket.IgnoreDeleted));
        }

        public async Task<Response> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddMarket))
                return _validation.Response;

            // An unknown street stops creation before any account, customer or market object is
            // built, so nothing is added or committed.
            var street = await UnitOfWork.Places.FindAsync(model.StreetId, false);

            if (street is null)
                return Response.Fail(ResponseState.NotFound, Messages.StreetNotFound);

            // New market accounts are placed under the accounts tree numbered "10301" and take
            // their name and active flag from the input.
            var accountData = new AccountData()
            {
                AccountsTreeNumber = "10301",
                Name = model.Name,
                AccountType = AccountType.Market,
                IsActive = model.IsActive
            };

            // get account tree
            var accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
            // The next slot is the existing child count plus one; with 41 children it is 42.
            var childCounts = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;

            // The suffix below is fixed at five digits, so a 100,000th child cannot be numbered;
            // it is rejected as a Conflict before anything is added.
            if (childCounts > 99_999)
                return Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

            // Tree number plus zero-padded slot: tree "10301" with slot 42 gives "1030100042".
            var code = $"{accountTree.Number}{childCounts.ToString().PadLeft(5, '0')}";

            var account = new Account(
               name: accountData.Name,
               number: code,
               type: accountData.AccountType,
               isActive: accountData.IsActive,
               accountsTree: accountTree,
               baseCurrency: await UnitOfWork.Currencies.GetBaseCurrencyAsync());

            if (account is null)
                return Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

            var customer = new Customer(
                account: account,
                type: CustomerType.Market,
                number: model.Number,
                phoneNumber: model.PhoneNumber,
                isVIP: model.IsVIP,
                isCompletedData: model.IsCompletedData,
                email: model.Email,
                note: model.Note,
                startDate: model.StartDate,
                createdBy: CurrentUser.Id,
                maximumPaymentPeriod: model.MaximumPaymentPeriod,
                allowedValue: model.AllowedValue);

            var market = new Market(
                customer: customer,
                street: street,
                ownerName: model.OwnerName,
                classification: model.Classification,
                createdBy: _userId);

            // Only the market is added to the repository; the customer and account reach it
            // through the constructor arguments above.
            await UnitOfWork.Markets.AddAsync(market);

            // Each new entity's created DTO is persisted with sequence 1, and SetSequence(1) then
            // records that value on the entity.
            await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
            account.SetSequence(1);

            // Runs after the account DTO is persisted and before the customer and market DTOs are
            // built; the account itself is given no department here.
            if (CurrentUser.CurrentBranchId.HasValue)
            {
                
                customer.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
                market.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
            }
            await customer.ToCreatedDto().PersistAsync(customer.Id, 1, CurrentUser, UnitOfWork);
            customer.SetSequence(1);

            await market.ToCreatedDto().PersistAsync(market.Id, 1, CurrentUser, UnitOfWork);
            market.SetSequence(1);
            // All changes are committed together here; any earlier return happens before this
            // call, so it commits nothing.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate();
        }

        public async Task<Response> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditMarket))
                return _validation.Response;

            // The code below reads market.Customer.Account, so this load must bring the customer
            // and account with the market.
            var market = await UnitOfWork.Markets.FindAsync(id, true);

            if (market is null)
                return Response.Fail(ResponseState.NotFound, Messages.MarketNotFound);

            // The name is read before any Modify call, so the three updated DTOs receive the name
            // as it was before this edit.
            var OldName = market.Customer.Account.Name;

            var street = await UnitOfWork.Places.FindAsync(model.StreetId, false);

            if (street is null)
                return Response.Fail(ResponseState.NotFound, Messages.StreetNotFound);

            // The account is modified, and an account sequence is used, only when its name or
            // active flag differs from the input; the customer and market are persisted on every
            // edit.
            if (market.Customer.Account.Name != model.Name || market.Customer.Account.IsActive != model.IsActive)
            {
                market.Customer.Account.Modify(model.Name, model.IsActive);

                await market.Customer.Account.ToUpdatedDto(OldName).PersistAsync(market.Customer.Account.Id, market.Customer.Account.NextSequence(), CurrentUser, UnitOfWork);
            }
            market.Customer.Modify(
                number: model.Number,
                phoneNumber: model.PhoneNumber,
                isVIP: model.IsVIP,
                isCompletedData: model.IsCompletedData,
                email: model.Email,
                note: model.Note,
                startDate: model.StartDate,
                updatedBy: _userId,
                maximumPaymentPeriod: model.MaximumPaymentPeriod,
                allowedValue: model.AllowedValue);

            market.Modify(
                street: street,
                ownerName: model.OwnerName,
                classification: model.Classification,
                updatedBy: _userId);

            // Each entity supplies its own NextSequence, so the customer and market sequences
            // advance independently of the account's.
            await market.Customer.ToUpdatedDto(OldName).PersistAsync(market.Customer.Id, market.Customer.NextSequence(), CurrentUser, UnitOfWork);
            await market.ToUpdatedDto(OldName).PersistAsync(market.Id, market.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit();
        }

        public async Task<Response> DeleteAsync(Guid id)
        {
            // Only the permission is checked here; a missing id is caught below as NotFound.
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteMarket))
                return _validation.Response;

            var market = await UnitOfWork.Markets.FindAsync(id, true);

            if (market is null)
                return Response.Fail(ResponseState.NotFound, Messages.MarketNotFound);

            // This is a soft delete: the account is disabled, and the customer and market are
            // removed and tagged with the current user.
            market.Customer.Account.Disable();
            market.Customer.Remove(_userId);
            market.Remove(_userId);

            // The account is recorded with a disabled DTO, while the customer and market get
            // deleted DTOs, each with its own next sequence.
            await market.Customer.Account.ToDisabledDto().PersistAsync(market.Customer.Account.Id, market.Customer.Account.NextSequence(), CurrentUser, UnitOfWork);
            await market.Customer.ToDeletedDto().PersistAsync(market.Customer.Id, market.Customer.NextSequence(), CurrentUser, UnitOfWork);
            await market.ToDeletedDto().PersistAsync(market.Id, market.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();

            return Response.SuccessDelete();
        }

        /// <summary>
        /// Gated by the add permission, and returns the places under the given parent as key-value
        /// pairs.
        /// </summary>
        public async Task<Response<IEnumerable<Core.Shared.KeyValuePair>>> GetPlacesByParentId(Guid parentId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarket))
                return _validation.Response;

            return Response.Success(await UnitOfWork.Places.GetByParentId(parentId, AsPlace.KeyValuePair));
        }

        /// <summary>
        /// Returns the next customer number among markets, which the form can use to suggest.
        /// </summary>
        public async Task<Response<int>> GetMaxNumberAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarket))
                return _validation.Response;

            return Response.Success(await UnitOfWork.Customers.GetMaxNumberAsync(CustomerType.Market));
        }

        public async Task<Response<ExtendOutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewMarket))
                return _validation.Response;

            // Despite its name, this variable holds a market, loaded with the same flag used by
            // edit and delete.
            var marketer = await UnitOfWork.Markets.FindAsync(id, true);

            if (marketer is null)
                return Response.Fail(ResponseState.NotFound, Messages.MarketNotFound);

            var marketModel = marketer.ToExtendModel();

            // Adds the full city list, the same query LoadAsync uses, to the extended model.
            marketModel.Cities = await UnitOfWork.Places.GetAllAsync(PlaceType.City, AsPlace.KeyValuePair);

            return Response.SuccessCreate(marketModel);
        }
    }
}
