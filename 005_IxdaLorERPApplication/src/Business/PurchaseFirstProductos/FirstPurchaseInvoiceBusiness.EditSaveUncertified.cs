/*
 * Edits a saved opening-stock purchase invoice and rebuilds its stock, item movements and ledger
 * entries. After the permission, financial-write and ownership checks, it loads the invoice's
 * inventory, payment account, currency and user. It then deletes the lines the caller dropped,
 * re-prices and re-quantifies the lines that remain, and posts ledger entries through
 * AddWalletStampedDetailAsync when the model is classified Actual. Finally it rewrites the invoice
 * header, stamps and adds the new item movements, and records a cost history and a user log before
 * completing the unit of work. Every early return happens before CompleteAsync runs.
 */
#nullable disable
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Services;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos
{
    public partial class FirstPurchaseInvoiceBusiness : Business
    {

        /// <summary>
        /// Returns the first failure it meets as a BadRequest response, or SuccessCreate once
        /// everything has been applied.
        /// </summary>
        public async Task<Response> EditSaveUnCertifiedAsync(Guid id, EditModel model)
        {
            // The validator checks the id, the model and the EditPurchaseInvoice permission, and
            // keeps its own failure response, which is returned unchanged.
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPurchaseInvoice))
            {
                return _validation.Response;
            }

            // Both guards hand back a ready-made failure response through their out parameter,
            // which is returned as it is.
            if (!WriteGuard.CanPerformFinancialOperation(out var guard)) return guard;

            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id);
            if (purchaseInvoice == null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceNotFound);
            }

            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out guard)) return guard;
            // An invoice with recorded expenses is refused outright. That is why the stored
            // TotelExpenses value can be passed back unchanged to Modify at the end.
            if (purchaseInvoice.TotelExpenses > 0)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.CannotRemoveInvoiceHaveExpenses);
            }

            // The inventory, payment account, currency and user are all loaded through ids held on
            // the stored invoice, not from the model, so the edit keeps the invoice's original
            // references.
            var inventory = await UnitOfWork.Inventory.FindAsync(purchaseInvoice.InventoryId);
            if (inventory is null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);
            }

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId);
            if (paymentAccount is null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);
            }

            // Its Name labels every item movement, and its Id receives the unpaid-remainder ledger
            // entry.
            var targetAccount = purchaseInvoice.TargetAccount;
            var currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
            if (currencies is null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
            }

            var user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId);
            if (user is null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);
            }

            // inventoryDetails gathers the stock records of the line being processed.
            // itemMovements gathers the new movements that are stamped and added after the header
            // is modified.
            List<InventoryDetail> inventoryDetails = new();
            List<ItemMovement> itemMovements = new();

            foreach (var item in model.PurchaseInvoiceRemoveddetails)
            {
                // Takes the first inventory record of the invoice line being removed, or null if
                // the line has none.
                var oldInventoryDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.PurchaseInvoiceDetailsId).Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();

                var purchaseInvoiceDetails = purchaseInvoice.PurchaseInvoicedetails;
                var purchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.PurchaseInvoiceDetailsId).FirstOrDefault();

                if (purchaseInvoiceDetail is not null)
                {
                    // Converts the line into base units, e.g. 3 boxes of a 12-unit measure gives
                    // 36.
                    var quantity = purchaseInvoiceDetail.ItemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity;

                    if (oldInventoryDetail is not null)
                    {
                        // Removal is refused when less than the full purchased quantity is still
                        // available, e.g. 36 bought but only 30 left.
                        if (oldInventoryDetail.AvailableQuantity < quantity)
                        {
                            return Response.Fail(ResponseState.BadRequest, string.Format(Messages.saledfromItem, oldInventoryDetail.Item.Name));
                        }
                        await UnitOfWork.InventoryDetails.RemoveAsync(oldInventoryDetail);
                    }

                    // Drops the line from the invoice's own collection, so the detail list passed
                    // to Modify at the end no longer holds it.
                    purchaseInvoiceDetails.Remove(purchaseInvoiceDetail);

                    // The matching movement is found by the opening-stock movement type and the
                    // invoice's stored number.
                    var itemMovement = purchaseInvoiceDetail.ItemMeasureUnit.ItemMovements.Where(i => i.ItemMovementType == ItemMovementType.FirstPeriodProductos && i.OperationNumber == purchaseInvoice.Number).FirstOrDefault();
                    await UnitOfWork.ItemMovements.RemoveAsync(itemMovement);
                }
            }

            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                // A fresh list is made for each line, so each new or modified line is given only
                // its own inventory records.
                inventoryDetails = new List<InventoryDetail>();

                var itemMeasurUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);

                // The base unit is the measure unit whose Quantity is 1. An item without one
                // cannot be edited.
                var unitMeasureUnit1 = itemMeasurUnits.Where(m => m.Quantity == 1).FirstOrDefault();
                if (unitMeasureUnit1 is null)
                {
                    return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
                }

                // The measure unit the line was entered in, chosen by the model's MeasureUnitId.
                var maxUnitMeasureUnit = itemMeasurUnits.FirstOrDefault(m => m.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId);
                if (maxUnitMeasureUnit is null)
                {
                    return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
                }


                // With more than one measure unit, the first unit with Quantity above 1 is treated
                // as the larger pack, and both units get their prices updated.
                if (itemMeasurUnits.Count() > 1)
                {
                    var unitMeasureUnit2 = itemMeasurUnits.Where(m => m.Quantity > 1).FirstOrDefault();
                    if (unitMeasureUnit2 is null)
                    {
                        return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
                    }

                    // A sale price of zero in the model keeps the unit's current price. This
                    // applies to each of the three price levels separately.
                    unitMeasureUnit1.ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0 ? unitMeasureUnit1.Price : purchaseInvoiceDetail.PiceSalePrice,
                    purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? unitMeasureUnit1.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                    purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? unitMeasureUnit1.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);

                    // The base unit's last purchase price is the per-unit cost, e.g. a box of 12
                    // entered at 60 gives 5. A line entered in the base unit keeps its price as
                    // is.
                    unitMeasureUnit1.ModifyLastPurchasePrice(maxUnitMeasureUnit.Quantity > 1 ? purchaseInvoiceDetail.Price / maxUnitMeasureUnit.Quantity : purchaseInvoiceDetail.Price);

                    unitMeasureUnit2.ModifyPrice(purchaseInvoiceDetail.BoxSalePrice == 0 ? unitMeasureUnit2.Price : purchaseInvoiceDetail.BoxSalePrice,
                    purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? unitMeasureUnit2.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                    purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? unitMeasureUnit2.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);

                    unitMeasureUnit2.ModifyLastPurchasePrice(maxUnitMeasureUnit.Quantity == 1 ? purchaseInvoiceDetail.Price * maxUnitMeasureUnit.Quantity : purchaseInvoiceDetail.Price);
                }
                else
                {
                    unitMeasureUnit1.ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0 ? unitMeasureUnit1.Price : purchaseInvoiceDetail.PiceSalePrice,
                    purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? unitMeasureUnit1.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                    purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? unitMeasureUnit1.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);

                    unitMeasureUnit1.ModifyLastPurchasePrice(maxUnitMeasureUnit.Quantity > 1 ? purchaseInvoiceDetail.Price / maxUnitMeasureUnit.Quantity : purchaseInvoiceDetail.Price);
                }

                // Looks the measure unit up again by measure unit and item. This record drives the
                // quantity, the line update and the movement.
                var itemMearureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                if (itemMearureUnit is null)
                {
                    return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
                }

                // Line quantity in base units, e.g. 2 boxes × 12 = 24.
                var quantity = itemMearureUnit.Quantity * purchaseInvoiceDetail.Quantity;

                // Net unit cost after both reductions, e.g. (60 × 2 − 10 − 2) / 24 = 4.5. A zero
                // quantity makes the decimal division throw.
                decimal purchasePrice = (purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity - purchaseInvoiceDetail.Reduction - purchaseInvoiceDetail.TotelReduction) / quantity;
                // Unit cost before reductions, e.g. 120 / 24 = 5.
                decimal purchaseOutReduction = purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity / quantity;

                // Decides whether the line is new to stock or already has inventory records that
                // must be adjusted.
                var detailHasInventoryDetails = await UnitOfWork.PurchaseInvoice.HasInventoryDetails(purchaseInvoiceDetail.PurchaseInvoiceDetailsId);
                if (!detailHasInventoryDetails)
                {
                    // The stored cost is the net unit cost multiplied by the invoice's stored
                    // exchange rate, e.g. 4.5 × 5 = 22.5.
                    inventoryDetails.Add(new InventoryDetail(inventory, itemMearureUnit.ItemId, quantity, purchasePrice * purchaseInvoice.ExchangeRate, 0, purchaseInvoiceDetail.ExpiryDate, ItemState.Available, purchaseOutReduction, InventorySource.Purchase));

                    // A model line whose id matches an existing invoice line updates that line.
                    // Otherwise a new line is added to the invoice.
                    var oldpurchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault();

                    if (oldpurchaseInvoiceDetail is not null)
                    {
                        oldpurchaseInvoiceDetail.Modify(itemMearureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
                        // Attaches the freshly built inventory record to the updated line.
                        oldpurchaseInvoiceDetail.Modify(inventoryDetails);
                    }
                    else
                    {
                        PurchaseInvoicedetail purchaseInvoiceDetail1 = new(itemMearureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice, inventoryDetails);
                        purchaseInvoice.PurchaseInvoicedetails.Add(purchaseInvoiceDetail1);
                    }

                    // The movement value is negative, e.g. a price of 60 for 2 units gives −120.
                    // It carries the model's number and the current branch id.
                    itemMovements.Add(new ItemMovement(itemMearureUnit, purchaseInvoiceDetail.Quantity, targetAccount.Name.ToString(), ItemMovementType.FirstPeriodProductos, model.Number, purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity * -1, CurrentUser.CurrentBranchId.Value));
                }
                else
                {
                    // The existing line's first inventory record is used to check whether the
                    // quantity can be reduced.
                    var invnetoryDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();

                    var presentPurchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault();
                    // Shows how much the line shrinks in base units, e.g. 5 old boxes × 12 − 36
                    // new units = 24. An increase gives a negative value and always passes the
                    // check below.
                    var oneUnitialQuantityRatia = presentPurchaseInvoiceDetail.Quantity * itemMearureUnit.Quantity - quantity;

                    // With 30 units still available and a shrink of 24, 6 remain and the edit
                    // continues. With 20 available it would be −4, and the edit is refused because
                    // that stock was already sold.
                    var quantityAferRemove = invnetoryDetail.AvailableQuantity - oneUnitialQuantityRatia;
                    if (quantityAferRemove < 0)
                    {
                        return Response.Fail(ResponseState.BadRequest, string.Format(Messages.saledAllItem, invnetoryDetail.Item.Name));
                    }

                    // Built like the new-line case, but it is not attached to the line. It only
                    // takes part in the cost total summed after the loop.
                    inventoryDetails.Add(new InventoryDetail(inventory, itemMearureUnit.ItemId, quantity, purchasePrice * purchaseInvoice.ExchangeRate, 0, purchaseInvoiceDetail.ExpiryDate, ItemState.Available, purchaseOutReduction, InventorySource.Purchase));

                    // Updates the existing line in place with the model's quantity, prices,
                    // reductions and expiry date.
                    presentPurchaseInvoiceDetail.Modify(itemMearureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);

                    // The line's existing opening-stock movement, found by the invoice's stored
                    // number, is updated in place instead of adding a new one.
                    presentPurchaseInvoiceDetail.ItemMeasureUnit.ItemMovements.Where(i => i.ItemMovementType == ItemMovementType.FirstPeriodProductos && i.OperationNumber == purchaseInvoice.Number).FirstOrDefault()
                    .Modfiy(itemMearureUnit, purchaseInvoiceDetail.Quantity, targetAccount.Name.ToString(), model.Date, ItemMovementType.FirstPeriodProductos, model.Number, purchaseInvoiceDetail.Price);
                }
            }

            // The ledger amounts for the discount and the purchases account are converted with the
            // currency's current rate, not the invoice's stored rate.
            decimal currencePrice = currencies.ExchangeRate;

            // The summed expense values are only used to enlarge the payment-account entry.
            decimal totalExpenses = model.PurchaseExpenses.Sum(c => c.Value);

            // The unpaid part of the total, e.g. 1000 − 400 = 600.
            var reminder = model.TotalPurchaseLiby - model.PaidValue;

            // Ledger entries are posted only when the model's classification is Actual. Other
            // classifications change stock and the invoice but post nothing to the accounts.
            if (model.Classification == InvoiceClassification.Actual)
            {
                // Only a positive remainder is posted to the target account. A full or overpayment
                // posts nothing here.
                if (reminder > 0)
                {
                    var accBalanceModel = new CalculateBalanceModel
                    {
                        AccountId = targetAccount.Id,
                        ProcessType = AccountNature.Debtor,
                        Value = reminder
                    };

                    // The new running balance is computed before the entry is built, and the entry
                    // number comes from GetMaxNumber for the same account.
                    var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(accBalanceModel);
                    var accountDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                        0,
                        reminder,
                        Messages.SupplierPurchaseNote,
                        OperationType.StartedPurchaseBill,
                        model.Number,
                        newBalance,
                        targetAccount,
                        user,
                        CurrentUser.CurrentBranchId.Value, model.Date);
                    await AddWalletStampedDetailAsync(accountDetail, targetAccount);
                }

                // The total reduction is posted to the account numbered 30100001 after conversion,
                // e.g. 100 × 5 = 500.
                if (model.TotelReduction > 0)
                {
                    //Earned discount
                    var TotelReductionWithCurrencyPrice = model.TotelReduction * currencies.ExchangeRate;

                    var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");

                    var earnedDiscountAccountBalanceModel = new CalculateBalanceModel
                    {
                        AccountId = earnedDiscountAccount.Id,
                        ProcessType = AccountNature.Debtor,
                        Value = TotelReductionWithCurrencyPrice
                    };

                    var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(earnedDiscountAccountBalanceModel);
                    var earnedDiscountAccountDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id),
                        0,
                        TotelReductionWithCurrencyPrice,
                        Messages.EarnedDiscountPurchase,
                        OperationType.StartedPurchaseBill,
                        model.Number,
                        newBalance,
                        earnedDiscountAccount,
                        user, 
                        CurrentUser.CurrentBranchId.Value, model.Date);

                    await AddWalletStampedDetailAsync(earnedDiscountAccountDetail, earnedDiscountAccount);
                }


                // The purchases account numbered 30100001's counterpart, 40400001, is always
                // posted with net plus reduction converted, e.g. (900 + 100) × 5 = 5000, placed in
                // the first amount column.
                var purchasesForSaleAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");

                var purchasesForSaleAccountBalanceModel = new CalculateBalanceModel
                {
                    AccountId = purchasesForSaleAccount.Id,
                    ProcessType = AccountNature.Creditor,
                    Value = (model.TotelNet + model.TotelReduction) * currencePrice
                };


                var purchasesForSaleBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(purchasesForSaleAccountBalanceModel);
                var purchasesForSaleAccountDetail = new AccountDetail(
                    await UnitOfWork.AccountDetails.GetMaxNumber(purchasesForSaleAccount.Id),
                    (model.TotelNet + model.TotelReduction) * currencePrice,
                    0,
                    Messages.PurchaseInvoiceValue,
                    OperationType.StartedPurchaseBill,
                    model.Number,
                    purchasesForSaleBalance,
                    purchasesForSaleAccount,
                    user, 
                    CurrentUser.CurrentBranchId.Value, model.Date);

                await AddWalletStampedDetailAsync(purchasesForSaleAccountDetail, purchasesForSaleAccount);

                // With expenses, one payment-account entry covers expenses plus the paid value,
                // e.g. 50 + 400 = 450. Without expenses, only a positive paid value is posted. No
                // session detail is written when expenses exist.
                if (totalExpenses > 0)
                {
                    var cashBalanceModel = new CalculateBalanceModel
                    {
                        AccountId = paymentAccount.Id,
                        ProcessType = AccountNature.Debtor,
                        Value = totalExpenses + model.PaidValue
                    };
                    var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(cashBalanceModel);
                    var cashAccountDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id),
                        0,
                        totalExpenses + model.PaidValue,
                        Messages.PaymentPurchaseAndExpensesNote,
                        OperationType.StartedPurchaseBill,
                        model.Number,
                        newBalance,
                        paymentAccount,
                        user, CurrentUser.CurrentBranchId.Value, model.Date);

                    await AddWalletStampedDetailAsync(cashAccountDetail, paymentAccount);
                }
                else if (model.PaidValue > 0)
                {
                    var cashBalanceModel = new CalculateBalanceModel
                    {
                        AccountId = paymentAccount.Id,
                        ProcessType = AccountNature.Debtor,
                        Value = model.PaidValue
                    };

                    var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(cashBalanceModel);
                    var cashAccountDetail = new AccountDetail(
                        await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id),
                        0,
                        model.PaidValue,
                        Messages.PaymentPurchaseNote,
                        OperationType.StartedPurchaseBill,
                        model.Number,
                        newBalance,
                        paymentAccount,
                        user, 
                        CurrentUser.CurrentBranchId.Value, 
                        model.Date);

                    await AddWalletStampedDetailAsync(cashAccountDetail, paymentAccount);

                    // Records the paid value against the model's session for the payment account.
                    await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, paymentAccount.Id, OperationType.StartedPurchaseBill, model.PaidValue, model.Number));
                }
            }

            // Kept so the user log can show both the stored number and the model's number.
            int oldNumber = purchaseInvoice.Number;

            // The invoice keeps its stored number, date, status, classification, exchange rate and
            // expenses. The model supplies the totals, new exchange rate, supplier data, note and
            // paid value. The detail and expense collections are passed as copied lists.
            purchaseInvoice.Modify(targetAccount,
            paymentAccount,
            currencies,
            user,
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
            purchaseInvoice.PurchaseExpenses.ToList(), true);

            // The new movements are stamped against the inventory details before being added, so
            // stamping must stay ahead of AddRangeAsync.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // The average-cost value of the inventories is added to the cost of the records in
            // inventoryDetails to form the history amount.
            decimal inventoryCostNetPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

            // Sums available quantity times purchase price, e.g. 24 × 22.5 = 540.
            decimal newInventoryCost = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);

            // The history entry is keyed by the opening purchase operation type and the invoice's
            // number.
            var oldAndcurrentInventoryHistories = new InventoryDetailAccountingHistory(OperationType.StartedPurchaseBill, purchaseInvoice.Number, inventoryCostNetPrice + newInventoryCost);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(oldAndcurrentInventoryHistories);

            // The edit log formats a fixed label with the old and the new number.
            await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Edit, string.Format(IxdaLor.ERP.Core.Resources.Messages.UpdateMessage, "فاتورة شراء", oldNumber, model.Number), null));
            // Runs once, after every change above has been made through the unit of work.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }

    }
}
