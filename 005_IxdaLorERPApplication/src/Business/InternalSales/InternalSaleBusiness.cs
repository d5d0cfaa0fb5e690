/*
 * Records an internal sale between two departments as one unit of work. It validates the request
 * and draws stock from source inventory detail rows in the order the repository returns them. For
 * each row it takes from, it adds a matching received row to the target inventory, and it records
 * a sale movement and a purchase movement for each line. It then posts four ledger legs through
 * CreateInvoiceAccountDetailAsync and builds a sales invoice and a purchase invoice that point at
 * each other. Finally it persists a created event for each invoice and calls CompleteAsync once;
 * every failure path returns before that call.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.InternalSales;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.InternalSales;

/// <summary>
/// UnitOfWork, CurrentUser, WriteGuard and WalletTransactionPublisher are not declared here; they
/// come from the Business base, which is built from the parameters passed to the primary
/// constructor.
/// </summary>
public class InternalSaleBusiness(ApplicationParameters parameters) : Business(parameters)
{
    /// <summary>
    /// Creates an internal branch sale that atomically produces:
    ///   1) A sales invoice in the source branch, billed to the internal customer of the target branch
    ///   2) A purchase invoice in the target branch, bought from the internal supplier of the source branch
    ///   3) Inventory transfer from source to target
    ///   4) Opposite financial movements
    /// in a single atomic database transaction.
    /// </summary>
    public async Task<Response<KeyValuePair<Guid, Guid>>> CreateAsync(InputModel model)
    {
        // Shared checks for this permission and the operation date run first; a non-empty result
        // is returned to the caller as the failure response.
        var fail = await EnsurePreconditionsAsync(EnumPermission.AddInternalBranchSale, model.Date);
        if (fail.HasValue) return fail.Value;

        // Adding an internal branch sale still needs this explicit permission, which fails with
        // Unauthorized rather than the precondition response.
        if (!CurrentUser.HasPermission(EnumPermission.AddInternalBranchSale))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        // A null or empty item list is rejected before any inventory or account lookups run.
        if (model.Items == null || model.Items.Count == 0)
            return Response.Fail(ResponseState.BadRequest, Messages.ValueMustBeGreatherThanZero);

        // A sale from a department to itself is rejected, so the source and target are always
        // different departments below.
        if (model.SourceDepartmentId == model.TargetDepartmentId)
            return Response.Fail(ResponseState.BadRequest, Messages.CrossDepartmentOperationNotAllowed);

        // Ownership: only sources inventory we're authorized to assert (protect against cross-tenant).
        if (CurrentUser.CurrentBranchId.HasValue && model.SourceDepartmentId != CurrentUser.CurrentBranchId.Value)
            return Response.Fail(ResponseState.Unauthorized, Messages.CrossDepartmentOperationNotAllowed);

        // Resolve inventories (source & target) scoped per branch
        var sourceInventory = await UnitOfWork.Inventory.FindAsync(model.SourceInventoryId);
        if (sourceInventory == null) return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
        // The source inventory must belong to a department the writer owns; on failure, the
        // guard's own error response is returned unchanged.
        if (!WriteGuard.CheckOwnership(sourceInventory.DepartmentId, out var ownershipError))
            return ownershipError;

        // With an explicit target inventory id, the lookup searches across branches; otherwise the
        // first inventory of the target department is used.
        var targetInventory = model.TargetInventoryId.HasValue
            ? await UnitOfWork.Inventory.FindAcrossBranchesAsync(model.TargetInventoryId.Value)
            : await UnitOfWork.Inventory.FindFirstByDepartmentAsync(model.TargetDepartmentId);

        // An explicitly chosen target inventory must belong to TargetDepartmentId, so an id from
        // another department is reported as not found.
        if (targetInventory == null || (model.TargetInventoryId.HasValue && targetInventory.DepartmentId != model.TargetDepartmentId))
            return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);

        // Resolve user and currency
        var user = await UnitOfWork.Users.FindAsync(model.UserId);
        if (user == null) return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        var currency = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
        if (currency == null) return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

        // Ensure internal customer and supplier accounts exist
        var internalCustomer = await UnitOfWork.InternalCounterpartyResolver.EnsureInternalCustomerAsync(model.SourceDepartmentId, model.TargetDepartmentId);
        // Both counterparts are mirrored: the customer is keyed by (source, target) and the
        // supplier by (target, source), and both are created if missing.
        var internalSupplier = await UnitOfWork.InternalCounterpartyResolver.EnsureInternalSupplierAsync(model.TargetDepartmentId, model.SourceDepartmentId);

        // Resolve target department user (for purchase invoice)
        var targetUser = await UnitOfWork.InternalCounterpartyResolver.FindAnyUserInDepartmentAsync(model.TargetDepartmentId) ?? user;

        // Invoice numbers
        var salesInvoiceNumber = await UnitOfWork.SalesInvoices.GetMaxNumber();
        // The sales number comes from a repository-wide query, while the purchase number is taken
        // per target department.
        var purchaseInvoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberForDepartmentAsync(model.TargetDepartmentId);

        var salesInvoiceDetails = new List<SalesInvoiceDetail>();
        var purchaseInvoicedetails = new List<PurchaseInvoicedetail>();
        // Running sum of line totals; it becomes the invoice total and the amount of all four
        // ledger legs.
        var totalSale = 0m;
        // Global on-hand overlay: loaded once per item and reused for later lines of the same
        // item, since an internal transfer leaves the global on-hand total unchanged.
        var runningOnHand = new Dictionary<Guid, decimal>(); // keyed by source ItemId

        // Each input line is handled fully (stock consumption, invoice details, movements) before
        // the next one; a failure on a later line returns without the final commit.
        foreach (var itemInput in model.Items)
        {
            var imu = await UnitOfWork.ItemMeasureUnit.FindAsync(itemInput.ItemMeasureUnitId);
            if (imu == null) return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
            // Zero or negative quantity or price rejects the whole request, not just the line.
            if (itemInput.Quantity <= 0 || itemInput.UnitPrice <= 0)
                return Response.Fail(ResponseState.BadRequest, Messages.ValueMustBeGreatherThanZero);

            // Stock is counted in base units, e.g. 3 boxes of a 12-unit measure need 36 base
            // units.
            var requiredBaseQuantity = itemInput.Quantity * imu.Quantity;

            // Detail rows for this item in the source inventory are consumed in the order this
            // call returns them.
            var availableDetails = await UnitOfWork.InventoryDetails.GetByItemId(model.SourceInventoryId, imu.ItemId);
            if (availableDetails == null || !availableDetails.Any())
                return Response.Fail(ResponseState.Unacceptable,
                    string.Format(Messages.ItemQuantityNotAvailable, imu.Item?.Name));

            var salesDetailLocations = new List<SalesDetailLocation>();
            var newTargetInventoryDetails = new List<Core.Entities.InventoryDetails.InventoryDetail>();
            // Numbers the source rows taken from for this line, starting at 1.
            var orderNumber = 0;

            // Step 1: Consume allocations from source

            foreach (var detail in availableDetails)
            {
                // Stop as soon as the line is covered; rows with nothing available are skipped.
                if (requiredBaseQuantity <= 0) break;
                if (detail.AvailableQuantity <= 0) continue;

                // Take as much as each row can give, e.g. 36 needed from rows holding 20 and 30
                // takes 20, then 16, with order numbers 1 and 2.
                var qtyToTake = Math.Min(detail.AvailableQuantity, requiredBaseQuantity);
                detail.DecrementQuantity(qtyToTake);
                requiredBaseQuantity -= qtyToTake;

                orderNumber++;
                salesDetailLocations.Add(new SalesDetailLocation(detail, qtyToTake, orderNumber));

                // Step 2: Create target (purchased) inventory detail — the received copy
                var purchasedCopy = new Core.Entities.InventoryDetails.InventoryDetail(
                    targetInventory,
                    imu.ItemId,
                    qtyToTake,
                    itemInput.UnitPrice / imu.Quantity,
                    0m,
                    detail.ItemExpiryDate,
                    detail.State,
                    itemInput.UnitPrice / imu.Quantity,
                    source: Core.Models.Enums.InventoryDetails.InventorySource.Purchase,
                    detail.OriginalCostBasis ?? detail.PurchasePrice
                );

                // Each consumed source row yields one received row, so a line split over two
                // source rows creates two target rows. The unit price is per base unit (e.g. 120 /
                // 12 = 10), and expiry and state are carried over.
                newTargetInventoryDetails.Add(purchasedCopy);
                await UnitOfWork.InventoryDetails.AddAsync(purchasedCopy);
            }

            // Stock left uncovered after all rows means the source inventory cannot supply the
            // line; the decrements already made are not committed because CompleteAsync is never
            // reached.
            if (requiredBaseQuantity > 0)
                return Response.Fail(ResponseState.Unacceptable,
                    string.Format(Messages.ItemQuantityNotAvailable, imu.Item?.Name));

            // Totals use the quantity and price as entered; no discount or tax is applied, which
            // is why the discount and tax fields below are zero.
            var lineTotal = itemInput.Quantity * itemInput.UnitPrice;
            totalSale += lineTotal;

            // The sales line keeps the list of source rows taken from, and the purchase line keeps
            // the received rows created for it.
            salesInvoiceDetails.Add(new SalesInvoiceDetail(
                imu.Id,
                itemInput.Quantity,
                itemInput.UnitPrice,
                lineTotal,
                0m,
                0m,
                lineTotal,
                salesDetailLocations));

            purchaseInvoicedetails.Add(new PurchaseInvoicedetail(
                imu,
                itemInput.Quantity,
                0m, 0m,
                itemInput.UnitPrice,
                null,
                0m,
                itemInput.UnitPrice,
                newTargetInventoryDetails));

            // Inventory movements — source (sales) + target (purchase)
            // The global on-hand balance is loaded on the first hit for an item; the sale movement
            // records the drop and the purchase movement the return to the same total.
            if (!runningOnHand.TryGetValue(imu.ItemId, out var beforeQty))
                beforeQty = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(imu.ItemId);
            // Same base quantity as requiredBaseQuantity before consumption, used for the movement
            // balances.
            var baseQty = itemInput.Quantity * imu.Quantity;

            var saleMovement = new ItemMovement(
                imu,
                itemInput.Quantity,
                internalCustomer.Account?.Name ?? string.Empty,
                ItemMovementType.SaleBill,
                salesInvoiceNumber,
                lineTotal,
                model.SourceDepartmentId);
            // E.g. a global on-hand of 500 and 36 base units gives the sale movement 500 → 464 and
            // the purchase movement 464 → 500.
            saleMovement.SetBalances(beforeQty, beforeQty - baseQty);
            await UnitOfWork.ItemMovements.AddAsync(saleMovement);

            var purchaseMovement = new ItemMovement(
                imu,
                itemInput.Quantity,
                internalSupplier.Account?.Name ?? string.Empty,
                ItemMovementType.PurchaseBill,
                purchaseInvoiceNumber,
                lineTotal,
                model.TargetDepartmentId);
            // The purchase movement restores the total, so the overlay keeps beforeQty for the
            // next line of the same item.
            purchaseMovement.SetBalances(beforeQty - baseQty, beforeQty);
            await UnitOfWork.ItemMovements.AddAsync(purchaseMovement);

            // Update running overlay for the next item in this batch
            runningOnHand[imu.ItemId] = beforeQty;
        }

        // Every line has positive quantity and price, so this check only matters if the totals add
        // up to zero or less.
        if (totalSale <= 0) return Response.Fail(ResponseState.BadRequest, Messages.ValueMustBeGreatherThanZero);

        // ── Financial ledger postings ──────────────────────────────────────────────
        var salesAccount = await UnitOfWork.Accounts.GetByNumberAsync("30200001"); // فروش کلان
        // Both ledger accounts are looked up by fixed account number; a missing account fails with
        // NotFound.
        if (salesAccount == null) return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);

        var purchasesForSaleAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001"); // خرید به قصد فروش
        if (purchasesForSaleAccount == null) return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);

        // A caller note replaces both default notes; otherwise each side gets its own default
        // text.
        var saleNote = model.Note ?? "Internal Branch Sale";
        var purchaseNote = model.Note ?? "Internal Branch Purchase";

        // Source dept: Credit Sales Account + Debit Internal Customer Account
        await CreateInvoiceAccountDetailAsync(salesAccount, totalSale, false,
            model.SourceDepartmentId, OperationType.SaleBill, salesInvoiceNumber, user, saleNote, false, model.Date);

        // Each department's pair of legs carries the same amount, one debit and one credit. Unlike
        // the sales-account leg, the internal customer leg computes its balance and number across
        // branches.
        await CreateInvoiceAccountDetailAsync(internalCustomer.Account!, totalSale, true,
            model.SourceDepartmentId, OperationType.SaleBill, salesInvoiceNumber, user, saleNote, true, model.Date);

        // Target dept: Debit Purchases-for-Sale Account + Credit Internal Supplier Account
        await CreateInvoiceAccountDetailAsync(purchasesForSaleAccount, totalSale, true,
            model.TargetDepartmentId, OperationType.PurchaseBill, purchaseInvoiceNumber, user, purchaseNote, true, model.Date);

        // Credits the internal supplier of the target department, which balances the debit to the
        // purchases account just above.
        await CreateInvoiceAccountDetailAsync(internalSupplier.Account!, totalSale, false,
            model.TargetDepartmentId, OperationType.PurchaseBill, purchaseInvoiceNumber, user, purchaseNote, true, model.Date);

        // ── Invoice entities ───────────────────────────────────────────────────────
        var salesInvoice = new Core.Entities.SalesInvoices.SalesInvoice(
            salesInvoiceNumber,
            PaymentType.Delayed,
            totalSale, 0m, totalSale, 0m,
            model.Date, model.Note,
            internalCustomer.Account!,
            internalCustomer.Account!,
            null,
            sourceInventory,
            user,
            salesInvoiceDetails,
            null);

        await UnitOfWork.SalesInvoices.AddAsync(salesInvoice);

        // The purchase invoice is billed to the internal supplier on delayed payment, and it
        // carries the sales invoice number as text. The rate and multiplier values are 1 and the
        // discount values are 0, so its totals equal totalSale.
        var purchaseInvoice = new PurchaseInvoice(
            internalSupplier.Account!,
            internalSupplier.Account!,
            currency,
            targetUser,
            targetInventory,
            purchaseInvoiceNumber,
            totalSale,
            totalSale,
            1m,
            0m,
            model.Date,
            model.Date,
            InvoiceStatus.Initial,
            PaymentType.Delayed,
            InvoiceClassification.Actual,
            salesInvoiceNumber.ToString(),
            string.Empty,
            model.Note ?? string.Empty,
            0m,
            1m,
            0m,
            purchaseInvoicedetails,
            new List<Core.Entities.PurchaseExpenses.PurchaseExpense>());

        // The department ids are set after construction: the target's on the purchase invoice and
        // the source's on the sales invoice.
        purchaseInvoice.SetDepartmentId(model.TargetDepartmentId);
        await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);

        // Cross-reference both invoices
        salesInvoice.MarkAsInternalBranchInvoice(purchaseInvoice.Id);
        // Each invoice records the other's Id as its internal-branch partner.
        purchaseInvoice.MarkAsInternalBranchInvoice(salesInvoice.Id);
        salesInvoice.SetDepartmentId(model.SourceDepartmentId);

        // ── Event sourcing persistence ─────────────────────────────────────────────
        await salesInvoice.ToCreatedDto().PersistAsync(salesInvoice.Id, 1L, CurrentUser, UnitOfWork);
        // A created event is persisted at sequence 1 for each invoice, and the entity's sequence
        // is set to the same value.
        salesInvoice.SetSequence(1L);
        await purchaseInvoice.ToCreatedDto().PersistAsync(purchaseInvoice.Id, 1L, CurrentUser, UnitOfWork);
        purchaseInvoice.SetSequence(1L);

        // ── Single atomic commit ───────────────────────────────────────────────────
        await UnitOfWork.CompleteAsync();

        // The result pairs the sales invoice Id (key) with the purchase invoice Id (value).
        return Response.SuccessCreate(new KeyValuePair<Guid, Guid>(salesInvoice.Id, purchaseInvoice.Id));
    }

    /// <summary>
    /// Adds one ledger line to an account and links it to the account's wallet. The amount goes
    /// into the debit column when isDebtor is true and into the credit column otherwise.
    /// useAcrossBranches chooses the repository calls used for both the running balance and the
    /// line number.
    /// </summary>
    private async Task CreateInvoiceAccountDetailAsync(
        Account account,
        decimal value,
        bool isDebtor,
        Guid departmentId,
        OperationType operationType,
        int operationNumber,
        Core.Entities.User user,
        string note,
        bool useAcrossBranches,
        System.DateTime operationDate)
    {
        // The balance calculation receives the side (debtor or creditor) and the amount, and
        // returns the account's new running balance.
        var calculateBalanceModel = new CalculateBalanceModel
        {
            AccountId = account.Id,
            ProcessType = isDebtor ? AccountNature.Debtor : AccountNature.Creditor,
            Value = value
        };

        var newBalance = useAcrossBranches
            ? await UnitOfWork.AccountDetails.CalculateNewBalanceAcrossBranchesAsync(calculateBalanceModel, departmentId)
            : await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);

        // The line number comes from the same scope as the balance: across branches for the
        // department, or for the account alone.
        var number = useAcrossBranches
            ? await UnitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(account.Id, departmentId)
            : await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);

        var detail = new AccountDetail(
            number,
            isDebtor ? value : 0,
            isDebtor ? 0 : value,
            note,
            operationType,
            operationNumber,
            newBalance,
            account,
            user,
            departmentId,
            operationDate);

        // The department id is also passed to the constructor and is set again explicitly here.
        detail.SetDepartmentId(departmentId);

        // Stamp the detail with the account's wallet id.
        var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);
        // The wallet is ensured before the detail is added, so every posted leg has a wallet id.
        detail.SetWalletId(wallet.Id);

        await UnitOfWork.AccountDetails.AddAsync(detail);

        // Publish the wallet-transaction event for this leg when event sourcing is enabled.
        if (UnitOfWork.IsEventSourcingEnabled)
        {
            // The transaction event is published only when the unit of work reports that event
            // sourcing is on; otherwise only the ledger line is added.
            await WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
        }
    }
}
