/*
 * Edits a certified sales invoice in place so that its stock, item movements, ledger entries,
 * session details, commissions and stored payments match the submitted model. After the
 * permission, write-guard and ownership checks, lines missing from the model are dropped and their
 * batches go back to stock. Kept lines grow or shrink by comparing base-unit quantities, and new
 * lines draw first on the batches this edit just returned. Ledger corrections for the target,
 * payment, allowed-discount and sales accounts come from the difference between the invoice's
 * stored values and the model's. The invoice's own values are overwritten only after those
 * differences are taken. One CompleteAsync call then saves the edit, and a second saves the
 * inventory valuation history.
 */
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Extensions.Customers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.SalesInvoices;

public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
{
    /// <summary>
    /// Every failure response below is returned before either CompleteAsync call at the end, so
    /// this method saves none of the in-memory changes made before that failure.
    /// </summary>
    public async Task<Response<string>> EditAsync(Core.Models.SalesInvoice.EditModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.EditSalesInvoice))
            return (Response<string>)_validation.Response;

        // The financial-operation guard runs before any data is loaded. On refusal, its own
        // response is returned unchanged.
        var writeGuard = WriteGuard.CanPerformFinancialOperation(out var writeGuardResponse);
        if (!writeGuard)
            return (Response<string>)writeGuardResponse;

        // The complete invoice graph is needed because lines, their stock locations, payments,
        // recoveries and commissions are all read and changed below.
        var invoice = await UnitOfWork.SalesInvoices.GetCompleteSaleInvoiceAsync(model.Id);
        if (invoice == null) return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.SaleInvoiceNotFound);

        if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out writeGuardResponse))
            return (Response<string>)writeGuardResponse;

        // Internal branch invoices are refused here, in the same way ReverseAsync refuses them.
        if (invoice.IsInternalBranchInvoice)
            return (Response<string>)Response.Fail(ResponseState.Unacceptable, Messages.CannotModifyInternalBranchInvoice);

        // Drafts are editable only via EditUncertifiedAsync.
        if (!invoice.IsCertified)
            return (Response<string>)Response.Fail(ResponseState.Conflict,
                "لا يمكن تعديل مسوّدة عبر هذا المسار — استخدم EditUncertifiedAsync.");

        // A non-null result is a response that ends the edit. A null result lets the edit go on.
        var foreignAndShip = await ApplyForeignAndShipAsync(invoice, model);
        if (foreignAndShip != null)
            return (Response<string>)foreignAndShip.Value;

        // An invoice with no inventory cannot be edited, since stock for increased or added lines
        // is drawn from the model's inventory.
        if (invoice.Inventory == null)
            return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.CantEditeSaleInvoiceBecauseIsCreatedInOldVersion);

        // A session is required because payment changes below are recorded as session details
        // against model.SessionId.
        if (model.SessionId == Guid.Empty)
            return (Response<string>)Response.Fail(ResponseState.NotFound, "Messages.SessionNotFound");

        // The discount is rounded to three decimals once, and this rounded value is used both for
        // the discount ledger difference and for the stored invoice. For example, 12.34567 becomes
        // 12.346.
        var roundedDiscount = decimal.Round(model.TotalReduction, 3);
        // The new* accounts start as the invoice's current ones and are replaced only when the
        // edit changes them. The original* copies keep the values before the edit, for the
        // comparisons and reversals below.
        Account? newTargetAccount = invoice.TargetAccount;
        Account? newPaymentAccount = invoice.PaymentAccount;
        Account origninalTargetAccount = invoice.TargetAccount;
        Account originalPaymentAccount = invoice.PaymentAccount;
        Account? masterPay = invoice.PaymentAccount;

        // A Guid.Empty payment account id keeps the invoice's current payment account.
        if (model.PaymentAccountId != Guid.Empty)
        {
            masterPay = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        }

        if (masterPay == null)
            return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(masterPay.DepartmentId, out writeGuardResponse))
            return (Response<string>)writeGuardResponse;

        // The payment breakdown is the list of accounts and amounts the invoice will store and
        // post.
        var paymentBreakdown = new List<(Account Account, decimal Amount)>();
        if (model.Payments?.Count > 0)
        {
            // The split payments must add up to PaidValue within 0.001. For example, 60 + 40.0005
            // against 100 passes, but 60 + 40.002 fails.
            if (Math.Abs(model.Payments.Sum(p => p.Value) - model.PaidValue) > 0.001m)
                return (Response<string>)Response.Fail(ResponseState.Unacceptable, "مجموع طرق الدفع لا يطابق المدفوع");

            if (model.Payments.Any(p => p.Value <= 0))
                return (Response<string>)Response.Fail(ResponseState.Unacceptable, "قيمة كل طريقة دفع يجب أن تكون أكبر من صفر");

            // Each payment account may appear only once. Otherwise two rows would post to the same
            // account under one split.
            if (model.Payments.GroupBy(p => p.PaymentAccountId).Any(g => g.Count() > 1))
                return (Response<string>)Response.Fail(ResponseState.Unacceptable, "تكرار نفس طريقة الدفع غير مسموح");

            foreach (var pm in model.Payments)
            {
                // Every split account is looked up and checked for ownership before anything is
                // changed, so one bad row rejects the whole edit.
                var acc = await UnitOfWork.Accounts.FindAsync(pm.PaymentAccountId);
                if (acc == null)
                    return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
                if (!WriteGuard.CheckOwnership(acc.DepartmentId, out writeGuardResponse))
                    return (Response<string>)writeGuardResponse;

                paymentBreakdown.Add((acc, pm.Value));
            }
            // With split payments, the first row's account becomes the master payment account. It
            // replaces model.PaymentAccountId, is stored as the invoice's payment account and is
            // named in the success response.
            masterPay = paymentBreakdown[0].Account;
        }
        else if (model.PaidValue > 0)
        {
            // With no split rows, a positive PaidValue becomes a single row on the master account.
            // A PaidValue of zero leaves the breakdown empty.
            paymentBreakdown.Add((masterPay, model.PaidValue));
        }

        // The old breakdown follows the same rule as ReverseAsync: stored payment rows first, then
        // the single PaymentAccount with PaidValue, otherwise an empty list.
        List<(Account Account, decimal Amount)> oldPaymentBreakdown =
            invoice.Payments?.Count > 0
                ? invoice.Payments.Select(p => (p.PaymentAccount, p.Value)).ToList()
                : invoice.PaidValue > 0
                    ? [(originalPaymentAccount, invoice.PaidValue)]
                    : [];

        // This is true only when neither the old nor the new breakdown has more than one row. It
        // selects the single-account payment paths below and does not compare amounts.
        var paidValueIdentical = paymentBreakdown.Count <= 1 && oldPaymentBreakdown.Count <= 1;

        // The target account comes from the model and may differ from the invoice's current target
        // account, which is handled further down.
        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccount.AccountId);
        if (targetAccount == null)
            return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);

        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out writeGuardResponse))
            return (Response<string>)writeGuardResponse;
        // Item movements for added lines are collected here and are balance-stamped and added
        // together just before the save.
        var itemMovements = new List<ItemMovement>();
        // The commission of the invoice's existing marketer is rescaled to the model's net value.
        // For example, an orders commission of 5 on a net value of 200 gives (5 / 100) * 200 = 10.
        // When no commission row matches the account, nothing is changed.
        var marketerAccount = invoice.MarketerAccount;
        if (marketerAccount != null)
        {
            var marketerClassification =
                await UnitOfWork.Marketers.GetClassificationById(marketerAccount.Id);

            var marketerCommission =
                invoice.CustomerCommissions.Where(x => Equals(x.Account, marketerAccount)).FirstOrDefault();

            switch (marketerClassification)
            {
                //while updating
                case MarketerClassification.Orders:
                    var orderCommissionValue =
                        (model.OrdersCommission / 100) * model.NetValue;

                    marketerCommission?.Modify(orderCommissionValue);
                    break;

                case MarketerClassification.DirectSale:
                    var directSellingComissionValue =
                        (model.DirectSellingCommission / 100) * model.NetValue;

                    marketerCommission?.Modify(directSellingComissionValue);
                    break;

                default:
                    // Any other classification throws, and the exception leaves this method before
                    // anything is saved.
                    throw new InvalidOperationException($"InvalidOperationException / calculate marketerAccount Commission");
            }
        }

        // The user is loaded from model.UserId, and every ledger entry below is attributed to this
        // entity.
        var currentUser = await UnitOfWork.Users.FindAsync(model.UserId);
        if (currentUser == null)
            return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        int invoiceNumber = invoice.Number;

        // Lines dropped by this edit: their batches go back to stock and become
        // the first candidates for any added line.
        var returnedBatchesByItem = new Dictionary<Guid, List<ReturnedBatch>>();
        // Existing lines whose Id is not among the model's lines count as removed by this edit.
        var removedDetails = invoice.SalesInvoiceDetails
            .Where(sd => !model.InvoiceDetails.Any(d => d.Id == sd.Id))
            .ToList();
        var removedUnitIds = removedDetails.Select(sd => sd.ItemMeasureUnitId).ToList();

        RecoverSalesDetails(removedDetails);
        // For each location of a removed line, the quantity not already recovered is recorded per
        // item, so added lines can take those batches first.
        foreach (var removedDetail in removedDetails)
        {
            foreach (var location in removedDetail.SalesDetailLocations)
                TrackReturnedBatch(returnedBatchesByItem, location.InventoryDetail.ItemId, location.InventoryDetail, location.Quantity - location.RecoveredQuantity);
        }

        // The removed lines' locations are removed before the lines themselves are taken off the
        // invoice.
        await RemoveSalesDetailLocations(removedDetails);
        invoice.RemoveSalesInvoiceDetails(removedDetails.Select(s => s.Id).ToList());

        // A unit counts as vanished only when no kept line still uses it. For example, if two
        // lines use unit U and one is removed, U is not vanished.
        var survivingUnitIds = invoice.SalesInvoiceDetails.Select(sd => sd.ItemMeasureUnitId).ToHashSet();
        var vanishedUnitIds = removedUnitIds.Where(id => !survivingUnitIds.Contains(id)).ToList();

        // The invoice's sale item movements tied to the removed lines, together with the vanished
        // unit ids, are fetched and removed in one range.
        var removedItemMovements = await UnitOfWork.ItemMovements.FindAllBySourceDetailsAsync(
            ItemMovementType.SaleBill,
            invoiceNumber,
            removedDetails.Select(sd => sd.Id).ToList(),
            vanishedUnitIds);
        await UnitOfWork.ItemMovements.RemoveRangeAsync(removedItemMovements);

        // Each kept line is compared in base units, where the line quantity is multiplied by the
        // measure unit's quantity. For example, an old 2 boxes of 12 is 24, and a new 30 pieces of
        // 1 is 30, so 6 more are consumed.
        foreach (var salesDetail in invoice.SalesInvoiceDetails)
        {
            // The kept line's model entry is found by Id with SingleOrDefault, so each model line
            // Id must be unique.
            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.ItemId);
            var oldItemMeasureUnit = itemMeasureUnits.Where(s => s.Id == salesDetail.ItemMeasureUnitId).FirstOrDefault();
            var newItemMeasureUnit = itemMeasureUnits.Where(s => s.MeasureUnitId == model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.MeasureUnitId).FirstOrDefault();

            decimal theOldSalesDetailValue = (oldItemMeasureUnit!.Quantity * salesDetail.Quantity);    //multiply quantity and old measuerUnit quantity
            decimal theEditedSalesDetailValue = (newItemMeasureUnit!.Quantity * model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.Quantity); // edited quantity and theEditedQunatity

            if (theOldSalesDetailValue > theEditedSalesDetailValue) //when old quantaty is more than edited quantity
            {
                // A line on an invoice that has recoveries cannot be reduced, even when the
                // recoveries concern other lines.
                if (invoice.RecoveredSales != null && invoice.RecoveredSales.Any())
                {
                    return (Response<string>)Response.Fail(ResponseState.Unacceptable, Messages.CannotReduceQuantityWithRecoveredSales);
                }

                // The reduction is returned location by location in stored order, taking from each
                // at most its unrecovered quantity. For example, a need of 5 with locations
                // holding 3 and 4 takes 3, then 2.
                var quantityLeftToReturn = theOldSalesDetailValue - theEditedSalesDetailValue;
                foreach (var sdl in salesDetail.SalesDetailLocations)
                {
                    var leftToReturn = sdl.Quantity - sdl.RecoveredQuantity;
                    // A fully recovered location has nothing left to give back and is skipped.
                    if (leftToReturn == 0) continue;
                    if (leftToReturn >= quantityLeftToReturn)
                    {
                        // The returned amount is marked as recovered on the location, added back
                        // to its stock, and tracked so added lines can reuse it.
                        sdl.IncrementRecoveredQuantity(quantityLeftToReturn);
                        sdl.InventoryDetail.InecrementQuantity(quantityLeftToReturn);
                        TrackReturnedBatch(returnedBatchesByItem, model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.ItemId, sdl.InventoryDetail, quantityLeftToReturn);
                        quantityLeftToReturn = 0;
                        break;
                    }
                    else
                    {
                        quantityLeftToReturn -= leftToReturn;
                        sdl.IncrementRecoveredQuantity(leftToReturn);
                        sdl.InventoryDetail.InecrementQuantity(leftToReturn);
                        TrackReturnedBatch(returnedBatchesByItem, model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.ItemId, sdl.InventoryDetail, leftToReturn);
                    }
                }

                // If the locations cannot cover the whole reduction, the edit fails with a
                // conflict naming the item.
                if (quantityLeftToReturn > 0)
                    return (Response<string>)Response.Fail(ResponseState.Conflict, string.Format(Messages.QuantityForRecoveredNotAvailable, model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.ItemName));
            }

            else if (theEditedSalesDetailValue > theOldSalesDetailValue)//when edited quantaty is more than old quantity
            {
                var quantityLeftToConsume = (theEditedSalesDetailValue - theOldSalesDetailValue);
                // An increase is drawn from the model's inventory through the batch allocator,
                // passing the line's current location count. The new locations are appended to the
                // line.
                var availableInventoryDetail = await UnitOfWork.InventoryDetails.GetByItemIdForConsumption(
                    model.InventoryId,
                    model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.ItemId,
                    false);

                var result = _batchAllocator.Allocate(availableInventoryDetail, quantityLeftToConsume, salesDetail.SalesDetailLocations.Count);

                foreach (var loc in result.Locations)
                    salesDetail.SalesDetailLocations.Add(loc);

                if (result.UnallocatedQuantity > 0)
                    return (Response<string>)Response.Fail(ResponseState.Conflict, string.Format(Messages.ItemQuantityNotAvailable, model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!.ItemName));
            }

            // The line takes the model's values and the new measure unit only after its stock has
            // been adjusted.
            salesDetail.Modify(model.InvoiceDetails.Where(sd => sd.Id.Equals(salesDetail.Id)).SingleOrDefault()!, newItemMeasureUnit.Id);

            // The line's movement is found by the old unit id, because the line's own unit id has
            // just been changed. It is then moved to the new unit, quantity, price and target
            // account name, and linked again to the line.
            var oldItemMovementToChange = await UnitOfWork.ItemMovements
                .FindBySourceDetailAsync(ItemMovementType.SaleBill, invoiceNumber, salesDetail.Id, oldItemMeasureUnit.Id);

            var itemMovement = oldItemMovementToChange!;
            itemMovement.Modfiy(salesDetail.ItemMeasureUnitId, salesDetail.Quantity, salesDetail.Price, targetAccount!.Name);
            itemMovement.SetSourceDetailId(salesDetail.Id);
        }

        // Model lines with Guid.Empty as their Id are new lines.
        foreach (var newSalesDetail in model.InvoiceDetails.Where(sd => sd.Id == Guid.Empty))
        {
            var salesDetailLocations = new List<SalesDetailLocation>();
            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(newSalesDetail.ItemId);

            var newItemMeasureUnit = itemMeasureUnits.Where(s => s.MeasureUnitId == newSalesDetail.MeasureUnitId).FirstOrDefault();
            if (itemMeasureUnits.Count() < 1) return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + newSalesDetail.ItemName);
            if (newItemMeasureUnit == null) return (Response<string>)Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + newSalesDetail.ItemName);

            // The quantity to take is counted in base units. For example, 3 units of a 12-piece
            // measure give 36.
            var quantityLeftToConsume = newSalesDetail.Quantity * newItemMeasureUnit.Quantity;
            var availableInventoryDetail = await UnitOfWork.InventoryDetails.GetByItemIdForConsumption(
                model.InventoryId,
                newSalesDetail.ItemId,
                false);

            // Manual selection takes priority over FIFO. If the user picked
            // explicit batches, the picks are the source of truth; with no
            // picks the generic strategy applies.
            IBatchAllocationStrategy editLineStrategy = newSalesDetail.BatchPicks?.Count > 0
                ? new Services.ManualSelectionStrategy(newSalesDetail.BatchPicks)
                : _batchAllocator;

            // Consume returned batches first for lines without manual picks.
            if (newSalesDetail.BatchPicks == null || newSalesDetail.BatchPicks.Count == 0)
            {
                // Returned batches of the same item are used before fresh stock, and whatever they
                // cannot cover is left for the strategy.
                quantityLeftToConsume = ConsumeReturnedBatchesFirst(
                    returnedBatchesByItem, newSalesDetail.ItemId, quantityLeftToConsume, salesDetailLocations);
            }

            if (quantityLeftToConsume > 0)
            {
                // With picks the returned batches are merged into the pool so the
                // strategy can reuse them.
                var consumptionPool = newSalesDetail.BatchPicks?.Count > 0
                    ? MergeReturnedBatches(availableInventoryDetail, returnedBatchesByItem, newSalesDetail.ItemId)
                    : availableInventoryDetail;
                var result = editLineStrategy.Allocate(consumptionPool, quantityLeftToConsume, salesDetailLocations.Count);
                salesDetailLocations.AddRange(result.Locations);
                // Any quantity the chosen strategy cannot place fails the edit with a conflict
                // naming the item.
                if (result.UnallocatedQuantity > 0)
                    return (Response<string>)Response.Fail(ResponseState.Conflict, string.Format(Messages.ItemQuantityNotAvailable, newSalesDetail.ItemName));
            }

            var editedSalesDetail = new SalesInvoiceDetail(newItemMeasureUnit.Id,
                newSalesDetail.Quantity,
                newSalesDetail.Price,
                newSalesDetail.TotalPrice,
                newSalesDetail.Reduction,
                newSalesDetail.InvoicePercentageReduction,
                newSalesDetail.NetValue,
                salesDetailLocations);

            // The new line is added both to the invoice's collection and to the repository.
            invoice.SalesInvoiceDetails.Add(editedSalesDetail);
            await UnitOfWork.SalesDetails.AddAsync(editedSalesDetail);

            // The movement's value is price times quantity. The branch id is read with .Value, so
            // a user with no current branch throws here.
            var itemMovement = new ItemMovement(
                newItemMeasureUnit,
                newSalesDetail.Quantity,
                targetAccount.Name.ToString(),
                ItemMovementType.SaleBill,
                invoiceNumber,
                newSalesDetail.Price * newSalesDetail.Quantity, CurrentUser.CurrentBranchId.Value);
            itemMovement.SetSourceDetailId(editedSalesDetail.Id);

            itemMovements.Add(itemMovement);
        }

        // When the target account changes, the old unpaid remainder is credited back to the old
        // account and the new remainder is debited to the new one. For example, old net 100 with
        // 60 paid credits 40, and new net 120 with 50 paid debits 70.
        if (targetAccount.Id != origninalTargetAccount.Id)
        {
            var balanceDifference = invoice.NetValue - invoice.PaidValue;

            // Reverse the remaining balance on the old target account.
            if (balanceDifference > 0)
            {
                var valueToCalculate =
                    new CalculateBalanceModel()
                    {
                        AccountId = origninalTargetAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = balanceDifference
                    };

                var newBalanceForCredit = await UnitOfWork.AccountDetails.CalculateNewBalance(valueToCalculate);

                var numberForCredit = await UnitOfWork.AccountDetails.GetMaxNumber(origninalTargetAccount.Id);

                var accountDetailForCredit =
                    new AccountDetail(numberForCredit, 0, balanceDifference, Messages.RecoverPaidValueFromUpdateSalesInvoice, OperationType.UpdateSaleBill, invoiceNumber, newBalanceForCredit, origninalTargetAccount, currentUser, CurrentUser.CurrentBranchId.Value, model.Date);
                await AddWalletStampedDetailAsync(accountDetailForCredit);
            }

            // Post the new remaining balance on the new target account.
            var newRemainder = model.NetValue - model.PaidValue;
            if (newRemainder > 0)
            {
                // The credit limit is checked against the new account's current balance before the
                // new remainder is posted.
                var targetBalance = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(targetAccount.Id);

                switch (targetAccount.Type)
                {
                    case AccountType.Customer:
                    case AccountType.Market:
                    case AccountType.Marketer:
                        var customer = await UnitOfWork.Customers.GetByAccountIdAsync<AccountModel>(targetAccount.Id, AsCustomer.AccountModel);
                        // A non-VIP customer, market or marketer needs enough headroom. For
                        // example, an allowed value of 500 with a balance of 450 leaves 50, which
                        // rejects a remainder of 70.
                        if (!customer!.IsVIP && (customer.AllowedValue - targetBalance < newRemainder))
                            return (Response<string>)Response.Fail(ResponseState.Unacceptable, Messages.AllowedValueNotEnough);
                        break;
                }

                var valueToCalculateForDebit =
                    new CalculateBalanceModel()
                    {
                        AccountId = targetAccount.Id,
                        ProcessType = AccountNature.Debtor,
                        Value = newRemainder
                    };

                var newBalanceForDebit = await UnitOfWork.AccountDetails.CalculateNewBalance(valueToCalculateForDebit);

                var numberForDebit = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

                var accountDetailForDebit =
                    new AccountDetail(numberForDebit, newRemainder, 0, Messages.RemainderFromSalesInvoice, OperationType.UpdateSaleBill, invoiceNumber, newBalanceForDebit, targetAccount, currentUser, CurrentUser.CurrentBranchId.Value, model.Date);
                await AddWalletStampedDetailAsync(accountDetailForDebit);
            }

            newTargetAccount = targetAccount;
        }
        else
        {
            // With the same target account, only the signed change in the unpaid remainder is
            // passed on. For example, an old remainder of 40 and a new one of 70 give -30.
            decimal oldTargetBalance = invoice.NetValue - invoice.PaidValue;
            decimal newTargetBalance = model.NetValue - model.PaidValue;
            decimal targetBalanceDiff = oldTargetBalance - newTargetBalance;

            await FixAccountBalanceForDebtorAfterUpdate(invoiceNumber, origninalTargetAccount, targetBalanceDiff, Messages.ReminderValueAfterUpdateSaleInvoice, Messages.RecoveredSaleReminderAfterUpdate, OperationType.UpdateSaleBill, currentUser, model.Date);
            newTargetAccount = origninalTargetAccount;
        }

        // Split payments on either side reverse every old payment and post every new one, with a
        // session detail for each amount.
        if (!paidValueIdentical)
        {
            // Split payments: reverse every old payment and post every new one,
            // keeping running balances and numbers per account.
            var runningBalance = new Dictionary<Guid, decimal>();
            var runningNumber = new Dictionary<Guid, int>();

            // CalculateNewBalance works from the stored balance, so its change is added to a
            // balance kept for each account. That lets several entries on one account in this edit
            // chain together. For example, stored 1000 giving 940 and then 1050 makes the running
            // balance 940, then 990.
            async Task<decimal> NextBalanceAsync(Account account, AccountNature nature, decimal value)
            {
                var storedBalance = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(account.Id);
                if (!runningBalance.TryGetValue(account.Id, out var balance))
                    balance = storedBalance;

                var calculated = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel()
                {
                    AccountId = account.Id,
                    ProcessType = nature,
                    Value = value
                });

                balance += calculated - storedBalance;
                runningBalance[account.Id] = balance;
                return balance;
            }

            // The first entry on an account takes GetMaxNumber, and each later entry on that
            // account in this edit adds one. For example, 17 is followed by 18.
            async Task<int> NextNumberAsync(Account account)
            {
                if (runningNumber.TryGetValue(account.Id, out var number))
                    number++;
                else
                    number = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);

                runningNumber[account.Id] = number;
                return number;
            }

            // Each old payment is credited back and recorded as a negative session amount. Rows of
            // zero or less are skipped.
            foreach (var (oldAccount, oldValue) in oldPaymentBreakdown)
            {
                if (oldValue <= 0) continue;

                var oldPaymentBalance = await NextBalanceAsync(oldAccount, AccountNature.Creditor, oldValue);
                var oldPaymentNumber = await NextNumberAsync(oldAccount);

                var oldPaymentDetail =
                    new AccountDetail(oldPaymentNumber, 0, oldValue, Messages.RecoverPaidValueFromUpdateSalesInvoice, OperationType.UpdateSaleBill, invoiceNumber, oldPaymentBalance, oldAccount, currentUser, CurrentUser.CurrentBranchId.Value, model.Date);
                await AddWalletStampedDetailAsync(oldPaymentDetail);

                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, oldAccount.Id, OperationType.UpdateSaleBill, oldValue * -1, invoiceNumber));
            }

            // Each new payment is debited and recorded as a positive session amount.
            foreach (var (newAccount, newValue) in paymentBreakdown)
            {
                if (newValue <= 0) continue;

                var newPaymentBalance = await NextBalanceAsync(newAccount, AccountNature.Debtor, newValue);
                var newPaymentNumber = await NextNumberAsync(newAccount);

                var newPaymentDetail =
                    new AccountDetail(newPaymentNumber, newValue, 0, Messages.SaleInvoiceValueAfterUpdate, OperationType.UpdateSaleBill, invoiceNumber, newPaymentBalance, newAccount, currentUser, CurrentUser.CurrentBranchId.Value, model.Date);
                await AddWalletStampedDetailAsync(newPaymentDetail);

                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, newAccount.Id, OperationType.UpdateSaleBill, newValue, invoiceNumber));
            }

            newPaymentAccount = masterPay;
        }
        else if (masterPay.Id != originalPaymentAccount.Id)
        {
            if (invoice.PaidValue > 0)
            {
                var oldPaymentBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel()
                {
                    AccountId = originalPaymentAccount.Id,
                    ProcessType = AccountNature.Creditor,
                    Value = invoice.PaidValue
                });

                var oldPaymentNumber = await UnitOfWork.AccountDetails.GetMaxNumber(originalPaymentAccount.Id);

                var oldPaymentDetail =
                    new AccountDetail(oldPaymentNumber, 0, invoice.PaidValue, Messages.RecoverPaidValueFromUpdateSalesInvoice, OperationType.UpdateSaleBill, invoiceNumber, oldPaymentBalance, originalPaymentAccount, currentUser, CurrentUser.CurrentBranchId.Value, model.Date);
                await AddWalletStampedDetailAsync(oldPaymentDetail);

                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, originalPaymentAccount.Id, OperationType.UpdateSaleBill, invoice.PaidValue * -1, invoiceNumber));
            }

            if (model.PaidValue > 0)
            {
                var newPaymentBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel()
                {
                    AccountId = masterPay.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = model.PaidValue
                });

                var newPaymentNumber = await UnitOfWork.AccountDetails.GetMaxNumber(masterPay.Id);

                var newPaymentDetail =
                    new AccountDetail(newPaymentNumber, model.PaidValue, 0, Messages.SaleInvoiceValueAfterUpdate, OperationType.UpdateSaleBill, invoiceNumber, newPaymentBalance, masterPay, currentUser, CurrentUser.CurrentBranchId.Value, model.Date);
                await AddWalletStampedDetailAsync(newPaymentDetail);

                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, masterPay.Id, OperationType.UpdateSaleBill, model.PaidValue, invoiceNumber));
            }

            newPaymentAccount = masterPay;
        }
        else
        {
            // With the same single payment account, only the change is passed on, and the session
            // detail carries the opposite sign. For example, old 60 and new 80 give a difference
            // of -20 and a session amount of +20.
            var paidDifference = invoice.PaidValue - model.PaidValue;

            await FixAccountBalanceForDebtorAfterUpdate(invoiceNumber, originalPaymentAccount, paidDifference, Messages.PaymentSalesNoteAfterUpdate, Messages.RecoveredPaymentSaleNoteAfterUpdate, OperationType.UpdateSaleBill, currentUser, model.Date);

            if (paidDifference != 0)
                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, originalPaymentAccount.Id, OperationType.UpdateSaleBill, paidDifference * -1, invoice.Number));

            newPaymentAccount = originalPaymentAccount;
        }

        // The discount change uses the rounded discount. For example, an old 10 and a new 12.5
        // give -2.5 for the account fetched by its fixed number.
        var discountDifference = invoice.TotalReduction - roundedDiscount;
        var allowedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync("40300001");
        await FixAccountBalanceForDebtorAfterUpdate(invoiceNumber, allowedDiscountAccount, discountDifference, Messages.AllowedDiscountAfterUpdate, Messages.RecoveredAllowedDiscountAfterUpdate, OperationType.UpdateSaleBill, currentUser, model.Date);

        // The target account's commission is recalculated only when the stored net value is
        // positive, the calculation type is UnDirect and IsCommissionCalculater is false. A
        // percentage of zero leaves the commission unchanged.
        if (invoice.NetValue > 0 && model.CommissionCalculationType == CommissionCalculationType.UnDirect && !model.IsCommissionCalculater)
        {
            if (targetAccount.Type == AccountType.Marketer)
            {
                var targetMarketerClassification = await UnitOfWork.Marketers.GetClassificationById(model.TargetAccount.AccountId);
                var targetCommission = invoice.CustomerCommissions.Where(x => Equals(x.Account, targetAccount)).FirstOrDefault();

                switch (targetMarketerClassification)
                {
                    case MarketerClassification.Orders:
                        if (model.OrdersCommission != 0)
                            targetCommission?.Modify((model.OrdersCommission / 100) * model.NetValue);
                        break;

                    case MarketerClassification.DirectSale:
                        if (model.DirectSellingCommission != 0)
                            targetCommission?.Modify((model.DirectSellingCommission / 100) * model.NetValue);
                        break;

                    default:
                        throw new InvalidOperationException("InvalidOperationException / calculate targetAccount Commission (Marketer)");
                }
            }
            else if (targetAccount.Type == AccountType.Market)
            {
                // A market target uses its classification from model.TargetAccount.MarketId, and
                // any classification not handled below throws.
                var marketClassification = await UnitOfWork.Markets.GetClassificationById(model.TargetAccount.MarketId);
                var marketCommission = invoice.CustomerCommissions.Where(x => Equals(x.Account, targetAccount)).FirstOrDefault();

                switch (marketClassification)
                {
                    case MarketClassification.JumletAljumla:
                        if (model.JumletAljumlaCommission != 0)
                            marketCommission?.Modify((model.JumletAljumlaCommission / 100) * model.NetValue);
                        break;

                    case MarketClassification.Jumla:
                        if (model.JumlaCommission != 0)
                            marketCommission?.Modify((model.JumlaCommission / 100) * model.NetValue);
                        break;

                    case MarketClassification.Sectoral:
                        if (model.SectoralCommission != 0)
                            marketCommission?.Modify((model.SectoralCommission / 100) * model.NetValue);
                        break;

                    default:
                        throw new InvalidOperationException("InvalidOperationException / calculate targetAccount Commission (Market) ");
                }
            }
        }

        var salesAccount = await UnitOfWork.Accounts.GetByNumberAsync("30200001");
        // The sales account receives the change in total value, with the same message used for
        // both calls.
        var totalValueDifference = invoice.TotalValue - model.TotalValue;
        await FixAccountBalanceForCreditorAfterUpdate(invoiceNumber, salesAccount, totalValueDifference, Messages.SaleInvoiceValueAfterUpdate, Messages.SaleInvoiceValueAfterUpdate, OperationType.UpdateSaleBill, currentUser, model.Date);

        // The invoice is modified only now because every difference above reads its stored
        // NetValue, PaidValue, TotalReduction and TotalValue. Modifying it earlier would make
        // those differences zero.
        invoice.Modify(
            model.TotalValue,
            roundedDiscount,
            model.NetValue,
            model.PaidValue,
            model.Note,
            model.Type,
            newPaymentAccount!,
            newTargetAccount!);

        // The stored payment rows are replaced with the new breakdown. A single-account edit
        // stores one row, and a paid value of zero stores none.
        invoice.Payments.Clear();
        foreach (var (acc, val) in paymentBreakdown)
            invoice.Payments.Add(new IxdaLor.ERP.Core.Entities.SalesInvoices.SalesInvoicePayment(acc, val));

        await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

        // The update record is queued before the first CompleteAsync, so it is saved together with
        // the edit.
        await invoice.ToUpdatedDto(invoiceNumber).PersistAsync(invoice.Id, invoice.NextSequence(), CurrentUser, UnitOfWork);
        await UnitOfWork.CompleteAsync();

        // The inventory price is read after the first save, so the history reflects stock after
        // the edit. A failure in the second save leaves the edit saved without its history row.
        var totalInventoryPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.RealPrice);

        var history = new Core.Entities.InventoryDetailAccountingHistories.InventoryDetailAccountingHistory(OperationType.UpdateSaleBill, invoice.Number, totalInventoryPrice);
        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);

        await UnitOfWork.CompleteAsync();

        // Several payments are joined with " + ", and a treasury account is shown by the Cash
        // title instead of its name.
        return (Response<string>)Response.SuccessEdit(
            paymentBreakdown.Count > 1
                ? string.Join(" + ", paymentBreakdown.Select(p => p.Account.Type == AccountType.Treasury ? Titles.Cash : p.Account.Name))
                : (masterPay.Type == AccountType.Treasury ? Titles.Cash : masterPay.Name));
    }
}
