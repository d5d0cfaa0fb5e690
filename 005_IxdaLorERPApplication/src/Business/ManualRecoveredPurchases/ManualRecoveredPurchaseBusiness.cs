/*
 * Records manual recovered purchases, in which quantity is taken back out of one inventory's
 * batches against a supplier account, and lists, filters and edits them. CreateAsync and EditAsync
 * share the same front checks (preconditions, the settings switch, validation, paid value within
 * total, one row per measure unit, row totals matching the document total) before touching data.
 * Each new row goes through AddDetailRowAsync, which calls ConsumeFromBatchesAsync to draw base
 * quantity from batches and record where it came from. Money is posted as AccountDetail rows on
 * the payment account, the fixed-number account and the supplier's account, then everything is
 * saved and an inventory price history is added.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.ManualRecoveredPurchases;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;
using IxdaLor.ERP.Core.Extensions.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using InputModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.PreloadModel;
using FilterModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.OutputModel;
namespace IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;

/// <summary>
/// The read methods check a view or add permission and then query UnitOfWork; the write methods add
/// entities and AccountDetail rows and save them through UnitOfWork.CompleteAsync.
/// </summary>
public class ManualRecoveredPurchaseBusiness : Business
{
    /// <summary>
    /// Built in the constructor from the same parameters; its Response holds the failure to return
    /// whenever IsCorrectAsync returns false.
    /// </summary>
    private readonly ManualRecoveredPurchaseValidation _validation;
    /// <summary>
    /// Optional and may be null; ApplyDepartmentFilterAsync then leaves the filter unchanged.
    /// </summary>
    private readonly IDepartmentFilterService _departmentFilterService;
    /// <summary>
    /// Read only by IsManualModeEnabled; the null-conditional access there copes with a null value.
    /// </summary>
    private readonly IxdaLor.ERP.Application.Contracts.ISettingsService _settings;

    /// <summary>
    /// The department filter service defaults to null, so callers that do not pass one get
    /// unfiltered listing.
    /// </summary>
    public ManualRecoveredPurchaseBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null)
        : base(parameters)
    {
        _validation = new ManualRecoveredPurchaseValidation(parameters);
        _departmentFilterService = departmentFilterService;
        _settings = parameters.Settings;
    }

    /// <summary>
    /// True only when settings exist and the key reads true; with no settings or no stored key the
    /// default false applies, and both CreateAsync and EditAsync then refuse with
    /// ManualRecoveredPurchaseModeDisabled.
    /// </summary>
    private bool IsManualModeEnabled =>
        _settings?.Get<bool>("ManualRecoveredPurchase.Enabled", false) == true;

    /// <summary>
    /// Gathers what the add form needs: the current maximum document number, payment and treasury
    /// accounts as key/value pairs, and the inventories of the user's department.
    /// </summary>
    public async Task<Response<PreloadModel>> LoadAsync()
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        var maxNumber = await UnitOfWork.ManualRecoveredPurchases.GetMaxNumber();

        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, Core.Extensions.Accounts.AsAccount.KeyVal, Core.Extensions.Accounts.AsAccount.GetPaymentAndTreasuryAccounts);

        // Only the current user's department is used here, not the department filter service.
        var inventories = await UnitOfWork.Inventory.GetAllByDepartmentIdAsync(CurrentUser.DepartmentId);

        return Response.Success<PreloadModel>(new PreloadModel { MaxNumber = maxNumber, PaymentAccounts = paymentAccounts, Inventories = inventories });
    }

    /// <summary>
    /// Searches purchase accounts by the given text and returns them as key/value pairs; it needs
    /// the add permission, not the view permission.
    /// </summary>
    public async Task<Response<ICollection<KeyValuePair>>> FilterAccountMAsync(string? accountSeacrchValue)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        var accounts =(await UnitOfWork.Accounts.GetPurchaseAccounts(accountSeacrchValue, AsAccount.GetPurchaseAccount)).ToKeyValuePairs();

        return Response.Success<ICollection<KeyValuePair>>(accounts);
    }

    /// <summary>
    /// Searches purchasable items with their measure units and quantities; the cancellation token
    /// is passed through to the repository.
    /// </summary>
    public async Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> FilterItemMAsync(string? itemSeacrchValue, CancellationToken cancellationToken = default)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        var items = await UnitOfWork.Item.GetPurchaseItem(itemSeacrchValue, cancellationToken);

        return Response.Success(items);
    }

    public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetItemsByBarcodeAsync(string? itemBarcode)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        // The second argument is passed exactly as written here.
        var items = await UnitOfWork.Item.GetItemsByBarCodeAsync(itemBarcode, Guid.Empty);
        // A null result from the repository is returned as an empty list, so callers always get a
        // collection.
        return Response.Success(items ?? new List<MeasureUnitWQuntityModelCostom>());
    }

    public async Task<Response<List<MeasureUnitModel>>> GetItemMeasureUnitsAsync(Guid itemId)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.AddRecoveredPurchase);
        if (!isCorrect)
            return _validation.Response;

        // Returns every measure unit of the item; an unknown item id gives whatever the repository
        // returns, with no NotFound response.
        var units = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByItemIdAsync(itemId);
        return Response.Success(units.ToList());
    }

    /// <summary>
    /// Changes the filter in place. With IncludeSubDepartments it sets DepartmentIds to the filter
    /// department and its descendants; without it, it sets the single DepartmentId. It makes no
    /// change when there is no service, the service says not to filter, or it has no department id.
    /// </summary>
    private async Task ApplyDepartmentFilterAsync(FilterModel model)
    {
        if (_departmentFilterService is null || !_departmentFilterService.ShouldApplyFilter())
            return;

        var filterDeptId = _departmentFilterService.GetFilterDepartmentId();
        if (filterDeptId is null)
            return;

        if (model.IncludeSubDepartments)
            model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDeptId.Value);
        else
            model.DepartmentId = filterDeptId.Value;
    }

    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync()
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        // The overload without parameters always includes sub-departments, so a user filtered to a
        // parent department also sees its children's documents.
        var model = new FilterModel { IncludeSubDepartments = true };
        await ApplyDepartmentFilterAsync(model);
        return Response.Success(await UnitOfWork.ManualRecoveredPurchases.SearchAsync(model, AsManualRecoveredPurchase.Model));
    }

    /// <summary>
    /// The caller's filter model is changed by ApplyDepartmentFilterAsync before the search, so any
    /// department values the caller sent can be overwritten.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync(FilterModel model)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        await ApplyDepartmentFilterAsync(model);
        return Response.Success(await UnitOfWork.ManualRecoveredPurchases.SearchAsync(model, AsManualRecoveredPurchase.Model));
    }

    /// <summary>
    /// All checks run before anything is written. Then each row consumes stock and gets an item
    /// movement, the money legs are posted, the document and movements are added, and two
    /// CompleteAsync calls save the document and then the price history.
    /// </summary>
    public async Task<Response<CreatedModel>> CreateAsync(InputModel model)
    {
        // EnsurePreconditionsAsync returns a response only when something blocks the operation; a
        // null result lets the method go on.
        if (await EnsurePreconditionsAsync(EnumPermission.AddRecoveredPurchase, model.Date) is { } preconditionsBlocked)
            return preconditionsBlocked;

        if (!IsManualModeEnabled)
            return Response.Fail<CreatedModel>(ResponseState.BadRequest, Messages.ManualRecoveredPurchaseModeDisabled);

        var isCorrect = await _validation.IsCorrectAsync(model, EnumPermission.AddRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        // Together with the next check this keeps PaidValue in 0..Total, so the amount left owing
        // (Total - PaidValue) can never be negative.
        if (model.PaidValue < 0)
            return Response.Fail<CreatedModel>(ResponseState.BadRequest, Messages.PaidValueShouldBeZeroOrMore);

        if (model.PaidValue > model.Total)
            return Response.Fail<CreatedModel>(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotel);

        // Two rows with the same ItemMeasureUnitId are rejected. Item movements are later found by
        // document number plus measure unit, so each unit must appear only once per document.
        if (model.Details.GroupBy(d => d.ItemMeasureUnitId).Any(g => g.Count() > 1))
            return Response.Fail<CreatedModel>(ResponseState.BadRequest, Messages.DuplicateMeasureUnitRow);

        // Must run before any row is processed: it recomputes each row's TotalPrice, which
        // AddDetailRowAsync then stores on the detail.
        var reconciled = ReconcileDetailsWithTotal(model);
        if (reconciled is not null)
            return reconciled.Value;

        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);

        if (targetAccount is null)
            return Response.Fail<CreatedModel>(ResponseState.NotFound, Messages.SupplierNotFound);

        // Each account and the inventory touched by the document must belong to a department the
        // user may write to; the guard supplies the ready failure response.
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var accountWriteError))
            return accountWriteError;

        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);

        if (inventory is null)
            return Response.Fail<CreatedModel>(ResponseState.NotFound, Messages.InventoryNotFound);

        if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var inventoryWriteError))
            return inventoryWriteError;

        Account? paymentAccount = null;

        // A payment account is required and checked only when something is paid; with PaidValue 0
        // it stays null and no payment leg is posted.
        if (model.PaidValue > 0)
        {
            if (model.PaymentAccountId is null)
                return Response.Fail<CreatedModel>(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId.Value);

            if (paymentAccount is null)
                return Response.Fail<CreatedModel>(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var paymentWriteError))
                return paymentWriteError;
        }

        var user = await UnitOfWork.Users.FindAsync(model.UserId);

        if (user is null)
            return Response.Fail<CreatedModel>(ResponseState.NotFound, Messages.CurrentUserNotFound);

        var details = new List<ManualRecoveredPurchaseDetail>();
        var itemMovements = new List<ItemMovement>();

        // Rows are processed in order and the first failing row (unknown unit or short stock) ends
        // the method with its error; rows before it have already drawn down batches in memory.
        foreach (var row in model.Details)
        {
            var detailError = await AddDetailRowAsync(row, model.InventoryId, targetAccount.Name, model.Number, model.Date, details, itemMovements);
            if (detailError is not null)
                return detailError.Value;
        }

        Guid? paymentWalletId = null;

        // Three legs are posted. Example: Total 100, PaidValue 30 gives Debtor 30 on the payment
        // account, Creditor 100 on the fixed-number account, and Debtor 70 on the supplier
        // account, so debits equal credits.
        if (model.PaidValue > 0)
        {
            // The projected balance is computed before the row is added and stored on the
            // AccountDetail as its balance after posting.
            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
            {
                AccountId = paymentAccount!.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.PaidValue
            });

            // Each AccountDetail is tied to the account's denar wallet, which
            // EnsureDenarWalletAsync returns, creating it if needed.
            var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(paymentAccount!);

            var paymentAccountingNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount!.Id);

            var paymentAccountDetail = new AccountDetail(
                paymentAccountingNumber,
                model.PaidValue,
                0,
                Messages.PaidRecoveredPurchaseValue,
                OperationType.ManualRecoveredPurchase,
                model.Number,
                paymentNewBalance,
                paymentAccount!,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date);
            paymentAccountDetail.SetWalletId(paymentWallet.Id);

            await UnitOfWork.AccountDetails.AddAsync(paymentAccountDetail);

            // wallet.read-model-ef.8.3.7: gated second publish alongside the existing AccountDetail row.
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher.PublishTransactionAsync(
                    paymentAccountDetail, paymentWallet, CurrentUser, UnitOfWork);

            // Only the paid amount is logged against the session, tied to the payment account.
            await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                model.SessionId,
                paymentAccount!.Id,
                OperationType.ManualRecoveredPurchase,
                model.PaidValue,
                model.Number));

            paymentWalletId = paymentWallet.Id;
        }

        // Account fetched by this fixed number; the credit for the full document total goes here.
        var recoveredPurchase = await UnitOfWork.Accounts.GetByNumberAsync("30300001");

        var recoveredPurchaseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
        {
            AccountId = recoveredPurchase!.Id,
            ProcessType = AccountNature.Creditor,
            Value = model.Total
        });

        var recoveredPurchaseWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(recoveredPurchase!);

        var recoveredPurchaseAccountingNumber = await UnitOfWork.AccountDetails.GetMaxNumber(recoveredPurchase!.Id);

        var recoveredPurchaseAccountDetail = new AccountDetail(
           recoveredPurchaseAccountingNumber,
           0,
           model.Total,
           Messages.RequiredRecoveredPurchaseValue,
           OperationType.ManualRecoveredPurchase,
           model.Number,
           recoveredPurchaseNewBalance,
           recoveredPurchase!,
           user,
           CurrentUser.CurrentBranchId!.Value,
           model.Date);
        recoveredPurchaseAccountDetail.SetWalletId(recoveredPurchaseWallet.Id);
        await UnitOfWork.AccountDetails.AddAsync(recoveredPurchaseAccountDetail);

        // wallet.read-model-ef.8.3.7: gated second publish alongside the existing AccountDetail row.
        if (UnitOfWork.IsEventSourcingEnabled)
            await WalletTransactionPublisher.PublishTransactionAsync(
                recoveredPurchaseAccountDetail, recoveredPurchaseWallet, CurrentUser, UnitOfWork);

        // Whatever is not paid is posted as a debtor row on the supplier account; when fully paid
        // (reminder 0) no row is added.
        var reminder = model.Total - model.PaidValue;

        if (reminder > 0)
        {
            var reminderNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
            {
                AccountId = targetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = reminder
            });

            var reminderWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);

            var reminderAccountingNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

            var reminderAccountDetail = new AccountDetail(
                reminderAccountingNumber,
                reminder,
                0,
                Messages.ReminderRequiredRecoveredPurchaseValue,
                OperationType.ManualRecoveredPurchase,
                model.Number,
                reminderNewBalance,
                targetAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date);
            reminderAccountDetail.SetWalletId(reminderWallet.Id);

            await UnitOfWork.AccountDetails.AddAsync(reminderAccountDetail);

            // wallet.read-model-ef.8.3.7: gated second publish alongside the existing AccountDetail row.
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher.PublishTransactionAsync(
                    reminderAccountDetail, reminderWallet, CurrentUser, UnitOfWork);
        }

        // The payment account passed here is null when nothing was paid.
        var manualRecoveredPurchase = new IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases.ManualRecoveredPurchase(
            targetAccount, inventory, user, model.Number, model.Total, model.Date, model.PaidValue, paymentAccount, details);
        // The document's wallet is the payment wallet, or null when nothing was paid.
        manualRecoveredPurchase.SetWallet(paymentWalletId);

        await UnitOfWork.ManualRecoveredPurchases.AddAsync(manualRecoveredPurchase);

        // Item movements are stamped with inventory balances before they are added.
        await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);

        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

        // The department is set from the current branch before the created event is persisted, and
        // the created event is given sequence 1, the same value SetSequence records on the entity.
        manualRecoveredPurchase.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
        await ManualRecoveredPurchaseDtoExtensions.ToCreatedDto(manualRecoveredPurchase).PersistAsync(manualRecoveredPurchase.Id, 1, CurrentUser, UnitOfWork);
        manualRecoveredPurchase.SetSequence(1);

        // First save: document, details with their source locations, changed batch quantities,
        // account rows, session detail and movements.
        await UnitOfWork.CompleteAsync();

        // Get all inventory average prices for history tracking
        var inventoryPrices = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

        // The average-price snapshot is read only after the first save and is stored in its own
        // second save, keyed by the operation type and document number.
        var inventoryHistory = new InventoryDetailAccountingHistory(
            OperationType.ManualRecoveredPurchase,
            model.Number,
            inventoryPrices
        );

        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryHistory);
        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate(new CreatedModel { Id = manualRecoveredPurchase.Id, Number = manualRecoveredPurchase.Number });
    }

    /// <summary>
    /// Gives the edit form the header and rows of a document.
    /// </summary>
    public async Task<Response<OutputEditModel?>> GetForEditAsync(Guid id)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.EditRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        var entity = await UnitOfWork.ManualRecoveredPurchases.GetWithDetailsAndBatchesAsync(id);

        // A missing document returns success with null rather than NotFound; callers must check
        // for null.
        if (entity is null)
            return Response.Success<OutputEditModel?>(null);

        var details = await UnitOfWork.ManualRecoveredPurchases.GetDetailsAsync(id, AsManualRecoveredPurchaseDetail.EditModel);

        return Response.Success<OutputEditModel?>(new OutputEditModel
        {
            Id = entity.Id,
            Number = entity.Number,
            Date = entity.Date,
            Total = entity.Total,
            PaidValue = entity.PaidValue,
            TargetAccountId = entity.TargetAccountId,
            TargetAccountName = entity.TargetAccount?.Name,
            PaymentAccountId = entity.PaymentAccountId,
            PaymentAccountName = entity.PaymentAccount?.Name,
            InventoryId = entity.InventoryId,
            Details = details.ToList()
        });
    }

    /// <summary>
    /// Applies an edit incrementally: stock is returned or drawn only for rows that changed, and
    /// the accounts get delta rows instead of reversing and reposting the whole document. Supplier,
    /// inventory and each row's measure unit cannot change.
    /// </summary>
    public async Task<Response<string>> EditAsync(Guid id, InputModel model)
    {
        if (await EnsurePreconditionsAsync(EnumPermission.EditRecoveredPurchase, model.Date) is { } preconditionsBlocked)
            return preconditionsBlocked;

        if (!IsManualModeEnabled)
            return Response.Fail<string>(ResponseState.BadRequest, Messages.ManualRecoveredPurchaseModeDisabled);

        // An edit must name a session because payment adjustments are logged as session details;
        // CreateAsync does not check this.
        if (model.SessionId == Guid.Empty)
            return Response.Fail<string>(ResponseState.NotFound, Messages.SessionNotFound);

        if (model.PaidValue < 0)
            return Response.Fail<string>(ResponseState.BadRequest, Messages.PaidValueShouldBeZeroOrMore);

        if (model.PaidValue > model.Total)
            return Response.Fail<string>(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotel);

        if (model.Details.GroupBy(d => d.ItemMeasureUnitId).Any(g => g.Count() > 1))
            return Response.Fail<string>(ResponseState.BadRequest, Messages.DuplicateMeasureUnitRow);

        var reconciled = ReconcileDetailsWithTotal(model);

        if (reconciled is not null)
            return reconciled.Value;

        var entity = await UnitOfWork.ManualRecoveredPurchases.GetWithDetailsAndBatchesAsync(id);

        if (entity is null)
            return Response.Fail<string>(ResponseState.NotFound, Messages.RecoveredPurchaseInvoiceNotFound);

        if (!WriteGuard.CheckOwnership(entity.DepartmentId, out var writeError))
            return writeError;

        // The supplier and the inventory are fixed after creation; their adjustments below always
        // use entity.TargetAccount and entity.InventoryId.
        if (model.TargetAccountId != entity.TargetAccountId)
            return Response.Fail<string>(ResponseState.BadRequest, Messages.ManualRecoveredPurchaseSupplierChangeNotAllowed);

        if (model.InventoryId != entity.InventoryId)
            return Response.Fail<string>(ResponseState.BadRequest, Messages.ManualRecoveredInventoryChangeNotAllowed);

        // Only the new payment account is checked for ownership here; the old one is checked later
        // when its reversal is posted.
        Account? paymentAccount = null;

        if (model.PaidValue > 0)
        {
            if (model.PaymentAccountId is null)
                return Response.Fail<string>(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId.Value);

            if (paymentAccount is null)
                return Response.Fail<string>(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var paymentWriteError))
                return paymentWriteError;
        }

        var user = await UnitOfWork.Users.FindAsync(model.UserId);

        if (user is null)
            return Response.Fail<string>(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // The document number never changes on edit; the local functions below use it to find
        // movements and label account rows.
        var number = entity.Number;
        // Running balance per account for the adjustments posted by this edit, keyed by
        // account id, so several adjustments on one account build on each other.
        var runningBalance = new Dictionary<Guid, decimal>();
        // Next AccountDetail number per account this edit, seeded from persisted rows.
        var runningNumber = new Dictionary<Guid, int>();

        // Capture before the edits to the aggregate below – the umbrella and reminder
        // legs are adjusted with the difference, documents edit incrementally.
        var oldTotal = entity.Total;
        var oldPaidValue = entity.PaidValue;

        // A row's measure unit cannot be changed by an edit.
        if (entity.Details.Any(d => model.Details.Any(r => r.Id == d.Id && r.ItemMeasureUnitId != d.ItemMeasureUnitId)))
            return Response.Fail<string>(ResponseState.BadRequest, Messages.ManualRecoveredUnitChangeNotAllowed);

        // Only rows added by this edit get new item movements; changed rows update their existing
        // movements in place.
        var itemMovements = new List<ItemMovement>();

        // Removed details: return each consumed quantity to the inventory detail it was taken
        // from (via the per-detail provenance), and drop that detail's item movement.
        var removedDetails = entity.Details.Where(d => !model.Details.Any(r => r.Id == d.Id)).ToList();

        // A detail whose Id is not among the submitted rows counts as removed.
        if (removedDetails.Count > 0)
        {
            var removedMeasureUnitIds = new List<Guid>();

            foreach (var detail in removedDetails)
            {
                foreach (var location in detail.Locations)
                {
                    // Every location the detail drew from gets its quantity back, so the batches
                    // end up as before the row was created.
                    location.InventoryDetail.InecrementQuantity(location.Quantity);
                }

                entity.Details.Remove(detail);
                removedMeasureUnitIds.Add(detail.ItemMeasureUnitId);
            }

            // The removed rows' movements are found by operation type, document number and measure
            // unit, which works because units are unique per document.
            var itemMovementsToRemove = await UnitOfWork.ItemMovements.FindAllAsync(
                ItemMovementType.ManualRecoveredPurchase,
                number,
                removedMeasureUnitIds
            );

            await UnitOfWork.ItemMovements.RemoveRangeAsync(itemMovementsToRemove.ToList());
        }

        // Existing rows still in the document, with their old and new base quantities.
        var matchedRowsQuantityChanged = entity.Details
            .Select(d => new { Detail = d, Row = model.Details.FirstOrDefault(r => r.Id == d.Id) })
            .Where(x => x.Row is not null)
            .Select(x => new
            {
                x.Detail,
                x.Row,
                OldBase = x.Detail.Quantity * x.Detail.ItemMeasureUnit.Quantity,
                NewBase = x.Row!.Quantity * x.Detail.ItemMeasureUnit.Quantity
            })
            .ToList();

        // Rows whose base quantity shrank give quantity back to their source locations first.
        foreach (var rowChange in matchedRowsQuantityChanged.Where(x => x.NewBase < x.OldBase))
        {
            // Quantity is returned in the order the locations are stored. Example: old base 10
            // taken as locations [6, 4], new base 7, so 3 is returned; the first location gets
            // back 3 and is reduced to 3, and the loop stops.
            var toReturn = rowChange.OldBase - rowChange.NewBase;

            // A copy is iterated because fully returned locations are removed from the collection
            // inside the loop.
            foreach (var location in rowChange.Detail.Locations.ToList())
            {
                if (toReturn <= 0)
                    break;

                var back = Math.Min(location.Quantity, toReturn);
                location.InventoryDetail.InecrementQuantity(back);

                // A location returned in full is dropped; a partial return only lowers its
                // recorded quantity.
                if (back == location.Quantity)
                    rowChange.Detail.Locations.Remove(location);
                else
                    location.Modify(location.Quantity - back);

                toReturn -= back;
            }

            // Updates the detail's quantity, price and total and its movement after its stock has
            // been returned.
            await ModifyItemMovementForChange(rowChange.Detail, rowChange.Row);
        }

        // Then rows that grew take more from the source inventory (drawing the batches down).
        foreach (var rowChange in matchedRowsQuantityChanged.Where(x => x.NewBase > x.OldBase))
        {
            // Only the extra base quantity is drawn; the item id comes from the detail's measure
            // unit. Shrinking rows run first, so quantity they free is already available here to a
            // growing row of the same item in another unit.
            var error = await ConsumeFromBatchesAsync(rowChange.Detail, rowChange.NewBase - rowChange.OldBase, entity.InventoryId);

            if (error is not null)
                return error.Value;

            await ModifyItemMovementForChange(rowChange.Detail, rowChange.Row);
        }

        // Remaining rows: a pure price change is a value-only edit – quantity and source locations untouched.
        foreach (var rowChange in matchedRowsQuantityChanged.Where(x => x.NewBase == x.OldBase))
        {
            // Equal base quantity means only the price or total changed, so batches and locations
            // stay as they are.
            await ModifyItemMovementForChange(rowChange.Detail, rowChange.Row);
        }

        // Rows added by the edit form (no Id on the wire): consume fresh items like CreateAsync.
        var addedRows = model.Details.Where(r => r.Id is null || r.Id == Guid.Empty).ToList();

        // New rows are added to entity.Details after the matched list was built, so the loops
        // above never process them.
        foreach (var row in addedRows)
        {
            var detailError = await AddDetailRowAsync(row, entity.InventoryId, entity.TargetAccount.Name, number, model.Date, entity.Details, itemMovements);
            if (detailError is not null)
                return detailError.Value;
        }

        // Document total delta adjusts the recovered purchases account.
        var totalDelta = model.Total - oldTotal;

        if (totalDelta != 0)
        {
            // The same fixed-number account CreateAsync credited; a higher total credits it
            // further, a lower one debits it.
            var umbrellaAccount = await UnitOfWork.Accounts.GetByNumberAsync("30300001");

            await PostAdjustmentAsync(umbrellaAccount!, totalDelta > 0 ? AccountNature.Creditor : AccountNature.Debtor, Math.Abs(totalDelta), Messages.RecoveredPurchaseValueAfterUpdate);
        }

        // The recorded payment account may differ from the submitted one (both `null` for a
        // zero-paid invoice on either side) – the old payment is reversed and the new one
        // posted. A payment account that takes part in several adjustments builds on its
        // already-accumulated running balance.
        var paymentAccountAdjustments = new Dictionary<Guid, (Account Account, decimal Value)>();

        // The old payment is entered as a negative amount and the new one added on top. Example:
        // 50 paid from account A, now 80 from A, gives +30 on A; from B instead gives -50 on A and
        // +80 on B.
        if (oldPaidValue > 0 && entity.PaymentAccount is not null)
        {
            paymentAccountAdjustments[entity.PaymentAccount.Id] = (entity.PaymentAccount, -oldPaidValue);
        }

        if (model.PaidValue > 0 && paymentAccount is not null)
        {
            // If the key is missing, TryGetValue leaves the tuple at its default, so
            // existing.Value is 0 and the new value is simply the paid amount.
            paymentAccountAdjustments.TryGetValue(paymentAccount.Id, out var existing);
            paymentAccountAdjustments[paymentAccount.Id] = (paymentAccount, existing.Value + model.PaidValue);
        }

        foreach (var (adjustedAccount, adjustment) in paymentAccountAdjustments.Values)
        {
            // A net zero change posts no row and logs no session detail, for example the same
            // account and the same paid value.
            if (adjustment == 0)
                continue;

            // This is the first ownership check for the old payment account, which may differ from
            // the submitted one.
            if (!WriteGuard.CheckOwnership(adjustedAccount.DepartmentId, out var adjustedAccountWriteError))
                return adjustedAccountWriteError;

            await PostAdjustmentAsync(
                adjustedAccount,
                adjustment > 0 ? AccountNature.Debtor : AccountNature.Creditor,
                Math.Abs(adjustment),
                adjustment > 0 ? Messages.PaidValueFromUpdateRecoveredPurchase : Messages.RecoverPaidValueFromUpdateRecoveredPurchase);

            // The session detail stores the signed adjustment, so a reversed payment is logged as
            // a negative amount.
            await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                model.SessionId,
                adjustedAccount.Id,
                OperationType.ManualRecoveredPurchase,
                adjustment,
                number));
        }

        // Change in the amount left owing. Example: old 100 - 50 = 50, new 120 - 80 = 40, delta
        // -10, so a Creditor row of 10 goes to the supplier account.
        var reminderDelta = (model.Total - model.PaidValue) - (oldTotal - oldPaidValue);

        if (reminderDelta != 0)
        {
            await PostAdjustmentAsync(entity.TargetAccount, reminderDelta > 0 ? AccountNature.Debtor : AccountNature.Creditor, Math.Abs(reminderDelta), Messages.RequiredValueFromUpdateRecoveredPurchase);
        }

        // Modify runs after all deltas are computed; oldTotal and oldPaidValue were taken before
        // it changed the entity.
        entity.Modify(model.Total, model.Date, model.PaidValue, paymentAccount);

        // Resolved after Modify so a payment-mode change re-points the document's wallet.
        Guid? paymentWalletId = null;
        if (model.PaidValue > 0 && paymentAccount is not null)
        {
            var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(paymentAccount);
            paymentWalletId = paymentWallet.Id;
        }
        entity.SetWallet(paymentWalletId);

        // Each edit persists an updated event under the entity's next sequence number.
        await ManualRecoveredPurchaseDtoExtensions.ToUpdatedDto(entity).PersistAsync(entity.Id, entity.NextSequence(), CurrentUser, UnitOfWork);

        // Only movements of newly added rows are stamped and added; changed movements were updated
        // in place.
        await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);

        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
        // Saves stock returns and draws, detail changes, removed movements, adjustment rows and
        // session details together, before the price history is added and saved on its own.
        await UnitOfWork.CompleteAsync();

        // Get all inventory average prices for history tracking
        var inventoryPrices = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

        var inventoryHistory = new InventoryDetailAccountingHistory(
            OperationType.ManualRecoveredPurchase,
            number,
            inventoryPrices
        );

        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryHistory);
        await UnitOfWork.CompleteAsync();

        // The success text is the supplier name when nothing is paid, the Cash title for a
        // treasury account, and otherwise the payment account's name.
        return Response.SuccessEdit<string>(paymentAccount is null ? entity.TargetAccount.Name : paymentAccount.Type == AccountType.Treasury ? Titles.Cash : paymentAccount.Name);

        // Modifies the item movement of a changed detail row (same measure unit, e.g. its quantity
        // or price changed) and re-stamps its date; a missing movement is ignored.
        async Task ModifyItemMovementForChange(ManualRecoveredPurchaseDetail detail, DetailInputModel editedRow)
        {
            // Updates the detail first, so it holds the new quantity and price even when its
            // movement is missing.
            detail.Modify(editedRow.Quantity, editedRow.Price, editedRow.TotalPrice);

            // Found by document number and measure unit; null when no movement exists, and the
            // null-conditional calls then do nothing.
            var itemMovement = await UnitOfWork.ItemMovements.FindAsync(ItemMovementType.ManualRecoveredPurchase, number, detail.ItemMeasureUnitId);

            itemMovement?.Modfiy(detail.ItemMeasureUnitId, editedRow.Quantity, editedRow.Price, entity.TargetAccount.Name);
            itemMovement?.SetDate(model.Date);
        }

        // Projects an account's running balance after applying value with nature, starting from
        // the persisted balance the first time the account is touched in this edit and then
        // accumulating every adjustment already applied to it.
        async Task<decimal> CalculateNewBalance(Account account, AccountNature nature, decimal value)
        {
            // Starts from the persisted balance the first time and from the local total after
            // that. Example: persisted 500, Debtor 30 gives 530, then Creditor 10 gives 520.
            if (!runningBalance.TryGetValue(account.Id, out var current))
                current = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(account.Id);

            current = nature == AccountNature.Debtor ? current + value : current - value;
            runningBalance[account.Id] = current;

            return current;
        }

        // Next AccountingNumber for an AccountDetail on the account in this edit: the persisted
        // max number the first time the account is touched, then tracked locally so several
        // rows appended to the same account get distinct numbers.
        async Task<int> NextAccountingNumberAsync(Account account)
        {
            // The first call returns the persisted max number as it is, and each later call on the
            // same account returns one more.
            if (runningNumber.TryGetValue(account.Id, out var current))
                current++;
            else
                current = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);

            runningNumber[account.Id] = current;

            return current;
        }

        // Posts one adjustment row on the account's denar wallet.
        async Task PostAdjustmentAsync(Account account, AccountNature nature, decimal value, string note)
        {
            // Gets the number before the balance, as every posting in this class does.
            var adjustmentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);

            var adjustmentNumber = await NextAccountingNumberAsync(account);

            var adjustmentBalance = await CalculateNewBalance(account, nature, value);

            // The value goes into the debit or credit column according to the nature, and the
            // other column is 0.
            var adjustmentDetail = new AccountDetail(
                adjustmentNumber,
                nature == AccountNature.Debtor ? value : 0,
                nature == AccountNature.Creditor ? value : 0,
                note,
                OperationType.ManualRecoveredPurchase,
                number,
                adjustmentBalance,
                account,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date);
            adjustmentDetail.SetWalletId(adjustmentWallet.Id);

            await UnitOfWork.AccountDetails.AddAsync(adjustmentDetail);

            // wallet.read-model-ef.8.3.7: gated second publish alongside the existing AccountDetail row.
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher.PublishTransactionAsync(
                    adjustmentDetail, adjustmentWallet, CurrentUser, UnitOfWork);
        }
    }

    /// <summary>
    /// Returns a failure, or null when the rows are valid. It recomputes each row's TotalPrice as
    /// Quantity * Price rounded to 3 decimals, overwriting the client's value, and checks their sum
    /// against the document total.
    /// </summary>
    private static Response? ReconcileDetailsWithTotal(InputModel model)
    {
        if (model.Details is null || model.Details.Count == 0)
            return Response.Fail(ResponseState.BadRequest, Messages.TheInvoiceWasEmpty);

        var sum = 0m;

        foreach (var row in model.Details)
        {
            // Rejects zero or negative quantities and negative prices; a price of 0 is allowed.
            if (row.Quantity <= 0)
                return Response.Fail(ResponseState.BadRequest, Messages.QuantityShouldBeMoreThanZero);

            if (row.Price < 0)
                return Response.Fail(ResponseState.BadRequest, Messages.PriceShouldBeZeroOrMore);

            // Example: quantity 3 at price 2.3333 gives 6.9999, which is stored as 7.000.
            row.TotalPrice = Math.Round(row.Quantity * row.Price, 3);

            sum += row.TotalPrice;
        }

        // The total, rounded to 3 decimals, may differ from the row sum by at most 0.001.
        if (Math.Abs(Math.Round(model.Total, 3) - sum) > 0.001m)
            return Response.Fail(ResponseState.BadRequest, Messages.TotalDoesNotMatchDetailsSum);

        return null;
    }

    // Consumes a quantity (in the measure unit's base quantity) from the inventory's available
    // batches of the item. On a short supply, returns a failure naming the item.
    // Records each batch taken on the detail's provenance so later edits can return it.
    private async Task<Response?> ConsumeFromBatchesAsync(ManualRecoveredPurchaseDetail detail, decimal baseQuantity, Guid inventoryId, Guid? itemId = null)
    {
        // The amount is in base units (row quantity times the unit's quantity), matching the
        // batches' AvailableQuantity.
        var remainingToRecover = baseQuantity;
        // AddDetailRowAsync passes the item id because the new detail has no loaded measure unit;
        // EditAsync leaves it out and reads it from the detail's ItemMeasureUnit.
        var resolvedItemId = itemId ?? detail.ItemMeasureUnit.ItemId;

        // Batches are drawn in the order the repository returns them.
        var inventoryDetails = await UnitOfWork.InventoryDetails.GetByItemIdForConsumption(inventoryId, resolvedItemId, true);

        foreach (var inventoryDetail in inventoryDetails)
        {
            if (remainingToRecover <= 0)
                break;

            // Empty batches are skipped. Example: available [5, 0, 8] and 10 needed takes 5 from
            // the first, skips the second and takes 5 from the third.
            if (inventoryDetail.AvailableQuantity <= 0)
                continue;

            // Each location records exactly what was taken, which is what EditAsync later gives
            // back when a row shrinks or is removed.
            var recoveredFromLocation = Math.Min(inventoryDetail.AvailableQuantity, remainingToRecover);

            inventoryDetail.DecrementQuantity(recoveredFromLocation);
            detail.AddLocation(new ManualRecoveredPurchaseDetailLocation(inventoryDetail, recoveredFromLocation));
            remainingToRecover -= recoveredFromLocation;
        }

        // On short supply the batches already drawn keep their new quantities in memory; the error
        // appends the item's name, or nothing when the item is not found.
        if (remainingToRecover > 0)
        {
            var item = await UnitOfWork.Item.FindAsync(resolvedItemId);
            // Concatenating a null name adds nothing, so the message alone is returned.
            return Response.Fail(ResponseState.BadRequest, Messages.AvailableQuantityLessThanRecoverQuantity + item?.Name);
        }

        return null;
    }

    /// <summary>
    /// Creates one detail from an input row: it looks up the unit, converts the quantity to base
    /// units, consumes stock, and only then adds the detail and a dated item movement for the
    /// inventory.
    /// </summary>
    private async Task<Response?> AddDetailRowAsync(DetailInputModel row, Guid inventoryId, string targetAccountName, int number, DateTime date, ICollection<ManualRecoveredPurchaseDetail> details, List<ItemMovement> itemMovements)
    {
        var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.FindAsync(row.ItemMeasureUnitId);

        if (itemMeasureUnit is null)
            return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

        // Example: 2 of a unit holding 12 base units gives 24 base units to consume.
        var convertUnitMeasureByQuantity = row.Quantity * itemMeasureUnit.Quantity;

        // The row quantity is already positive after ReconcileDetailsWithTotal, so this fails only
        // when the unit's quantity is zero or negative.
        if (convertUnitMeasureByQuantity <= 0)
            return Response.Fail(ResponseState.BadRequest, Messages.QuantityShouldBeMoreThanZero);

        var detail = new ManualRecoveredPurchaseDetail(
            itemMeasureUnit.Id,
            row.Quantity,
            row.Price,
            row.TotalPrice);

        var consumptionError = await ConsumeFromBatchesAsync(detail, convertUnitMeasureByQuantity, inventoryId, itemMeasureUnit.ItemId);

        if (consumptionError is not null)
            return consumptionError;

        // A detail whose consumption failed is never added to the collection.
        details.Add(detail);

        // The movement value is Price * Quantity without rounding, unlike the detail's TotalPrice,
        // which is rounded to 3 decimals.
        var itemMovement = new ItemMovement(itemMeasureUnit, row.Quantity, targetAccountName, ItemMovementType.ManualRecoveredPurchase, number, row.Price * row.Quantity, CurrentUser.CurrentBranchId!.Value);
        itemMovement.SetDate(date);
        itemMovement.SetInventoryId(inventoryId);
        itemMovements.Add(itemMovement);
        return null;
    }

    /// <summary>
    /// Lists a document's rows with the view permission; an unknown id gives whatever the
    /// repository returns, with no NotFound response.
    /// </summary>
    public async Task<Response<IEnumerable<DetailOutputModel>>> GetDetailsAsync(Guid manualRecoveredPurchaseId)
    {
        var isCorrect = await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredPurchase);

        if (!isCorrect)
            return _validation.Response;

        var details = await UnitOfWork.ManualRecoveredPurchases.GetDetailsAsync<DetailOutputModel>(manualRecoveredPurchaseId, AsManualRecoveredPurchaseDetail.Model);

        return Response.Success(details);
    }
}
