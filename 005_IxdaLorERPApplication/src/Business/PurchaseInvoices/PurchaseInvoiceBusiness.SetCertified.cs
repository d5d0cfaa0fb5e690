/*
 * Certifies an existing purchase invoice and posts its accounting and stock effects. It validates
 * permission and the financial write guard, then loads the invoice and each referenced entity,
 * returning a NotFound response at the first one missing. Each purchase expense produces an
 * exchange voucher and a debit entry, and each invoice detail updates last purchase prices on the
 * item's measure units. For Actual invoices it also builds inventory details and item movements,
 * then posts supplier, discount, purchase and payment entries. Vouchers, inventory details and
 * movements are gathered in lists and added only after the invoice is modified, and a single
 * CompleteAsync at the end commits them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public  partial class PurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Certifies the invoice identified by id using the values in model, and returns a
        /// success-create response once everything is committed.
        /// </summary>
        public async Task<Response> SetCertifiedAsync(InputModel model, Guid id)
        {
            // Checks the model against the EditPurchaseInvoice permission and returns the
            // validation response unchanged if the check fails.
            if (!await _validation.IsCorrectAsync(model, Core.EnumPermission.EditPurchaseInvoice))
                return _validation.Response;
            if (!WriteGuard.CanPerformFinancialOperation(out var guardResponse))
                return guardResponse;
            // Replaces model.Date with the ApplyCurrentTime result, so every account detail below
            // is dated with the adjusted value, while vouchers are stamped with DateTime.Now
            // instead.
            model.Date = ApplyCurrentTime(model.Date);
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
            if (purchaseInvoice is null)
                return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);
            // Each of these lookups returns a NotFound response with its own message before any
            // detail or supplier line is processed.
            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory is null)
                return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            if (paymentAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);
            var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            if (currencies is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

            // These lists collect the new rows so they can be added in bulk after
            // purchaseInvoice.Modify runs near the end.
            var inventoryDetails = new List<InventoryDetail>();
            var itemMovements = new List<ItemMovement>();
            var purchaseExpenses = new List<PurchaseExpense>();
            var vouchers = new List<Voucher>();
            // Every processed detail sets this to Received, so it keeps the enum default only when
            // the invoice has no details.
            var invoiceStatus = default(InvoiceStatus);

            // The selected currency's exchange rate converts detail prices, the discount and the
            // purchase value into the posting currency.
            var currencePrice = currencies.ExchangeRate;
            // Each expense line produces one Exchange voucher, whose accounts are the expense's
            // own account and the payment account, plus one debit entry on the expense account.
            foreach (var purchaseExpense in model.PurchaseExpenses)
            {
                var expense = await UnitOfWork.Expenses.FindAsync(purchaseExpense.Expense.Key);
                if (expense == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);
                var newPurchaseExpense = new PurchaseExpense(expense, purchaseExpense.Value);
                purchaseExpenses.Add(newPurchaseExpense);
                var expensesAccount = await UnitOfWork.Accounts.FindAsync(expense.AccountId);
                var calculateExpenseBalance = new CalculateBalanceModel
                {
                    AccountId = expensesAccount.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = newPurchaseExpense.Value
                };
                // Computes the expense account balance as it would stand after debiting this
                // expense value, and both the voucher and the entry store that balance.
                var expenseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateExpenseBalance);
                // The voucher number is fetched inside the loop and reused as the reference number
                // on the matching account detail, which links the voucher to its entry.
                var maxNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange);

                int VoucherNumber = maxNumber;
                var voucher = new Voucher(VoucherNumber,
                 VoucherType.Exchange, DateTime.Now, newPurchaseExpense.Value,
                 newPurchaseExpense.Value, 0, null, expenseNewBalance, null, null, expensesAccount, paymentAccount, user, null, OperationType.ExchangeVoucher, model.Number.ToString(), CurrentUser.CurrentBranchId!.Value, false);

                vouchers!.Add(voucher);
                // Record numbers are kept per account, so each entry asks for the maximum number
                // on its own account.
                var expenseAccountRecordNumber = await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id);
                //Debtor
                var expenseAccountDetail = new AccountDetail(expenseAccountRecordNumber, newPurchaseExpense.Value, 0,
                    $"{Messages.PurchaseExpenseNote}{model.Number}", OperationType.ExchangeVoucher, VoucherNumber,
                    expenseNewBalance, expensesAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);

                await AddWalletStampedDetailAsync(expenseAccountDetail);
            }
            // Walks the details already stored on the invoice and uses each one to refresh prices
            // and, for Actual invoices, to build stock rows.
            foreach (var purchaseInvoiceDetail in purchaseInvoice.PurchaseInvoicedetails)
            {
                var ex = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemMeasureUnit.ItemId);
                // The unit whose Quantity is 1 serves as the base unit, and an item without one
                // aborts the whole certification.
                var measureUnitLarg = ex.Where(m => m.Quantity == 1).FirstOrDefault();
                if (measureUnitLarg == null)
                {
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                }
                // This is the unit the detail was bought in, matched by its measure unit id among
                // the item's units.
                var measureUnitSmall = ex.FirstOrDefault(m => m.Id == purchaseInvoiceDetail.ItemMeasureUnitId);
                if (measureUnitSmall == null)
                {
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                }
                // With several units, the base unit gets the price per piece and the first unit
                // with Quantity above 1 gets the line price. For example, a box of 12 bought at 60
                // gives the base unit 60 / 12 = 5 and the box 60.
                if (ex.Count() > 1)
                {
                    var largItemMeasurement= ex.Where(m => m.Quantity > 1).FirstOrDefault();
                    measureUnitLarg.ModifyLastPurchasePrice(measureUnitSmall.Quantity > 1 ? purchaseInvoiceDetail.Price / measureUnitSmall.Quantity : purchaseInvoiceDetail.Price);
                    largItemMeasurement.ModifyLastPurchasePrice(measureUnitSmall.Quantity == 1 ?  purchaseInvoiceDetail.Price * measureUnitSmall.Quantity :  purchaseInvoiceDetail.Price);
                }
                else
                {
                    // With a single unit, the base unit takes the detail price, divided by the
                    // detail unit's quantity only when that quantity exceeds 1.
                    measureUnitLarg.ModifyLastPurchasePrice(measureUnitSmall.Quantity > 1 ? purchaseInvoiceDetail.Price / measureUnitSmall.Quantity : purchaseInvoiceDetail.Price);
                }
                var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.ItemMeasureUnit.MeasureUnitId, purchaseInvoiceDetail.ItemMeasureUnit.ItemId);
                if (itemMeasureUnit is null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                // Builds a working detail whose expense share is model.TotelExpenses weighted by
                // this line's value over the invoice total. For example, expenses 100 and a line
                // of 10 × 20 = 200 on a 1000 total give 100 × 200 / 1000 = 20. A zero invoice
                // total makes this decimal division throw DivideByZeroException.
                var newDetail = new PurchaseInvoicedetail(itemMeasureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction,
                    model.TotelExpenses * (purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity / purchaseInvoice.Totel),
                    purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate,purchaseInvoiceDetail.Reduction,purchaseInvoiceDetail.LibyPrice);

                // Only Actual invoices create inventory details and item movements, and other
                // classifications just set the status.
                if (model.Classification == InvoiceClassification.Actual)
                {
                    invoiceStatus = InvoiceStatus.Received;
                    // Converts the purchased quantity into smallest units. For example, 3 boxes of
                    // 12 gives 36 pieces.
                    var smallItemMeasureUnitQuantity = itemMeasureUnit.Quantity * newDetail.Quantity;
                    var purchasePrice = decimal.Zero;
                    // A quantity of zero or below creates no inventory detail and leaves
                    // purchasePrice at zero.
                    if (smallItemMeasureUnitQuantity > decimal.Zero)
                    {
                        // Net cost per piece after the line and total reductions. For example, 60
                        // × 3 = 180, less 6 and 12, gives 162 / 36 = 4.5. The stored price is then
                        // 4.5 × rate plus the expense share divided by 36.
                        purchasePrice = ((newDetail.Price * newDetail.Quantity) - purchaseInvoiceDetail.Reduction - newDetail.TotelReduction) / smallItemMeasureUnitQuantity;
                        // The last purchase price is the gross cost per piece, with no reductions
                        // and no currency conversion.
                        var lastpurchasePrice = (newDetail.Price * newDetail.Quantity) / smallItemMeasureUnitQuantity;
                        inventoryDetails.Add(new InventoryDetail(inventory, itemMeasureUnit.ItemId,
                                newDetail, smallItemMeasureUnitQuantity,
                                (purchasePrice * currencePrice) + (newDetail.TotalExpenses / smallItemMeasureUnitQuantity), newDetail.TotalExpenses / smallItemMeasureUnitQuantity, newDetail.ExpiryDate, ItemState.Available,lastpurchasePrice));
                    }

                    // The movement value is negated, so a purchase is recorded as a negative
                    // amount. It is the per-unit cost, including expenses, times the purchased pieces
                    // (smallest units).
                    var purchaseItemMovement = new ItemMovement(itemMeasureUnit, newDetail.Quantity,
                        targetAccount.Name.ToString(), ItemMovementType.PurchaseBill, model.Number,
                        ((purchasePrice * currencePrice) + (newDetail.TotalExpenses / smallItemMeasureUnitQuantity)) * smallItemMeasureUnitQuantity * decimal.MinusOne,
                        CurrentUser.CurrentBranchId!.Value);
                    // Stamps the movement with data from the working detail before it joins the
                    // list that is later balance-stamped and saved.
                    await StampPurchaseMovementAsync(purchaseItemMovement, newDetail);
                    itemMovements.Add(purchaseItemMovement);

                }
                else
                    invoiceStatus = InvoiceStatus.Received;
            }
            // Sums the model's expense lines. This differs from model.TotelExpenses, which drives
            // the per-detail distribution above.
            var totalExpenses = model.PurchaseExpenses.Sum(c => c.Value);
            // The part of the Liby total left unpaid. A zero or negative value posts no supplier
            // entry.
            var reminder = model.TotalPurchaseLiby - model.PaidValue;
            if (model.Classification == InvoiceClassification.Actual)
            {
                // Credits the supplier account only with the unpaid remainder, so a fully paid
                // invoice leaves the supplier untouched.
                if (reminder > decimal.Zero)
                {
                    var calculateSupplierBalance = new CalculateBalanceModel
                    {
                        AccountId = targetAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = reminder
                    };
                    var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateSupplierBalance);
                    var supplierAccountRecordNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
                    //Creditor
                    var supplierAccountDetail = new AccountDetail(supplierAccountRecordNumber, 0, reminder,
                        $"{Messages.SupplierPurchaseNote}",
                        OperationType.PurchaseBill, model.Number, supplierNewBalance, targetAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                    await AddWalletStampedDetailAsync(supplierAccountDetail);
                }
                if (model.TotelReduction > decimal.Zero)
                {
                    // Looks up the discount account by a fixed account number and credits it with
                    // the total reduction converted by the exchange rate.
                    var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");
                    var calculateDiscountsAccountBalance = new CalculateBalanceModel
                    {
                        AccountId = earnedDiscountAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = model.TotelReduction * currencies.ExchangeRate
                    };
                    var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateDiscountsAccountBalance);
                    var supplierAccountRecordNumber = await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id);
                    //Creditor
                    var supplierAccountDetail = new AccountDetail(supplierAccountRecordNumber, 0, model.TotelReduction * currencies.ExchangeRate,
                        $"{Messages.EarnedDiscountPurchase}",
                        OperationType.PurchaseBill, model.Number, supplierNewBalance, earnedDiscountAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                    await AddWalletStampedDetailAsync(supplierAccountDetail);
                }
                // Debits the account with the fixed number 40400001 for the value before
                // reduction. For example, a net of 900 with a reduction of 100 at rate 1 debits
                // 1000.
                var expensesAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");
                var calculateExpensesAccountBalance = new CalculateBalanceModel
                {
                    AccountId = expensesAccount.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = (model.TotelNet + model.TotelReduction) * currencePrice
                };
                var expenseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateExpensesAccountBalance);
                var expenseAccountRecordNumber = await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id);
                //Debtor
                var expenseAccountDetail = new AccountDetail(expenseAccountRecordNumber, (model.TotelNet + model.TotelReduction) * currencePrice, 0,
                    $"{Messages.PurchaseInvoiceValue}",
                    OperationType.PurchaseBill, model.Number, expenseNewBalance, expensesAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                await AddWalletStampedDetailAsync(expenseAccountDetail);

                // When expenses exist, one credit to the payment account covers the expenses plus
                // the paid value, and no session detail is recorded on this path.
                if (totalExpenses > decimal.Zero)
                {
                    var calculatePaymentAccountBalance = new CalculateBalanceModel
                    {
                        AccountId = paymentAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = totalExpenses + model.PaidValue
                    };
                    var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculatePaymentAccountBalance);
                    var paymentAccountRecordNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);
                    //Creditor
                    var paymentAccountDetail = new AccountDetail(paymentAccountRecordNumber, 0, totalExpenses + model.PaidValue,
                        $"{Messages.PaymentPurchaseAndExpensesNote}",
                        OperationType.PurchaseBill, model.Number, supplierNewBalance, paymentAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                    await AddWalletStampedDetailAsync(paymentAccountDetail);
                }
                else
                {
                    // Without expenses, the payment account is credited only for a positive paid
                    // value, and that payment is also recorded against model.SessionId as a
                    // session detail.
                    if (model.PaidValue > decimal.Zero)
                    {
                        var calculatePaymentAccountBalance = new CalculateBalanceModel
                        {
                            AccountId = paymentAccount.Id,
                            ProcessType = AccountNature.Creditor,
                            Value = model.PaidValue
                        };
                        var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculatePaymentAccountBalance);
                        var paymentAccountRecordNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);
                        //Creditor
                        var paymentAccountDetail = new AccountDetail(paymentAccountRecordNumber, 0, model.PaidValue,
                            $"{Messages.PaymentPurchaseNote}",
                            OperationType.PurchaseBill, model.Number, supplierNewBalance, paymentAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
                        await AddWalletStampedDetailAsync(paymentAccountDetail);
                        //Session Details
                        var sessionDetail = new SessionDetail(
                        model.SessionId,
                        paymentAccount.Id,
                        OperationType.PurchaseBill,
                        model.PaidValue,
                        model.Number
                    );
                        await UnitOfWork.SessionDetails.AddAsync(sessionDetail);
                    }
                }
            }
            // Keeps the number as it was before Modify so that ToUpdatedDto can be given it.
            var oldNumber = purchaseInvoice.Number;
            // Overwrites the invoice with the model's totals, the resolved entities, the status
            // from the loop and the new purchase expenses, while keeping its existing detail list
            // and supplier invoice date.
            purchaseInvoice.Modify(targetAccount, paymentAccount, currencies, user, inventory, purchaseInvoice.Number, model.TotelNet, model.TotalPurchaseLiby, model.NewExchangeRate,
                model.TotelReduction, model.Date, purchaseInvoice.SupplierInvoiceDate, invoiceStatus, model.Type, model.Classification,
                model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, currencies.ExchangeRate, model.TotelExpenses, purchaseInvoice.PurchaseInvoicedetails.ToList(), purchaseExpenses, true);
            await UnitOfWork.Vouchers.AddRangeAsync(vouchers);
            // Inventory details are added before stamping because StampAsync receives the
            // InventoryDetails repository alongside the movements.
            await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
            // Records an inventory value snapshot: the repository's LastPrice total plus the new
            // details' available quantity times purchase price.
            var previousPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.LastPrice);
            var currentPrice = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);
            var inventoryDetailAccountingHistory = new InventoryDetailAccountingHistory(OperationType.PurchaseBill, model.Number, previousPrice + currentPrice);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountingHistory);
            // Persists the updated-invoice DTO against the invoice id with the next sequence
            // number, inside the same unit of work.
            await purchaseInvoice.ToUpdatedDto(oldNumber).PersistAsync(
                aggregateId: purchaseInvoice.Id,
                sequence: purchaseInvoice.NextSequence(),
                currentUser: CurrentUser,
                unitOfWork: UnitOfWork);
            // Commits every change queued above in one call, so nothing is saved before this point
            // returns.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }
    }
}
