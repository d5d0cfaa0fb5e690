/*
 * Records first-period stock as purchase invoices and bulk-creates catalogue items from imported
 * rows. PreloadAsync gathers the lookup lists a form needs. CreateAsync validates the input and
 * turns each line into a PurchaseInvoicedetail. For Actual invoices it also adds an
 * InventoryDetail and a FirstPeriodProductos ItemMovement per line and posts a matching debit and
 * credit of PaidValue, then commits once. EditAsync removes, adds or adjusts lines on the stored
 * invoice, posts the changes in its totals through the two balance-correction helpers, and then
 * records the inventory value pool. The CreateItemAsync overloads and CreateJalnolixItemAsync
 * match rows to items by name and create the missing ones; the other methods are
 * permission-checked lookups.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.PurchaseFirstProductos;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.UserLogs;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Concurrent;
using PreloadModel = IxdaLor.ERP.Core.Models.PurchaseFirstProductos.PreloadModel;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseFirstProductos.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.EditModel;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos;

/// <summary>
/// Business logic for first-period purchase invoices, built on the shared Business base whose
/// UnitOfWork, WriteGuard and CurrentUser the methods use; the optional department filter service
/// only affects PreloadAsync's inventory list.
/// </summary>
public class PurchaseFirstProductosBusiness(
    ApplicationParameters parameters,
    IxdaLor.ERP.Application.Contracts.Services.IDepartmentFilterService? departmentFilterService = null)
    : Business(parameters), IxdaLor.ERP.Core.PurchaseFirstProductos.IPurchaseFirstProductosBusiness
{
    // Validation instance for purchase first products operations
    private readonly FirstProductosValidation _validation = new(parameters);
    private readonly Contracts.ICurrentUser _user = parameters.CurrentUser;
    /// <summary>
    /// May be null; PreloadAsync then passes a null department id to the inventory query instead of
    /// asking the service for one.
    /// </summary>
    private readonly IxdaLor.ERP.Application.Contracts.Services.IDepartmentFilterService? _departmentFilterService = departmentFilterService;

    /// <summary>
    /// Builds the lookup data for a new invoice form: payment and treasury accounts, currencies,
    /// inventories, purchase items, one account fetched by the fixed number "50100001" and
    /// converted to a key-value pair, and a suggested invoice number.
    /// </summary>
    public async Task<Response<PreloadModel>> PreloadAsync()
    {
        // Validate user permissions
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseFirstProductos))
        {
            // After a failed check the validator holds the failure response, which is returned as
            // it is; no data is read in that case.
            return _validation.Response!;
        }

        // Get data from base
        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync<Core.Models.AccountingModels.AccountModels.CustomModel>(searchName: null, target: AsAccount.CustomModel, predicate: AsAccount.GetPaymentAndTreasuryAccounts);
        var currencies = await UnitOfWork.Currencies.GetAllAsync<Core.Models.Currencies.OutputModel>(target: AsCurrencies.Model);
        // Apply department filter if service is available
        Guid? departmentId = (_departmentFilterService?.ShouldApplyFilter() ?? false)
            ? _departmentFilterService.GetFilterDepartmentId()
            : null;
        // departmentId is null when the service is absent or ShouldApplyFilter returns false; the
        // ?? false turns a missing service into false, so GetFilterDepartmentId is only called on
        // a service that exists.
        var inventory = await UnitOfWork.Inventory.GetAllAsync<KeyValuePair>(departmentId: departmentId, AsInventory.KeyValuePair);
        // Looks the account up by a fixed account number; the result fills the Accounts field of
        // the preload model.
        var account = await UnitOfWork.Accounts.GetByNumberAsync("50100001");
        var items = await UnitOfWork.Item.GetPurchaseItemByNameAsync<MeasureUnitWQuntityModel>(itemName: null, AsItem.MeasureUnitWQuntityModel);
        // LastInvoiceNumber is shown as last + 1, so a last number of 41 is offered as 42.
        // CreateAsync does not read it back; it takes its own number from
        // GetNextInvoiceNumberAsync when it saves.
        var lastInvoiceNumber = await UnitOfWork.PurchaseInvoice.GetLastInvoiceNumberAsync();

        // Return success response
        return Response.Success(new PreloadModel
        {
            PaymentMethods = paymentAccounts,
            Currencies = currencies,
            Inventorys = inventory,
            Accounts = Core.Extensions.AccountAndBonod.Accounts.AsAccount.ToKeyValuePair(account),
            Items = items.ToList(),
            LastInvoiceNumber = lastInvoiceNumber + 1
        });
    }

    /// <summary>
    /// Saves a new first-period purchase invoice. Every lookup and check runs first, and any
    /// failure returns before anything is added. The entities are then added to the unit of work in
    /// a fixed order and committed by the single CompleteAsync at the end.
    /// </summary>
    public async Task<Response> CreateAsync(InputModel model)
    {
        // Checks the model together with the AddPurchaseFirstProductos permission; a failure
        // returns the validator's own response.
        var isValid = await _validation.IsCorrectAsync(model,EnumPermission.AddPurchaseFirstProductos);
        if (!isValid)
            return _validation.Response!;

        // Read-only check
        if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
            return writeError!;

        // Each referenced record is loaded and checked in turn. Inventory, payment account and
        // target account must also pass the write guard's department ownership check, while
        // currency and user are only checked for existence.
        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory is null)
            return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);

        // Department ownership check
        if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out writeError))
            return writeError!;

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
        if (paymentAccount is null)
            return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out writeError))
            return writeError!;

        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId,false);
        if (targetAccount is null)
            return Response.Fail(ResponseState.BadRequest, Messages.AccountsNotFound);

        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out writeError))
            return writeError!;

        var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId,false);
        if (currencies is null)
            return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);

        // The user stored on the invoice and its account rows comes from model.UserId. CurrentUser
        // only supplies the branch id, the log entry's user id and the context passed to the
        // transaction publisher.
        var currentUser = await UnitOfWork.Users.FindAsync(model.UserId,false);
        if (currentUser is null)
            return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);

        // One number is taken before the loop and shared by the invoice, every item movement and
        // both account rows. EditAsync and the balance helpers find these rows again through that
        // number.
        var invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();

        List<PurchaseInvoicedetail> purchaseInvoicedetails = [];
        List<InventoryDetail> inventoryDetails = [];
        List<ItemMovement> itemMovements = [];
        List<PurchaseExpense> purchaseExpenses = [];
        // Starts as Initial, and each line overwrites it according to the classification. An
        // Actual invoice with no lines therefore stays Initial, and one with any line becomes
        // Received.
        InvoiceStatus invoiceStatus = InvoiceStatus.Initial;
        // Read from the currency as it is now and also stored on the invoice. It converts the net
        // per-piece purchase price, while the per-piece expense share is added without conversion.
        var exchangeRate = currencies.ExchangeRate;

        // Lines are handled in input order. The first line whose item has no units, or no unit for
        // the chosen measure unit, ends the whole call with BadRequest and the item name appended
        // to the message.
        foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
        {
            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);

            if (itemMeasureUnits.Count() < 1)
                return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound + purchaseInvoiceDetail.ItemName);

            // Picks the item's unit that matches the measure unit chosen on the line; its Quantity
            // is the number of pieces in one such unit (1 for the piece unit).
            var im = itemMeasureUnits.Where(im => im.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId).FirstOrDefault();
            if (im is null) return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound + purchaseInvoiceDetail.ItemName);

            var piView = new PurchaseInvoicedetail
            (
                im,
                purchaseInvoiceDetail.Quantity,
                purchaseInvoiceDetail.TotelReduction,
                purchaseInvoiceDetail.Expenses,
                purchaseInvoiceDetail.Price,
                purchaseInvoiceDetail.ExpiryDate is not null?purchaseInvoiceDetail.ExpiryDate.Value:null,
                purchaseInvoiceDetail.Reduction,
                purchaseInvoiceDetail.LibyPrice
            );
            // The line is kept on the invoice for every classification; only Actual invoices also
            // get stock rows and movements below.
            purchaseInvoicedetails.Add(piView);

            if (model.Classification == InvoiceClassification.Actual)
            {
                invoiceStatus = InvoiceStatus.Received;

                // Converts the line to pieces, so a unit of 12 bought 3 times gives 36. When the
                // result is not positive, no stock row or movement is made, but the line itself
                // stays on the invoice.
                var quantity = im.Quantity * piView.Quantity;
                decimal purchasePrice = 0;
                if (quantity > 0)
                {
                    // Net cost per piece is the line total minus both reductions, divided by the
                    // pieces. With a price of 120 per box of 12, quantity 3, Reduction 0 and
                    // TotelReduction 36, this gives (360 - 0 - 36) / 36 = 9. purchaseOutReduction
                    // ignores the reductions: 360 / 36 = 10.
                    purchasePrice = ((piView.Price * piView.Quantity) - purchaseInvoiceDetail.Reduction - piView.TotelReduction) / quantity;
                    decimal purchaseOutReduction = (piView.Price * piView.Quantity) / quantity;
                    // The stock row's purchase price is the converted net price plus the line's
                    // expenses spread per piece. Continuing the example with exchange rate 1 and
                    // TotalExpenses 72, it is 9 × 1 + 72 / 36 = 11, with 2 stored as the per-piece
                    // expense and 10 as the price before reductions.
                    inventoryDetails.Add(
                    new InventoryDetail(
                        inventory,
                        im.ItemId,
                        piView,
                        quantity,
                        purchasePrice * exchangeRate + (piView.TotalExpenses / quantity),
                        piView.TotalExpenses / quantity,
                        piView.ExpiryDate,
                        Core.Models.Enums.InventoryDetails.ItemState.Available,
                        purchaseOutReduction
                    )
                    );
                    // The movement records the quantity in the bought unit (3, not 36) but a
                    // negated value for all pieces: 11 × (12 × 3 × -1) = -396. CurrentBranchId
                    // must be set here and in the account rows, because .Value throws
                    // InvalidOperationException when it is null.
                    itemMovements.Add(new ItemMovement(im, piView.Quantity, targetAccount.Name.ToString(), Core.Models.Enum.ItemMovements.ItemMovementType.FirstPeriodProductos, invoiceNumber, (purchasePrice * exchangeRate + (piView.TotalExpenses / quantity)) * (im.Quantity * piView.Quantity * -1),CurrentUser.CurrentBranchId!.Value));
                }
            }
            else
            {
                invoiceStatus = InvoiceStatus.Initial;
            }
        }

        // Only Actual invoices touch the ledger. The target account is debited, and the account
        // with the fixed number "20200001" is credited, by the same PaidValue, so the two rows
        // balance. Other classifications save the invoice and its lines only.
        if (model.Classification == InvoiceClassification.Actual)
        {
            // The balance returned for this debit is stored on the new row, so it is computed
            // before the row is built and added.
            IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel calculateBalance = new()
            {
                AccountId = targetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.PaidValue
            };
            // Calculate new balance
            decimal newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);

            // Each account row is tied to the wallet EnsureDenarWalletAsync returns for its
            // account. It takes GetMaxNumber for that same account as its row number.
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);
            var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
            var accountDetailTarget = new AccountDetail(
              number: maxNumber,
              debtor: model.PaidValue,
              creditor: 0,
              note: Messages.BeginningInventoryValue,
              operationType: Core.Models.Enums.BonodAccount.OperationType.StartedPurchaseBill,
              operationNumber: invoiceNumber,
              balance: newBalance,
              account: targetAccount,
              user: currentUser,
              departmentId: CurrentUser.CurrentBranchId!.Value,
              operationDate: model.Date
            );
            accountDetailTarget.SetWalletId(wallet.Id);
            // The constructor already receives the branch id; this sets it again only when the row
            // still has no department.
            if (!accountDetailTarget.DepartmentId.HasValue)
            {
                accountDetailTarget.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            }

            await UnitOfWork.AccountDetails.AddAsync(accountDetailTarget);
            // The row is published only when event sourcing is on. The publishing call is awaited
            // here, before the commit at the end of the method.
            if (UnitOfWork.IsEventSourcingEnabled)
            {
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(accountDetailTarget, wallet, CurrentUser, UnitOfWork);
            }

            // The credit side always goes to the account with this fixed number, whatever target
            // account the invoice uses.
            var accountOnCreditor = await UnitOfWork.Accounts.GetByNumberAsync("20200001");

            // Mirrors the debit above: the same value, invoice number and date, but with the
            // creditor nature and its own balance, wallet and row number.
            IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel calculateBalance2 = new()
            {
                AccountId = accountOnCreditor.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.PaidValue
            };
            // Calculate new balance
            decimal newBalance2 = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance2);
            
            var wallet2 = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(accountOnCreditor);
            var maxNumber2 = await UnitOfWork.AccountDetails.GetMaxNumber(accountOnCreditor.Id);
            var accountDetailCreditor = new AccountDetail(
              number: maxNumber2,
              debtor: 0,
              creditor: model.PaidValue,
              note: Messages.FirstPurchasePriceValue,
              operationType: Core.Models.Enums.BonodAccount.OperationType.StartedPurchaseBill,
              operationNumber: invoiceNumber,
              balance: newBalance2,
              account: accountOnCreditor,
              user: currentUser,
              departmentId: CurrentUser.CurrentBranchId!.Value,
              operationDate: model.Date
            );
            accountDetailCreditor.SetWalletId(wallet2.Id);
            if (!accountDetailCreditor.DepartmentId.HasValue)
            {
                accountDetailCreditor.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            }

            await UnitOfWork.AccountDetails.AddAsync(accountDetailCreditor);
            if (UnitOfWork.IsEventSourcingEnabled)
            {
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(accountDetailCreditor, wallet2, CurrentUser, UnitOfWork);
            }
        }

        // The invoice receives the shared number, the model's totals, dates and texts, the status
        // worked out in the loop, and the currency's current exchange rate; the lines built above
        // become its details.
        var model2 = new PurchaseInvoice(
             targetAccount,
             paymentAccount,
             currencies,
             currentUser,
             inventory,
             invoiceNumber,
             model.TotelNet,
             model.TotalPurchaseLiby,
             1,
             0,
             model.Date,
             model.SupplierInvoiceDate,
             invoiceStatus,
             model.Type,
             model.Classification,
             model.SupplierInvoiceNumber,
             model.ImagePath,
             model.Note,
             model.PaidValue,
             currencies.ExchangeRate,
             model.TotelExpenses,
             purchaseInvoicedetails,
             purchaseExpenses);

        // The invoice and its lines are added first, then the stock rows, then the movements. The
        // movements are passed with the inventory-details repository to ItemMovementBalanceStamper
        // only after the new stock rows have been added to that repository.
        await UnitOfWork.PurchaseInvoice.AddAsync(model2);
        await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
        await IxdaLor.ERP.Application.Services.ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
        // The pool value is read before CompleteAsync, and the new rows' value (AvailableQuantity
        // × PurchasePrice) is added to it explicitly, so a row with 36 available at 11 adds 396.
        // EditAsync instead reads the pool after its commit and adds nothing.
        var valuePoolAfterCreation = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(IxdaLor.ERP.Core.Models.Enums.InventoryDetails.CalculationType.RealPrice);
        var totalValueAfterCreation = inventoryDetails.Sum(c => (c.AvailableQuantity * c.PurchasePrice));
        var inventoryDetailAccountingHistory = new IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories.InventoryDetailAccountingHistory(IxdaLor.ERP.Core.Models.Enums.BonodAccount.OperationType.StartedPurchaseBill, invoiceNumber, valuePoolAfterCreation + totalValueAfterCreation);
        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountingHistory);
        // The log text comes from the InsertMessageNumber format filled with a fixed label and the
        // invoice's number.
        await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Add, string.Format(Messages.InsertMessageNumber, "فاتورة شراء ( بضاعة أول المدة) ", model2.Number), null));
        // A single commit stores the invoice, stock rows, movements, account rows, history row and
        // log entry together.
        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate();
    }

    /// <summary>
    /// Returns the invoice with its details as the repository projects them. It needs only the view
    /// permission, and an unknown id gives BadRequest.
    /// </summary>
    public async Task<Response<CustemExtendOutputModel>> GetExtendPurchaseWithDetailsById(Guid id)
    {
        // Validate user permissions
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseFirstProductos))
        {
            return _validation.Response!;
        }
        
        var purchaseInvoice = await UnitOfWork.PurchaseInvoice.GetExtendPurchaseWithDetailsById(id);
        if (purchaseInvoice is null)
            return Response.Fail<CustemExtendOutputModel>(ResponseState.BadRequest, Messages.PurchaseInvoiceNotFound);
        
        return Response.Success<CustemExtendOutputModel>(purchaseInvoice);
    }

    /// <summary>
    /// Edits a saved first-period invoice in place. Removed lines are taken out first, then each
    /// submitted line is either added or adjusted. The total differences are posted as correcting
    /// account rows and the invoice fields are updated. Two commits follow, one for the edit and
    /// one for the value-pool history row; any failed check returns before the first commit.
    /// </summary>
    public async Task<Response> EditAsync(Guid id, EditModel model)
    {
        // Validation receives the id as well as the model, under the same add permission that
        // CreateAsync uses.
        var isValid = await _validation.IsCorrectAsync(id, model, EnumPermission.AddPurchaseFirstProductos);
        if(!isValid)
            return _validation.Response!;

        // Read-only check
        if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
            return writeError!;

        // The invoice is loaded with the second argument true, unlike the other lookups here. Its
        // details, units, movements and target account are then read through its navigation
        // properties.
        var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
        if (purchaseInvoice is null)
            return Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceNotFound);

        // Department ownership check
        if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out writeError))
            return writeError!;

        // An invoice that has any expenses recorded cannot be edited at all, whatever the change.
        if (purchaseInvoice.TotelExpenses > 0)
            return Response.Fail(ResponseState.BadRequest, Messages.CannotRemoveInvoiceHaveExpenses);

        // Inventory, payment account, currency and user are reloaded from the ids stored on the
        // invoice, so the edit keeps the same ones; the model's own ids for these are not read.
        var inventory = await UnitOfWork.Inventory.FindAsync(purchaseInvoice.InventoryId, false);
        if (inventory is null)
            return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId, false);
        if (paymentAccount is null)
            return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);

        // The target account comes from the invoice's navigation property rather than from a
        // separate lookup.
        var targetAccount = purchaseInvoice.TargetAccount;

        var currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId, false);
        if (currencies is null)
            return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);

        var currentUser = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId, false);
        if (currentUser is null)
            return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);


        List<InventoryDetail> inventoryDetails = [];
        List<ItemMovement> itemMovements = [];

        // Removals run before any additions or changes. Each removed line's stock row must still
        // hold every piece that line brought in: 5 boxes of 12 need AvailableQuantity of at least
        // 60. Otherwise the call stops with Conflict and names the item.
        foreach (var removedDetail in model.PurchaseInvoiceRemoveddetails)
        {

            // Both queries match the line by the id given in the removal entry; the line's first
            // inventory detail is taken as its stock row.
            var inventoryDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == removedDetail.PurchaseInvoiceDetailsId).Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();
            var purchaseInvoiceDetails = purchaseInvoice.PurchaseInvoicedetails;
            var purchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == removedDetail.PurchaseInvoiceDetailsId).FirstOrDefault()!;
            var quantity = purchaseInvoiceDetail.ItemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity;
            if (inventoryDetail!.AvailableQuantity < quantity)
                return Response.Fail(ResponseState.Conflict, string.Format(Messages.saledfromItem, inventoryDetail.Item.Name));

            // The stock row, the line and its FirstPeriodProductos movement with this invoice's
            // number are all removed. A Conflict on a later removed line returns before any
            // CompleteAsync call.
            await UnitOfWork.InventoryDetails.RemoveAsync(inventoryDetail);
            purchaseInvoiceDetails.Remove(purchaseInvoiceDetail);
            var itemMovement = purchaseInvoiceDetail.ItemMeasureUnit.ItemMovements.Where(i => i.ItemMovementType == ItemMovementType.FirstPeriodProductos && i.OperationNumber == purchaseInvoice.Number).FirstOrDefault()!;
            await UnitOfWork.ItemMovements.RemoveAsync(itemMovement);
        }

        // Each submitted line first updates the item's sale prices. It is then either created,
        // when it has no stock row yet, or adjusted against its existing stock row.
        foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
        {
            inventoryDetails = new List<InventoryDetail>();

            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
            // With more than one unit, the piece unit (Quantity 1) and the first unit with
            // Quantity above 1 are both repriced; otherwise only the piece unit is. A zero in a
            // sale price field keeps that price: PiceSalePrice 0 with SecondPiceSalePrice 5 keeps
            // Price and sets SecondPrice to 5.
            if (itemMeasureUnits.Count() > 1)
            {
                itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.ModifyPrice(
              purchaseInvoiceDetail.PiceSalePrice==0? itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.Price:purchaseInvoiceDetail.PiceSalePrice,
              purchaseInvoiceDetail.SecondPiceSalePrice==0? itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.SecondPrice:purchaseInvoiceDetail.SecondPiceSalePrice,
              purchaseInvoiceDetail.ThirdPiceSalePrice==0? itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.ThirdPrice:purchaseInvoiceDetail.ThirdPiceSalePrice);
             
                itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault()!.ModifyPrice(
                purchaseInvoiceDetail.BoxSalePrice==0? itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault()!.Price:purchaseInvoiceDetail.BoxSalePrice,
                purchaseInvoiceDetail.SecondBoxSalePrice==0? itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault()!.SecondPrice:purchaseInvoiceDetail.SecondBoxSalePrice,
                purchaseInvoiceDetail.ThirdBoxSalePrice==0? itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault()!.ThirdPrice:purchaseInvoiceDetail.ThirdBoxSalePrice
                );
            }
            else
            {
                itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.ModifyPrice(
                purchaseInvoiceDetail.PiceSalePrice==0? itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.Price:purchaseInvoiceDetail.PiceSalePrice,
                purchaseInvoiceDetail.SecondPiceSalePrice==0? itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.SecondPrice:purchaseInvoiceDetail.SecondPiceSalePrice,
                purchaseInvoiceDetail.ThirdPiceSalePrice==0? itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()!.ThirdPrice:purchaseInvoiceDetail.ThirdPiceSalePrice);
            }

            // The line's unit is fetched again by measure unit and item. Its Quantity converts the
            // line to pieces, and the price formulas below match CreateAsync's without the expense
            // share.
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
            if (itemMeasureUnit is null)
                return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

            var quantity = itemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity;
            // With a price of 120, quantity 3 of a 12-piece unit and reductions 0 and 36, this
            // gives (360 - 0 - 36) / 36 = 9 per piece, and 360 / 36 = 10 before reductions.
            var purchasePrice = ((purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity) - purchaseInvoiceDetail.Reduction - purchaseInvoiceDetail.TotelReduction) / quantity;
            var purchaseOutReduction = (purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity) / quantity;

            // A line whose submitted detail id has no inventory details is treated as a new line.
            if (!await UnitOfWork.PurchaseInvoice.HasInventoryDetails(purchaseInvoiceDetail.PurchaseInvoiceDetailsId))
            {
                var im = new PurchaseInvoicedetail(
                    itemMeasureUnit,
                    purchaseInvoiceDetail.Quantity,
                    purchaseInvoiceDetail.TotelReduction,
                    purchaseInvoiceDetail.Expenses,
                    purchaseInvoiceDetail.Price,
                    purchaseInvoiceDetail.ExpiryDate,
                    purchaseInvoiceDetail.Reduction,
                    purchaseInvoiceDetail.LibyPrice
                 );

                // New lines get a stock row priced at the invoice's stored exchange rate, with 0
                // as the per-piece expense, unlike CreateAsync, which adds the expense share.
                inventoryDetails.Add(new InventoryDetail(
                    inventory,
                    itemMeasureUnit.ItemId,
                    quantity,
                    purchasePrice * purchaseInvoice.ExchangeRate,
                    0,
                    purchaseInvoiceDetail.ExpiryDate,
                    Core.Models.Enums.InventoryDetails.ItemState.Available,
                    purchaseOutReduction
                    ));
                // The movement uses model.Number and the negated line total, Price × Quantity ×
                // -1, so 120 × 3 gives -360. It goes into the list that is stamped and added after
                // the loop.
                itemMovements.Add(new ItemMovement(itemMeasureUnit, im.Quantity, targetAccount.Name.ToString(), ItemMovementType.FirstPeriodProductos, model.Number, purchaseInvoiceDetail.Price * im.Quantity * -1,CurrentUser.CurrentBranchId!.Value));
                // The new line joins the invoice's detail collection, so it is part of the list
                // handed to purchaseInvoice.Modify below.
                purchaseInvoice.PurchaseInvoicedetails.Add(im);
            }
            else
            {
                var inventoryDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();
                var purchaseInvoiceDetail2 = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault()!;
                // m is the change in pieces, old minus new, with both sides converted using the
                // unit now chosen. Old 5 × 12 = 60 and new 48 give m = 12, so 50 available becomes
                // 38. A new 72 gives m = -12, so 50 becomes 62. With only 10 available, 10 - 12 =
                // -2 and the call stops with Conflict.
                var m = purchaseInvoiceDetail2.Quantity * itemMeasureUnit.Quantity - quantity;
                var availableQauntity = inventoryDetail!.AvailableQuantity - m;
                if (availableQauntity < 0)
                    return Response.Fail(ResponseState.Conflict, string.Format(Messages.saledAllItem, inventoryDetail.Item.Name));

                // The stock row takes the new available quantity, the net per-piece price at the
                // invoice's stored exchange rate, and the price before reductions.
                inventoryDetail.Modify(
                    inventory,
                    itemMeasureUnit.ItemId,
                    availableQauntity,
                    purchasePrice * purchaseInvoice.ExchangeRate,
                    purchaseInvoiceDetail.ExpiryDate,
                    Core.Models.Enums.InventoryDetails.ItemState.Available,
                    purchaseOutReduction
                    );

                purchaseInvoiceDetail2.Modify(
                 itemMeasureUnit,
                 purchaseInvoiceDetail.Quantity,
                 purchaseInvoiceDetail.TotelReduction,
                 purchaseInvoiceDetail.Expenses,
                 purchaseInvoiceDetail.Price,
                 purchaseInvoiceDetail.ExpiryDate,
                 purchaseInvoiceDetail.Reduction,
                 purchaseInvoiceDetail.LibyPrice
               );
                // The line's existing FirstPeriodProductos movement for this invoice number is
                // updated in place with the new unit, quantity, date, number and price, rather
                // than being replaced.
                var itemMovement = purchaseInvoiceDetail2.ItemMeasureUnit.ItemMovements.Where(i => i.ItemMovementType == ItemMovementType.FirstPeriodProductos && i.OperationNumber == purchaseInvoice.Number).FirstOrDefault()!;
                itemMovement.Modfiy(itemMeasureUnit, purchaseInvoiceDetail.Quantity, targetAccount.Name.ToString(), model.Date, ItemMovementType.FirstPeriodProductos, model.Number, purchaseInvoiceDetail.Price);
            }
        }

        //Restore Account Balance
        var totalPurchaseLibyDifferent = purchaseInvoice.TotelLiby - model.TotalPurchaseLiby;
        // Both differences are old minus new and are computed before purchaseInvoice.Modify, so
        // they still see the stored totals. The TotelLiby difference corrects the target account;
        // the Totel difference against model.TotalPrice corrects the account with the fixed number
        // "20200001". TotelLiby 1000 edited to 800 gives 200.
        await FixAccountBalanceForDebtorAfterUpdate(
            purchaseInvoice: purchaseInvoice,
            targetAccount: targetAccount,
            newValue: totalPurchaseLibyDifferent,
            debtorMessage: Messages.FirstPurchasePriceValueAfterUpdate,
            creditorMessage: Messages.FirstPurchasePriceValueAfterUpdate,
            user: currentUser
        );
        var accountOnCreditor = await UnitOfWork.Accounts.GetByNumberAsync("20200001");

        var totalPricesDifferent = purchaseInvoice.Totel - model.TotalPrice;
        await FixAccountBalanceForCreditorAfterUpdate(
            purchaseInvoice: purchaseInvoice,
            targetAccount: accountOnCreditor,
            newValue: totalPricesDifferent,
            debtorMessage: Messages.FirstPurchasePriceValueAfterUpdate,
            creditorMessage: Messages.FirstPurchasePriceValueAfterUpdate,
            user: currentUser
        );

        // The old number is kept for the log message. Modify is given the stored number, date,
        // status, classification, exchange rate and expenses again, so model.Number only reaches
        // the log and the movements.
        var oldNumber = purchaseInvoice.Number;

        // Invoice Modify
        purchaseInvoice.Modify(
        targetAccount,
        paymentAccount,
        currencies,
        currentUser,
        inventory,
        purchaseInvoice.Number,
        model.TotelNet,
        model.TotalPurchaseLiby,
        model.NewExchangeRate,
        model.TotelReduction,
        purchaseInvoice.Date,
        model.SupplierInvoiceDate,
        purchaseInvoice.Status,
        model.Type,
        purchaseInvoice.Classification,
        model.SupplierInvoiceNumber,
        model.ImagePath,
        model.Note,
        model.PaidValue,
        purchaseInvoice.ExchangeRate,
        purchaseInvoice.TotelExpenses,
        purchaseInvoice.PurchaseInvoicedetails.ToList(),
        purchaseInvoice.PurchaseExpenses.ToList());
        
        // Only the movements for new lines are in this list; removed and adjusted movements were
        // handled on the loaded entities above.
        await Services.ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
        await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Edit, string.Format(Messages.UpdateMessage, "فاتورة شراء ( بضاعة أول المدة) ", oldNumber, model.Number), null));

        // The first commit covers the lines, stock rows, movements, account rows, invoice changes
        // and log entry made above.
        await UnitOfWork.CompleteAsync();

        //calculate value pool after modify
        var valuePoolAfterModify = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(IxdaLor.ERP.Core.Models.Enums.InventoryDetails.CalculationType.RealPrice);
        // The pool is read after the first commit, so it reflects the edited stock, and the
        // history row is saved by a second commit.
        var inventoryDetailAccountingHistory = new IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories.InventoryDetailAccountingHistory(IxdaLor.ERP.Core.Models.Enums.BonodAccount.OperationType.StartedPurchaseBill, purchaseInvoice.Number, valuePoolAfterModify);
        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountingHistory);
        await UnitOfWork.CompleteAsync();
        return Response.SuccessEdit();
    }

    /// <summary>
    /// Posts a correcting row on the credit-side account after an edit; newValue is old total minus
    /// new total. If the invoice's original StartedPurchaseBill row exists (matched by account,
    /// number and date), a positive difference is debited and a negative one credited: old 1000,
    /// new 1200 gives -200, a credit of 200. Zero posts nothing. Without that row only a positive
    /// difference is posted, as a credit.
    /// </summary>
    private async Task FixAccountBalanceForCreditorAfterUpdate(PurchaseInvoice purchaseInvoice, Account targetAccount, decimal newValue, string debtorMessage, string creditorMessage, User user)
    {
        if (await UnitOfWork.AccountDetails.GetSpecificAccountDetailAsync(targetAccount.Id, OperationType.StartedPurchaseBill, purchaseInvoice.Number, purchaseInvoice.Date) is not null)
        {
            var calculateBalanceValue = newValue;
            if (calculateBalanceValue == 0)
                return;

            IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel calculateBalance = new()
            {
                AccountId = targetAccount.Id,
                ProcessType = calculateBalanceValue>0? AccountNature.Debtor:AccountNature.Creditor,
                Value = Math.Abs(calculateBalanceValue)
            };
            // As in CreateAsync, the balance, wallet and row number are obtained before the row is
            // built. The row is typed UpdateFirstPurchaseBill and carries the invoice's number and
            // date.
            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);
            var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
            var accountDetail = new AccountDetail(
               number: maxNumber,
               debtor: calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : 0,
               creditor: calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : 0,
               note: calculateBalanceValue>0?debtorMessage:creditorMessage,
               operationType: OperationType.UpdateFirstPurchaseBill,
               operationNumber: purchaseInvoice.Number,
               balance: targetNewBalance,
               account: targetAccount,
               user: user,
               departmentId: CurrentUser.CurrentBranchId!.Value,
               operationDate: purchaseInvoice.Date
             );
            accountDetail.SetWalletId(wallet.Id);
            if (!accountDetail.DepartmentId.HasValue)
            {
                accountDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            }

            await UnitOfWork.AccountDetails.AddAsync(accountDetail);
            if (UnitOfWork.IsEventSourcingEnabled)
            {
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(accountDetail, wallet, CurrentUser, UnitOfWork);
            }
        }
        else
        {
            if (newValue > 0)
            {
                IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel calculateBalance = new()
                {
                    AccountId = targetAccount.Id,
                    ProcessType = AccountNature.Creditor,
                    Value = Math.Abs(newValue)
                };
                var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);
                var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);
                var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
                var accountDetail = new AccountDetail(
                   number: maxNumber,
                   debtor: 0,
                   creditor: newValue,
                   note: creditorMessage,
                   operationType: OperationType.UpdateFirstPurchaseBill,
                   operationNumber: purchaseInvoice.Number,
                   balance: targetNewBalance,
                   account: targetAccount,
                   user: user,
                   departmentId: CurrentUser.CurrentBranchId!.Value,
                   operationDate: purchaseInvoice.Date
                 );
                accountDetail.SetWalletId(wallet.Id);
                if (!accountDetail.DepartmentId.HasValue)
                {
                    accountDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                }

                await UnitOfWork.AccountDetails.AddAsync(accountDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                {
                    await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(accountDetail, wallet, CurrentUser, UnitOfWork);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the creditor helper for the debit-side account. When the original
    /// StartedPurchaseBill row exists, a positive difference (old above new) is credited and a
    /// negative one debited: old 1000, new 800 gives 200, a credit of 200. Zero posts nothing.
    /// Without that row only a positive difference is posted, and then as a debit.
    /// </summary>
    private async Task FixAccountBalanceForDebtorAfterUpdate(PurchaseInvoice purchaseInvoice, Account targetAccount, decimal newValue, string debtorMessage, string creditorMessage, User user)
    {
        if (await UnitOfWork.AccountDetails.GetSpecificAccountDetailAsync(targetAccount.Id, OperationType.StartedPurchaseBill, purchaseInvoice.Number, purchaseInvoice.Date) is not null)
        {
            var calculateBalanceValue = newValue;
            if (calculateBalanceValue == 0)
                return;

            IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel calculateBalance = new()
            {
                AccountId = targetAccount.Id,
                ProcessType = calculateBalanceValue > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                Value = Math.Abs(calculateBalanceValue)
            };
            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);
            var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
            // The note follows the side, using debtorMessage for a debit and creditorMessage for a
            // credit; EditAsync passes the same message for both.
            var accountDetail = new AccountDetail(
               number: maxNumber,
               debtor: calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : 0,
               creditor: calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : 0,
               note: calculateBalanceValue < 0 ? debtorMessage : creditorMessage,
               operationType: OperationType.UpdateFirstPurchaseBill,
               operationNumber: purchaseInvoice.Number,
               balance: targetNewBalance,
               account: targetAccount,
               user: user,
               departmentId: CurrentUser.CurrentBranchId!.Value,
               operationDate: purchaseInvoice.Date
             );
            accountDetail.SetWalletId(wallet.Id);
            if (!accountDetail.DepartmentId.HasValue)
            {
                accountDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            }

            await UnitOfWork.AccountDetails.AddAsync(accountDetail);
            if (UnitOfWork.IsEventSourcingEnabled)
            {
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(accountDetail, wallet, CurrentUser, UnitOfWork);
            }
        }
        else
        {
            if (newValue > 0)
            {
                IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.CalculateBalanceModel calculateBalance = new()
                {
                    AccountId = targetAccount.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = Math.Abs(newValue)
                };
                var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalance);
                var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);
                var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
                var accountDetail = new AccountDetail(
                   number: maxNumber,
                   debtor: newValue,
                   creditor: 0,
                   note: debtorMessage,
                   operationType: OperationType.UpdateFirstPurchaseBill,
                   operationNumber: purchaseInvoice.Number,
                   balance: targetNewBalance,
                   account: targetAccount,
                   user: user,
                   departmentId: CurrentUser.CurrentBranchId!.Value,
                   operationDate: purchaseInvoice.Date
                 );
                accountDetail.SetWalletId(wallet.Id);
                if (!accountDetail.DepartmentId.HasValue)
                {
                    accountDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
                }

                await UnitOfWork.AccountDetails.AddAsync(accountDetail);
                if (UnitOfWork.IsEventSourcingEnabled)
                {
                    await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(accountDetail, wallet, CurrentUser, UnitOfWork);
                }
            }
        }
    }
    
    /// <summary>
    /// Matches ImportNorroTixPurshaseInvoice rows to items by name and creates the missing ones
    /// under a box unit, piece unit and category fixed by id. A found item overwrites the row's id,
    /// barcode, name, number, box size and prices from the catalogue. A new item gets a piece unit
    /// and, for a box size above 1, a box unit. New items are saved in one commit and their ids
    /// copied back to the rows.
    /// </summary>
    public async Task<Response<List<ImportNorroTixPurshaseInvoice>>> CreateItemAsync(List<ImportNorroTixPurshaseInvoice> importNorroTixPurshaseInvoices)
    {
        var measureUnitBox = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc0841c-66f4-218e-956c-08d14ef29855"));
        var measureUnitPice = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810"));
        var category = await UnitOfWork.Category.FindAsync(Guid.Parse("0dc0841c-21f4-488e-956c-08d86ef29889"));
        // Numbers are handed out from this value in row order, one for each new item only.
        var itemNumber = await UnitOfWork.Item.GetNextItemNumberAsync();
        var sizelevel = SizeLevel.Onelevel;
        List<ItemMeasureUnit> itemMeasureUnits = [];
        List<Item> items = [];
        var quantityOfBox = 1;
        var itemMeasureUnit = new KeyValuePair();
        foreach (var item in importNorroTixPurshaseInvoices)
        {
            var itemFind = await UnitOfWork.Item.GetItemBySameNameAsync<ImportModel>(item.ItemName, AsItem.AlsahlImportModel);
            // Per-row state is reset here because these variables are declared outside the loop.
            sizelevel = SizeLevel.Onelevel;
            quantityOfBox = 1;
            itemMeasureUnits = [];
            itemMeasureUnit = measureUnitPice.ToKeyValuePair();
            // QuantityOfBox becomes the found box unit's Quantity, or 1 when the item has no box
            // unit; in that case SalesBoxPrice keeps the row's value. ItemMeasureUnit is the piece
            // measure unit's key-value pair, not the item's own unit.
            if (itemFind is not null)
            {
                var itemUnitsImportModelPice = itemFind.MeasureUnites.Where(i => i.Quantity == 1).FirstOrDefault();
                var itemUnitsImportModelBox = itemFind.MeasureUnites.Where(i => i.Quantity > 1).FirstOrDefault();
                if (itemUnitsImportModelBox is not null)
                {
                    sizelevel = SizeLevel.Towlevel;
                    quantityOfBox = itemUnitsImportModelBox.Quantity;
                }

                item.Id = itemFind.Id;
                // The found item's piece unit (Quantity 1) is read with !, so a found item is
                // expected to have one.
                item.Barcode = itemUnitsImportModelPice!.Barcode;
                item.ItemName = itemFind.Item.Value;
                item.ItemNumber = itemFind.Number;
                item.QuantityOfBox = quantityOfBox;
                item.SalesBoxPrice = itemUnitsImportModelBox is null ? item.SalesBoxPrice : itemUnitsImportModelBox.Price;
                item.SalesPicePrice = itemUnitsImportModelPice.Price;
                item.IsExsist = true;
                item.ItemMeasureUnit = itemMeasureUnit;
                item.IsExsist = true;
                continue;
            }

            // Box prices are the piece prices multiplied by the box size, so 12 per box at 2.5 a
            // piece gives a box price of 30. The box unit has an empty barcode, and the row's
            // barcode goes on the piece unit.
            if (item.QuantityOfBox > 1)
            {
                ItemMeasureUnit im = new(item.QuantityOfBox, item.QuantityOfBox * item.SalesPicePrice,
                    item.QuantityOfBox * item.SecondSalesPicePrice,
                    item.QuantityOfBox * item.ThiedSalesPicePrice, measureUnitBox, "", true, 0);
                itemMeasureUnits.Add(im);
                sizelevel = SizeLevel.Towlevel;
            }

            var im2 = new ItemMeasureUnit(1, item.SalesPicePrice, item.SecondSalesPicePrice, item.ThiedSalesPicePrice,
                measureUnitPice, item.Barcode, true, 0);
            itemMeasureUnits.Add(im2);
            // Only the catalogue is searched, not the items created earlier in this call, so two
            // rows with the same new name each create an item.
            var i = new Item(item.ItemName, category, itemNumber, sizelevel, itemMeasureUnits);
            items.Add(i);
            item.IsExsist = false;
            item.ItemMeasureUnit = itemMeasureUnit;
            itemNumber++;
        }

        await UnitOfWork.Item.AddRangeAsync(items);
        await UnitOfWork.CompleteAsync();
        foreach (var item in items)
        {
            // Ids are copied back by trimmed name to the first row with that name; rows for found
            // items already have their ids. Each created item must match a row here, since the
            // FirstOrDefault result is used with !.
            importNorroTixPurshaseInvoices.Where(i => i.ItemName.Trim() == item.Name.Trim()).FirstOrDefault()!.Id = item.Id;
        }

        // The same list is returned with ids, existence flags and units filled in.
        return Response.SuccessCreate(importNorroTixPurshaseInvoices);
    }

    /// <summary>
    /// AlShel rows, as the NorroTix ones: a row whose name is already an item takes that item,
    /// the others create an item with a piece unit and, when the row has one, a box unit.
    /// </summary>
    public async Task<Response<List<ImportAlShelPurshaseInvoice>>> CreateItemAsync(List<ImportAlShelPurshaseInvoice> importAlShelPurshaseInvoices)
    {
        var measureUnitBox = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc0841c-66f4-218e-956c-08d14ef29855"));
        var measureUnitPice = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810"));
        var category = await UnitOfWork.Category.FindAsync(Guid.Parse("0dc0841c-21f4-488e-956c-08d86ef29889"));
        var itemNumber = await UnitOfWork.Item.GetNextItemNumberAsync();
        List<Item> items = [];
        foreach (var item in importAlShelPurshaseInvoices)
        {
            // Unlike the NorroTix overload, a found item only sets the row's id and flag. The
            // piece key-value pair is assigned before the check, so every row gets it.
            var itemFind = await UnitOfWork.Item.GetItemBySameNameAsync<ImportModel>(item.ItemName, AsItem.AlsahlImportModel);
            item.ItemMeasureUnit = measureUnitPice.ToKeyValuePair();
            if (itemFind is not null)
            {
                item.Id = itemFind.Id;
                item.IsExsist = true;
                continue;
            }

            var sizelevel = SizeLevel.Onelevel;
            List<ItemMeasureUnit> itemMeasureUnits = [];
            if (item.QuantityOfBox > 1)
            {
                // The box unit takes SalesBoxPrice as given, without multiplying the piece price.
                // Second and third prices are 0 on both units.
                itemMeasureUnits.Add(new ItemMeasureUnit(item.QuantityOfBox, item.SalesBoxPrice, 0, 0, measureUnitBox, "", true, 0));
                sizelevel = SizeLevel.Towlevel;
            }

            itemMeasureUnits.Add(new ItemMeasureUnit(1, item.SalesPicePrice, 0, 0, measureUnitPice, item.Barcode, true, 0));
            items.Add(new Item(item.ItemName, category, itemNumber, sizelevel, itemMeasureUnits));
            item.IsExsist = false;
            itemNumber++;
        }

        await UnitOfWork.Item.AddRangeAsync(items);
        await UnitOfWork.CompleteAsync();
        foreach (var item in items)
        {
            importAlShelPurshaseInvoices.Where(i => i.ItemName.Trim() == item.Name.Trim()).FirstOrDefault()!.Id = item.Id;
        }

        return Response.SuccessCreate(importAlShelPurshaseInvoices);
    }

    /// <summary>
    /// Creates one item for each distinct trimmed name not already in the catalogue; names that
    /// exist are skipped without changes. Rows sharing a name are merged: their barcodes go on the
    /// piece unit, and the largest quantity above 1 defines a box unit whose prices, divided by
    /// that quantity, give the piece prices. Items are added as they are built and committed once,
    /// with database errors returned as BadRequest.
    /// </summary>
    public async Task<Response> CreateJalnolixItemAsync(List<ItemWithUnitsJalnolixImportModel> importJalnolixPurshaseInvoices)
    {
        var itemNumber = await UnitOfWork.Item.GetNextItemNumberAsync();
        var sizelevel = SizeLevel.Onelevel;
        List<Item> items = [];
        // استخدام Try-Catch لتشخيص أي خطأ في قاعدة البيانات عند الحفظ النهائي
      
      var groupedItems = importJalnolixPurshaseInvoices
     .Where(i => i.ItemName != null && !string.IsNullOrWhiteSpace(i.ItemName))
     .OrderByDescending(i => i.Quantity) // الترتيب تنازلياً: الجملة (الكميات الكبيرة) تأتي أولاً
     .GroupBy(i => i.ItemName.Trim())    // التجميع بناءً على الاسم المتطابق
     .Select(g => (ItemName: g.Key, Items: g))
     .ToList();

         // Sorting by quantity before grouping keeps each group's rows in descending quantity,
         // because GroupBy keeps source order within a group. Rows with blank names never reach a
         // group.
         foreach (var itemGroup in groupedItems)
         {
            // The fixed box unit, piece unit and category are fetched again for every group.
            var measureUnitBox = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc0841c-66f4-218e-956c-08d14ef29855"));
            var measureUnitPice = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810"));
             var category = await UnitOfWork.Category.FindAsync(Guid.Parse("0dc0841c-21f4-488e-956c-08d86ef29889"));
            var itemMeasureUnit = measureUnitPice.ToKeyValuePair();
            
                string itemName = itemGroup.ItemName;
                var itemFind = await UnitOfWork.Item.GetItemBySameNameAsync<ImportModel>(itemName, AsItem.AlsahlImportModel);
                List<ItemMeasureUnit> itemMeasureUnits = new();
                // نحتاج هنا إلى قائمة الباركودات المخصصة (BarcodeModel) لمطابقة الـ Constructor الجديد:
                List<Core.Entities.ItemComponent.BarcodeModel> finalBarcodes = new();

                // A name found in the catalogue skips its whole group, so existing items are
                // neither updated nor given a number.
                if (itemFind is null)
                {
                    // 1. تجميع كل الباركودات من جميع عناصر المجموعة وإضافتها لقائمة الباركودات
                    finalBarcodes.AddRange(itemGroup.Items
                        .Where(c => !string.IsNullOrWhiteSpace(c.Barcode))
                        .Select(c => new Core.Entities.ItemComponent.BarcodeModel(false, c.Barcode))
                        .ToList());

                    // 2. تحديد الباركود الافتراضي (IsDefault = true) للأول فقط
                    var totalBarcodes = finalBarcodes.Count;
                    // Barcodes are created as non-default, and only the first one, in
                    // descending-quantity order, is made default; with no barcodes the list stays
                    // empty.
                    if (totalBarcodes > 0)
                    {
                        // جعل الباركود الأول في القائمة افتراضياً
                        finalBarcodes.FirstOrDefault()?.SetDefault(true); 
                    }
                    
                    // تحديد القطعة الكبيرة (الجملة) 
                    var heavyItem = itemGroup.Items
                        .OrderByDescending(i => i.Quantity) 
                        .FirstOrDefault(i => i.Quantity > 1);
                    
                    // The purchase unit price comes from PurshasePicePrice unless that is negative
                    // or above 1,000,000. In that case Price / Quantity, capped at 1,000,000, is
                    // used instead, so PurshasePicePrice 2,000,000 with Price 60 and Quantity 12
                    // gives 5.
                    if (heavyItem is not null && heavyItem.Quantity > 0)
                    {
                        // استخدام سعر الشراء المخزن في True Cost كأساس مؤكد (Price / Quantity)
                        decimal bulkPurchaseUnitPrice = heavyItem.PurshasePicePrice;
                        
                        // 🔥 التحقق من القيمة الصحيحة (True Cost)
                        if (bulkPurchaseUnitPrice > 1000000m || bulkPurchaseUnitPrice < 0)
                        {
                            bulkPurchaseUnitPrice = heavyItem.Quantity > 0 
                                ? Math.Min(heavyItem.Price / heavyItem.Quantity, 1000000m) 
                                : 0m;
                        }
                        
                        // 🔥 التحقق من الإجمالي
                        decimal totalPrice = heavyItem.Quantity * bulkPurchaseUnitPrice;
                        // The box's purchase total is quantity times unit price, capped at
                        // 999999999999999.999; with 12 and 5 it is 60.
                        if (totalPrice > 999999999999999.999m)
                        {
                            totalPrice = 999999999999999.999m;
                        }
                        
                        // الكمية الكبيرة أولاً (Price, SecondPrice, ThirdPrice من Excel)
                        var heavyItemMeasureUnit = new ItemMeasureUnit(
                            heavyItem.Quantity, 
                            heavyItem.Price,     // السعر القطاعي من Excel
                            heavyItem.SecondPrice,     // السعر الجملة من Excel
                            heavyItem.ThirdPrice,  // سعر العميل من Excel
                            measureUnitBox, 
                            "",  // لا باركود للكمية الكبيرة
                            true, 
                            totalPrice
                        );
                        itemMeasureUnits.Add(heavyItemMeasureUnit);
                        
                        // حساب الكمية الفعلية
                        var actualBulkQuantity = heavyItem.Quantity > 0 ? heavyItem.Quantity : 1;
                        
                        // الكمية الصغيرة ثانياً - استخدام decimal لتحسين الدقة
                        // حساب السعر الصحيح (سعر الصنف الواحد = السعر الإجمالي / الكمية)
                        decimal unitPriceFromBulk = heavyItem.Price / actualBulkQuantity;
                        // Piece prices are the box prices divided by the box quantity and rounded
                        // up to the next quarter: 50 / 12 = 4.1666…, × 4 = 16.666…, ceiling 17, /
                        // 4 = 4.25. An exact quarter such as 3 / 12 = 0.25 stays 0.25.
                        decimal unitSecondPriceFromBulk = heavyItem.SecondPrice / actualBulkQuantity;
                        decimal unitThirdPriceFromBulk = heavyItem.ThirdPrice / actualBulkQuantity;
                        
                        // تقريب السعر الصحيح
                        var correctedPrice = decimal.Ceiling(unitPriceFromBulk * 4) / 4m;
                        var correctedSecondPrice = decimal.Ceiling(unitSecondPriceFromBulk * 4) / 4m;
                        var correctedThirdPrice = decimal.Ceiling(unitThirdPriceFromBulk * 4) / 4m;
                        
                       
                        
                        // The piece unit carries all merged barcodes and the per-piece purchase
                        // price, while the box unit has no barcode and the box total.
                        var smallItemMeasureUnit = new ItemMeasureUnit(
                            1, // ✅ الكمية الصغيرة = 1
                            correctedPrice,           // السعر القطاعي
                            correctedSecondPrice,     // السعر الجملة
                            correctedThirdPrice,      // سعر العميل
                            measureUnitPice, 
                            finalBarcodes,  // الباركود الحقيقي من Excel
                            true, 
                            bulkPurchaseUnitPrice // السعر الشراء من الجملة (True Cost)
                        );
                        
                        itemMeasureUnits.Add(smallItemMeasureUnit);
                        
                        sizelevel = SizeLevel.Towlevel;
                    }
                    else
                    {
                        // Without a row above quantity 1, the first row with a quantity of exactly
                        // 1 becomes a single piece unit, with its prices taken as they are.
                        var smallItemOnly = itemGroup.Items.FirstOrDefault(i => i.Quantity == 1);
                        
                        if (smallItemOnly is not null)
                        {
                            // استخدام سعر الشراء المخزن في True Cost كأساس مؤكد
                            decimal smallPurchaseUnitPrice = smallItemOnly.PurshasePicePrice;
                            
                            // 🔥 التحقق من القيمة الصحيحة
                            if (smallPurchaseUnitPrice > 1000000m || smallPurchaseUnitPrice < 0)
                            {
                                smallPurchaseUnitPrice = smallItemOnly.Quantity > 0 
                                    ? Math.Min(smallItemOnly.Price / smallItemOnly.Quantity, 1000000m) 
                                    : 0m;
                            }
                            
                            // كمية صغيرة فقط - استخدام السعر من Excel مباشرة + باركود
                            var singleItemMeasureUnit = new ItemMeasureUnit(
                                1,
                                smallItemOnly.Price,        // السعر القطاعي من Excel
                                smallItemOnly.SecondPrice,  // السعر الجملة من Excel
                                smallItemOnly.ThirdPrice,   // سعر العميل من Excel
                                measureUnitPice, 
                                finalBarcodes,
                                true, 
                                smallPurchaseUnitPrice // السعر الشراء من الجملة (True Cost)
                            );
                            itemMeasureUnits.Add(singleItemMeasureUnit);
                            
                            sizelevel = SizeLevel.Onelevel;
                        }
                        else if (itemGroup.Items.FirstOrDefault() is var anyItem && anyItem != null)
                        {
                            // إذا لم توجد كمية = 1، خذ أول منتج متاح
                            decimal firstItemPrice = anyItem.PurshasePicePrice;
                            
                            // 🔥 التحقق من القيمة الصحيحة
                            if (firstItemPrice > 1000000m || firstItemPrice < 0)
                            {
                                firstItemPrice = anyItem.Quantity > 0 
                                    ? Math.Min(anyItem.Price / anyItem.Quantity, 1000000m) 
                                    : 0m;
                            }
                            
                            // Otherwise the group's first row is used, with its prices as piece
                            // prices and the same purchase price check. When PurshasePicePrice is
                            // out of range and the quantity is not positive, the purchase price
                            // becomes 0.
                            var fallbackItemMeasureUnit = new ItemMeasureUnit(
                                1,
                                anyItem.Price,
                                anyItem.SecondPrice,
                                anyItem.ThirdPrice,
                                measureUnitPice,
                                finalBarcodes,
                                true,
                                firstItemPrice // Fallback calculation
                            );
                            itemMeasureUnits.Add(fallbackItemMeasureUnit);
                            
                            sizelevel = SizeLevel.Onelevel;
                        }
                    }
                    
                    // تأكد من وجود على الأقل وحدة واحدة
                    if (itemMeasureUnits.Count == 0)
                    {
                        continue; // تجاهل هذا الصنف
                    }
                    
                    // The item gets the size level set by the branch that built its units; the
                    // number advances only for items actually created.
                    var item = new Item(itemName, category, itemNumber, sizelevel, itemMeasureUnits);
                    items.Add(item);
                    // إضافة الصنف إلى الـ context بدلاً من الانتظار
                    await UnitOfWork.Item.AddAsync(item);
                    itemNumber++;
                }
            }
            
        // حفظ كل الأصناف دفعة واحدة
        try
        {
            // One commit stores every item added above. An exception inside it becomes a
            // BadRequest response, while exceptions from the lookups before the try still
            // propagate.
            await UnitOfWork.CompleteAsync();
        }
        catch (DbUpdateException dbEx)
        {
            // SQL Server reports duplicate keys as errors 2601 and 2627 and constraint conflicts
            // such as foreign keys as 547. These get their own messages; any other database error
            // gets a general message with the inner message, or the full exception text when there
            // is none.
            var innerException = dbEx.InnerException;
            if (innerException is not null)
            {
                // التحقق من أنواع الأخطاء المختلفة
                if (innerException is SqlException sqlException)
                {
                    // معالجة خاصة لخطأ التكرار (Primary Key or Unique Constraint)
                    if (sqlException.Number == 2601 || sqlException.Number == 2627)
                    {
                        return Response.Fail(Core.Shared.ResponseState.BadRequest, 
                            $"خطأ في قاعدة البيانات: مفتاح مكرر. {sqlException.Message}");
                    }
                    // معالجة خطأ القيود
                    else if (sqlException.Number == 547)
                    {
                        return Response.Fail(Core.Shared.ResponseState.BadRequest, 
                            $"خطأ في قاعدة البيانات: انتهاك قيد المفتاح الخارجي. {sqlException.Message}");
                    }
                }
            }
            return Response.Fail(Core.Shared.ResponseState.BadRequest, 
                $"خطأ في حفظ البيانات: {dbEx.Message}. التفاصيل: {dbEx.InnerException?.Message ?? dbEx.ToString()}");
        }
        catch (Exception ex)
        {
            // Any other failure during the commit also becomes BadRequest, with the full exception
            // text in the message.
            return Response.Fail(Core.Shared.ResponseState.BadRequest, 
                $"خطأ غير متوقع: {ex.Message}. التفاصيل: {ex.ToString()}");
        }
        
        return Response.SuccessCreate();
    }


    /// <summary>
    /// Matches ImportJalnolixPurshaseInvoice rows by name like the NorroTix overload, but a row
    /// whose exact name is already among the items created in this call is skipped and keeps its
    /// values. New items get only a piece unit and SizeLevel.Onelevel, since sizelevel is never
    /// changed in this method.
    /// </summary>
    public async Task<Response<List<ImportJalnolixPurshaseInvoice>>> CreateItemAsync(List<ImportJalnolixPurshaseInvoice> importJalnolixPurshaseInvoices)
    {
        var measureUnitBox = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc0841c-66f4-218e-956c-08d14ef29855"));
        var measureUnitPice = await UnitOfWork.MeasureUnit.FindAsync(Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810"));
        var category = await UnitOfWork.Category.FindAsync(Guid.Parse("0dc0841c-21f4-488e-956c-08d86ef29889"));
        var itemNumber = await UnitOfWork.Item.GetNextItemNumberAsync();
        var sizelevel = SizeLevel.Onelevel;
        List<ItemMeasureUnit> itemMeasureUnits = [];
        List<Item> items = [];
        var quantityOfBox = 1;
        var itemMeasureUnit = new KeyValuePair();

        foreach (var item in importJalnolixPurshaseInvoices)
        {
            var itemFind = await UnitOfWork.Item.GetItemBySameNameAsync<ImportModel>(item.ItemName, AsItem.AlsahlImportModel);
            // Only items created earlier in this call are checked, by exact untrimmed name; the
            // catalogue lookup above still runs for every row.
            if (!items.Any(c => c.Name == item.ItemName))
            {
                quantityOfBox = 1;
                itemMeasureUnits = [];
                itemMeasureUnit = measureUnitPice.ToKeyValuePair();
                if (itemFind is not null)
                {
                    var itemUnitsImportModelPice = itemFind.MeasureUnites.Where(i => i.Quantity == 1).FirstOrDefault();
                    var itemUnitsImportModelBox = itemFind.MeasureUnites.Where(i => i.Quantity > 1).FirstOrDefault();

                    item.Id = itemFind.Id;
                    item.Barcode = itemUnitsImportModelPice!.Barcode;
                    item.ItemName = itemFind.Item.Value;
                    item.ItemNumber = itemFind.Number;
                    item.QuantityOfBox = quantityOfBox;
                    item.SalesBoxPrice = itemUnitsImportModelBox is null ? item.SalesBoxPrice : itemUnitsImportModelBox.Price;
                    item.SalesPicePrice = itemUnitsImportModelPice.Price;
                    item.IsExsist = true;
                    // Unlike the NorroTix overload, the key is the found item's piece unit id,
                    // paired with the piece measure unit's value. QuantityOfBox is always reset to
                    // 1 for found items.
                    item.ItemMeasureUnit = new KeyValuePair()
                    {
                        Key = itemUnitsImportModelPice.Id,
                        Value = itemMeasureUnit.Value
                    };
                    continue;
                }

                var im2 = new ItemMeasureUnit(1, item.SalesPicePrice, item.SecondSalesPicePrice, item.ThiedSalesPicePrice,
                    measureUnitPice, item.Barcode, true, 0);
                itemMeasureUnits.Add(im2);
                var i = new Item(item.ItemName, category, itemNumber, sizelevel, itemMeasureUnits);
                items.Add(i);
                item.IsExsist = false;
                // New rows get the piece measure unit's key-value pair; their item id is filled in
                // after the commit.
                item.ItemMeasureUnit = itemMeasureUnit;
                itemNumber++;
            }
        }

        await UnitOfWork.Item.AddRangeAsync(items);
        await UnitOfWork.CompleteAsync();
        foreach (var item in items)
        {
            importJalnolixPurshaseInvoices.Where(i => i.ItemName.Trim() == item.Name.Trim()).FirstOrDefault()!.Id = item.Id;
        }

        return Response.SuccessCreate(importJalnolixPurshaseInvoices);
    }

    /// <summary>
    /// Searches purchase items by name for the invoice form. It requires the add permission rather
    /// than the view permission that PreloadAsync checks.
    /// </summary>
    public async Task<Response<List<MeasureUnitWQuntityModel>>> FilterItemoldAsync(string itemSeacrchValue)
    {
        // Validate user permissions
        if (!await _validation.IsCorrectAsync(EnumPermission.AddPurchaseFirstProductos))
        {
            return _validation.Response!;
        }
        
        var items = await UnitOfWork.Item.GetPurchaseItemByNameAsync<MeasureUnitWQuntityModel>(itemName: itemSeacrchValue, AsItem.MeasureUnitWQuntityModel);
        return Response.Success<List<MeasureUnitWQuntityModel>>(items.ToList());
    }

    /// <summary>
    /// Finds one item by barcode under the add permission; an unknown barcode gives BadRequest with
    /// ItemNotFound.
    /// </summary>
    public async Task<Response<MeasureUnitWQuntityModel>> GetItemByBarCodeAsync(string itemBarcode)
    {
        // Validate user permissions
        if (!await _validation.IsCorrectAsync(EnumPermission.AddPurchaseFirstProductos))
        {
            return _validation.Response!;
        }
        
        var item = await UnitOfWork.Item.GetItemByBarCodeAsync<MeasureUnitWQuntityModel>(itemBarcode, AsItem.MeasureUnitWQuntityModel);
        if (item is null)
        {
            return Response.Fail<MeasureUnitWQuntityModel>(ResponseState.BadRequest, Messages.ItemNotFound);
        }

        return Response.Success(item);
    }
}
