/*
 * Records returns of goods bought on earlier purchase invoices, and lists and loads those returns
 * for the screens that use them. Each public method first passes the permission check of its
 * validator and then works through UnitOfWork. Creating or editing a return takes base quantities
 * from the source invoice's inventory rows, writes item movements, and posts balanced ledger
 * entries to the payment account, the return account with a fixed number and the supplier account.
 * The pending changes are saved once. A second save then stores an average-price history row.
 * Listing narrows results by department only when a department filter service is supplied.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Dtos.Send.RecoveredPurchases.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.RecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Core.Extensions.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Extensions.RecoveredPurchases;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RecoveredPurchaseDetailModels = IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using OutputModel = IxdaLor.ERP.Core.Models.RecoveredPurchases.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.RecoveredPurchases.FilterModel;
using InputModel = IxdaLor.ERP.Core.Models.RecoveredPurchases.InputModel;

namespace IxdaLor.ERP.Application.Business.RecoveredPurchases
{
    /// <summary>
    /// Business service for recovered purchases. It relies on UnitOfWork, CurrentUser and
    /// WriteGuard from its base class, and a CurrentBranchId must be set for any create or edit
    /// that reaches posting.
    /// </summary>
    public class RecoveredPurchaseBusiness : Business
    {
        /// <summary>
        /// Validator built from the same parameters. Read methods call it with a permission only;
        /// CreateAsync calls it with the input model. When a check fails, its Response holds the
        /// failure that is returned.
        /// </summary>
        private readonly RecoveredPurchaseValidation _validation;
        /// <summary>
        /// May be null. ApplyDepartmentFilterAsync then leaves every filter unchanged.
        /// </summary>
        private readonly IDepartmentFilterService _departmentFilterService;
        /// <summary>
        /// Read with a null-conditional in CreateAsync, so a missing settings service leaves manual
        /// creation allowed.
        /// </summary>
        private readonly ISettingsService _settings;

        public RecoveredPurchaseBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null)
       : base(parameters)
        {
            _validation = new RecoveredPurchaseValidation(parameters);
            _departmentFilterService = departmentFilterService;
            _settings = parameters.Settings;
        }

        /// <summary>
        /// Returns the data needed to open an empty create form.
        /// </summary>
        public async Task<Response<PreloadModel>> PreloadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase, false))
            {
                return _validation.Response;
            }

            // The stored last number plus one is offered as a suggestion. CreateAsync takes its
            // own number from GetNextInvoiceNumberAsync, so the saved number may differ from the
            // one shown.
            var lastInvoiceNumber = await UnitOfWork.RecoveredPurchases.GetLastInvoiceumberAsync();

            // Only accounts picked by the payment-and-treasury selector are returned, as key/value
            // pairs.
            var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.KeyVal, AsAccount.GetPaymentAndTreasuryAccounts);
            var result = new PreloadModel
            {
                LastInvoiceNumber = lastInvoiceNumber + 1,
                PaymentAccounts = paymentAccounts
            };

            return Response.Success(result);
        }

        #region Department filtering
        /// <summary>
        /// Hierarchical data isolation: applies the department filter when set, expanding
        /// SubDepartments to a dept+subdepts set when IncludeSubDepartments=true. No filter
        /// service or no explicit filter = parent admin unfiltered view.
        /// </summary>
        private async Task ApplyDepartmentFilterAsync(FilterModel model)
        {
            // Returns early when there is no service, or when the service says no filter applies.
            // The model's own department fields are then used as sent.
            if (_departmentFilterService == null || !_departmentFilterService.ShouldApplyFilter())
                return;

            // A null id from the service also means no filtering.
            var filterDeptId = _departmentFilterService.GetFilterDepartmentId();
            if (filterDeptId == null)
                return;

            // Subdepartments fill DepartmentIds with the id set from the service. Otherwise only
            // the single DepartmentId is set and DepartmentIds stays as it was.
            if (model.IncludeSubDepartments)
                model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDeptId.Value);
            else
                model.DepartmentId = filterDeptId.Value;
        }
        #endregion

        /// <summary>
        /// Unfiltered listing for the caller. It builds its own filter, so the result depends only
        /// on the department filter service.
        /// </summary>
        public async Task<Response<ICollection<OutputModel>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase, false))
                return _validation.Response;

            // Auto-apply department filter including sub-departments
            var filterModel = new FilterModel { IncludeSubDepartments = true };
            // Mutates filterModel in place before it is passed to SearchAsync.
            await ApplyDepartmentFilterAsync(filterModel);

            // Results are projected by the AsRecoveredPurchase.Model selector and copied into a
            // new list to match the ICollection return type.
            var result = (await UnitOfWork.RecoveredPurchases.SearchAsync(filterModel, AsRecoveredPurchase.Model)).ToList();
            return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
        }

        /// <summary>
        /// Loads the stored detail rows of one recovered purchase by its id and maps them to output
        /// models.
        /// </summary>
        public async Task<Response<IEnumerable<RecoveredPurchaseDetailModels.OutputModel>>> GetRecoveredPurchaseDetailsById(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase, false))
            {
                return _validation.Response;
            }

            var recoveredPurchaseDetails = await UnitOfWork.RecoveredPurchaseDetails.GetRecoveredPurchaseDetailsById(id);

            // Only a null result gives NotFound. An empty collection is returned as a success with
            // no rows.
            if (recoveredPurchaseDetails == null)
                return Response.Fail(ResponseState.NotFound,Messages.RecoveryPurchase);

            return Response.Success(recoveredPurchaseDetails.ToOutputModel());
        }

        /// <summary>
        /// Filtered listing. The department filter overwrites the department fields the client sent
        /// whenever the service applies a filter.
        /// </summary>
        public async Task<Response<ICollection<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase, false))
            {
                return _validation.Response;
            }

            // Apply explicit department filter from request body
            await ApplyDepartmentFilterAsync(model);

            var result = (await UnitOfWork.RecoveredPurchases.SearchAsync(model, AsRecoveredPurchase.Model)).ToList();

            return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
        }

        /// <summary>
        /// Needs the add permission, not the view permission, because it feeds the create form.
        /// </summary>
        public async Task<Response<int>> GetLastInvoiceNumberAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase, false))
                return _validation.Response;

            return Response.Success(await UnitOfWork.RecoveredPurchases.GetLastInvoiceumberAsync() + 1);
        }

        /// <summary>
        /// Looks up the lines of an original purchase invoice by its number so the user can pick
        /// which lines to return.
        /// </summary>
        public async Task<Response<IEnumerable<CustomOutputModel>>> GetPurchaseDetailsByNumber(int number)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase, false))
            {
                return _validation.Response;
            }

            var purchaseDetails = await UnitOfWork.PurchaseInvoicedetail.GetPurchaseDetailsByNumber(number);

            // An empty result is NotFound, unlike GetRecoveredPurchaseDetailsById, which checks
            // only for null.
            if (purchaseDetails.Count() < 1)
                return Response.Fail(ResponseState.NotFound,Messages.PurchaseInvoiceNotFound);

            return Response.Success(purchaseDetails.ToModels());
        }

        /// <summary>
        /// Creates a return. The steps run in this order: checks, then per-row inventory deduction,
        /// then item movements, then ledger postings, then save, then the average-price history.
        /// </summary>
        public async Task<Response> CreateAsync(InputModel model)
        {
            // Base-class check on permission and date. A non-null response means stop and return
            // it as is.
            var precondition = await EnsurePreconditionsAsync(EnumPermission.AddRecoveredPurchase, model.Date);
            if (precondition.HasValue)
                return precondition.Value;

            // When the setting is true, this path is refused with BadRequest before any other
            // validation runs.
            if (_settings?.Get<bool>("ManualRecoveredPurchase.Enabled") == true)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.ReferencedRecoveredPurchaseModeDisabled);
            }

            var validationResult = await _validation.IsCorrectAsync(model, EnumPermission.AddRecoveredPurchase);
            if (!validationResult)
                return _validation.Response;

            // The user comes from the model, not from CurrentUser. It is recorded on the return
            // and on every ledger entry.
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

            // The number is taken before the lookups below, so a later NotFound leaves the number
            // unused.
            var number = await UnitOfWork.RecoveredPurchases.GetNextInvoiceNumberAsync();
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(model.PurchaseInvoiceId);
            if (purchaseInvoice == null)
                return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            // Each referenced record must belong to a department the caller may write to. A
            // failure returns the guard's own response.
            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownerResponse))
                return ownerResponse;

            // These lists collect results over all rows. Nothing is added to the unit of work
            // until every row has passed its quantity check.
            var recoveredPurchaseDetails = new List<RecoveredPurchaseDetail>();
            var neweInventoryDetails = new List<InventoryDetail>();
            var neweItemMovements = new List<ItemMovement>();

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
            if (paymentAccount == null)
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var paymentOwner))
                return paymentOwner;

            var targetAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.TargetAccountId);
            if (targetAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.SupplierNotFound);

            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var customerOwner))
                return customerOwner;

            var currency = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
            if (currency is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

            foreach (var recoveredPurchaseDetail in model.RecoveredPurchaseDetails)
            {
                // Loads all measure units of the item, so the chosen unit and its conversion
                // factor can be found.
                var measureUnits = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitsByItemId(recoveredPurchaseDetail.ItemId);

                // Two separate NotFound checks with the same message: the item has no units at
                // all, or none of them matches the requested MeasureUnitId.
                if (measureUnits.Count() < 1)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + recoveredPurchaseDetail.ItemName);

                var itemMeasureUnit = measureUnits.Where(im => im.MeasureUnitId ==
                  recoveredPurchaseDetail.MeasureUnitId).FirstOrDefault();

                if (itemMeasureUnit == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + recoveredPurchaseDetail.ItemName);

                // Fetches inventory rows for this purchase invoice. The item id is taken from the
                // first fetched measure unit.
                var inventoryDetails = await UnitOfWork.InventoryDetails
                    .GetInventoryDetailsById(purchaseInvoice.Id, measureUnits.Select(i => i.ItemId).FirstOrDefault());


                var updatedInventoryDetail = new List<InventoryDetail>();
                var itemMovements = new List<ItemMovement>();
                decimal recoveredbaseQuantity = new decimal();
                // Converts to base units. For example, 3 boxes with 12 pieces per box need 36 base
                // units.
                recoveredbaseQuantity = recoveredPurchaseDetail.Quantity * itemMeasureUnit.Quantity;

                decimal availableQuantity = new decimal();
                // Only rows that came from the same purchase invoice line are consumed, in the
                // order the repository returns them.
                foreach (var recoveredBaseQuantityItem in inventoryDetails
                    .Where(i=>i.PurchaseInvoicedetailId == recoveredPurchaseDetail.PurchaseInvoiceDetailId))
                {
                    // Skips empty rows, and skips all rows once the request is fully met.
                    if (recoveredbaseQuantity != decimal.Zero && recoveredBaseQuantityItem.AvailableQuantity > decimal.Zero)
                    {
                        // The row is drained completely and the request shrinks by what it held.
                        // With 36 needed and a row of 20, the row goes to 0 and 16 remain.
                        if (recoveredbaseQuantity >= recoveredBaseQuantityItem.AvailableQuantity)
                        {
                            // The movement's price is the row's purchase price times the quantity
                            // in the chosen unit.
                            itemMovements.Add(new ItemMovement
                                (itemMeasureUnit, recoveredbaseQuantity / itemMeasureUnit.Quantity,targetAccount.Name.ToString(), ItemMovementType.RecoveredPurchase, number,recoveredBaseQuantityItem.PurchasePrice *(recoveredbaseQuantity/ itemMeasureUnit.Quantity),
                                (Guid)CurrentUser.CurrentBranchId));
                            recoveredbaseQuantity -= recoveredBaseQuantityItem.AvailableQuantity;
                            availableQuantity += recoveredBaseQuantityItem.AvailableQuantity;

                            // Sets the row's available quantity to zero, because it subtracts the
                            // row's own value from itself.
                            recoveredBaseQuantityItem.Modify(recoveredBaseQuantityItem.AvailableQuantity - recoveredBaseQuantityItem.AvailableQuantity);
                            updatedInventoryDetail.Add(recoveredBaseQuantityItem);
                        }
                        else
                        {
                            // The row covers the rest: it keeps AvailableQuantity minus the
                            // remainder. With 16 remaining and a row of 30, the row is left with
                            // 14.
                            availableQuantity += recoveredbaseQuantity;
                            recoveredBaseQuantityItem.Modify(recoveredBaseQuantityItem.AvailableQuantity - recoveredbaseQuantity);
                            updatedInventoryDetail.Add(recoveredBaseQuantityItem);

                            itemMovements.Add(new ItemMovement
                                                (itemMeasureUnit, recoveredbaseQuantity / itemMeasureUnit.Quantity,targetAccount.Name.ToString(), ItemMovementType.RecoveredPurchase, number,recoveredBaseQuantityItem.PurchasePrice *(recoveredbaseQuantity/ itemMeasureUnit.Quantity),
                                                (Guid)CurrentUser.CurrentBranchId));
                            // Sets the remainder to zero, so the guard at 244 skips the remaining
                            // rows.
                            recoveredbaseQuantity -= recoveredbaseQuantity;
                        }
                    }
                }

                // Fails when the matching rows held less than requested. With rows of 20 and 10
                // against a request of 36, only 30 is taken, so the request is refused.
                if (availableQuantity < recoveredPurchaseDetail.Quantity * itemMeasureUnit.Quantity)
                    return Response.Fail(ResponseState.BadRequest, Messages.AvailableQuantityLessThanRecoverQuantity + recoveredPurchaseDetail.ItemName);


                // The detail stores the quantity in the chosen unit, not in base units, along with
                // the link to the source invoice line.
                var recoveredPurchaseDetailEntity = new RecoveredPurchaseDetail
                                                                        (
                                                                          itemMeasureUnit,
                                                                          recoveredPurchaseDetail.Quantity,
                                                                          recoveredPurchaseDetail.Price,
                                                                          recoveredPurchaseDetail.PurchaseInvoiceDetailId
                                                                        );
                neweItemMovements.AddRange(itemMovements);
                neweInventoryDetails.AddRange(updatedInventoryDetail);

                recoveredPurchaseDetails.Add(recoveredPurchaseDetailEntity);
            }

            // Balances are stamped on the movements from current inventory data before the
            // movements are queued for insert.
            await ItemMovementBalanceStamper.StampAsync(neweItemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(neweItemMovements);

            // Built here but added to the unit of work only at 381, after the ledger entries are
            // queued.
            var recoveredPurchase = new RecoveredPurchase(
                                                            purchaseInvoice,
                                                            user,
                                                            number,
                                                            model.TotelPrice,
                                                            model.Date,
                                                            recoveredPurchaseDetails,
                                                            model.PaidValue,
                                                            paymentAccount);

            // The payment account is debited only when something was paid, so a zero payment
            // leaves no entry on it.
            if (model.PaidValue > decimal.Zero)
            {
                // The new balance is computed by the repository from the account's current balance
                // and a debit of PaidValue.
                var paymentBalanceModel = new CalculateBalanceModel() { AccountId = paymentAccount.Id, ProcessType = AccountNature.Debtor, Value = model.PaidValue };
                var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentBalanceModel);
                // The entry is tied to the account's wallet of this kind, and the call makes sure
                // that wallet exists.
                var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(paymentAccount);

                var paymentAccountDetail = new AccountDetail
                    (
                        await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id),
                        model.PaidValue,                    // DEBIT paymentAccount
                        decimal.Zero,
                        Messages.PaidRecoveredPurchaseValue,
                        OperationType.PurchaseBill,
                        number,
                        paymentNewBalance,
                        paymentAccount,
                        user,
                        (Guid)CurrentUser.CurrentBranchId,
                        model.Date
                    );
                paymentAccountDetail.SetWalletId(paymentWallet.Id);
                await UnitOfWork.AccountDetails.AddAsync(paymentAccountDetail);
                // A transaction event is published only when event sourcing is on. The entry is
                // queued either way.
                if (UnitOfWork.IsEventSourcingEnabled)
                    await paymentAccountDetail.PublishTransactionAsync(paymentWallet, CurrentUser, UnitOfWork);
            }


            // The return account is found by this fixed account number and is credited with the
            // full total of the return.
            var recoveredPurchasAccount = await UnitOfWork.Accounts.GetByNumberAsync("30300001");
            var recoveredPurchaseBalanceModel = new CalculateBalanceModel() { AccountId = recoveredPurchasAccount.Id, ProcessType = AccountNature.Creditor, Value = model.TotelPrice };
            var recoveredPurchasNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(recoveredPurchaseBalanceModel);
            var recoveredPurchaseWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(recoveredPurchasAccount);

            var recoveredPurchaseAccountDetail = new AccountDetail
                (
                    await UnitOfWork.AccountDetails.GetMaxNumber(recoveredPurchasAccount.Id),
                    decimal.Zero,                       // DEBIT recoveredPurchasAccount
                    model.TotelPrice,
                    Messages.RequiredRecoveredPurchaseValue,
                    OperationType.PurchaseBill,
                    number,
                    recoveredPurchasNewBalance,
                    recoveredPurchasAccount,
                    user,
                    (Guid)CurrentUser.CurrentBranchId,
                    model.Date
                );
            recoveredPurchaseAccountDetail.SetWalletId(recoveredPurchaseWallet.Id);
            await UnitOfWork.AccountDetails.AddAsync(recoveredPurchaseAccountDetail);
            if (UnitOfWork.IsEventSourcingEnabled)
                await recoveredPurchaseAccountDetail.PublishTransactionAsync(recoveredPurchaseWallet, CurrentUser, UnitOfWork);


            // The part of the total not paid now is debited to the supplier. With a total of 1000
            // and 400 paid: payment account debit 400, supplier debit 600, return account credit
            // 1000. The two sides balance.
            var reminder = model.TotelPrice - model.PaidValue;// supplier account to complete price
            if (reminder > decimal.Zero)
            {
                var supplierBalanceModel = new CalculateBalanceModel() { AccountId = purchaseInvoice.TargetAccountId, ProcessType = AccountNature.Debtor, Value = reminder };
                var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(supplierBalanceModel);
                var supplierWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);

                var supplierAccountDetail = new AccountDetail
                    (
                        await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                        reminder,                        // DEBIT supplier account
                        decimal.Zero,
                        Messages.ReminderRequiredRecoveredPurchaseValue,
                        OperationType.PurchaseBill,
                        number,
                        supplierNewBalance,
                        targetAccount,
                        user,
                        (Guid)CurrentUser.CurrentBranchId,
                        model.Date
                    );
                supplierAccountDetail.SetWalletId(supplierWallet.Id);
                await UnitOfWork.AccountDetails.AddAsync(supplierAccountDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await supplierAccountDetail.PublishTransactionAsync(supplierWallet, CurrentUser, UnitOfWork);
            }


            // The department is set from the current branch, not from the purchase invoice's
            // department.
            await UnitOfWork.RecoveredPurchases.AddAsync(recoveredPurchase);
            recoveredPurchase.SetDepartmentId((Guid)CurrentUser.CurrentBranchId);
            // Persists a creation record at sequence 1 and sets the entity's sequence to match.
            // EditAsync continues from here through NextSequence.
            await recoveredPurchase.ToCreatedDto().PersistAsync(recoveredPurchase.Id, 1L, CurrentUser, UnitOfWork);
            recoveredPurchase.SetSequence(1L);
            // First save. It writes the inventory changes, movements, ledger entries and the
            // return together.
            await UnitOfWork.CompleteAsync();

            // Read after the first save, then stored as a history row under the same number,
            // followed by a second save.
            var averagePrice = await UnitOfWork.InventoryDetails
                                    .GetInventoriesPriceAsync(CalculationType.Average);

            var history = new InventoryDetailAccountingHistory(OperationType.PurchaseBill, number, averagePrice);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate();
        }

        /// <summary>
        /// Loads a return for editing and attaches the lines of its original purchase invoice, so
        /// the user can add or change rows against them.
        /// </summary>
        public async Task<Response<OutputEditModel>> LoadEditAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditRecoveredPurchase, false))
            {
                return _validation.Response;
            }

            var model = await UnitOfWork.RecoveredPurchases.GetRecoveredPurchaseForEditAsync(id);

            if (model is null)
                return Response.Fail(ResponseState.NotFound,Messages.RecoveredPurchaseInvoiceNotFound);

            // Looked up by the source invoice's number, through the same query that
            // GetPurchaseDetailsByNumber uses.
            var purchaseDetails = await UnitOfWork.PurchaseInvoicedetail.GetPurchaseDetailsByNumber(model.PurchaseInvoiceNumber);

            model.PurchaseDetails = purchaseDetails.ToModels();

            return Response.Success<OutputEditModel>(model);
        }

        /// <summary>
        /// Edits a return. It removes deleted rows, adjusts changed rows, adds new rows, and then
        /// posts only the differences in the ledger instead of reversing everything.
        /// </summary>
        public async Task<Response<string>> EditAsync(EditModel model)
        {
            var precondition = await EnsurePreconditionsAsync(EnumPermission.EditRecoveredPurchase, model.Date);
            if (precondition.HasValue)
                return precondition.Value;

            // PaidValue must lie between zero and the new total, both ends included.
            if (model.PaidValue < decimal.Zero)
                return Response.Fail(ResponseState.BadRequest, Messages.PaidValueShouldBeZeroOrMore);

            if (model.PaidValue > model.TotelPrice)
                return Response.Fail(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotel);

            // Loaded with its detail rows and their measure units, which the steps below read.
            var invoice = await UnitOfWork.RecoveredPurchases.GetCompleteRecoveredPurchaseAsync(model.Id);
            if (invoice is null)
                return Response.Fail(ResponseState.NotFound, Messages.RecoveredPurchaseInvoiceNotFound);

            if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var invoiceOwner))
                return invoiceOwner;

            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(invoice.PurchaseInvoiceId);
            if (purchaseInvoice == null)
                return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            var targetAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.TargetAccountId);
            if (targetAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.SupplierNotFound);

            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var targetOwner))
                return targetOwner;

            var newPaymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
            if (newPaymentAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            if (!WriteGuard.CheckOwnership(newPaymentAccount.DepartmentId, out var paymentOwner))
                return paymentOwner;

            // When the stored payment account id is missing, or its account no longer exists, the
            // new account stands in for the old one.
            Account oldPaymentAccount = invoice.PaymentAccountId.HasValue
                ? (await UnitOfWork.Accounts.FindAsync(invoice.PaymentAccountId.Value) ?? newPaymentAccount)
                : newPaymentAccount;

            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

            // Captured before invoice.Modify at 611 overwrites them. The ledger deltas below need
            // the old values.
            var number = invoice.Number;
            decimal oldTotal = invoice.Totel;
            decimal oldPaidValue = invoice.PaidValue;

            var itemMovements = new List<ItemMovement>();

            if (model.RemovedDetails.Any())
            {
                var removedItemMeasureUnitIds = new List<Guid>();
                foreach (var removedRow in model.RemovedDetails)
                {
                    // Ids that do not belong to this return are skipped.
                    var removedDetail = invoice.RecoveredPurchaseDetails.FirstOrDefault(d => d.Id == removedRow.Id);
                    if (removedDetail is null)
                        continue;

                    // Returns the removed row's full base quantity to inventory, before the row
                    // itself is dropped at 485.
                    await ReturnToInventoryAsync(
                        invoice.PurchaseInvoiceId,
                        removedDetail.ItemMeasureUnit.ItemId,
                        removedDetail.PurchaseInvoiceDetailId,
                        removedDetail.Quantity * removedDetail.ItemMeasureUnit.Quantity);

                    removedItemMeasureUnitIds.Add(removedDetail.ItemMeasureUnitId);
                }

                invoice.RemoveDetails(model.RemovedDetails.Select(r => r.Id).ToList());

                // Drops the stored movements of this return for the removed rows' measure units.
                // Movements are matched by unit, not by row.
                var movementsToRemove = await UnitOfWork.ItemMovements.FindAllAsync(ItemMovementType.RecoveredPurchase, number, removedItemMeasureUnitIds);
                await UnitOfWork.ItemMovements.RemoveRangeAsync(movementsToRemove);
            }

            // Only rows that exist both in the stored return and in the request are changed here.
            // Request rows with unknown ids are ignored.
            foreach (var detail in invoice.RecoveredPurchaseDetails.ToList())
            {
                var editedRow = model.RecoveredPurchaseDetails.FirstOrDefault(r => r.Id == detail.Id);
                if (editedRow is null)
                    continue;

                var measureUnits = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitsByItemId(editedRow.ItemId);

                // The old unit is matched by its item-measure-unit id and the new one by the
                // measure unit chosen in the request. Either one missing ends the edit with
                // NotFound.
                var oldMeasureUnit = measureUnits.FirstOrDefault(im => im.Id == detail.ItemMeasureUnitId);
                var newMeasureUnit = measureUnits.FirstOrDefault(im => im.MeasureUnitId == editedRow.MeasureUnitId);
                if (oldMeasureUnit is null || newMeasureUnit is null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + editedRow.ItemName);

                var oldBase = detail.Quantity * oldMeasureUnit.Quantity;
                var newBase = editedRow.Quantity * newMeasureUnit.Quantity;
                // An empty line id in the request keeps the line link that was stored.
                var purchaseDetailId = editedRow.PurchaseInvoiceDetailId != Guid.Empty
                    ? editedRow.PurchaseInvoiceDetailId
                    : detail.PurchaseInvoiceDetailId;

                // Only the difference moves. For example, going from 2 boxes of 12 (24) to 30
                // pieces of 1 (30) takes 6 more from inventory, while going down to 20 gives 4
                // back.
                if (newBase > oldBase)
                {
                    var removeFailure = await RemoveFromInventoryAsync(
                        invoice.PurchaseInvoiceId,
                        editedRow.ItemId,
                        purchaseDetailId,
                        newBase - oldBase,
                        editedRow.ItemName);
                    if (removeFailure.HasValue)
                        return removeFailure.Value;
                }
                else if (newBase < oldBase)
                {
                    await ReturnToInventoryAsync(
                        invoice.PurchaseInvoiceId,
                        editedRow.ItemId,
                        purchaseDetailId,
                        oldBase - newBase);
                }

                detail.Modify(newMeasureUnit.Id, editedRow.Quantity, editedRow.Price, purchaseDetailId);

                // The old movement for this unit is replaced by one new movement. Its value is
                // price times quantity as entered.
                var oldMovements = await UnitOfWork.ItemMovements.FindAllAsync(ItemMovementType.RecoveredPurchase, number, new List<Guid> { oldMeasureUnit.Id });
                await UnitOfWork.ItemMovements.RemoveRangeAsync(oldMovements);
                itemMovements.Add(new ItemMovement(newMeasureUnit, editedRow.Quantity, targetAccount.Name, ItemMovementType.RecoveredPurchase, number, editedRow.Price * editedRow.Quantity, CurrentUser.CurrentBranchId!.Value));
            }

            // An empty Id marks a new row. Its full base quantity is taken from inventory and it
            // gets its own movement.
            var newRows = model.RecoveredPurchaseDetails.Where(r => r.Id == Guid.Empty).ToList();
            foreach (var newRow in newRows)
            {
                var measureUnits = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitsByItemId(newRow.ItemId);

                var newMeasureUnit = measureUnits.FirstOrDefault(im => im.MeasureUnitId == newRow.MeasureUnitId);
                if (newMeasureUnit is null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + newRow.ItemName);

                var removeFailure = await RemoveFromInventoryAsync(
                    invoice.PurchaseInvoiceId,
                    newRow.ItemId,
                    newRow.PurchaseInvoiceDetailId,
                    newRow.Quantity * newMeasureUnit.Quantity,
                    newRow.ItemName);
                if (removeFailure.HasValue)
                    return removeFailure.Value;

                invoice.RecoveredPurchaseDetails.Add(new RecoveredPurchaseDetail(newMeasureUnit, newRow.Quantity, newRow.Price, newRow.PurchaseInvoiceDetailId));
                itemMovements.Add(new ItemMovement(newMeasureUnit, newRow.Quantity, targetAccount.Name, ItemMovementType.RecoveredPurchase, number, newRow.Price * newRow.Quantity, CurrentUser.CurrentBranchId!.Value));
            }

            // Per-account running state shared by the local functions below. Several entries to
            // the same account in one edit then get consecutive numbers and chained balances.
            var runningBalance = new Dictionary<Guid, decimal>();
            var runningNumber = new Dictionary<Guid, int>();

            // A higher total credits the return account with the increase, and a lower total
            // debits it. For example, 1000 to 1200 credits 200.
            decimal totalDelta = model.TotelPrice - oldTotal;
            if (totalDelta != decimal.Zero)
            {
                var recoveredPurchasAccount = await UnitOfWork.Accounts.GetByNumberAsync("30300001");
                await PostAsync(recoveredPurchasAccount,
                    totalDelta > decimal.Zero ? AccountNature.Creditor : AccountNature.Debtor,
                    Math.Abs(totalDelta),
                    Messages.RecoveredPurchaseValueAfterUpdate);
            }

            // Nets the reversal of the old payment against the new payment per account. With the
            // same account, 400 before and 500 now gives one debit of 100. With two different
            // accounts, the old one is credited 400 and the new one debited 500.
            var fundsDelta = new Dictionary<Guid, (Account Account, decimal Delta)>();
            if (oldPaidValue > decimal.Zero)
            {
                // A missing key yields a default tuple whose Delta is zero.
                fundsDelta.TryGetValue(oldPaymentAccount.Id, out var existing);
                fundsDelta[oldPaymentAccount.Id] = (oldPaymentAccount, existing.Delta - oldPaidValue);
            }
            if (model.PaidValue > decimal.Zero)
            {
                fundsDelta.TryGetValue(newPaymentAccount.Id, out var existing);
                fundsDelta[newPaymentAccount.Id] = (newPaymentAccount, existing.Delta + model.PaidValue);
            }

            foreach (var (account, netDebit) in fundsDelta.Values)
            {
                // Accounts that net to zero get no entry.
                if (netDebit == decimal.Zero)
                    continue;

                // Checked here because the old payment account was not checked earlier.
                if (!WriteGuard.CheckOwnership(account.DepartmentId, out var accountOwner))
                    return accountOwner;

                await PostAsync(account,
                    netDebit > decimal.Zero ? AccountNature.Debtor : AccountNature.Creditor,
                    Math.Abs(netDebit),
                    netDebit > decimal.Zero ? Messages.PaidValueFromUpdateRecoveredPurchase : Messages.RecoverPaidValueFromUpdateRecoveredPurchase);
            }

            // The supplier entry follows the change in the unpaid part. With 1000/400 before and
            // 1200/500 now, the unpaid part goes from 600 to 700, so the supplier is debited 100.
            // Together with credit 200 and debit 100 above, the entries balance.
            var oldRequired = oldTotal - oldPaidValue;
            var newRequired = model.TotelPrice - model.PaidValue;
            var supplierDelta = newRequired - oldRequired;
            if (supplierDelta != decimal.Zero)
            {
                await PostAsync(targetAccount,
                    supplierDelta > decimal.Zero ? AccountNature.Debtor : AccountNature.Creditor,
                    Math.Abs(supplierDelta),
                    Messages.RequiredValueFromUpdateRecoveredPurchase);
            }

            invoice.Modify(model.TotelPrice, model.Date, model.PaidValue, newPaymentAccount);

            // Persists an update record at the next sequence after the one set at creation or at
            // the last edit.
            await invoice.ToUpdatedDto().PersistAsync(
                invoice.Id, invoice.NextSequence(), CurrentUser, UnitOfWork);
            // Movements are stamped and queued only after all rows passed, then saved in one batch
            // with the other changes.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
            await UnitOfWork.CompleteAsync();

            var averagePrice = await UnitOfWork.InventoryDetails
                                    .GetInventoriesPriceAsync(CalculationType.Average);

            var history = new InventoryDetailAccountingHistory(OperationType.PurchaseBill, number, averagePrice);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);
            await UnitOfWork.CompleteAsync();

            // The success message names the payment account, or shows the cash title for a
            // treasury account.
            return Response.SuccessEdit(newPaymentAccount.Type == AccountType.Treasury ? Titles.Cash : newPaymentAccount.Name);

            // On first use, starts from the account's stored balance. A debit adds the value and a
            // credit subtracts it, and the result is kept for the next call.
            async Task<decimal> NextBalanceAsync(Account account, AccountNature nature, decimal value)
            {
                decimal current;
                if (!runningBalance.TryGetValue(account.Id, out current))
                    current = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(account.Id);

                current = nature == AccountNature.Debtor ? current + value : current - value;
                runningBalance[account.Id] = current;
                return current;
            }

            // On first use, takes the repository's max number as is, the same way CreateAsync
            // numbers its entries. Each later call for that account adds one.
            async Task<int> NextNumberAsync(Account account)
            {
                int current;
                if (!runningNumber.TryGetValue(account.Id, out current))
                    current = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);
                else
                    current += 1;

                runningNumber[account.Id] = current;
                return current;
            }

            // Posts a single-sided entry. The debit or credit column is chosen by nature, and the
            // number and balance come from the running helpers above.
            async Task PostAsync(Account account, AccountNature nature, decimal value, string note)
            {
                var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);
                var accountNumber = await NextNumberAsync(account);
                var debit = nature == AccountNature.Debtor ? value : decimal.Zero;
                var credit = nature == AccountNature.Creditor ? value : decimal.Zero;
                var newBalance = await NextBalanceAsync(account, nature, value);

                var accountDetail = new AccountDetail(
                    accountNumber,
                    debit,
                    credit,
                    note,
                    OperationType.PurchaseBill,
                    number,
                    newBalance,
                    account,
                    user,
                    (Guid)CurrentUser.CurrentBranchId!,
                    model.Date);
                accountDetail.SetWalletId(wallet.Id);
                await UnitOfWork.AccountDetails.AddAsync(accountDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await accountDetail.PublishTransactionAsync(wallet, CurrentUser, UnitOfWork);
            }
        }

        /// <summary>
        /// Takes base units from this invoice's inventory rows for the item. A null or empty line
        /// id allows rows from any line of that item. Returns null on success or a BadRequest
        /// response on shortfall.
        /// </summary>
        private async Task<Response?> RemoveFromInventoryAsync(
            Guid purchaseInvoiceId,
            Guid itemId,
            Guid? purchaseInvoiceDetailId,
            decimal baseQuantity,
            string itemName)
        {
            var inventoryDetails = (await UnitOfWork.InventoryDetails.GetInventoryDetailsById(purchaseInvoiceId, itemId))
                .Where(i => purchaseInvoiceDetailId == null
                            || purchaseInvoiceDetailId == Guid.Empty
                            || i.PurchaseInvoicedetailId == purchaseInvoiceDetailId)
                .ToList();

            // Greedy deduction in the listed order. For example, 15 needed against rows of 10, 0
            // and 8 takes 10, skips the empty row, then takes 5.
            var remaining = baseQuantity;
            foreach (var inventory in inventoryDetails)
            {
                if (remaining <= decimal.Zero)
                    break;
                if (inventory.AvailableQuantity <= decimal.Zero)
                    continue;

                var deduct = Math.Min(inventory.AvailableQuantity, remaining);
                inventory.DecrementQuantity(deduct);
                remaining -= deduct;
            }

            // Deductions already made are not undone when the total falls short.
            return remaining > decimal.Zero
                ? Response.Fail(ResponseState.BadRequest, Messages.AvailableQuantityLessThanRecoverQuantity + itemName)
                : null;
        }

        /// <summary>
        /// Puts base units back onto one inventory row. It prefers the row for the given line and
        /// falls back to the first row of the item on the invoice.
        /// </summary>
        private async Task ReturnToInventoryAsync(Guid purchaseInvoiceId, Guid itemId, Guid? purchaseInvoiceDetailId, decimal baseQuantity)
        {
            // Zero or negative quantities are ignored, so callers can pass a difference without
            // checking it first.
            if (baseQuantity <= decimal.Zero)
                return;

            var inventoryDetails = await UnitOfWork.InventoryDetails.GetInventoryDetailsById(purchaseInvoiceId, itemId);

            var inventory = inventoryDetails
                .FirstOrDefault(i => purchaseInvoiceDetailId != null && purchaseInvoiceDetailId != Guid.Empty
                                     && i.PurchaseInvoicedetailId == purchaseInvoiceDetailId)
                ?? inventoryDetails.FirstOrDefault();

            // With no inventory row at all, the quantity is not returned anywhere.
            if (inventory is null)
                return;

            inventory.InecrementQuantity(baseQuantity);
        }
    }
}
