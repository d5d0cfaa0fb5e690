/*
 * Handles marketer records: loading form data, listing and searching, creating, editing,
 * soft-deleting and looking up places, each behind a permission check in MarketerValidation. A
 * marketer wraps a customer of type Marketer, which in turn owns a ledger account, so every write
 * touches all three entities. Each change to one of them is turned into a DTO and persisted with a
 * per-entity sequence number before one final UnitOfWork.CompleteAsync call. Every failure path
 * returns before CompleteAsync is reached.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Extensions.Marketers;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Validations.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Enums.Place;

using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Marketers.V1;
using InputModel = IxdaLor.ERP.Core.Models.Marketers.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.Marketers.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.Marketers.FilterModel;

namespace IxdaLor.ERP.Application.Business.Marketers
{
    public class MarketerBusiness : Business
    {
        /// <summary>
        /// Built once per instance and reused by every method. Its Response holds the failure
        /// result after any failed IsCorrectAsync call.
        /// </summary>
        private readonly MarketerValidation _validation;
        /// <summary>
        /// Taken from the current user at construction. It is passed as the acting user to the
        /// marketer and customer change methods, except in CreateAsync, where the customer gets
        /// CurrentUser.Id directly.
        /// </summary>
        private readonly Guid _userId;

        public MarketerBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new MarketerValidation(parameters);
            _userId = parameters.CurrentUser.Id;
        }

        /// <summary>
        /// انجام عملیات مورد نیاز قبل از نمایش مدییتور
        /// </summary>
        public async Task<Response<PreLoadModel>> LoadAsync()
        {
            // Loading the create form needs AddMarketer, not ViewMarketer.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarketer))
                return (Response<PreLoadModel>)_validation.Response;

            // This is the current highest marketer number as returned, with nothing added to it
            // here.
            var maxNumber = await UnitOfWork.Customers.GetMaxNumberAsync(Core.Models.Enums.Customers.CustomerType.Marketer);
            var cities = await UnitOfWork.Places.GetAllAsync(PlaceType.City, AsPlace.KeyValuePair);
            var preLoadModel = new PreLoadModel()
            {
                Number = maxNumber,
                Cities = cities,
            };
            return Response.Success(preLoadModel);
        }

        /// <summary>
        /// نمایش تمام بازاریاب‌ها
        /// </summary>
        public async Task<Response<PaginationModel<OutputModel>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewMarketer))
                return (Response<PaginationModel<OutputModel>>)_validation.Response;

            // An empty FilterModel means the search runs with that model's defaults. IgnoreDeleted
            // is passed so records removed by DeleteAsync are left out of the listing.
            var marketersPagination = await UnitOfWork.Marketers.SearchAsync(new FilterModel(), AsMarketer.Model, AsMarketer.IgnoreDeleted);

            return Response.Success(marketersPagination);
        }

        /// <summary>
        /// نمایش تمام بازاریاب‌های بهمراه فیلتر
        /// </summary>
        public async Task<Response<PaginationModel<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewMarketer))
                return (Response<PaginationModel<OutputModel>>)_validation.Response;

            var marketersPagination = await UnitOfWork.Marketers.SearchAsync(model, AsMarketer.Model, AsMarketer.IgnoreDeleted);

            return Response.Success(marketersPagination);
        }

        /// <summary>
        /// ایجاد بازاریاب
        /// <param name="model">مدل ارسال شده از سمت کلاینت که شامل اطلاعات ایجاد بازاریاب می‌باشد.</param>
        /// </summary>
        public async Task<Response> CreateAsync(InputModel model)
        {
            // This overload checks the input model together with the AddMarketer permission.
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddMarketer))
                return _validation.Response;

            // Both the street and the marketing area are looked up in the same Places table by id,
            // and neither is checked here for its place type.
            var street = await UnitOfWork.Places.FindAsync(model.StreetId);
            if (street == null)
                return Response.Fail(ResponseState.BadRequest, Messages.StreetNotFound);

            var marketingArea = await UnitOfWork.Places.FindAsync(model.MarketingAreaId);
            if (marketingArea == null)
                return Response.Fail(ResponseState.BadRequest, Messages.MarketingAreaNotFound);

            // Marketer accounts are always created under the accounts-tree node with this fixed
            // number. The account takes its name and active flag from the input model.
            var accountData = new AccountData()
            {
                AccountsTreeNumber = "10301",
                Name = model.Name,
                AccountType = AccountType.Marketer,
                IsActive = model.IsActive
            };

            var accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
            // The next child slot is the value returned for the tree node plus one. For example, a
            // return of 41 gives 42.
            var accountNumber = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;
            // The child part of the account number is padded to five digits, so any slot above
            // 99999 would not fit and is refused with Conflict.
            if (accountNumber > 99999)
                return Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

            // The tree node's number is followed by the slot padded to five digits. With a node
            // number of "10301" and slot 42, this gives "1030100042".
            var realAccountNumber = accountTree.Number + accountNumber.ToString().PadLeft(5, '0');

            var account = new Account(accountData.Name, realAccountNumber, accountData.AccountType, accountData.IsActive, accountTree, baseCurrency: await UnitOfWork.Currencies.GetBaseCurrencyAsync());
            if (account == null)
                return Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull + Titles.Customers);

            // The customer shares the account created above. Its type is fixed to Marketer, so
            // GetMaxNumberAsync counts it among marketers.
            var customer = new Core.Entities.Customers.Customer(account, Core.Models.Enums.Customers.CustomerType.Marketer, model.AllowedValue, model
                .MaximumPaymentPeriod, model.Number, model.PhoneNumber, model.IsVIP, model.IsCompletedData, model.Email, model
                .Note, model.StartDate, CurrentUser.Id);

            var marketer = new Marketer(customer, street, marketingArea, model.CardNumber, model.PassportNumber, model.Classification, _userId);

            // Only the marketer is added to the repository explicitly. The customer and account
            // are reachable through it.
            await UnitOfWork.Marketers.AddAsync(marketer);

            // Each newly created entity is persisted with sequence 1, and its in-memory sequence
            // is then set to 1. Later edits and deletes build on this with NextSequence.
            await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
            account.SetSequence(1);

            // The department is set only when the user has a current branch. This happens after
            // the account's DTO is already persisted but before the customer and marketer DTOs are
            // built.
            if (CurrentUser.CurrentBranchId.HasValue)
            {
                customer.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
                marketer.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
            }

            await customer.ToCreatedDto().PersistAsync(customer.Id, 1, CurrentUser, UnitOfWork);
            customer.SetSequence(1);
            await marketer.ToCreatedDto().PersistAsync(marketer.Id, 1, CurrentUser, UnitOfWork);
            marketer.SetSequence(1);

            // All queued changes from this method are committed in this one call.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }

        /// <summary>
        ///  ویرایش بازاریاب
        /// <param name="id">شناسه ی بازاریاب</param>
        /// <param name="model">مدلی که شامل ورودی های لازم برای ویرایش بازاریاب می باشد</param>
        /// </summary>
        public async Task<Response> EditAsync(Guid id, InputModel model)
        {
            // Unlike CreateAsync, validation here also receives the id, so checks can take the
            // record being edited into account.
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditMarketer))
                return _validation.Response;

            // The second argument is true in every FindAsync call in this class, and the code then
            // navigates Customer.Account on the result.
            var marketer = await UnitOfWork.Marketers.FindAsync(id, true);
            if (marketer == null)
                return Response.Fail(ResponseState.BadRequest, Messages.MarketerNotFound);

            var street = await UnitOfWork.Places.FindAsync(model.StreetId);
            if (street == null)
                return Response.Fail(ResponseState.BadRequest, Messages.StreetNotFound);

            var marketingArea = await UnitOfWork.Places.FindAsync(model.MarketingAreaId);
            if (marketingArea == null)
                return Response.Fail(ResponseState.BadRequest, Messages.MarketingAreaNotFound);

            // The old name is captured before any Modify call, so all three update DTOs receive
            // the name as it was before the edit.
            var oldName = marketer.Customer.Account.Name;
            // The account gets an update DTO and a new sequence only when its name or active flag
            // actually changed. The customer and marketer below always get one.
            if (marketer.Customer.Account.Name != model.Name || marketer.Customer.Account.IsActive != model.IsActive)
            {
                marketer.Customer.Account.Modify(model.Name, model.IsActive);
                await marketer.Customer.Account.ToUpdatedDto(oldName).PersistAsync(marketer.Customer.Account.Id, marketer.Customer.Account.NextSequence(), CurrentUser, UnitOfWork);
            }

            // The customer takes the marketer's own user id captured at construction, not
            // CurrentUser.Id as in CreateAsync.
            marketer.Customer.Modify(model.AllowedValue, model.MaximumPaymentPeriod, model.Number, model.PhoneNumber, model.IsVIP, model.IsCompletedData, model.Email, model.Note, model.StartDate, _userId);
            marketer.Modify(street, marketingArea, model.CardNumber, model.PassportNumber, model.Classification, _userId);

            await marketer.Customer.ToUpdatedDto(oldName).PersistAsync(marketer.Customer.Id, marketer.Customer.NextSequence(), CurrentUser, UnitOfWork);
            await marketer.ToUpdatedDto(oldName).PersistAsync(marketer.Id, marketer.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit();
        }

        /// <summary>
        /// حذف بازاریاب
        /// <param name="id">شناسه ی بازاریاب</param>
        /// </summary>
        public async Task<Response> DeleteAsync(Guid id)
        {
            // Only the permission is checked here. The id is not passed to validation, and
            // existence is checked just below.
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteMarketer))
                return _validation.Response;

            var marketer = await UnitOfWork.Marketers.FindAsync(id, true);
            if (marketer == null)
                return Response.Fail(ResponseState.BadRequest, Messages.MarketerNotFound);

            // The account is disabled rather than removed, while the customer and marketer get
            // Remove. The persisted DTOs mirror this as one disabled record and two deleted ones.
            marketer.Customer.Account.Disable();
            marketer.Customer.Remove(_userId);
            marketer.Remove(_userId);

            // The DTOs are persisted in account, customer, marketer order, each with that entity's
            // next sequence.
            await marketer.Customer.Account.ToDisabledDto().PersistAsync(marketer.Customer.Account.Id, marketer.Customer.Account.NextSequence(), CurrentUser, UnitOfWork);
            await marketer.Customer.ToDeletedDto().PersistAsync(marketer.Customer.Id, marketer.Customer.NextSequence(), CurrentUser, UnitOfWork);
            await marketer.ToDeletedDto().PersistAsync(marketer.Id, marketer.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }

        /// <summary>
        /// دریافت مناطق بر اساس شناسه ی والد
        /// <param name="parentId">شناسه ی والد</param>
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> GetPlacesByParentId(Guid parentId)
        {
            // Looking up child places is tied to the AddMarketer permission, since it serves the
            // create form.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarketer))
                return (Response<IEnumerable<KeyValuePair>>)_validation.Response;
            var places = await UnitOfWork.Places.GetByParentId(parentId, AsPlace.KeyValuePair);

            return Response.Success(places);
        }
        // Get Search Area By Name

        /// <summary>
        /// جستجوی منطقه
        /// <param name="areaName">نام منطقه</param>
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> SearchAreaByName(string areaName)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarketer))
                return (Response<IEnumerable<KeyValuePair>>)_validation.Response;

            // The search is limited to places of type Location, and the result is projected to
            // key-value pairs.
            var area = await UnitOfWork.Places.SearchAsync(areaName, PlaceType.Location, AsPlace.KeyValuePair);

            return Response.Success(area);

        }

        /// <summary>
        /// دریافت حداکثر شماره‌ی بازاریاب
        /// </summary>
        public async Task<Response<int>> GetMaxNumberAsync()
        {
            // This method returns the same value that LoadAsync puts in PreLoadModel.Number.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddMarketer))
                return (Response<int>)_validation.Response;

            var marketerNumber = await UnitOfWork.Customers.GetMaxNumberAsync(Core.Models.Enums.Customers.CustomerType.Marketer);
            return Response.Success(marketerNumber);
        }

        /// <summary>
        /// پیدا کردن یک بازاریاب
        /// <param name="id">شناسه ی بازاریاب</param>
        /// </summary>
        public async Task<Response<ExtendOutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewMarketer))
                return (Response<ExtendOutputModel>)_validation.Response;

            // The record is looked up without the IgnoreDeleted filter that IndexAsync uses.
            var marketer = await UnitOfWork.Marketers.FindAsync(id, true);
            if (marketer == null)
                return (Response<ExtendOutputModel>)Response.Fail(ResponseState.BadRequest, Messages.MarketerNotFound);
            
            var marketerModel = marketer.ToExtendModel();
            // The city list is added to the extended model so the caller can fill the edit form
            // without a separate LoadAsync call.
            marketerModel.Cities = await UnitOfWork.Places.GetAllAsync(PlaceType.City, AsPlace.KeyValuePair);

            return Response.Success(marketerModel);
        }
    }
}
