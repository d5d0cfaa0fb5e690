/*
 * Edits a purchase invoice that is not yet certified, after permission, validation, department
 * ownership and lookup checks. It rebuilds the invoice's expense and detail lines from the
 * submitted model and updates each item's unit sale prices and last purchase prices. For the
 * Actual classification it also creates inventory stock rows, item movements and supplier,
 * discount, purchase and payment ledger entries. All of these are staged on the shared UnitOfWork.
 * An update event is recorded, and a single CompleteAsync call at the end saves the staged
 * changes.
 */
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
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices;

public partial class PurchaseInvoiceBusiness
{
	/// <summary>
	/// Edit an existing Pending (Uncertified) purchase invoice.
	/// </summary>
	public async Task<Response> EditCertifiedAsync(Guid id, EditModel model)
	{
		// The adjusted date is written back into the model, so the precondition check and every
		// ledger entry created below use the same value.
		model.Date = ApplyCurrentTime(model.Date);

		// A non-null result is a ready failure response and is returned unchanged.
		var preResponse = await EnsurePreconditionsAsync(EnumPermission.EditPurchaseInvoice, model.Date);
		if (preResponse.HasValue) return preResponse.Value;

		if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPurchaseInvoice))
			return _validation.Response;

		var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
		if (purchaseInvoice == null) return Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceNotFound);

		// If the caller does not own the invoice's department, the out response from the guard is
		// returned as is.
		if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var deniedEdit)) return deniedEdit;

		// Only uncertified invoices pass this point; a certified invoice is rejected with
		// BadRequest.
		if (purchaseInvoice.IsCertified)
			return Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceIsCertified);

		var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
		if (inventory == null) return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);

		var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
		if (paymentAccount == null) return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);

		// The current supplier account is kept before Modify replaces it, so the accounting step
		// can tell whether the account changed.
		var oldTargetAccount = purchaseInvoice.TargetAccount;
		var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
		if (targetAccount == null) return Response.Fail(ResponseState.BadRequest, Messages.AccountsNotFound);

		var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
		if (currencies == null) return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);

		var user = await UnitOfWork.Users.FindAsync(model.UserId);
		if (user == null) return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);

		var purchaseInvoicedetails = new List<PurchaseInvoicedetail>();
		var inventoryDetails = new List<InventoryDetail>();
		var itemMovements = new List<ItemMovement>();
		var purchaseExpenses = new List<PurchaseExpense>();
		var vouchers = new List<Voucher>();
		// This is overwritten by every detail line according to the model-level classification. If
		// the model has no detail lines, it stays at default(InvoiceStatus).
		var invoiceStatus = default(InvoiceStatus);
		// This is the currency's exchange rate, used below to convert unit prices, the reduction
		// and the gross purchase value.
		var currencePrice = currencies.ExchangeRate;

		// For each submitted expense, a PurchaseExpense is built and the expense's own account is
		// debited with its value. The value is not multiplied by the exchange rate. An unknown
		// expense key aborts the whole edit.
		foreach (var purchaseExpense in model.PurchaseExpenses)
		{
			var expense = await UnitOfWork.Expenses.FindAsync(purchaseExpense.Expense.Key);
			if (expense == null) return Response.Fail(ResponseState.BadRequest, Messages.ExpenseNotFound);
			var newPurchaseExpense = new PurchaseExpense(expense, purchaseExpense.Value);
			purchaseExpenses.Add(newPurchaseExpense);

			var expensesAccount = await UnitOfWork.Accounts.FindAsync(expense.AccountId);
			var calculateBalanceModel = new CalculateBalanceModel
			{
				AccountId = expensesAccount!.Id,
				ProcessType = AccountNature.Debtor,
				Value = newPurchaseExpense.Value
			};
			// This computes what the expense account's balance would be after a debit of this
			// value; the result is stored on the ledger row.
			var expenseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);

			var VoucherNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange);
			var voucher = new Voucher(VoucherNumber, VoucherType.Exchange, DateTime.Now,
				newPurchaseExpense.Value, newPurchaseExpense.Value, decimal.Zero,
				null, expenseNewBalance, null, null,
				expensesAccount, paymentAccount, user, null, OperationType.ExchangeVoucher,
				model.Number.ToString(), CurrentUser.CurrentBranchId!.Value, false);

			// The ledger row for the expense account is numbered from GetMaxNumber on that
			// account. Its note ends with the invoice number.
			var accountsDetailMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount!.Id);
			var accountNote = Messages.PurchaseExpenseNote + model.Number.ToString();
			var accountDetail = new AccountDetail(accountsDetailMaxNumber, newPurchaseExpense.Value, decimal.Zero,
				accountNote, OperationType.ExchangeVoucher, VoucherNumber, expenseNewBalance,
				expensesAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);

			await AddWalletStampedDetailAsync(accountDetail);
		}

		// For each detail line, the item's unit prices are updated, the detail entity is built,
		// and for Actual invoices stock and a movement are added.
		foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
		{
			var itemMeasureUnitsByItemId = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
			// This is the item's unit with Quantity 1, which receives the per-piece prices; the
			// edit fails if the item has no such unit.
			var strso = itemMeasureUnitsByItemId.Where(m => m.Quantity == 1).FirstOrDefault();
			if (strso == null) return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
			var selectedItemMeasureUnits = itemMeasureUnitsByItemId.FirstOrDefault(m => m.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId);
			if (selectedItemMeasureUnits == null) return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
			// An item with several units also needs a unit with Quantity greater than 1, which
			// receives the box prices. A zero price in the model keeps the unit's current price,
			// so a PiceSalePrice of 0 leaves strso.Price as it is.
			if (itemMeasureUnitsByItemId.Count() > 1)
			{
				var mm = itemMeasureUnitsByItemId.Where(m => m.Quantity > 1).FirstOrDefault();
				if (mm == null) return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
				strso.ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0M ? strso.Price : purchaseInvoiceDetail.PiceSalePrice,
					purchaseInvoiceDetail.SecondPiceSalePrice == 0M ? strso.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
					purchaseInvoiceDetail.ThirdPiceSalePrice == 0M ? strso.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
				// This stores the price per single piece. For example, a line priced 60 in a unit
				// of Quantity 12 gives a last purchase price of 5; a line in the single-piece unit
				// keeps its price.
				strso.ModifyLastPurchasePrice(selectedItemMeasureUnits.Quantity > 1 ? purchaseInvoiceDetail.Price / selectedItemMeasureUnits.Quantity : purchaseInvoiceDetail.Price);
				mm.ModifyPrice(purchaseInvoiceDetail.BoxSalePrice == 0M ? mm.Price : purchaseInvoiceDetail.BoxSalePrice,
					purchaseInvoiceDetail.SecondBoxSalePrice == 0M ? mm.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
					purchaseInvoiceDetail.ThirdBoxSalePrice == 0M ? mm.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);
				mm.ModifyLastPurchasePrice(selectedItemMeasureUnits.Quantity == 1 ? purchaseInvoiceDetail.Price * selectedItemMeasureUnits.Quantity : purchaseInvoiceDetail.Price);
			}
			else
			{
				strso.ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == 0M ? strso.Price : purchaseInvoiceDetail.PiceSalePrice,
					purchaseInvoiceDetail.SecondPiceSalePrice == 0M ? strso.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
					purchaseInvoiceDetail.ThirdPiceSalePrice == 0M ? strso.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
				strso.ModifyLastPurchasePrice(selectedItemMeasureUnits.Quantity > 1 ? purchaseInvoiceDetail.Price / selectedItemMeasureUnits.Quantity : purchaseInvoiceDetail.Price);
			}

			// The unit entity attached to the detail is fetched again by its measure unit and
			// item, and the edit fails if it is missing.
			var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit
				.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
			if (itemMeasureUnit == null) return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

			var detail = new PurchaseInvoicedetail(itemMeasureUnit, purchaseInvoiceDetail.Quantity,
				purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price,
				purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
			purchaseInvoicedetails.Add(detail);

			// Purchase classification: add stock and item movements
			if (model.Classification == InvoiceClassification.Actual)
			{
				invoiceStatus = InvoiceStatus.Received;
				// pShare is the line's quantity in single pieces, and pValue is the line total
				// after both reductions. For example, 10 units of Quantity 12 at 60, with
				// Reduction 20 and TotelReduction 10, give pShare 120, pValue 570 and
				// mainUnitPrice 4.75.
				var pShare = itemMeasureUnit.Quantity * detail.Quantity;
				var pValue = detail.Price * detail.Quantity - purchaseInvoiceDetail.Reduction - detail.TotelReduction;
				var mainUnitPrice = pValue / pShare;
				// A stock row is added only when the piece count is positive.
				if (pShare > 0)
				{
					// This is the gross price per piece before reductions; in the example it is
					// 600 / 120 = 5.
					decimal exchange = detail.Price * detail.Quantity / pShare;
					// The stock cost per piece is the net piece price times the exchange rate plus
					// the line's expenses per piece. With rate 1 and TotalExpenses 24, that is
					// 4.75 + 0.2 = 4.95.
					inventoryDetails.Add(new InventoryDetail(inventory, itemMeasureUnit.ItemId, detail,
						pShare, mainUnitPrice * currencePrice + detail.TotalExpenses / pShare,
						detail.TotalExpenses / pShare, detail.ExpiryDate,
						ItemState.Available, exchange));
				}

				// The movement value is the negated total stock cost of the line, so in the
				// example it is 4.95 × 120 = 594, recorded as -594. The supplier account's name is
				// used as the movement's party text.
				var purchaseItemMovement = new ItemMovement(
					itemMeasureUnit, detail.Quantity,
					targetAccount.Name.ToString(), ItemMovementType.PurchaseBill,
					model.Number,
					(mainUnitPrice * currencePrice + detail.TotalExpenses / pShare) * pShare * -1,
					CurrentUser.CurrentBranchId!.Value);

				// The movement is stamped from its detail before it is collected; it is stamped
				// again as part of the whole list before saving.
				await StampPurchaseMovementAsync(purchaseItemMovement, detail);
				itemMovements.Add(purchaseItemMovement);
			}
			else
			{
				// Lines of any classification other than Actual change only the status and add no
				// stock or movements.
				invoiceStatus = InvoiceStatus.Initial;
			}
		}

		// --- Accounting Updates ---
		var totalExpenses = model.PurchaseExpenses.Sum(c => c.Value);
		// This is the unpaid remainder owed to the supplier. For example, a total of 1000 with 400
		// paid leaves 600.
		var reminder = model.TotalPurchaseLiby - model.PaidValue;

		if (model.Classification == InvoiceClassification.Actual)
		{
			// The old remainder is read from the stored invoice before Modify overwrites its
			// totals.
			var oldReminder = purchaseInvoice.TotelLiby - purchaseInvoice.PaidValue;

			// Recover old entries on oldTargetAccount if account changed
			if (oldTargetAccount!.Id != targetAccount!.Id)
			{
				// When the supplier account changed, a positive old remainder is recovered from
				// the old account. The new account is then credited with the new remainder if that
				// remainder is positive.
				if (oldReminder > 0)
					await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, oldTargetAccount!, oldReminder, Messages.RecoveredPurchaseReminderAfterUpdate, Messages.PurchaseReminderAfterUpdate, OperationType.UpdatePurchaseBill);

				if (reminder > 0)
				{
					var calculateBalanceModel = new CalculateBalanceModel
					{
						AccountId = targetAccount!.Id,
						ProcessType = AccountNature.Creditor,
						Value = reminder
					};
					// This computes the new supplier balance for a credit of the remainder; the
					// row records the remainder on the credit side.
					var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);
					var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount!.Id);
					var accountDetail = new AccountDetail(maxNumber, 0, reminder,
						Messages.PurchaseReminderAfterUpdate, OperationType.UpdatePurchaseBill, purchaseInvoice.Number,
						supplierNewBalance, targetAccount!, user, CurrentUser.CurrentBranchId!.Value, model.Date);
					await AddWalletStampedDetailAsync(accountDetail);
				}
			}
			else if (reminder > 0)
			{
				// Same account, update the reminder
				var calculateBalanceModel = new CalculateBalanceModel
				{
					AccountId = targetAccount!.Id,
					ProcessType = AccountNature.Creditor,
					Value = reminder
				};
				// With the same supplier account, a positive new remainder is credited under a
				// PurchaseBill operation with the new invoice number.
				var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);
				var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount!.Id);
				var accountDetail = new AccountDetail(maxNumber, 0, reminder,
					Messages.SupplierPurchaseNote, OperationType.PurchaseBill, model.Number,
					supplierNewBalance, targetAccount!, user, CurrentUser.CurrentBranchId!.Value, model.Date);
				await AddWalletStampedDetailAsync(accountDetail);
			}

			// A positive invoice reduction is credited, converted by the exchange rate. For
			// example, 10 at rate 1.5 gives 15.
			if (model.TotelReduction > 0)
			{
				// This account is looked up by a fixed account number rather than by an identifier
				// from the model.
				var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");
				var calculateBalanceDiscount = new CalculateBalanceModel
				{
					AccountId = earnedDiscountAccount.Id,
					ProcessType = AccountNature.Creditor,
					Value = model.TotelReduction * currencies.ExchangeRate
				};
				var discNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceDiscount);
				var maxNumberDisc = await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id);
				var accountDetailDisc = new AccountDetail(maxNumberDisc, 0,
					model.TotelReduction * currencies.ExchangeRate,
					Messages.EarnedDiscountPurchase, OperationType.PurchaseBill, model.Number,
					discNewBalance, earnedDiscountAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
				await AddWalletStampedDetailAsync(accountDetailDisc);
			}

			// The account with this fixed number is debited with the gross purchase value
			// converted by the exchange rate. For example, TotelNet 990 plus reduction 10 at rate
			// 1 gives 1000.
			var expensesAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");
			var calculateBalancePurchase = new CalculateBalanceModel
			{
				AccountId = expensesAccount.Id,
				ProcessType = AccountNature.Debtor,
				Value = (model.TotelNet + model.TotelReduction) * currencePrice
			};
			var purchaseNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalancePurchase);
			var maxNumberPurchase = await UnitOfWork.AccountDetails.GetMaxNumber(expensesAccount.Id);
			var accountDetailDebit = new AccountDetail(maxNumberPurchase,
				(model.TotelNet + model.TotelReduction) * currencePrice, 0,
				Messages.PurchaseInvoiceValue, OperationType.PurchaseBill, model.Number,
				purchaseNewBalance, expensesAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
			await AddWalletStampedDetailAsync(accountDetailDebit);

			// When there are expenses, the payment account is credited once with the expenses plus
			// the paid amount; for example, 50 + 400 gives 450. Without expenses, it is credited
			// with the paid amount only when that amount is positive.
			if (totalExpenses > 0)
			{
				var calculateBalancePayment = new CalculateBalanceModel
				{
					AccountId = paymentAccount!.Id,
					ProcessType = AccountNature.Creditor,
					Value = totalExpenses + model.PaidValue
				};
				var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalancePayment);
				var maxNumberPayment = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount!.Id);
				var accountDetailPayment = new AccountDetail(maxNumberPayment, 0,
					totalExpenses + model.PaidValue,
					Messages.PaymentPurchaseAndExpensesNote, OperationType.PurchaseBill, model.Number,
					paymentNewBalance, paymentAccount!, user, CurrentUser.CurrentBranchId!.Value, model.Date);
				await AddWalletStampedDetailAsync(accountDetailPayment);
			}
			else if (model.PaidValue > 0)
			{
				var calculateBalancePayment = new CalculateBalanceModel
				{
					AccountId = paymentAccount!.Id,
					ProcessType = AccountNature.Creditor,
					Value = model.PaidValue
				};
				var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalancePayment);
				var maxNumberPayment = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount!.Id);
				var accountDetailPayment = new AccountDetail(maxNumberPayment, 0,
					model.PaidValue,
					Messages.PaymentPurchaseNote, OperationType.PurchaseBill, model.Number,
					paymentNewBalance, paymentAccount!, user, CurrentUser.CurrentBranchId!.Value, model.Date);
				await AddWalletStampedDetailAsync(accountDetailPayment);
			}
		}

		// The previous number is kept because Modify replaces it, and the update event needs both
		// numbers.
		var oldNumber = purchaseInvoice.Number;
		// The invoice's header fields, detail lines and expenses are replaced with the values and
		// entities built above.
		purchaseInvoice.Modify(
			targetAccount, paymentAccount, currencies, user, inventory,
			model.Number, model.TotelNet, model.TotalPurchaseLiby,
			model.NewExchangeRate, model.TotelReduction, model.Date,
			model.SupplierInvoiceDate, invoiceStatus, model.Type,
			model.Classification, model.SupplierInvoiceNumber,
			model.ImagePath, model.Note, model.PaidValue,
			currencies.ExchangeRate, model.TotelExpenses,
			purchaseInvoicedetails, purchaseExpenses, true);

		// The staged inventory rows are added before the movements are stamped, and the stamper
		// receives the InventoryDetails repository.
		await UnitOfWork.Vouchers.AddRangeAsync(vouchers);
		await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
        await Services.ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

		// The inventory valuation history entry combines the last-price valuation with the value
		// of the new rows.
		var inventoriesPurchasePrice = await UnitOfWork.InventoryDetails
			.GetInventoriesPriceAsync(CalculationType.LastPrice);
		// The new rows' value is the sum of AvailableQuantity times PurchasePrice; with the
		// example row it is 120 × 4.95 = 594.
		var inventoryTotalPrice = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);
		var newInventoryDetailMovement = new InventoryDetailAccountingHistory(OperationType.UpdatePurchaseBill,
			model.Number, inventoriesPurchasePrice + inventoryTotalPrice);
		await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(newInventoryDetailMovement);

		// Record the invoice update event.
		await EventPersistenceExtensions.PersistAsync(
			purchaseInvoice.ToUpdatedDto(oldNumber),
			purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);

		// One save persists everything staged on the UnitOfWork by this method.
		await UnitOfWork.CompleteAsync();

		// This success result is reached only when every lookup and check above succeeded.
		return Response.SuccessEdit();
	}
}
