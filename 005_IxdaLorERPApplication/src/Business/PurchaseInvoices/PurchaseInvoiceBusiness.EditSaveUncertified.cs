/*
 * Applies an edit to a purchase invoice, in the file's uncertified edit path, and rewrites the
 * stock and ledger effects that go with it. After permission, validation and ownership checks and
 * loading the related records, it first deletes the lines the model marks as removed, then walks
 * the model's lines to update item measure unit prices and add or adjust invoice details,
 * inventory rows and item movements. For an Actual classification it then posts account details
 * for the supplier remainder, discount, purchases value, expenses and payment. Finally it modifies
 * the invoice, stamps and adds the new movements, saves, and records an inventory accounting
 * history row in a second save.
 */
using MediatR;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Business;
using System.Linq;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness : IxdaLor.ERP.Application.Business.Business
    {
        /// <summary>
        /// Returns the first failing response from any check or lookup; success is reported as
        /// SuccessCreate only after both saves complete.
        /// </summary>
        public async Task<Response> EditSaveUnCertifiedAsync(Guid id, EditModel model)
        {
            // The normalized date is used for the precondition gate and for every account detail
            // and movement dated below.
            model.Date = ApplyCurrentTime(model.Date);
            var gate = await EnsurePreconditionsAsync(
                EnumPermission.EditPurchaseInvoice,
                model.Date);
            // A non-null gate result is a refusal and is returned as is.
            if (gate.HasValue) return gate.Value;

            if (!await _validation.IsCorrectAsync( id, model, EnumPermission.EditPurchaseInvoice))
                return _validation.Response;
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
            if (purchaseInvoice == null)
                return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownershipFail))
                return ownershipFail!;



            var inventory = await UnitOfWork.Inventory.FindAsync(purchaseInvoice.InventoryId);

            if (inventory == null)
                return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId);

            if (paymentAccount == null)
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            // Captured before the invoice is modified, so the remainder can still be moved off the
            // previous supplier account when the model changes it.
            var oldTargetAccount = purchaseInvoice.TargetAccount;
            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount == null)
                return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);
            var currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
            if (currencies == null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

            var user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId);

            if (user == null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);
            var inventoryDetails = new List<InventoryDetail>();
            var itemMovements = new List<ItemMovement>();
            var purchaseExpenses = new List<PurchaseExpense>();
            var vouchers = new List<Voucher>();
            // Removed lines whose id matches no current detail are skipped without error.
            foreach (var item in model.PurchaseInvoiceRemoveddetails)
            {
                // Only the first inventory row linked to the detail is checked and removed.
                var inventoryDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.PurchaseInvoiceDetailsId).Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();
                var purchaseInvoiceDetails = purchaseInvoice.PurchaseInvoicedetails;
                var purchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.PurchaseInvoiceDetailsId).FirstOrDefault();

                if (purchaseInvoiceDetail != null)
                {
                    // Converts to base units, e.g. a unit quantity of 12 and a detail quantity of
                    // 3 give 36.
                    var quantity = purchaseInvoiceDetail.ItemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity;
                    if (inventoryDetail != null)
                    {

                        // If less than the originally received base quantity is still available,
                        // some has been used, so the removal is refused and the message names the
                        // item.
                        if (inventoryDetail.AvailableQuantity < quantity)
                            return Response.Fail(ResponseState.BadRequest, string.Format(Messages.saledfromItem, inventoryDetail.Item.Name));
                        await UnitOfWork.InventoryDetails.RemoveAsync(inventoryDetail);
                    }

                    purchaseInvoiceDetails.Remove(purchaseInvoiceDetail);
                    // Any movement matched for this detail and invoice number is deleted with the
                    // line.
                    var movement = FindPurchaseMovement(purchaseInvoiceDetail, purchaseInvoice.Number);
                    if (movement != null)
                        await UnitOfWork.ItemMovements.RemoveAsync(movement);

                }
            }

            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                // A new list per model line, so the detail modified or created below receives only
                // this line's inventory rows.
                inventoryDetails = new List<InventoryDetail>();
                var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
                // The base unit is the one whose Quantity is 1; an item without one cannot be
                // edited here.
                var smallUnit = itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault();
                if (smallUnit == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                var requestedUnit = itemMeasureUnits.FirstOrDefault(m => m.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId);
                if (requestedUnit == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                // With more than one unit, the first unit with Quantity above 1 is treated as the
                // bigger unit and both get prices.
                if (itemMeasureUnits.Count() > 1)
                {
                    var biggerUnit = itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault();
                    if (biggerUnit == null)
                        return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                    // A zero sale price in the model keeps the unit's current price for that tier.
                    smallUnit.ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0 ? smallUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                                           purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? smallUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                                           purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? smallUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                    // Converts the line price to a base unit price, e.g. price 60 for a unit of 12
                    // gives 5.
                    smallUnit.ModifyLastPurchasePrice(requestedUnit.Quantity > 1 ? purchaseInvoiceDetail.Price / requestedUnit.Quantity : purchaseInvoiceDetail.Price);
                    biggerUnit.ModifyPrice(purchaseInvoiceDetail.BoxSalePrice == 0 ? biggerUnit.Price : purchaseInvoiceDetail.BoxSalePrice,
                                           purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? biggerUnit.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                                           purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? biggerUnit.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);
                    // Converts a base unit price up, e.g. price 5 with a bigger unit of 12 gives
                    // 60; otherwise the line price is taken as is.
                    biggerUnit.ModifyLastPurchasePrice(requestedUnit.Quantity == 1 ? purchaseInvoiceDetail.Price * biggerUnit.Quantity : purchaseInvoiceDetail.Price);
                }
                else
                {
                    smallUnit.ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0 ? smallUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                                           purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? smallUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                                           purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? smallUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                    smallUnit.ModifyLastPurchasePrice(requestedUnit.Quantity > 1 ? purchaseInvoiceDetail.Price / requestedUnit.Quantity : purchaseInvoiceDetail.Price);
                }


                // The unit matching the line's measure unit and item drives the base quantity and
                // the new rows.
                var itemMeasureunit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                if (itemMeasureunit == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

                var quantity = itemMeasureunit.Quantity * purchaseInvoiceDetail.Quantity;

                // Net cost per base unit after both reductions, e.g. price 60, quantity 3,
                // reduction 10, total reduction 8 and 36 base units give (180 − 18) / 36 = 4.5.
                var purchasePrice = ((purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity) - purchaseInvoiceDetail.Reduction - purchaseInvoiceDetail.TotelReduction) / quantity;
                // Cost per base unit before reductions; with the same numbers 180 / 36 = 5.
                var purchaseOutReduction = purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity / quantity;


                // Lines without stored inventory rows are treated as new stock; lines that already
                // have them take the adjustment branch.
                if (!await UnitOfWork.PurchaseInvoice.HasInventoryDetails(purchaseInvoiceDetail.PurchaseInvoiceDetailsId))
                {
                    // The stored purchase price is converted with the invoice's own exchange rate,
                    // not the model's new rate.
                    inventoryDetails.Add(new InventoryDetail(inventory, itemMeasureunit.ItemId, quantity, purchasePrice * purchaseInvoice.ExchangeRate, 0
                        , purchaseInvoiceDetail.ExpiryDate, ItemState.Available, purchaseOutReduction, InventorySource.Purchase, null));

                    // A matching id means an existing detail that had no inventory rows; it is
                    // modified and given the new rows instead of being added again.
                    var purchaseInvoiceDetail2 = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault();
                    if (purchaseInvoiceDetail2 != null)
                    {
                        purchaseInvoiceDetail2.Modify(itemMeasureunit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
                        purchaseInvoiceDetail2.Modify(inventoryDetails);

                        // The movement value is negative: price × quantity, e.g. 60 × 3 gives
                        // −180, with the quantity read from the detail after the modification
                        // above.
                        var purchaseItemMovement = new ItemMovement(itemMeasureunit, purchaseInvoiceDetail.Quantity, targetAccount.Name.ToString(), ItemMovementType.PurchaseBill, model.Number, purchaseInvoiceDetail.Price * purchaseInvoiceDetail2.Quantity * -1, CurrentUser.CurrentBranchId!.Value);
                        // Stamping happens before the movement joins the list saved after the
                        // loop.
                        await StampPurchaseMovementAsync(purchaseItemMovement, purchaseInvoiceDetail2);
                        itemMovements.Add(purchaseItemMovement);

                    }
                    else
                    {
                        // No matching detail, so a new detail is created with the line's inventory
                        // rows and attached to the invoice.
                        var purchaseInvoiceDetail3 = new PurchaseInvoicedetail(itemMeasureunit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice, inventoryDetails);
                        purchaseInvoice.PurchaseInvoicedetails.Add(purchaseInvoiceDetail3);
                        var purchaseItemMovement = new ItemMovement(itemMeasureunit, purchaseInvoiceDetail.Quantity, targetAccount.Name.ToString(), ItemMovementType.PurchaseBill, model.Number, purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity * -1, CurrentUser.CurrentBranchId!.Value);
                        await StampPurchaseMovementAsync(purchaseItemMovement, purchaseInvoiceDetail3);
                        itemMovements.Add(purchaseItemMovement);
                    }

                }
                else
                {
                    var inventoryDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();
                    var purchaseInvoiceDetail2 = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault();
                    // Old base quantity minus new base quantity, both measured with the current
                    // unit, e.g. 3 × 12 − 24 = 12.
                    var difference = purchaseInvoiceDetail2.Quantity * itemMeasureunit.Quantity - quantity;
                    // The decrease must fit within what is still available; with 10 available and
                    // a difference of 12 the edit is refused.
                    if (inventoryDetail.AvailableQuantity - difference < 0)
                        return Response.Fail(ResponseState.BadRequest, string.Format(Messages.saledAllItem, inventoryDetail.Item.Name));
                    // The new row carries the full new base quantity and recalculated unit costs.
                    inventoryDetails.Add(new InventoryDetail(inventory, itemMeasureunit.ItemId, quantity, purchasePrice * purchaseInvoice.ExchangeRate, 0
                        , purchaseInvoiceDetail.ExpiryDate, ItemState.Available, purchaseOutReduction, InventorySource.Purchase, null));



                    purchaseInvoiceDetail2!.Modify(itemMeasureunit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);

                    // The existing movement is changed in place rather than replaced, keeping its
                    // place in the movement history.
                    var oldMovement = FindPurchaseMovement(purchaseInvoiceDetail2, purchaseInvoice.Number);

                    oldMovement!.Modfiy(itemMeasureunit, purchaseInvoiceDetail.Quantity, targetAccount.Name.ToString(), model.Date, ItemMovementType.PurchaseBill, model.Number, purchaseInvoiceDetail.Price);
                }




            }
            var currencePrice = currencies.ExchangeRate;
            // These two values are computed from the model here, ahead of the classification
            // check.
            var totalPurchaseExpenses = model.PurchaseExpenses.Sum(c => c.Value);
            // Unpaid part of the invoice, e.g. total 1000 with 400 paid leaves 600.
            var reminder = model.TotalPurchaseLiby - model.PaidValue;

            // Ledger entries are written only for Actual; other classifications change stock and
            // the invoice without touching accounts.
            if (model.Classification == InvoiceClassification.Actual)
            {
                // Remainder of the stored invoice, taken before Modify replaces its totals.
                var oldPurchaseInvoiceReminder = purchaseInvoice.TotelLiby - purchaseInvoice.PaidValue;
                if (oldTargetAccount.Id != targetAccount.Id)
                {
                    // Only a positive old remainder is passed for correction on the previous
                    // account.
                    if (oldPurchaseInvoiceReminder > 0)
                    {
                        await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, oldTargetAccount, oldPurchaseInvoiceReminder, Messages.RecoveredPurchaseReminderAfterUpdate, Messages.PurchaseReminderAfterUpdate, OperationType.UpdatePurchaseBill);

                    }
                    // The new remainder is credited to the new target account with the
                    // after-update note and the old invoice number.
                    if (reminder > 0)
                    {
                        var calculateBalanceForPurchseInvoiceReminderModel = new CalculateBalanceModel() { AccountId = targetAccount.Id, ProcessType = AccountNature.Creditor, Value = reminder };
                        var newPurchaseInvoiceReminderBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceForPurchseInvoiceReminderModel);
                        var purchaseInvoiceReminderAccountDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id), 0, reminder, Messages.PurchaseReminderAfterUpdate, OperationType.UpdatePurchaseBill, purchaseInvoice.Number, newPurchaseInvoiceReminderBalance, targetAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                        await AddWalletStampedDetailAsync(purchaseInvoiceReminderAccountDetail);
                    }
                }
                else
                {
                    // Same account: only the new remainder is credited, under the model's number
                    // and the supplier purchase note.
                    if (reminder > 0)
                    {
                        var calculateBalanceForPurchseInvoiceReminderModel = new CalculateBalanceModel() { AccountId = targetAccount.Id, ProcessType = AccountNature.Creditor, Value = reminder };
                        var newPurchaseInvoiceReminderBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceForPurchseInvoiceReminderModel);
                        var purchaseInvoiceReminderAccountDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id), 0, reminder, Messages.SupplierPurchaseNote, OperationType.PurchaseBill, model.Number, newPurchaseInvoiceReminderBalance, targetAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                        await AddWalletStampedDetailAsync(purchaseInvoiceReminderAccountDetail);
                    }
                }
                // The total reduction is credited after conversion, e.g. 50 at a rate of 5 gives
                // 250.
                if (model.TotelReduction > decimal.Zero)
                {
                    var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");
                    // Uses the currency record's rate, not the invoice's stored rate.
                    var calculateBalanceEarnedDiscountAccountReminderModel = new CalculateBalanceModel() { AccountId = earnedDiscountAccount.Id, ProcessType = AccountNature.Creditor, Value = model.TotelReduction * currencies.ExchangeRate };
                    var newBalanceEarnedDiscountAccount = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceEarnedDiscountAccountReminderModel);
                    var earnedAccountDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id), decimal.Zero, model.TotelReduction * currencies.ExchangeRate, Messages.EarnedDiscountPurchase, OperationType.PurchaseBill, model.Number, newBalanceEarnedDiscountAccount, earnedDiscountAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);

                    await AddWalletStampedDetailAsync(earnedAccountDetail);
                }

                var purchasesForSaleAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");
                // Debits net plus reduction at the currency rate, e.g. (950 + 50) × 5 = 5000.
                var calculateBalanceForPurchsesReminderModel = new CalculateBalanceModel() { AccountId = purchasesForSaleAccount.Id, ProcessType = AccountNature.Debtor, Value = (model.TotelNet + model.TotelReduction) * currencePrice };
                var newPurchaseInvoiceBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceForPurchsesReminderModel);
                var purchaseAccountDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(purchasesForSaleAccount.Id), (model.TotelNet + model.TotelReduction) * currencePrice, 0, Messages.PurchaseInvoiceValue, OperationType.PurchaseBill, model.Number, newPurchaseInvoiceBalance, purchasesForSaleAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);

                await AddWalletStampedDetailAsync(purchaseAccountDetail);


                // Each expense produces a PurchaseExpense, a voucher paid from the payment account
                // and a debit on the expense's account.
                foreach (var purchaseExpense in model.PurchaseExpenses)
                {
                    var expense = await UnitOfWork.Expenses.FindAsync(purchaseExpense.Expense.Key);
                    // One unknown expense aborts the edit, even after earlier entries in this call
                    // were already added to the unit of work.
                    if (expense == null)
                        return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);
                    var newPurchaseExpense = new PurchaseExpense(expense, purchaseExpense.Value);
                    purchaseExpenses.Add(newPurchaseExpense);
                    // The account debited is the one linked to the expense record.
                    var earnedDiscountAccount = await UnitOfWork.Accounts.FindAsync(expense.AccountId);
                    var expenseBalanceModel = new CalculateBalanceModel() { AccountId = earnedDiscountAccount.Id, ProcessType = AccountNature.Debtor, Value = newPurchaseExpense.Value };
                    var newExpenseBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(expenseBalanceModel);
                    // A fresh number is fetched for each voucher, and it is also the reference
                    // number on the matching account detail.
                    var VoucherNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange);
                    var voucher = new Voucher(VoucherNumber, VoucherType.Exchange, DateTime.Now, newPurchaseExpense.Value, newPurchaseExpense.Value, 0, null, newExpenseBalance, null, null, earnedDiscountAccount, paymentAccount, user, null, OperationType.ExchangeVoucher, model.Number.ToString(), CurrentUser.CurrentBranchId!.Value!, false);
                    vouchers.Add(voucher);
                    var earnedExpenseAccountDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id), newPurchaseExpense.Value, 0, Messages.PurchaseExpenseNote + model.Number, OperationType.ExchangeVoucher, VoucherNumber, newExpenseBalance, earnedDiscountAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                    await AddWalletStampedDetailAsync(earnedExpenseAccountDetail);


                }
                // A payment credits the payment account and records a session detail for the
                // model's session.
                if (model.PaidValue > 0)
                {
                    var calculateBalanceForPaymantModel = new CalculateBalanceModel() { AccountId = paymentAccount.Id, ProcessType = AccountNature.Creditor, Value = model.PaidValue };
                    var paymentBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceForPaymantModel);
                    var paymentAccountDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id), 0, model.PaidValue, Messages.PaymentPurchaseNote, OperationType.PurchaseBill, model.Number, paymentBalance, paymentAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                    await AddWalletStampedDetailAsync(paymentAccountDetail);
                    await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, paymentAccount.Id, OperationType.PurchaseBill, model.PaidValue, model.Number));

                }
            }
            // Kept so the updated record can be persisted against the number the invoice had
            // before modification.
            int oldNumber = purchaseInvoice.Number;
            // Number, date, status, classification, exchange rate and total expenses are kept from
            // the stored invoice; if no new expenses were built, the existing expense list is
            // kept.
            purchaseInvoice.Modify(targetAccount, paymentAccount, currencies, user, inventory, purchaseInvoice.Number, model.TotelNet, model.TotalPurchaseLiby, model.NewExchangeRate, model.TotelReduction, purchaseInvoice.Date, model.SupplierInvoiceDate, purchaseInvoice.Status, model.Type, purchaseInvoice.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, purchaseInvoice.ExchangeRate, purchaseInvoice.TotelExpenses, purchaseInvoice.PurchaseInvoicedetails.ToList(), purchaseExpenses.Count == 0 ? purchaseInvoice.PurchaseExpenses.ToList() : purchaseExpenses, true);
            // Movements are stamped against current inventory balances before being added.
            await IxdaLor.ERP.Application.Services.ItemMovementBalanceStamper.StampAsync(
                    itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // Read before the first save, so it reflects inventory as stored at that moment.
            var totalInventoryPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
            // Adds the value of the new inventory rows held in the list at this point, quantity ×
            // unit purchase price.
            var totalInventoryDatils = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);
            // Persists the updated record with the invoice's next sequence value before the first
            // save.
            await purchaseInvoice.ToUpdatedDto(oldNumber).PersistAsync(purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);
            // The first save commits the invoice, detail, stock, movement and ledger changes.
            await UnitOfWork.CompleteAsync();
            // The history row uses the invoice number and the combined inventory value computed
            // above.
            var inventoryDetailAccountingHistory = new InventoryDetailAccountingHistory(OperationType.UpdatePurchaseBill, purchaseInvoice.Number, totalInventoryPrice + totalInventoryDatils);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountingHistory);

            // The second save commits only the history row, so it is written after the invoice
            // changes succeed.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();

        }
    }
}
