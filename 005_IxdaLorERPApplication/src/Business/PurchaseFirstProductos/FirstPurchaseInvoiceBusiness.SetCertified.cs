/*
 * Certifies an opening-stock purchase invoice. After the permission and write-guard checks, it
 * loads the invoice and the inventory, accounts, currency and user named in the input, and returns
 * NotFound at the first one missing. Each invoice line refreshes the last purchase prices on its
 * item's measure units. For an Actual classification, each line also yields an inventory detail
 * and an item movement, and the paid value is posted as a debit to the target account and a credit
 * to the account numbered "20200001". The invoice is then modified, stock rows and stamped
 * movements are queued, a history row and a user log are added, and CompleteAsync commits it all
 * at once.
 */
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos;


public partial class FirstPurchaseInvoiceBusiness : Business
{
    /// <summary>
    /// Any early return, including those inside the line loop, skips CompleteAsync, so price
    /// changes already made to measure units are not committed.
    /// </summary>
    public async Task<Response> SetCertifiedAsync(InputModel model, Guid id)
    {
        // ========== 1. التحقق من صحة البيانات والصلاحية ==========
        if (!await _validation.IsCorrectAsync(model, Core.EnumPermission.EditPurchaseInvoice))
            return _validation.Response;

        if (!WriteGuard.CanPerformFinancialOperation(out var guardResponse))
            return guardResponse;

        var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
        if (purchaseInvoice == null)
            return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory == null)
            return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
        if (paymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
        if (targetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);

        var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
        if (currencies == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

        var user = await UnitOfWork.Users.FindAsync(model.UserId);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // ========== 2. تجهيز البيانات ==========
        var inventoryDetails = new List<InventoryDetail>();
        var itemMovements = new List<ItemMovement>();
        var purchaseExpenses = new List<PurchaseExpense>();
        // This stays Initial when the invoice has no lines. Classification is fixed for the whole
        // call, so every loop pass writes the same status.
        var invoiceStatus = InvoiceStatus.Initial;
        
        // The currency's current rate converts the net unit price into stock cost. Expenses are
        // added afterwards without conversion.
        var currencePrice = currencies.ExchangeRate;

        foreach (var purchaseInvoiceDetail in purchaseInvoice.PurchaseInvoicedetails)
        {
            // The item's full list of measure units serves both checks below and the price update.
            var itemMeasureUnitList = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemMeasureUnit.ItemId);

            //تحديث آخر سعر شراء ووحدة القياس الأساسية|الخدمية

            var itemMeasureUnitOne = itemMeasureUnitList.Where(m => m.Quantity == 1).FirstOrDefault();

            // A unit whose Quantity is 1 counts as the item's base unit and must exist.
            if (itemMeasureUnitOne == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            var itemMeasureUni = itemMeasureUnitList.Where(m => m.Id == purchaseInvoiceDetail.ItemMeasureUnitId).FirstOrDefault();
            if (itemMeasureUni == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // Worked example: a line bought in a unit of Quantity 12 at price 60 gives the base
            // unit 60 / 12 = 5. The first larger unit gets the line price in both branches of the
            // condition that follows.
            if (Enumerable.Count(itemMeasureUnitList) > 1)
            {
                var itemMeasureUnitTow = itemMeasureUnitList.Where(m => m.Quantity > 1).FirstOrDefault();

                itemMeasureUnitOne.ModifyLastPurchasePrice(itemMeasureUni.Quantity > 1 ? purchaseInvoiceDetail.Price / itemMeasureUni.Quantity : purchaseInvoiceDetail.Price);
                itemMeasureUnitTow.ModifyLastPurchasePrice(itemMeasureUni.Quantity == 1 ? purchaseInvoiceDetail.Price * itemMeasureUni.Quantity : purchaseInvoiceDetail.Price);
            }
            else
                itemMeasureUnitOne.ModifyLastPurchasePrice(itemMeasureUni.Quantity > 1 ? purchaseInvoiceDetail.Price / itemMeasureUni.Quantity : purchaseInvoiceDetail.Price);


            // This unit's Quantity converts the line quantity into base units below.
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.ItemMeasureUnit.MeasureUnitId, purchaseInvoiceDetail.ItemMeasureUnit.ItemId);

            if (itemMeasureUnit == null)
                    return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            var purchaseInvoicedetail = new PurchaseInvoicedetail(itemMeasureUnit, purchaseInvoiceDetail.Quantity,
               purchaseInvoiceDetail.TotelReduction, (model.TotelExpenses * (purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity / purchaseInvoice.Totel)),
               purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);

            if (model.Classification == InvoiceClassification.Actual)
            {
                invoiceStatus = InvoiceStatus.Received;

                // Example: 3 units of Quantity 12 make 36 base units.
                var actualQuantity = itemMeasureUnit.Quantity * purchaseInvoicedetail.Quantity;
                var price = 0m;
                var unitExpenses = 0m;
                
                // If the base quantity is not positive, no inventory detail is created, but a
                // movement with a zero value is still added.
                if (actualQuantity > 0)
                {
                    // Net cost per base unit after both reductions. Example: (180 − 10 − 5) / 36 ≈
                    // 4.58.
                    price = (((purchaseInvoicedetail.Price * purchaseInvoicedetail.Quantity) - purchaseInvoiceDetail.Reduction) - purchaseInvoicedetail.TotelReduction)
                        / actualQuantity;

                    unitExpenses = purchaseInvoicedetail.TotalExpenses / actualQuantity;

                    // Price per base unit before reductions, e.g. 180 / 36 = 5.
                    var libyPrice = (purchaseInvoicedetail.Price * purchaseInvoicedetail.Quantity) / actualQuantity;
                    
                    // The stored purchase price is the converted net unit price plus the expense
                    // per base unit.
                    inventoryDetails.Add(new InventoryDetail(inventory, itemMeasureUnit.ItemId, purchaseInvoicedetail, actualQuantity,
                        (price * currencePrice) + (purchaseInvoicedetail.TotalExpenses / actualQuantity),
                        purchaseInvoicedetail.TotalExpenses / actualQuantity, purchaseInvoicedetail.ExpiryDate, ItemState.Available, libyPrice));
                }
                
                // The movement value is negative and is multiplied by the line quantity, not the
                // base quantity. Casting CurrentBranchId throws InvalidOperationException when it
                // is null.
                itemMovements.Add(new ItemMovement(itemMeasureUnit, purchaseInvoicedetail.Quantity, targetAccount.Name.ToString(),
                    ItemMovementType.FirstPeriodProductos, model.Number, ((((price * currencePrice) + unitExpenses) * purchaseInvoicedetail.Quantity) * -1),
                    (Guid)CurrentUser.CurrentBranchId));
            }
            else
                invoiceStatus = InvoiceStatus.Initial;
        }
        // Only Actual invoices touch the ledger. Both entries carry PaidValue, so the debit and
        // the credit are equal.
        if (model.Classification == InvoiceClassification.Actual)
        {
            // The target account's running balance is calculated as if PaidValue were debited.
            var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
            {
                AccountId = targetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.PaidValue,
            });

           

            // Each entry is numbered from the account's current maximum number and dated with the
            // model's date.
            var accountDetail = new AccountDetail(
                await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                model.PaidValue, decimal.Zero,
                Messages.BeginningInventoryValue,
                OperationType.StartedPurchaseBill,
                model.Number,
                supplierNewBalance,
                targetAccount,
                user,
                (Guid)CurrentUser.CurrentBranchId, model.Date);
            
           await AddWalletStampedDetailAsync(accountDetail, targetAccount);

            // The credit side is looked up by account number rather than taken from the model, and
            // its balance is calculated as a credit of the same value.
            var shareCapitalAccount = await UnitOfWork.Accounts.GetByNumberAsync("20200001");

            var purchasesForSaleNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
            {
                AccountId = shareCapitalAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.PaidValue,
            });

            var accountDetailPurchases = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(shareCapitalAccount.Id), decimal.Zero, model.PaidValue,
            Messages.FirstPurchasePriceValue,
            OperationType.StartedPurchaseBill, model.Number, purchasesForSaleNewBalance,
                shareCapitalAccount,
                user,
                (Guid)CurrentUser.CurrentBranchId, model.Date);
            
