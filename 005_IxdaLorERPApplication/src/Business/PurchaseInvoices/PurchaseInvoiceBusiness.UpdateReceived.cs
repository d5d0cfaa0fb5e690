/*
 * Receives a purchase invoice. After permission, ownership and status checks it loads the supplier
 * account, user, currency, inventory and payment account, then builds a voucher and posts a debit
 * entry to the expense account for each purchase expense. It rebuilds every invoice line with its
 * share of the expenses and a local-currency unit cost and updates last purchase prices. For lines
 * with a positive base quantity it also creates an inventory detail and a negative-valued item
 * movement. It then posts supplier, discount, purchase and payment entries, modifies the invoice,
 * stores vouchers, inventory details, stamped movements and a valuation history row, and commits
 * once through CompleteAsync.
 */
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using OutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.OutputModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;


namespace IxdaLor.ERP.Application.Business.PurchaseInvoices;

public partial class PurchaseInvoiceBusiness
{
    /// <summary>
    /// Each failed lookup or check returns a failure response at once, so CompleteAsync at the end
    /// is reached only after every lookup and line has passed.
    /// </summary>
    public async Task<Response<OutputModel>> UpdateAsync(Guid id, ReceivedEditModel model)
    {
        // A non-empty precondition result is itself the failure response, returned unchanged.
        var precondition = await this.EnsurePreconditionsAsync(EnumPermission.EditPurchaseInvoice, null);
        if (precondition.HasValue) return precondition.Value;

        var purchaseInvoice = await this.UnitOfWork.PurchaseInvoice.FindAsync(id, true);
        if (purchaseInvoice is null) return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

        // The ownership check compares the invoice's department and supplies its own failure
        // response through the out parameter.
        if (!this.WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownershipFail)) return ownershipFail;

        // An invoice already in Received status is refused with Conflict, so receiving the same
        // invoice a second time cannot post its expenses, stock and ledger entries twice.
        if (purchaseInvoice.Status == InvoiceStatus.Received)
            return Response.Fail(ResponseState.Conflict, Messages.InvoiceStatusItWasChanged);

