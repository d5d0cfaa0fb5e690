/*
 * Records manual recovered-sale invoices, in which goods come back from a customer into one
 * inventory. Each invoice row becomes a new inventory batch, a detail line and an item movement,
 * and ledger entries are posted to the payment account, the account fetched by the fixed number
 * "40600001" and the customer account. CreateAsync runs its guards in order and builds rows
 * through AddDetailRowAsync. It then posts full entries, saves, and saves again after writing an
 * inventory price history record. EditAsync adjusts existing batches, removes dropped rows, adds
 * new rows and posts only the differences through local running-balance helpers. The remaining
 * methods check a permission through the shared validation object and then read through
 * UnitOfWork.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredSales.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.ManualRecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Entities.Sessions;
using InputModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.PreloadModel;
using FilterModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.OutputModel;

namespace IxdaLor.ERP.Application.Business.ManualRecoveredSales
{
    /// <summary>
    /// Holds the validation object, an optional department filter service and the settings service
    /// for all methods. The two flag properties fall back to false when settings are absent.
    /// </summary>
    public class ManualRecoveredSaleBusiness(
        ApplicationParameters parameters,
        IDepartmentFilterService? departmentFilterService = null) : Business(parameters)
    {
        //Public Methods

        #region validations

        private readonly ManualRecoveredSaleValidation _validation = new(parameters);
        /// <summary>
        /// May be null. ApplyDepartmentFilterAsync then leaves every filter model as it is.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService = departmentFilterService;
        /// <summary>
        /// Null when the parameters carry no settings. Both IsManualModeEnabled and
        /// IsExpiryDateRequired then read as false, so creating and editing are refused.
        /// </summary>
        private readonly ISettingsService? _settings = parameters.Settings;

        /// <summary>Feature flag gating the whole manual-mode flow. Defaults to false.</summary>
        private bool IsManualModeEnabled =>
            _settings?.Get<bool>("ManualRecoveredSale.Enabled", false, SettingScope.Global)
            ?? false;

        /// <summary>When true, every manual recovered-sale detail must carry an expiry date.</summary>
        private bool IsExpiryDateRequired =>
            _settings?.Get<bool>("ManualRecoveredSale.RequireExpiryDate", false, SettingScope.Global)
            ?? false;

        /// <summary>
        /// Supplies what a new-invoice form needs: the current maximum invoice number, payment and
        /// treasury accounts as key/value pairs, and the inventories of the current user's
        /// department. It returns the validation response if the add permission check fails.
        /// </summary>
        public async Task<Response<PreloadModel>> LoadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales)) return _validation.Response;

            var maxNumber = await UnitOfWork.ManualRecoveredSales.GetMaxNumber();
            var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.KeyVal,
                AsAccount.GetPaymentAndTreasuryAccounts);

            var inventories = await UnitOfWork.Inventory
                .GetAllByDepartmentIdAsync(CurrentUser.DepartmentId);

            return Response.Success(new PreloadModel
            {
                MaxNumber = maxNumber,
                PaymentAccounts = paymentAccounts,
                Inventories = inventories
            });
        }

        /// <summary>
        /// Searches accounts by name with the GetPurchaseAccount filter from the AccountAndBonod
        /// extensions, not the payment/treasury filter used by LoadAsync.
        /// </summary>
        public async Task<Response<IEnumerable<CustomerAccountModel>>> SearchAccountsAsync(string accountName)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales)) return _validation.Response;

            return Response.Success(await UnitOfWork.Accounts.GetAccountsAsync
                (accountName, AsAccount.CustomerModel, Core.Extensions.AccountAndBonod.Accounts.AsAccount.GetPurchaseAccount));
        }

        public async Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> FilterItemMAsync(
            string itemSeacrchValue, CancellationToken cancellationToken = default)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales)) return _validation.Response;

            return Response.Success(await UnitOfWork.Item.GetPurchaseItem(itemSeacrchValue, cancellationToken));
        }

        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetItemsByBarcodeAsync(
            string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales)) return _validation.Response;

            // A null lookup result is turned into an empty list, so callers always get a
            // collection.
            var items = await UnitOfWork.Item.GetItemsByBarCodeAsync(itemBarcode, Guid.Empty);
            return Response.Success(items ?? new List<MeasureUnitWQuntityModelCostom>());
        }

        public async Task<Response<List<MeasureUnitModel>>> GetItemMeasureUnitsAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales)) return _validation.Response;

            var measureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByItemIdAsync(itemId);
            return Response.Success(measureUnits.ToList());
        }

        /// <summary>
        /// Changes the given filter in place and returns nothing. It does nothing when no service
        /// was injected, when the service says not to filter, or when it has no department id.
        /// Otherwise it sets either the list of descendant department ids or the single department
        /// id, depending on IncludeSubDepartments.
        /// </summary>
        private async Task ApplyDepartmentFilterAsync(FilterModel model)
        {
            if (_departmentFilterService is null || !_departmentFilterService.ShouldApplyFilter()) return;

            var filterDepartmentId = _departmentFilterService.GetFilterDepartmentId();
            if (!filterDepartmentId.HasValue) return;

            if (model.IncludeSubDepartments)
                model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDepartmentId.Value);
            else
                model.DepartmentId = filterDepartmentId.Value;
        }

        /// <summary>
        /// The default listing turns IncludeSubDepartments on, so an active department filter
        /// expands to the whole subtree.
        /// </summary>
        public async Task<Response<IEnumerable<OutputModel>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredSales)) return _validation.Response;

            var filterModel = new FilterModel { IncludeSubDepartments = true };
            await ApplyDepartmentFilterAsync(filterModel);

            return Response.Success(await UnitOfWork.ManualRecoveredSales
                .SearchAsync(filterModel, AsManualRecoveredSale.Model));
        }

        public async Task<Response<IEnumerable<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredSales)) return _validation.Response;

            // When the filter applies, the department values it sets overwrite whatever the caller
            // put in those fields of the model.
            await ApplyDepartmentFilterAsync(model);

            return Response.Success(await UnitOfWork.ManualRecoveredSales
                .SearchAsync(model, AsManualRecoveredSale.Model));
        }

        #endregion

        #region Add

        /// <summary>
        /// The order of the guards matters. The permission and date preconditions come first, then
        /// the feature flag, validation, value ranges, reconciliation, lookups and ownership
        /// checks. Only after all of them pass does anything get added to UnitOfWork. Any failure,
        /// including one from a detail row, returns before CompleteAsync runs.
        /// </summary>
        public async Task<Response<CreatedModel>> CreateAsync(InputModel model)
        {
            // A non-null result from the precondition check ends the call with that response.
            var preCheck = await EnsurePreconditionsAsync(EnumPermission.AddRecoveredSales, model.Date);
            if (preCheck is not null) return preCheck.Value;

            if (!IsManualModeEnabled)
                return Response.Fail(ResponseState.BadRequest, Messages.ManualRecoveredSaleModeDisabled);

            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddRecoveredSales))
                return _validation.Response;

            // PaidValue must lie between zero and Total. This keeps the customer remainder
            // computed below from going negative.
            if (model.PaidValue < 0)
                return Response.Fail(ResponseState.BadRequest, Messages.PaidValueShouldBeZeroOrMore);

            if (model.PaidValue > model.Total)
                return Response.Fail(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotel);

            // Each measure unit may appear in only one row. Item movements are later looked up by
            // invoice number and measure unit, so two rows with the same unit could not be told
            // apart.
            if (model.Details.GroupBy(d => d.ItemMeasureUnitId).Any(g => g.Count() > 1))
                return Response.Fail(ResponseState.BadRequest, Messages.DuplicateMeasureUnitRow);

            // The expiry rule is checked only when the global setting is on. One row without a
            // date then rejects the whole invoice.
            if (IsExpiryDateRequired && model.Details.Any(d => d.ExpiryDate is null))
                return Response
                    .Fail(ResponseState.BadRequest, Messages.ManualRecoveredSaleExpiryDateRequired);

            // Besides checking Total, this writes each row's TotalPrice. AddDetailRowAsync stores
            // that value, so reconciliation has to run before the rows are built.
            var reconcile = ReconcileDetailsWithTotal(model);
            if (reconcile is not null) return reconcile.Value;

            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
            if (targetAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);
            // A failed check hands back a ready-made response that is returned as it is.
            if (WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var ownershipResponse) == false)
                return ownershipResponse!;

            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory is null)
                return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            if (WriteGuard.CheckOwnership(inventory.DepartmentId, out ownershipResponse) == false)
                return ownershipResponse!;

            Account? paymentAccount = null;
            // A payment account is needed only when something is paid. With PaidValue zero,
            // PaymentAccountId is ignored and paymentAccount stays null.
            if (model.PaidValue > 0)
            {
                if (!model.PaymentAccountId.HasValue)
                    return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

                paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId.Value);
                if (paymentAccount is null)
                    return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
                if (WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out ownershipResponse) == false)
                    return ownershipResponse!;
            }

            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

            var details = new List<ManualRecoveredSaleDetail>();
            var inventoryDetails = new List<InventoryDetail>();
            var itemMovements = new List<ItemMovement>();

            // Rows are built in order. The first failing row aborts the call, and the lists filled
            // so far are dropped before any save.
            foreach (var row in model.Details)
            {
                var rowFailure = await AddDetailRowAsync(row, inventory, targetAccount.Name, model.Number,
                    model.Date, details, inventoryDetails, itemMovements);
                if (rowFailure is not null) return rowFailure.Value;
            }

            await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);

            Guid? paymentWalletId = null;
            if (model.PaidValue > 0)
            {
                // The payment account is credited with PaidValue. In the AccountDetail constructor
                // the second argument is the debit side and the third the credit side, so here the
                // debit is 0 and the credit is PaidValue.
                var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
                {
                    AccountId = paymentAccount!.Id,
                    Value = model.PaidValue,
                    ProcessType = AccountNature.Creditor
                });
                var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(paymentAccount!);
                var paymentNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount!.Id);
                var paymentAccountDetail = new AccountDetail(paymentNumber, 0, model.PaidValue,
                    Messages.PaidValueFromRecoveredSalesInvoice, OperationType.ManualRecoveredSale, model.Number,
                    paymentNewBalance, paymentAccount!, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                paymentAccountDetail.SetWalletId(paymentWallet.Id);
                await UnitOfWork.AccountDetails.AddAsync(paymentAccountDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await WalletTransactionPublisher
                        .PublishTransactionAsync(paymentAccountDetail, paymentWallet, CurrentUser, UnitOfWork);

                // The session line carries the paid value with its sign flipped. A payment of 30
                // is written as -30.
                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                    model.SessionId, paymentAccount.Id, OperationType.ManualRecoveredSale,
                    model.PaidValue * -1, model.Number));

                // Kept so the invoice can record which wallet took the payment. It stays null when
                // nothing was paid.
                paymentWalletId = paymentWallet.Id;
            }


            // This account is debited with the full Total. Together with the two credits the
            // entries balance: Total 100 with 30 paid gives a debit of 100 against credits of 30
            // and 70.
            var recoveredSales = await UnitOfWork.Accounts.GetByNumberAsync("40600001");
            var recoveredSalesNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(
                new CalculateBalanceModel
                {
                    AccountId = recoveredSales!.Id,
                    Value = model.Total,
                    ProcessType = AccountNature.Debtor
                });
            var recoveredSalesWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(recoveredSales);
            var recoveredSalesNumber = await UnitOfWork.AccountDetails.GetMaxNumber(recoveredSales.Id);
            var recoveredSalesAccountDetail = new AccountDetail(recoveredSalesNumber, model.Total, 0,
                Messages.PaidValueFromRecoveredSalesInvoice, OperationType.ManualRecoveredSale, model.Number,
                recoveredSalesNewBalance, recoveredSales, user,
                CurrentUser.CurrentBranchId!.Value, model.Date);
            recoveredSalesAccountDetail.SetWalletId(recoveredSalesWallet.Id);
            await UnitOfWork.AccountDetails.AddAsync(recoveredSalesAccountDetail);
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher
                    .PublishTransactionAsync(recoveredSalesAccountDetail, recoveredSalesWallet, CurrentUser,
                        UnitOfWork);

            // The unpaid part is credited to the customer. Total 100 and PaidValue 30 give 70. A
            // fully paid invoice gives 0, and no customer entry is written.
            var reminder = model.Total - model.PaidValue;
            if (reminder > 0)
            {
                var customerNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(
                    new CalculateBalanceModel
                    {
                        AccountId = targetAccount.Id,
                        Value = reminder,
                        ProcessType = AccountNature.Creditor
                    });
                var customerWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);
                var customerNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
                var customerAccountDetail = new AccountDetail(customerNumber, 0, reminder,
                    Messages.RequiredValueFromRecoveredSalesInvoice, OperationType.ManualRecoveredSale, model.Number,
                    customerNewBalance, targetAccount, user,
                    CurrentUser.CurrentBranchId!.Value, model.Date);
                customerAccountDetail.SetWalletId(customerWallet.Id);
                await UnitOfWork.AccountDetails.AddAsync(customerAccountDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await WalletTransactionPublisher
                        .PublishTransactionAsync(customerAccountDetail, customerWallet, CurrentUser, UnitOfWork);
            }

            var manualRecoveredSale = new ManualRecoveredSale(targetAccount, inventory, user, model.Number,
                model.Total, model.Date, model.PaidValue, paymentAccount, details);
            // Null when nothing was paid, matching the earlier branch.
            manualRecoveredSale.SetWallet(paymentWalletId);
            await UnitOfWork.ManualRecoveredSales.AddAsync(manualRecoveredSale);

            // Movements are stamped with balances before they are added to the repository.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            manualRecoveredSale.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            // The created snapshot is persisted with sequence 1, and the entity's own sequence is
            // set to match before the first save.
            await manualRecoveredSale.ToCreatedDto()
                .PersistAsync(manualRecoveredSale.Id, 1, CurrentUser!, UnitOfWork);
            manualRecoveredSale.SetSequence(1);
            await UnitOfWork.CompleteAsync();

            // The average-cost valuation is read only after the first save, so it is taken once
            // the new batches are committed. Adding the history record needs a second
            // CompleteAsync.
            var inventoriesPrice =
                await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
            var history = new InventoryDetailAccountingHistory(OperationType.ManualRecoveredSale,
                model.Number, inventoriesPrice);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);

            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(new CreatedModel
            {
                Id = manualRecoveredSale.Id,
                Number = manualRecoveredSale.Number
            });
        }

        #endregion

        #region Edit

        /// <summary>
        /// Returns the validation response if the edit permission check fails. Otherwise it returns
        /// whatever the repository yields for the id, which the nullable result type allows to be
        /// null.
        /// </summary>
        public async Task<Response<OutputEditModel?>> GetForEditAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditRecoveredSales)) return _validation.Response;

            return Response.Success(await UnitOfWork.ManualRecoveredSales.GetForEditAsync(id));
        }

        /// <summary>
        /// Works from the stored invoice rather than reversing it. Changing the customer, the
        /// inventory or a kept row's measure unit is refused. Rows are matched by Id: missing Ids
        /// are removed, matching Ids are adjusted, and null or empty Ids are added. Ledger entries
        /// post only the differences from the old totals.
        /// </summary>
        public async Task<Response<string>> EditAsync(Guid id, InputModel model)
        {
            var preCheck = await EnsurePreconditionsAsync(EnumPermission.EditRecoveredSales, model.Date);
            if (preCheck is not null) return preCheck.Value;

            if (!IsManualModeEnabled)
                return Response.Fail(ResponseState.BadRequest, Messages.ManualRecoveredSaleModeDisabled);

            // Unlike creation, an edit refuses an empty session id, because session lines are
            // written for each payment change.
            if (model.SessionId == Guid.Empty)
                return Response.Fail(ResponseState.NotFound, Messages.SessionNotFound);

            if (model.PaidValue < 0)
                return Response.Fail(ResponseState.BadRequest, Messages.PaidValueShouldBeZeroOrMore);

            if (model.PaidValue > model.Total)
                return Response.Fail(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotel);

            if (model.Details.GroupBy(d => d.ItemMeasureUnitId).Any(g => g.Count() > 1))
                return Response.Fail(ResponseState.BadRequest, Messages.DuplicateMeasureUnitRow);

            if (IsExpiryDateRequired && model.Details.Any(d => d.ExpiryDate is null))
                return Response
                    .Fail(ResponseState.BadRequest, Messages.ManualRecoveredSaleExpiryDateRequired);

            var reconcile = ReconcileDetailsWithTotal(model);
            if (reconcile is not null) return reconcile.Value;

            // Details are loaded together with their batches, because batch quantities are checked
            // and changed below.
            var recoveredSales = await UnitOfWork.ManualRecoveredSales.GetWithDetailsAndBatchesAsync(id);
            if (recoveredSales is null)
                return Response
                    .Fail(ResponseState.NotFound, Messages.RecoveredSalesInvoiceNotFound);
            if (WriteGuard.CheckOwnership(recoveredSales.DepartmentId, out var ownershipResponse) == false)
                return (Response<string>)ownershipResponse!;

            if (model.TargetAccountId != recoveredSales.TargetAccountId)
                return Response.Fail(ResponseState.BadRequest,
                    Messages.ManualRecoveredSaleCustomerChangeNotAllowed);

            if (model.InventoryId != recoveredSales.InventoryId)
                return Response.Fail(ResponseState.BadRequest,
                    Messages.ManualRecoveredInventoryChangeNotAllowed);

            Account? paymentAccount = null;
            if (model.PaidValue > 0)
            {
                if (!model.PaymentAccountId.HasValue)
                    return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

                paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId.Value);
                if (paymentAccount is null)
                    return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
                if (WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out ownershipResponse) == false)
                    return (Response<string>)ownershipResponse!;
            }

            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

            // The old number, total and paid value are captured before Modify overwrites them
            // further down. The ledger deltas are computed from these values.
            var invoiceNumber = recoveredSales.Number;
            var oldTotal = recoveredSales.Total;
            var oldPaidValue = recoveredSales.PaidValue;

            // A row that keeps its Id but names a different measure unit is rejected. Its batch
            // and movement are tied to the original unit.
            if (recoveredSales.Details.Any(d => model.Details.Any(r => r.Id == d.Id &&
                                                                       r.ItemMeasureUnitId != d.ItemMeasureUnitId)))
                return Response.Fail(ResponseState.BadRequest, Messages.ManualRecoveredUnitChangeNotAllowed);

            var itemMovements = new List<ItemMovement>();

            // Removed rows are stored details whose Id no longer appears in the model.
            var removedDetails = recoveredSales.Details.Where(d => model.Details.All(r => r.Id != d.Id))
                .ToList();
            if (removedDetails.Count > 0)
            {
                var removedMeasureUnitIds = new List<Guid>();
                foreach (var detail in removedDetails)
                {
                    // The quantity is converted to base units through the measure unit's factor.
                    // Two boxes of 12 give 24. If the batch has only 20 available, part of it is
                    // already consumed and the edit fails.
                    var removedQuantity = detail.Quantity * detail.ItemMeasureUnit.Quantity;
                    if (detail.InventoryDetail.AvailableQuantity < removedQuantity)
                        return Response.Fail(ResponseState.BadRequest,
                            string.Format(Messages.ManualRecoveredSaleBatchConsumed,
                                detail.ItemMeasureUnit.Item.Name));

                    detail.InventoryDetail.DecrementQuantity(removedQuantity);
                    // The detail is dropped from the invoice, and its unit is noted so the
                    // matching movements can be deleted in one query.
                    recoveredSales.Details.Remove(detail);
                    removedMeasureUnitIds.Add(detail.ItemMeasureUnitId);
                }

                var removedMovements = await UnitOfWork.ItemMovements
                    .FindAllAsync(ItemMovementType.ManualRecoveredSale, invoiceNumber, removedMeasureUnitIds);
                await UnitOfWork.ItemMovements.RemoveRangeAsync(removedMovements);
            }

            // Each stored detail is matched with its incoming row. A stored detail without a
            // matching row was already removed above, and the loop moves on.
            foreach (var detail in recoveredSales.Details.ToList())
            {
                var row = model.Details.FirstOrDefault(r => r.Id == detail.Id);
                if (row is null) continue;

                var measureUnitQuantity = detail.ItemMeasureUnit.Quantity;
                var inventoryDetail = detail.InventoryDetail;

                var oldBaseQuantity = detail.Quantity * measureUnitQuantity;
                var newBaseQuantity = row.Quantity * measureUnitQuantity;

                // A price change is allowed only while the batch is untouched, meaning its
                // available quantity still equals the quantity this row originally put in.
                if (row.Price != detail.Price && inventoryDetail.AvailableQuantity != oldBaseQuantity)
                    return Response.Fail(ResponseState.BadRequest,
                        string.Format(Messages.ManualRecoveredSaleBatchConsumed,
                            detail.ItemMeasureUnit.Item.Name));

                // The batch is moved by the base-quantity difference. For example, going from 3 to
                // 2 boxes of 6 changes 18 to 12, so 6 base units are taken out, and only if 6 are
                // still available.
                if (newBaseQuantity > oldBaseQuantity)
                {
                    inventoryDetail.InecrementQuantity(newBaseQuantity - oldBaseQuantity);
                }
                else if (newBaseQuantity < oldBaseQuantity)
                {
                    var difference = oldBaseQuantity - newBaseQuantity;
                    if (inventoryDetail.AvailableQuantity < difference)
                        return Response.Fail(ResponseState.BadRequest,
                            string.Format(Messages.ManualRecoveredSaleBatchConsumed,
                                detail.ItemMeasureUnit.Item.Name));

                    inventoryDetail.DecrementQuantity(difference);
                }

                if (row.Price != detail.Price)
                {
                    // Cost is stored per base unit. A price of 24 for a box of 12 gives 2, which
                    // is used for both cost values.
                    var costPerBase = row.Price / measureUnitQuantity;
                    inventoryDetail.UpdateCost(costPerBase, costPerBase);
                }

                if (row.ExpiryDate != inventoryDetail.ItemExpiryDate)
                    inventoryDetail.Modify(row.ExpiryDate);

                // The detail takes the new quantity and price, plus the TotalPrice that
                // ReconcileDetailsWithTotal computed.
                detail.Modify(row.Quantity, row.Price, row.TotalPrice);

                // The existing movement is found by invoice number and measure unit and rewritten
                // in place. If none is found, nothing happens.
                var movement = await UnitOfWork.ItemMovements.FindAsync(ItemMovementType.ManualRecoveredSale, 
                    invoiceNumber, detail.ItemMeasureUnitId);
                movement?.Modfiy(detail.ItemMeasureUnit, row.Quantity, recoveredSales.TargetAccount.Name,
                    model.Date, ItemMovementType.ManualRecoveredSale, invoiceNumber, row.Price);
            }

            // Rows without an Id are new. They go through the same AddDetailRowAsync path as
            // creation and are added straight into the invoice's detail collection. Their new
            // movements are the only ones collected in itemMovements.
            var addedRows = model.Details.Where(r => r.Id is null || r.Id == Guid.Empty).ToList();
            if (addedRows.Count > 0)
            {
                var addedInventoryDetails = new List<InventoryDetail>();
                foreach (var row in addedRows)
                {
                    var rowFailure = await AddDetailRowAsync(row, recoveredSales.Inventory,
                        recoveredSales.TargetAccount.Name, invoiceNumber, model.Date,
                        recoveredSales.Details, addedInventoryDetails, itemMovements);
                    if (rowFailure is not null) return rowFailure.Value;
                }

                await UnitOfWork.InventoryDetails.AddRangeAsync(addedInventoryDetails);
            }

            // These per-account caches let several entries in one edit for the same account chain
            // their numbers and balances, without each reading the same stored values.
            var runningBalance = new Dictionary<Guid, decimal>();
            var runningNumber = new Dictionary<Guid, int>();

            async Task<decimal> ApplyBalanceAsync(Account account, AccountNature nature, decimal value)
            {
                // The stored balance is read only on an account's first entry. Later entries
                // continue from the cached value.
                if (!runningBalance.TryGetValue(account.Id, out var balance))
                    balance = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(account.Id);

                // A debit adds and a credit subtracts. A balance of 100 with a credit of 30
                // becomes 70.
                balance = nature == AccountNature.Debtor ? balance + value : balance - value;
                runningBalance[account.Id] = balance;
                return balance;
            }

            async Task<int> GetNumberAsync(Account account)
            {
                // The first entry for an account uses the GetMaxNumber result unchanged, as
                // CreateAsync does. Each later entry for that account adds one.
                if (!runningNumber.TryGetValue(account.Id, out var number))
                    number = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);
                else
                    number++;

                runningNumber[account.Id] = number;
                return number;
            }

            // Posts one ledger line. The value goes on the debit or the credit side according to
            // nature, with the running number and balance from the caches. The line is tied to the
            // account's wallet and published when event sourcing is on.
            async Task RecordEntryAsync(Account account, AccountNature nature, decimal value, string note)
            {
                var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);
                var number = await GetNumberAsync(account);
                var newBalance = await ApplyBalanceAsync(account, nature, value);
                var entry = new AccountDetail(number,
                    nature == AccountNature.Debtor ? value : 0, nature == AccountNature.Creditor ? value : 0, note,
                    OperationType.ManualRecoveredSale, invoiceNumber, newBalance, account,
                    user, CurrentUser.CurrentBranchId!.Value, model.Date);
                entry.SetWalletId(wallet.Id);
                await UnitOfWork.AccountDetails.AddAsync(entry);
                if (UnitOfWork.IsEventSourcingEnabled)
                    await WalletTransactionPublisher
                        .PublishTransactionAsync(entry, wallet, CurrentUser, UnitOfWork);
            }

            // Only the change in Total is posted to the fixed-number account. Going from 100 to
            // 120 debits 20, and going from 120 to 100 credits 20.
            var recoveredSalesDifference = model.Total - oldTotal;
            if (recoveredSalesDifference != 0M)
            {
                var recoveredSalesAccount = await UnitOfWork.Accounts.GetByNumberAsync("40600001");
                await RecordEntryAsync(recoveredSalesAccount!,
                    recoveredSalesDifference > 0 ? AccountNature.Debtor : AccountNature.Creditor,
                    Math.Abs(recoveredSalesDifference), Messages.RecoveredSaleValueAfterUpdate);
            }

            // Each payment account gets a net change: the old payment is reversed and the new one
            // added. If both are on the same account they merge, so 30 then 50 gives a credit of
            // 20. Moving 30 on account A to 50 on account B debits A by 30 and credits B by 50.
            var paymentDelta = new Dictionary<Guid, (Account Account, decimal Delta)>();
            if (oldPaidValue > 0 && recoveredSales.PaymentAccount is not null)
                paymentDelta[recoveredSales.PaymentAccount.Id] = (recoveredSales.PaymentAccount, -oldPaidValue);
            if (model.PaidValue > 0 && paymentAccount is not null)
            {
                // When the account has no earlier entry, TryGetValue yields the default tuple,
                // whose Delta is 0.
                paymentDelta.TryGetValue(paymentAccount.Id, out var current);
                paymentDelta[paymentAccount.Id] = (paymentAccount, current.Delta + model.PaidValue);
            }

            foreach (var (account, delta) in paymentDelta.Values)
            {
                // A net change of zero posts nothing, not even a session line.
                if (delta == 0M) continue;
                // Ownership is checked here for every account that changes, which includes the old
                // payment account.
                if (WriteGuard.CheckOwnership(account.DepartmentId, out ownershipResponse) == false)
                    return (Response<string>)ownershipResponse!;

                await RecordEntryAsync(account, delta > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                    Math.Abs(delta), delta > 0
                        ? Messages.PaidValueFromUpdateRecoveredSale
                        : Messages.RecoverPaidValueFromUpdateRecoveredSale);
                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                    model.SessionId, account.Id, OperationType.ManualRecoveredSale, delta * -1, invoiceNumber));
            }

            // The customer is adjusted by the change in the unpaid remainder. 100 − 30 becoming
            // 120 − 50 leaves 70 as it was, so nothing is posted. 120 − 30 instead raises the
            // remainder by 20 and credits 20.
            var customerDifference = (model.Total - model.PaidValue) - (oldTotal - oldPaidValue);
            if (customerDifference != 0M)
                await RecordEntryAsync(recoveredSales.TargetAccount,
                    customerDifference > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                    Math.Abs(customerDifference), Messages.RequiredValueFromUpdateRecoveredSale);

            // The invoice header is updated only after every delta has been computed from the
            // captured old values.
            recoveredSales.Modify(model.Total, model.Date, model.PaidValue, paymentAccount);

            // The wallet is set again from the new payment account. It becomes null when nothing
            // is paid.
            recoveredSales.SetWallet(model.PaidValue > 0 && paymentAccount is not null
                ? (await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(paymentAccount)).Id
                : null);

            // The updated snapshot is persisted under the entity's next sequence number.
            await recoveredSales.ToUpdatedDto()
                .PersistAsync(recoveredSales.Id, recoveredSales.NextSequence(), CurrentUser, UnitOfWork);

            // Only movements from newly added rows are in this list. Movements for adjusted rows
            // were changed in place, and movements for removed rows were deleted.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
            await UnitOfWork.CompleteAsync();

            // As in creation, the valuation history is written after the first save and needs a
            // second CompleteAsync.
            var inventoriesPrice =
                await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
            var history = new InventoryDetailAccountingHistory(OperationType.ManualRecoveredSale,
                invoiceNumber, inventoriesPrice);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);
            await UnitOfWork.CompleteAsync();

            // The returned label is Titles.Cash for a treasury payment account and the account
            // name for any other payment account. When nothing was paid it is the customer's name.
            var resultName = paymentAccount is not null
                ? paymentAccount.Type == AccountType.Treasury ? Titles.Cash : paymentAccount.Name
                : recoveredSales.TargetAccount.Name;

            return Response.SuccessEdit(resultName);
        }

        #endregion

        #region Show

        /// <summary>
        /// Returns the validation response if the view permission check fails. Otherwise it returns
        /// the invoice's detail rows shaped by AsManualRecoveredSaleDetail.Model.
        /// </summary>
        public async Task<Response<IEnumerable<DetailOutputModel>>> GetDetailsAsync(Guid manualRecoveredSaleId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredSales)) return _validation.Response;

            return Response.Success(await UnitOfWork.ManualRecoveredSales
                .GetDetailsAsync(manualRecoveredSaleId, AsManualRecoveredSaleDetail.Model));
        }

        #endregion

        //Private Methods

        private static Response? ReconcileDetailsWithTotal(InputModel model)
        {
            // Null is returned on success. A response means rejection: an invoice with no rows, a
            // row quantity that is not positive, a negative price, or a total that does not match
            // the rows.
            if (model.Details is null || model.Details.Count == 0)
                return Response.Fail(ResponseState.BadRequest, Messages.TheInvoiceWasEmpty);

            decimal sum = 0;
            foreach (var row in model.Details)
            {
                if (row.Quantity <= 0)
                    return Response.Fail(ResponseState.BadRequest, Messages.QuantityShouldBeMoreThanZero);

                if (row.Price < 0)
                    return Response.Fail(ResponseState.BadRequest, Messages.PriceShouldBeZeroOrMore);

                // Each row total is rounded to three places with .NET's default midpoint-to-even
                // rounding and written back to the row. For example, 3 × 1.3333 gives 3.9999,
                // which rounds to 4.000.
                row.TotalPrice = Math.Round(row.Quantity * row.Price, 3);
                sum += row.TotalPrice;
            }

            // Total is rounded the same way and may differ from the row sum by at most 0.001. A
            // Total of 10.0004 rounds to 10.000 and matches a sum of 10.000.
            if (Math.Abs(Math.Round(model.Total, 3) - sum) > 0.001M)
                return Response.Fail(ResponseState.BadRequest, Messages.TotalDoesNotMatchDetailsSum);

            return null;
        }

        /// <summary>
        /// Builds one invoice row and appends its batch, detail and movement to the caller's lists
        /// without saving anything. It returns null on success, or a failure response that the
        /// caller returns directly.
        /// </summary>
        private async Task<Response?> AddDetailRowAsync(DetailInputModel row, Core.Entities.Inventory inventory,
            string targetAccountName, int number, DateTime date, ICollection<ManualRecoveredSaleDetail> details,
            List<InventoryDetail> inventoryDetails, List<ItemMovement> itemMovements)
        {
            var measureUnit = await UnitOfWork.ItemMeasureUnit.FindAsync(row.ItemMeasureUnitId);
            if (measureUnit is null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // Row quantities are already positive after reconciliation, so this check only fails
            // when the measure unit's factor is zero or negative. It also prevents a division by
            // zero in the cost calculation that follows.
            var baseQuantity = row.Quantity * measureUnit.Quantity;
            if (baseQuantity <= 0)
                return Response.Fail(ResponseState.BadRequest, Messages.QuantityShouldBeMoreThanZero);

            // The unit price is spread over base units, so 24 for a box of 12 gives 2. The new
            // batch holds the full base quantity, is marked available and is sourced as a sales
            // return.
            var costPerBase = row.Price / measureUnit.Quantity;
            var inventoryDetail = new InventoryDetail(inventory, measureUnit.ItemId, baseQuantity, costPerBase,
                0, row.ExpiryDate, ItemState.Available, costPerBase, InventorySource.SalesReturn);

            inventoryDetails.Add(inventoryDetail);
            details.Add(new ManualRecoveredSaleDetail(measureUnit.Id, row.Quantity, row.Price, row.TotalPrice,
                inventoryDetail));

            // The movement keeps the row's quantity in its own unit, not in base units. Its value
            // is negated: 2 boxes at 24 give -48.
            var itemMovement = new ItemMovement(measureUnit, row.Quantity, targetAccountName,
                ItemMovementType.ManualRecoveredSale, number, row.Price * row.Quantity * -1,
                CurrentUser.CurrentBranchId!.Value);
            itemMovement.SetDate(date);
            itemMovement.SetInventoryId(inventory.Id);
            itemMovements.Add(itemMovement);

            return null;
        }
    }
}