            await AddWalletStampedDetailAsync(accountDetailPurchases, shareCapitalAccount);

        }

        // The invoice keeps its own Number and SupplierInvoiceDate and takes the remaining fields
        // from the model. Both model.NewExchangeRate and the currency's current rate are passed,
        // and the expense list is always empty here.
        purchaseInvoice.Modify(targetAccount, paymentAccount, currencies, user, inventory, purchaseInvoice.Number,
            model.TotelNet, model.TotalPurchaseLiby,
            model.NewExchangeRate, model.TotelReduction, model.Date, purchaseInvoice.SupplierInvoiceDate,
            invoiceStatus, model.Type,
            model.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue,
            currencies.ExchangeRate, model.TotelExpenses, purchaseInvoice.PurchaseInvoicedetails.ToList(),
            purchaseExpenses, true);



        // New stock rows are queued before the movements are stamped, and the stamped movements
        // are queued after.
        await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
        await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

        // The history value is the average-cost inventory price plus the sum of quantity ×
        // purchase price over the rows created in this call.
        var inventoriesPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

        var allPurchasePrice = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);

        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(new InventoryDetailAccountingHistory(OperationType.StartedPurchaseBill, model.Number,
            (allPurchasePrice + inventoriesPrice)));

        // The log entry records an Add for this invoice's number under the current user.
        await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Add,
            string.Format(Messages.InsertMessageNumber, "فاتورة شراء ( بضاعة أول المدة) ", purchaseInvoice.Number), null));

        // This single commit persists the invoice changes, the ledger entries, stock rows,
        // movements, history row and log together.
        await UnitOfWork.CompleteAsync();
        return Response.SuccessCreate();
    }
}