        var targetAccount = await this.UnitOfWork.Accounts.FindAsync(purchaseInvoice.TargetAccountId);
        if (targetAccount is null) return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);

        var user = await this.UnitOfWork.Users.FindAsync(model.UserId);
        if (user is null) return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

        var curancy = await this.UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
        if (curancy is null) return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

        var inventory = await this.UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory is null) return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);

        // The payment method is an account; it is the wallet credited for the paid value and
        // expenses further down.
        var wallet = await this.UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
        if (wallet is null) return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        // The total is read before Modify and handed to it as the old total.
        var oldTotel = purchaseInvoice.Totel;
        // These lists collect new rows while the loops run; they are added to the repositories
        // only after all lines and entries are built.
        List<PurchaseExpense> purchaseExpenses = [];
        List<ItemMovement> itemMovements = [];
        List<PurchaseInvoicedetail> purchaseInvoicedetails = [];
        List<Voucher> vouchers = [];
        List<InventoryDetail> inventoryDetails = [];

        #region PurchaseExpenses
        // Each expense yields a PurchaseExpense, an Exchange voucher and a debit entry on the
        // expense's own account for the expense value.
        foreach (var item in model.PurchaseExpenses)
        {

            var expense = await this.UnitOfWork.Expenses.FindAsync(item.Expense.Key);
            if (expense is null) return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);

            PurchaseExpense newPurchaseExpense = new(expense, item.Value);
            purchaseExpenses.Add(newPurchaseExpense);

            // The expense account is assumed to exist; a missing one is not turned into a NotFound
            // response like the other lookups.
            var ExpenseAccount = await this.UnitOfWork.Accounts.FindAsync(expense.AccountId);
            var cloneNewDetail = new CalculateBalanceModel
            {
                AccountId = ExpenseAccount!.Id,
                ProcessType = AccountNature.Debtor,
                Value = newPurchaseExpense.Value,
            };
            // The balance is computed before the entry is added, and that value is stored both on
            // the voucher and on the ledger entry.
            var newBalance = await this.UnitOfWork.AccountDetails.CalculateNewBalance(cloneNewDetail);
            // The same voucher number is used for the voucher and as the operation number of the
            // ledger entry, which links the two.
            var newNumberOperations = await this.UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange);

            var voucher = new Voucher(
              newNumberOperations,
              VoucherType.Exchange,
              DateTime.Now,
              newPurchaseExpense.Value,
              newPurchaseExpense.Value,
              0,
              null,
              newBalance,
              null,
              null,
              ExpenseAccount!,
              wallet,
              user!,
              null,
              OperationType.PurchaseBill,
              purchaseInvoice.Number.ToString(),
              this.CurrentUser.CurrentBranchId!.Value
              );
            vouchers.Add(voucher);
            // Ledger entry numbers are per account, so the maximum is read for the expense account
            // rather than for the wallet.
            var newMaxNumberForAccountPaymentOperation = await this.UnitOfWork.AccountDetails.GetMaxNumber(ExpenseAccount!.Id);
            await this.AddWalletStampedDetailAsync(new(newMaxNumberForAccountPaymentOperation,
                  newPurchaseExpense.Value, 0, $"{Messages.PurchaseExpenseNote}{purchaseInvoice.Number}",
                 OperationType.PurchaseBill, newNumberOperations, newBalance, ExpenseAccount, user!,
                  this.CurrentUser.CurrentBranchId!.Value, purchaseInvoice.Date));
        }
        #endregion
        //حساب صافي الفاتورة بالدولار
        decimal totelReductionAfterExchangeRate = purchaseInvoice.PurchaseInvoicedetails.Sum(i => i.Reduction);
        // Line reductions are converted with the invoice's exchange rate and added back to the
        // local total. Example: TotelLiby 1400, reductions 10, rate 5 gives 1450.
        decimal totelLiby = (purchaseInvoice.TotelLiby + totelReductionAfterExchangeRate * purchaseInvoice.ExchangeRate);
        //النسبة المئوية
        decimal exchangeRatePercenteg = Decimal.Round(totelLiby, 4) / purchaseInvoice.Totel;
        // The expense total from the request decides below whether the wallet is credited for
        // expenses plus payment or for the payment alone.
        decimal totelCost = model.TotelExpenses;

        #region PurchaseInvoiceDetails
        // Each existing line is replaced by a new detail built from it; the new details are passed
        // to Modify after the loop.
        foreach (var purchaseInvoiceDetail in purchaseInvoice.PurchaseInvoicedetails)
        {
            var itemMeasureUnits = await this.UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemMeasureUnit.ItemId);
            // The base unit is the one whose Quantity is 1. An item without one fails the whole
            // request.
            var ItemMeasureUnitDefault = itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault();
            if (ItemMeasureUnitDefault is null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
            // This is the unit the line was bought in, matched by measure unit and item.
            var ItemMeasureUnit = itemMeasureUnits.FirstOrDefault(m => m.MeasureUnitId == purchaseInvoiceDetail.ItemMeasureUnit.MeasureUnitId &&
                                                                               m.ItemId == purchaseInvoiceDetail.ItemMeasureUnit.ItemId);
            if (ItemMeasureUnit is null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
            if (itemMeasureUnits.Count() > 1)
            {
                var notDefualt=itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault();
                // The base unit's last price is per single piece. Example: a box of 12 bought at
                // 60 sets the base price to 5, while a line bought in the base unit keeps its
                // price.
                ItemMeasureUnitDefault.ModifyLastPurchasePrice(ItemMeasureUnit.Quantity>1? purchaseInvoiceDetail.Price /
                    ItemMeasureUnit.Quantity: purchaseInvoiceDetail.Price );
                notDefualt!.ModifyLastPurchasePrice(ItemMeasureUnit.Quantity == 1?
                    purchaseInvoiceDetail.Price * ItemMeasureUnit.Quantity : purchaseInvoiceDetail.Price);
            }
            else
            {
                // With only one unit the base unit's price is set the same way, divided down when
                // the bought unit holds more than one piece.
                ItemMeasureUnitDefault.ModifyLastPurchasePrice(ItemMeasureUnit.Quantity>1? purchaseInvoiceDetail.Price /
                 ItemMeasureUnit.Quantity: purchaseInvoiceDetail.Price);
            }

            // The bought unit is loaded again through the repository, and this instance is the one
            // attached to the new detail and its movement.
            var itemMeasureUnitById= await this.UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.ItemMeasureUnit.MeasureUnitId,
                                                                               purchaseInvoiceDetail.ItemMeasureUnit.ItemId);
            if (itemMeasureUnitById is null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
            // The expense share is TotelExpenses times the line's share of Totel. Example: 30
            // expenses, price 10, quantity 6 and Totel 300 gives 6. The last argument is the local
            // unit price less the converted reduction per piece: 10 × 4.8333 − 10 × 5 / 6 = 40.
            PurchaseInvoicedetail newPurchaseInvoiceDetail = new(itemMeasureUnitById,
                                                                purchaseInvoiceDetail.Quantity,
                                                                purchaseInvoiceDetail.TotelReduction,
                                                                (model.TotelExpenses * ((purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity) / purchaseInvoice.Totel)),
                                                                purchaseInvoiceDetail.Price,
                                                                purchaseInvoiceDetail.ExpiryDate,
                                                                purchaseInvoiceDetail.Reduction,
                                                                ((purchaseInvoiceDetail.Price * exchangeRatePercenteg ) - (purchaseInvoiceDetail.Reduction *
                                                                purchaseInvoice.ExchangeRate / purchaseInvoiceDetail.Quantity)));
            purchaseInvoicedetails.Add(newPurchaseInvoiceDetail);
            // Quantity is converted to base units. Example: 6 boxes of 12 give 72.
            decimal totelQuantity = itemMeasureUnitById.Quantity * newPurchaseInvoiceDetail.Quantity;
            // A line whose base quantity is not positive keeps its new detail but adds no stock
            // row or movement. This also keeps the per-unit divisions below from dividing by zero.
            if (totelQuantity > 0)
            {
                // Net cost per base unit in invoice currency: gross line value minus both
                // reduction fields, divided by the base quantity.
                decimal realCostForQuantity = ((newPurchaseInvoiceDetail.Price * newPurchaseInvoiceDetail.Quantity) -
                                                         purchaseInvoiceDetail.Reduction - newPurchaseInvoiceDetail.TotelReduction) / totelQuantity;
                // This is the gross line value per base unit, before reductions and without
                // conversion.
                decimal realExpenses = (newPurchaseInvoiceDetail.Price  * newPurchaseInvoiceDetail.Quantity/ totelQuantity);

                // The stored purchase price is the net unit cost converted with the currency's own
                // rate plus the expense share per base unit. The next argument holds that expense
                // share alone.
                inventoryDetails.Add(new(inventory, itemMeasureUnitById.ItemId, newPurchaseInvoiceDetail, totelQuantity,
                                      (realCostForQuantity*curancy!.ExchangeRate)+((newPurchaseInvoiceDetail.TotalExpenses) / totelQuantity), 
                                     (newPurchaseInvoiceDetail.TotalExpenses) / totelQuantity,
                                      newPurchaseInvoiceDetail.ExpiryDate, ItemState.Available, realExpenses));

                // The movement value is the same converted unit cost times the base quantity,
                // negated. Example: unit cost 40.5 over 72 units gives −2916.
                var itemMovement = new ItemMovement(
                   itemMeasureUnitById,
                   totelQuantity,
                   targetAccount!.Name.ToString(),
                   ItemMovementType.PurchaseBill,
                   purchaseInvoice.Number,
                   (((realCostForQuantity*curancy!.ExchangeRate) + ((newPurchaseInvoiceDetail.TotalExpenses) / (totelQuantity))) * (totelQuantity)) * -1,
                   this.CurrentUser.CurrentBranchId!.Value);

                // The movement is stamped with the new detail before it joins the list that is
                // balance-stamped and stored at the end.
                await this.StampPurchaseMovementAsync(itemMovement, newPurchaseInvoiceDetail);

                itemMovements.Add(itemMovement);
            }

        }
        #endregion

        #region Logic Accounting
        // The unpaid part goes to the supplier. Example: total 500, paid 200 credits 300. When the
        // invoice is fully paid or overpaid, no supplier entry is made.
        decimal totelCashPurchasseInvoice = model.TotelPurchaseInvoice - model.PaidValue;
        if (totelCashPurchasseInvoice > 0)
        {
            var cloneTotelCash = new CalculateBalanceModel
            {
                AccountId = targetAccount!.Id,
                ProcessType = AccountNature.Creditor,
                Value = totelCashPurchasseInvoice
            };

            var newBalanceTotelCash = await this.UnitOfWork.AccountDetails.CalculateNewBalance(cloneTotelCash);
            var newMaxNumberForAccountMain = await this.UnitOfWork.AccountDetails.GetMaxNumber(targetAccount!.Id);

            await this.AddWalletStampedDetailAsync(new(newMaxNumberForAccountMain,
                    0, totelCashPurchasseInvoice, $"{Messages.SupplierPurchaseNote}",
                    OperationType.PurchaseBill, purchaseInvoice.Number, newBalanceTotelCash, targetAccount, user!,
                     this.CurrentUser.CurrentBranchId!.Value, purchaseInvoice.Date));

        }

        // A discount on the whole invoice is credited to the earned-discount account, looked up by
        // account number and converted with the currency rate.
        if (purchaseInvoice.TotelReduction > 0)
        {
            // The account found by number is assumed to exist; the null-forgiving operator skips
            // any NotFound response.
            var earnedDiscountAccount = await this.UnitOfWork.Accounts.GetByNumberAsync("30100001");
            var cloneEarningTotelReduction = new CalculateBalanceModel
            {
                AccountId = earnedDiscountAccount!.Id,
                ProcessType = AccountNature.Creditor,
                Value = purchaseInvoice.TotelReduction * curancy!.ExchangeRate
            };
            var newBalanceTotelReduction = await this.UnitOfWork.AccountDetails.CalculateNewBalance(cloneEarningTotelReduction);
            var newMaxNumberForAccountMainReduction = await this.UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount!.Id);

            await this.AddWalletStampedDetailAsync(new(newMaxNumberForAccountMainReduction, 0,
                purchaseInvoice.TotelReduction * curancy!.ExchangeRate, $"{Messages.EarnedDiscountPurchase}",
                    OperationType.PurchaseBill, purchaseInvoice.Number, newBalanceTotelReduction, earnedDiscountAccount, user!,
                     this.CurrentUser.CurrentBranchId!.Value, purchaseInvoice.Date));
        }

        // The purchase account is debited with the total before discount in local currency.
        // Example: Totel 300, reduction 20, rate 5 gives 1600.
        var purchaseAccount = await this.UnitOfWork.Accounts.GetByNumberAsync("40400001");
        var cloneNewBalance = new CalculateBalanceModel
        {
            AccountId = purchaseAccount!.Id,
            ProcessType = AccountNature.Debtor,
            Value = (purchaseInvoice.Totel + purchaseInvoice.TotelReduction) * curancy!.ExchangeRate,
        };

        var newBalanceTotel = await this.UnitOfWork.AccountDetails.CalculateNewBalance(cloneNewBalance);
        var newMaxNumberPurchaseAccount = await this.UnitOfWork.AccountDetails.GetMaxNumber(purchaseAccount!.Id);

        await this.AddWalletStampedDetailAsync(new(newMaxNumberPurchaseAccount,
            (purchaseInvoice.Totel + purchaseInvoice.TotelReduction) * curancy!.ExchangeRate, 0, $"{Messages.PurchaseInvoiceValue}",
                OperationType.PurchaseBill, purchaseInvoice.Number, newBalanceTotel, purchaseAccount, user!,
                 this.CurrentUser.CurrentBranchId!.Value, purchaseInvoice.Date));

        // With expenses, one wallet credit covers expenses plus the paid value under a combined
        // note. Example: 30 and 200 give 230.
        if (totelCost > 0)
        {
            var cloneBalanceWallet = new CalculateBalanceModel
            {
                AccountId = wallet.Id,
                ProcessType = AccountNature.Creditor,
                Value = totelCost + model.PaidValue,
            };

            var newBalanceWallet = await this.UnitOfWork.AccountDetails.CalculateNewBalance(cloneBalanceWallet);
            var newMaxNumberForPuyment = await this.UnitOfWork.AccountDetails.GetMaxNumber(wallet!.Id);

            await this.AddWalletStampedDetailAsync(new(newMaxNumberForPuyment,
                0, totelCost + model.PaidValue, $"{Messages.PaymentPurchaseAndExpensesNote}",
                OperationType.PurchaseBill, purchaseInvoice.Number, newBalanceWallet, wallet, user!,
                 this.CurrentUser.CurrentBranchId!.Value, purchaseInvoice.Date));
        }
        else
        {
            // Without expenses the wallet is credited for the paid value alone, even when that
            // value is zero.
            var cloneBalanceWallet = new CalculateBalanceModel
            {
                AccountId = wallet.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.PaidValue,
            };
            var newBalanceWallet = await this.UnitOfWork.AccountDetails.CalculateNewBalance(cloneBalanceWallet);
            var newMaxNumberForPuyment = await this.UnitOfWork.AccountDetails.GetMaxNumber(wallet!.Id);
            await this.AddWalletStampedDetailAsync(new(newMaxNumberForPuyment,
                0, model.PaidValue, $"{Messages.PaymentPurchaseNote}",
                OperationType.PurchaseBill, purchaseInvoice.Number, newBalanceWallet, wallet, user!,
                 this.CurrentUser.CurrentBranchId!.Value, purchaseInvoice.Date));
        }
        #endregion

        // The number read here is the one handed to ToUpdatedDto after Modify.
        var oldNumber = purchaseInvoice.Number;
        // Modify receives the rebuilt details, the expenses, the payment and exchange data, the
        // inventory and the wallet.
        purchaseInvoice.Modify(purchaseInvoicedetails, purchaseExpenses, model.PaidValue, model.TotelExpenses, model.Type,
                                oldTotel, model.TotalPurchaseLiby, model.NewExchangeRate, inventory, wallet!, true);
        // Vouchers and inventory details are added only now, after every line and entry above has
        // been built.
        await this.UnitOfWork.Vouchers.AddRangeAsync(vouchers);
        await this.UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
        // Stamping runs after the new inventory details are added to their repository and before
        // the movements themselves are added.
        await ItemMovementBalanceStamper.StampAsync(itemMovements, this.UnitOfWork.InventoryDetails);
        await this.UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

        // The valuation combines the average inventory value from the repository with this
        // invoice's new stock value.
        var newAvgC = await this.UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
        // Each new stock row adds available quantity times purchase price. Example: 72 at 40.5
        // adds 2916.
        var totelValueEx = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);

        // The history row ties the combined value to this purchase bill's number.
        await this.UnitOfWork.InventoryDetailAccountingHistories.AddAsync(new(OperationType.PurchaseBill, purchaseInvoice.Number,
                          (newAvgC + totelValueEx)));

        // The DTO is persisted with the invoice id, its next sequence, the current user and the
        // same unit of work, before the single commit.
        await purchaseInvoice.ToUpdatedDto(oldNumber).PersistAsync(
            purchaseInvoice.Id, purchaseInvoice.NextSequence(), this.CurrentUser, this.UnitOfWork);
        // This one call commits the whole receipt; none of the earlier failure returns reach it.
        await this.UnitOfWork.CompleteAsync();

        // Success is reported as a create response, although an existing invoice was updated.
        return Response.SuccessCreate();
    }
}
