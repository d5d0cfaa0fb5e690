/*
 * Records a certified purchase invoice and every posting it causes, all in one call. It normalises
 * the date, runs the permission and validation checks, and loads the inventory, accounts, currency
 * and user. Any lookup that fails or belongs to another department ends the call early. Each
 * purchase expense gets an exchange voucher and a debit ledger line. Each detail line updates the
 * item's unit prices, and Actual invoices also add stock and item movements. For Actual invoices
 * it then posts the supplier, discount, purchase and payment ledger lines, and it saves twice so
 * the inventory value history is written after the invoice.
 */
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness
        : Business
    {
        public async Task<Response> CreateCertifiedAsync(InputModel model)
        {
            // The date is normalised first because the precondition check below validates this
            // same value against the allowed date window.
            model.Date = ApplyCurrentTime(model.Date);

            // Apply precondition permission and date window validation
            var preconditionError = await EnsurePreconditionsAsync(EnumPermission.AddPurchaseInvoice, model.Date);
            // A non-null result is an already built failure response, so the method returns it
            // unchanged.
            if (preconditionError is not null)
                return preconditionError.Value;

            // On failure the validator's own Response is returned, so its messages reach the
            // caller unchanged.
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddPurchaseInvoice))
                return _validation.Response;


            // 1. Get inventory

            Inventory? inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory is null)
                return Response.Fail(state: ResponseState.NotFound, Messages.InventoryNotFound);

            // Ownership is checked against the inventory's department, and the same out variable
            // is reused for the two account checks below.
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var ownershipError))
                return ownershipError;

            // 2. Get Payment Method (Account)
            Account? paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            if (paymentAccount is null)
                return Response.Fail(state: ResponseState.NotFound, Messages.PaymentMethodNotFound);

            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out ownershipError))
                return ownershipError;

            // 3. Get Account to reflect invoice on
            Account? targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount is null)
                return Response.Fail(state: ResponseState.NotFound, Messages.AccountsNotFound);

            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out ownershipError))
                return ownershipError;

            // 4. Get Currency
            Currency? currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            if (currencies is null)
                return Response.Fail(state: ResponseState.NotFound, Messages.CurrencyNotFound);

            // 6. Get User
            User? user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return Response.Fail(state: ResponseState.NotFound, Messages.CurrentUserNotFound);

            // get invoice number
            int invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();

            //the purchase invoice details
            List<Core.Entities.PurchaseInvoices.PurchaseInvoicedetail> purchaseInvoicedetails = new();

            // the inventory details
            List<InventoryDetail> inventoryDetails = new();

            // the history of item movements
            List<ItemMovement> itemMovements = new();

            // purchase expenses
            List<Core.Entities.PurchaseExpenses.PurchaseExpense> purchaseExpenses = new();

            // vouchers
            List<Voucher> vouchers = new();

            // status
            InvoiceStatus invoiceStatus = InvoiceStatus.Received;

            // The currency's stored exchange rate, not model.NewExchangeRate, scales the unit
            // costs and the purchase-account leg below.
            decimal currencePrice = currencies.ExchangeRate;
            // add new purchase expenses
            foreach (var purchaseExpense in model.PurchaseExpenses)
            {
                // Each expense is resolved by its Key, and a missing one fails the whole call
                // partway through the loop.
                Expense? expense = await UnitOfWork.Expenses.FindAsync(purchaseExpense.Expense.Key);

                if (expense == null)
                    return Response.Fail(state: ResponseState.NotFound, Messages.ExpenseNotFound);
                // The entity pairs the stored expense with the value entered on the invoice, and
                // the list goes into the invoice at the end.
                Core.Entities.PurchaseExpenses.PurchaseExpense newPurchaseExpense = new(expense, purchaseExpense.Value);

                purchaseExpenses.Add(newPurchaseExpense);

                // get account
                Account? expensesAccount = await UnitOfWork.Accounts.FindAsync(expense.AccountId);

                // apply new value
                CalculateBalanceModel expenseBalanceModel = new() { AccountId = expensesAccount!.Id, ProcessType = AccountNature.Debtor, Value = newPurchaseExpense.Value };
                // The returned balance is stored on both the voucher and the ledger line, so each
                // records the balance after this debit.
                decimal expenseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(expenseBalanceModel);

                // insert voucher
                var ex = await UnitOfWork.Vouchers.GetMaxNumberAsync(Core.Models.Enums.Vouchers.VoucherType.Exchange);
                // The voucher's debit and credit both equal the expense value, running between the
                // expense account and the payment account. It is dated DateTime.Now while the
                // ledger line uses model.Date, and the invoice number is kept as text.
                Voucher voucher = new
                    (ex, Core.Models.Enums.Vouchers.VoucherType.Exchange,
                    DateTime.Now, newPurchaseExpense.Value, newPurchaseExpense.Value, 0,
                    null, expenseNewBalance, null, null, expensesAccount,
                    paymentAccount, user, null, OperationType.ExchangeVoucher, "" + invoiceNumber, (Guid)CurrentUser.CurrentBranchId!, false);
                // Vouchers are only collected here and are added to the unit of work in one batch
                // near the end.
                vouchers.Add(voucher);

                // insert into the account details 
                var max = await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id);
                // The per-account next number is fetched each time, and the exchange-voucher
                // number ex is the line's reference, tying the ledger line to its voucher.
                AccountDetail detail = new(max, newPurchaseExpense.Value, 0,
                    "" + Messages.PurchaseExpenseNote + invoiceNumber,
                    OperationType.ExchangeVoucher, ex, expenseNewBalance, expensesAccount, user, (Guid)CurrentUser.CurrentBranchId!, model.Date);

                // wallet stamp the expense-creation leg
                await AddWalletStampedDetailAsync(detail);
            }


            // adding the remaing field here
            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                // All units of the item are loaded once and then searched in memory for the base
                // unit, the entered unit and a pack unit.
                var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);

                // The base unit is the one holding a single piece (Quantity 1), and an item
                // without one is rejected.
                var measureUnit = itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault();

                if (measureUnit == null)
                {
                    return Response.Fail(state: ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                }

                // This is the unit the line was entered in, and it must be one of the item's own
                // units.
                var itemMeasureUnit = itemMeasureUnits.FirstOrDefault(m => m.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId);

                if (itemMeasureUnit == null)
                {
                    return Response.Fail(state: ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                }

                // With several units the first unit of Quantity above 1 is treated as the pack,
                // and one must exist.
                if (itemMeasureUnits.Count() > 1)
                {
                    var measureUnitWohtQuantityMoreThenOne = itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault();

                    if (measureUnitWohtQuantityMoreThenOne == null)
                    {
                        return Response.Fail(state: ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                    }

                    // A sale price of 0 on the line means keep the current price, so only non-zero
                    // entries overwrite.
                    measureUnit.ModifyPrice(
                        purchaseInvoiceDetail.PiceSalePrice == 0 ? measureUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? measureUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? measureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);

                    // modify item last purchase price
                    measureUnit.ModifyLastPurchasePrice(itemMeasureUnit.Quantity > 1 ? purchaseInvoiceDetail.Price / itemMeasureUnit.Quantity : purchaseInvoiceDetail.Price);

                    // Box prices follow the same rule, where 0 keeps the pack unit's existing
                    // first, second or third price.
                    measureUnitWohtQuantityMoreThenOne.ModifyPrice(
                                              purchaseInvoiceDetail.BoxSalePrice == 0 ? measureUnitWohtQuantityMoreThenOne.Price : purchaseInvoiceDetail.BoxSalePrice
                                              , purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? measureUnitWohtQuantityMoreThenOne.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice
                                              , purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? measureUnitWohtQuantityMoreThenOne.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);

                    // modify item last purchase price
                    measureUnitWohtQuantityMoreThenOne.ModifyLastPurchasePrice(itemMeasureUnit.Quantity == 1 ? purchaseInvoiceDetail.Price * itemMeasureUnit.Quantity : purchaseInvoiceDetail.Price);
                }
                else
                {
                    // With one unit only, that unit is also the base, so just its piece prices and
                    // last purchase price are updated.
                    measureUnit.ModifyPrice(
                        purchaseInvoiceDetail.PiceSalePrice == 0 ? measureUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? measureUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? measureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                 
                    // modify item last purchase price
                    measureUnit.ModifyLastPurchasePrice(itemMeasureUnit.Quantity > 1 ? purchaseInvoiceDetail.Price / itemMeasureUnit.Quantity : purchaseInvoiceDetail.Price);
                }

                // The unit is fetched again by unit and item id, and this entity becomes the
                // invoice detail's unit.
                var newItemMeasureUnit = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);

                if (newItemMeasureUnit is null)
                {
                    return Response.Fail(state: ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                }

                // The detail is built from the line's own figures, and its Price and Quantity stay
                // in the entered unit, not in pieces.
                Core.Entities.PurchaseInvoices.PurchaseInvoicedetail newInvoicedetail =
                new
                (
                    newItemMeasureUnit,
                    purchaseInvoiceDetail.Quantity,
                    purchaseInvoiceDetail.TotelReduction,
                    purchaseInvoiceDetail.Expenses,
                    purchaseInvoiceDetail.Price,
                    purchaseInvoiceDetail.ExpiryDate,
                    purchaseInvoiceDetail.Reduction,
                    purchaseInvoiceDetail.LibyPrice
                );

                purchaseInvoicedetails.Add(newInvoicedetail);

                // Only Actual invoices move stock, and every branch leaves invoiceStatus at
                // Received.
                if (model.Classification == InvoiceClassification.Actual)
                {
                    invoiceStatus = InvoiceStatus.Received;

                    // The quantity is converted to pieces: 10 boxes of a 6-piece unit give 60.
                    decimal quantity = newItemMeasureUnit.Quantity
                        * newInvoicedetail.Quantity;

                    decimal purchasePrice = 0;

                    // The guard keeps the divisions by quantity from running when it is 0, and
                    // then no inventory detail is added.
                    if (quantity > 0)
                    {
                        // The net cost per piece is worked out here: price 12, quantity 10, line
                        // reduction 2 and total reduction 10 on 60 pieces give (120 - 2 - 10) / 60
                        // = 1.8.
                        purchasePrice = (newInvoicedetail.Price * newInvoicedetail.Quantity
                            - purchaseInvoiceDetail.Reduction - newInvoicedetail.TotelReduction) / quantity;

                        // The gross price per piece is taken before reductions, so 120 / 60 = 2 in
                        // the same example.
                        var price = newInvoicedetail.Price * newInvoicedetail.Quantity / quantity;

                        // Stock cost per piece is the net cost times the rate plus the line's
                        // expenses per piece: 1.8 × 1 + 30 / 60 = 2.3.
                        InventoryDetail inventoryDetail = new(
                            inventory,
                            newItemMeasureUnit.ItemId,
                            newInvoicedetail,
                            quantity,
                            purchasePrice * currencePrice + newInvoicedetail.TotalExpenses / quantity,
                            newInvoicedetail.TotalExpenses / quantity,
                            newInvoicedetail.ExpiryDate,
                            ItemState.Available,
                            price);

                        inventoryDetails.Add(inventoryDetail);
                    }

                    // The movement counts the entered units, not pieces, and its value is the
                    // negated total stock cost: 2.3 × 60 × -1 = -138.
                    ItemMovement purchaseItemMovement = new
                    (
                        newItemMeasureUnit,
                        newInvoicedetail.Quantity,
                        targetAccount.Name.ToString(),
                        ItemMovementType.PurchaseBill,
                        invoiceNumber,
                        (purchasePrice * currencePrice + newInvoicedetail.TotalExpenses / quantity) * quantity * -1,
                        (Guid)CurrentUser.CurrentBranchId!
                    );

                    // Each movement is stamped against its own detail before it is collected, and
                    // the batch stamping further down is a separate step.
                    await StampPurchaseMovementAsync(purchaseItemMovement, newInvoicedetail);

                    itemMovements.Add(purchaseItemMovement);
                }
                else
                {
                    invoiceStatus = InvoiceStatus.Received;
                }
            }


            // The sum of all expense values, which decides which payment branch runs below.
            var totalExpenses = model.PurchaseExpenses.Sum(c => c.Value);
            // The unpaid remainder is owed to the supplier: 1000 purchased with 400 paid leaves
            // 600.
            decimal reminder = model.TotalPurchaseLiby - model.PaidValue;

            // if purchase invoice transation , add supplier as a credit 
            if (model.Classification == InvoiceClassification.Actual)
            {
                // if the remaining value is bigger than 0 , add supplier as a credit 
                if (reminder > 0)
                {
                    // The supplier is credited only with a positive remainder, so paying in full
                    // or overpaying posts no supplier line.
                    CalculateBalanceModel supplierBalanceModel = new() { AccountId = targetAccount.Id, ProcessType = AccountNature.Creditor, Value = reminder };
                    decimal supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(supplierBalanceModel);

                    int maxN = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

                    AccountDetail supplierDetail = new(maxN, 0, reminder,
                        "" + Messages.SupplierPurchaseNote,
                        OperationType.PurchaseBill, invoiceNumber, supplierNewBalance, targetAccount, user, (Guid)CurrentUser.CurrentBranchId!, model.Date);

                    await AddWalletStampedDetailAsync(supplierDetail);
                }

                // if discount > 0
                if (model.TotelReduction > 0)
                {
                    // The earned-discount account is looked up by its fixed account number and is
                    // dereferenced without a null check.
                    Account? earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");

                    // The invoice reduction is multiplied by the currency's exchange rate before
                    // it is credited.
                    CalculateBalanceModel discountBalanceModel = new() { AccountId = earnedDiscountAccount!.Id, ProcessType = AccountNature.Creditor, Value = model.TotelReduction * currencies.ExchangeRate };
                    decimal supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(discountBalanceModel);

                    int maxN = await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id);

                    AccountDetail supplierDetail = new(maxN, 0, model.TotelReduction * currencies.ExchangeRate,
                        "" + Messages.EarnedDiscountPurchase,
                        OperationType.PurchaseBill, invoiceNumber, supplierNewBalance, earnedDiscountAccount, user, (Guid)CurrentUser.CurrentBranchId!, model.Date);

                    await AddWalletStampedDetailAsync(supplierDetail);
                }
                // get purchase account , the account used to add the purchases as any purchase invoice 
                Account? expensesAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");

                // apply new value
                CalculateBalanceModel expenseBalanceModel = new() { AccountId = expensesAccount!.Id, ProcessType = AccountNature.Debtor, Value = (model.TotelNet + model.TotelReduction) * currencePrice };
                decimal expenseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(expenseBalanceModel);

                // insert into the account details 
                var max = await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id);
                // This debit covers the gross value, while the supplier, discount and payment
                // credits are each posted as separate lines.
                AccountDetail detail = new(max, (model.TotelNet + model.TotelReduction) * currencePrice, 0,
                    "" + Messages.PurchaseInvoiceValue,
                    OperationType.PurchaseBill, invoiceNumber, expenseNewBalance, expensesAccount, user, (Guid)CurrentUser.CurrentBranchId!, model.Date);

                // wallet stamp the invoice-value purchase leg
                await AddWalletStampedDetailAsync(detail);


                // than add the payment as credit from payment account method
                if (totalExpenses > 0)
                {
                    // When expenses exist, the expenses and the paid value are credited in one
                    // line: 50 of expenses with 400 paid gives 450.
                    CalculateBalanceModel paymentMethodBalanceModel = new() { AccountId = paymentAccount.Id, ProcessType = AccountNature.Creditor, Value = totalExpenses + model.PaidValue };
                    decimal paymentMethodNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentMethodBalanceModel);

                    int maxPaymentAccount = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);

                    AccountDetail paymentMethodDetail = new(maxPaymentAccount, 0, totalExpenses + model.PaidValue,
                      "" + Messages.PaymentPurchaseAndExpensesNote,
                      OperationType.PurchaseBill, invoiceNumber, paymentMethodNewBalance, paymentAccount, user, (Guid)CurrentUser.CurrentBranchId!, model.Date);

                    await AddWalletStampedDetailAsync(paymentMethodDetail);
                }
                else
                {
                    // Without expenses, the payment account is credited only when something was
                    // paid, so a zero payment posts nothing.
                    if (model.PaidValue > 0)
                    {
                        CalculateBalanceModel paymentMethodBalanceModel = new() { AccountId = paymentAccount.Id, ProcessType = AccountNature.Creditor, Value = model.PaidValue };
                        decimal paymentMethodNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentMethodBalanceModel);

                        int maxPaymentAccount = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);

                        AccountDetail paymentMethodDetail = new(maxPaymentAccount, 0, model.PaidValue,
                          "" + Messages.PaymentPurchaseNote,
                          OperationType.PurchaseBill, invoiceNumber, paymentMethodNewBalance, paymentAccount, user, (Guid)CurrentUser.CurrentBranchId!, model.Date);

                        await AddWalletStampedDetailAsync(paymentMethodDetail);

                        // The session detail is written only in this branch, so a payment made
                        // together with expenses adds no session detail.
                        SessionDetail sessionDetail = new(model.SessionId, paymentAccount.Id, OperationType.PurchaseBill
                            , model.PaidValue, invoiceNumber);

                        await UnitOfWork.SessionDetails.AddAsync(sessionDetail);
                    }
                }

            }

            // The invoice is built last so it can take the collected detail and expense lists
            // along with the header figures from the model.
            Core.Entities.PurchaseInvoices.PurchaseInvoice purchaseInvoice
                = new(
                    targetAccount,
                    paymentAccount,
                    currencies,
                    user,
                    inventory,
                    invoiceNumber,
                    model.TotelNet,
                    model.TotalPurchaseLiby,
                    model.NewExchangeRate,
                    model.TotelReduction,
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
                    purchaseExpenses,
                    true);

            // The vouchers, the invoice and the inventory details are added to the unit of work
            // before the movements are stamped.
            await UnitOfWork.Vouchers.AddRangeAsync(vouchers);
            await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);

            await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);

            // Movements are stamped in one batch against the inventory details repository after
            // the new details have been added to it.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails, default);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // The total inventory value is read before the first save, and the value of the new
            // details is added to it separately below.
            decimal totalInventoryPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(Core.Models.Enums.InventoryDetails.CalculationType.RealPrice);
            // The new stock is valued at available quantity times the per-piece purchase price
            // from each detail.
            decimal totalNewInventoryDetails = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);

            // The department is set from the current branch before the creation events are
            // published, so they carry it.
            purchaseInvoice.SetDepartmentId((Guid)CurrentUser.CurrentBranchId!);
            await PublishCreationEventsAsync(purchaseInvoice);

            // The first save persists the invoice, the postings, the stock and the movements
            // together.
            await UnitOfWork.CompleteAsync();

            // The history entry records the inventory value after this purchase under the invoice
            // number.
            InventoryDetailAccountingHistory inventoryDetailAccountingHistory
                = new
                (
                    OperationType.PurchaseBill,
                    invoiceNumber,
                    totalNewInventoryDetails + totalInventoryPrice
                );

            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountingHistory);
            // The second save stores only the history entry, so a failure here leaves the invoice
            // from the first save in place.
            await UnitOfWork.CompleteAsync();

            // Success carries no data, so a caller gets no invoice number or id back.
            return Response.SuccessCreate();


        }
    }
}
