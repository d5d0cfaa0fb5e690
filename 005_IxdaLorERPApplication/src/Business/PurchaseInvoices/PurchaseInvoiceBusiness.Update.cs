/*
 * Edits a stored purchase invoice. It validates the request and loads the related inventory,
 * accounts, currency and user, then removes deleted lines, adds new lines and changes existing
 * ones, with their inventory stock and item movements. Next it posts the differences between the
 * stored totals and the new totals to the supplier, earned discount, payment and inventory
 * accounts. Last, it rewrites the invoice, saves, and records an inventory accounting history
 * entry. Every difference is read from the invoice before purchaseInvoice.Modify runs, so the
 * order of the steps matters.
 */
using System.Linq;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;

using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Application.Dtos.Send.Accounts;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Dtos.Send.Users.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using ItemState = IxdaLor.ERP.Core.Models.Enums.InventoryDetails.ItemState;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Returns the first failing Response from the checks, or SuccessEdit after two saves;
        /// nothing is saved when a check fails before the final CompleteAsync calls.
        /// </summary>
        public async Task<Response> Update(Guid id, Core.Models.PurchaseInvoices.EditModel model)
        {
            // Permission and the edit date are checked before the model itself is validated or
            // anything is loaded.
            var rejection = await EnsurePreconditionsAsync(EnumPermission.EditPurchaseInvoice, model.Date);
            if (rejection is { } rejected) return rejected;
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPurchaseInvoice))
                return _validation.Response;
            // The loaded invoice and its detail collections are changed in place below, so the
            // final save writes those changes.
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
            if (purchaseInvoice is null)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);
            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownership)) return ownership;
            if (purchaseInvoice.IsInternalBranchInvoice)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Messages.CannotModifyInternalBranchInvoice);
            // Invoices that carry any expenses are rejected before any line or account is touched.
            if (purchaseInvoice.TotelExpenses > 0)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.CannotRemoveInvoiceHaveExpenses);
            {
                // Both sides use the stored exchange rate, not model.NewExchangeRate, and both are
                // rounded to 3 places; e.g. TotelNet 100, TotelReduction 10, rate 4.8 gives
                // 528.000, which matches TotalPurchaseLiby 518 plus 10, while a gap above 0.001 is
                // refused.
                var netInLiby = decimal.Round((model.TotelNet + model.TotelReduction) * purchaseInvoice.ExchangeRate, 3);
                var liby = decimal.Round(model.TotalPurchaseLiby + model.TotelReduction, 3);
                if (Math.Abs(netInLiby - liby) > 0.001m)
                    return Response.Fail(Core.Shared.ResponseState.BadRequest, "تعذّر حفظ التعديل: إجمالي الفاتورة غير متّسق (صافي القيمة لا يطابق الإجمالي بالعملة المحلية). أعد فتح الفاتورة وتحقّق من الأصناف قبل الحفظ.");
            }
            var inventory = await UnitOfWork.Inventory.FindAsync(purchaseInvoice.InventoryId);
            if (inventory is null)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.InventoryNotFound);
            // The payment account is always the stored one: it is passed back unchanged to Modify
            // and used for the session record.
            var oldPaymentAccount =
                await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId);
            if (oldPaymentAccount is null)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.PaymentMethodNotFound);
            // The supplier account is captured before Modify so it can be compared with
            // model.AccountId when the balances are reversed.
            var oldAccount = purchaseInvoice.TargetAccount;
            var account =
                await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (account is null)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.AccountsNotFound);
            var currency = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
            if (currency is null)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.CurrencyNotFound);
            // The invoice's own user is loaded here, not the current user, and is stamped on every
            // account entry below.
            var user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId);
            if (user is null)
                return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.CurrentUserNotFound);
            // inventoryDetails is replaced for each line in the next loop, so after that loop it
            // holds only what the final line created; itemMovements collects only new movements to
            // be added at the end.
            var inventoryDetails = new List<InventoryDetail>();
            var itemMovements = new List<ItemMovement>();
            // Removing a line also removes its first inventory detail and its purchase movement.
            // This is refused when part of that stock has already left the inventory.
            foreach (var item in model.PurchaseInvoiceRemoveddetails)
            {
                var avli = purchaseInvoice.PurchaseInvoicedetails
                    .Where(p => p.Id == item.PurchaseInvoiceDetailsId)
                    .Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();
                var purchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails
                    .Where(p => p.Id == item.PurchaseInvoiceDetailsId).FirstOrDefault();
                // Quantity in base units, e.g. 3 boxes of 12 gives 36, and the removal fails if
                // fewer than 36 are still available.
                var quantity = (purchaseInvoiceDetail.ItemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity);
                if (avli.AvailableQuantity < quantity)
                    return Response.Fail(Core.Shared.ResponseState.Conflict, string.Format(Messages.saledfromItem, avli.Item.Name));
                await UnitOfWork.InventoryDetails.RemoveAsync(avli);
                purchaseInvoice.PurchaseInvoicedetails.Remove(purchaseInvoiceDetail);
                var itemMovement = FindPurchaseMovement(purchaseInvoiceDetail, purchaseInvoice.Number);
                if (itemMovement != null)
                    await UnitOfWork.ItemMovements.RemoveAsync(itemMovement);
            }
            // Each incoming line refreshes the item's sale and last purchase prices. The line is
            // then handled as new, as existing without stock, or as existing with stock.
            foreach (var updateInvoice in model.PurchaseInvoicedetails)
            {
                // A fresh list per line means each new detail gets only its own inventory detail.
                inventoryDetails = new List<InventoryDetail>();
                var measurmentUnits =
                    await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(updateInvoice.ItemId);
                // The unit with Quantity 1 is treated as the base unit, and the line's chosen unit
                // must also belong to the item.
                var firstDefaultItemMeasureUnit = measurmentUnits
                    .Where(m => m.Quantity == 1)
                    .FirstOrDefault();
                if (firstDefaultItemMeasureUnit is null)
                    return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                var addedItemMeasureUnit = measurmentUnits.FirstOrDefault(m => m.MeasureUnitId == updateInvoice.MeasureUnitId);
                if (addedItemMeasureUnit is null)
                    return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                // With more than one unit, the first unit whose Quantity is above 1 is treated as
                // the larger unit and gets its own prices. A zero sale price in the model keeps
                // the current price.
                if (measurmentUnits.Count() > 1)
                {
                    var lastItemMeasureUnit = measurmentUnits.Where(m => m.Quantity > 1).FirstOrDefault();
                    if (lastItemMeasureUnit is null)
                        return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                    firstDefaultItemMeasureUnit.ModifyPrice(
                              updateInvoice.PiceSalePrice == 0 ? firstDefaultItemMeasureUnit.Price : updateInvoice.PiceSalePrice,
                              updateInvoice.SecondPiceSalePrice == 0 ? firstDefaultItemMeasureUnit.SecondPrice : updateInvoice.SecondPiceSalePrice,
                              updateInvoice.ThirdPiceSalePrice == 0 ? firstDefaultItemMeasureUnit.ThirdPrice : updateInvoice.ThirdPiceSalePrice);

                    // The base unit's last purchase price is per piece: a box of 12 bought at 60
                    // gives 5.
                    firstDefaultItemMeasureUnit.ModifyLastPurchasePrice(
                        addedItemMeasureUnit.Quantity > 1 ? updateInvoice.Price / addedItemMeasureUnit.Quantity
                        : updateInvoice.Price);

                    lastItemMeasureUnit.ModifyPrice(updateInvoice.BoxSalePrice == 0 ? lastItemMeasureUnit.Price : updateInvoice.BoxSalePrice,
                          updateInvoice.SecondBoxSalePrice == 0 ? lastItemMeasureUnit.SecondPrice : updateInvoice.SecondBoxSalePrice,
                          updateInvoice.ThirdBoxSalePrice == 0 ? lastItemMeasureUnit.ThirdPrice : updateInvoice.ThirdBoxSalePrice);
                    // The larger unit's price is scaled up when the line was entered in base
                    // units, so 5 per piece with a box of 12 gives 60. Otherwise the line price is
                    // taken as it is.
                    lastItemMeasureUnit.ModifyLastPurchasePrice(
                            addedItemMeasureUnit.Quantity == 1 ? updateInvoice.Price * lastItemMeasureUnit.Quantity
                                : updateInvoice.Price);
                }
                else
                {
                    firstDefaultItemMeasureUnit.ModifyPrice(updateInvoice.PiceSalePrice == 0 ? firstDefaultItemMeasureUnit.Price : updateInvoice.PiceSalePrice,
                                updateInvoice.SecondPiceSalePrice == 0 ? firstDefaultItemMeasureUnit.SecondPrice : updateInvoice.SecondPiceSalePrice,
                                updateInvoice.ThirdPiceSalePrice == 0 ? firstDefaultItemMeasureUnit.ThirdPrice : updateInvoice.ThirdPiceSalePrice);
                    firstDefaultItemMeasureUnit.ModifyLastPurchasePrice(addedItemMeasureUnit.Quantity > 1 ?
                        updateInvoice.Price / addedItemMeasureUnit.Quantity :
                        updateInvoice.Price);
                }
                // The chosen unit is loaded again by unit and item id; this entity is the one
                // attached to the detail and the movement.
                var measureUnit = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitByMeasureUnitIdItemId(updateInvoice.MeasureUnitId, updateInvoice.ItemId);
                if (measureUnit == null)
                    return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                // Base-unit quantity of the line, which the decimal divisions below use as
                // divisor, so a zero quantity would throw DivideByZeroException.
                var quantity = measureUnit.Quantity *
                           updateInvoice.Quantity;
                // Despite its name, this is the line's net value after both discounts: price 60,
                // quantity 3, Reduction 5, TotelReduction 10 gives 165.
                var reduction = updateInvoice.Price * updateInvoice.Quantity -
                                updateInvoice.Reduction - updateInvoice.TotelReduction;

                // Gross price per base unit in invoice currency, 180 / 36 = 5 in the example
                // above. The stock cost is instead 165 / 36 times the exchange rate.
                var reductionf = (updateInvoice.Price * updateInvoice.Quantity) / quantity;

                var purchaseInvoiceDetail =
                    purchaseInvoice.PurchaseInvoicedetails.FirstOrDefault(p => p.Id == updateInvoice.PurchaseInvoiceDetailsId);
                // An empty detail id, or one not on this invoice, is treated as a new line. Its
                // stock, detail and movement are created, and the loop skips the update paths.
                if (updateInvoice.PurchaseInvoiceDetailsId == Guid.Empty
                    || purchaseInvoiceDetail is null)
                {
                    inventoryDetails.Add(new InventoryDetail(inventory, measureUnit.ItemId, quantity, (reduction / quantity) * purchaseInvoice.ExchangeRate
                       , 0, updateInvoice.ExpiryDate, ItemState.Available, reductionf));
                    var purchaseInvoicedetail =
                     new PurchaseInvoicedetail(
                        measureUnit,
                        updateInvoice.Quantity,
                        updateInvoice.TotelReduction,
                        updateInvoice.Expenses,
                        updateInvoice.Price,
                        updateInvoice.ExpiryDate,
                        updateInvoice.Reduction,
                        updateInvoice.LibyPrice,
                        inventoryDetails);
                    // The movement value is negated price times quantity. It is stamped against
                    // the new detail and added only after the loop.
                    var itemMovement = new ItemMovement(
                        measureUnit,
                        purchaseInvoicedetail.Quantity,
                        account.Name.ToString(),
                        ItemMovementType.PurchaseBill,
                        model.Number,
                         updateInvoice.Price * purchaseInvoicedetail.Quantity * -1,
                         CurrentUser.CurrentBranchId.Value);
                    await StampPurchaseMovementAsync(itemMovement, purchaseInvoicedetail);
                    itemMovements.Add(itemMovement);
                    purchaseInvoice.PurchaseInvoicedetails.Add(purchaseInvoicedetail);
                    continue;
                }
                // An existing line with no stock record gets a new inventory detail attached and a
                // new movement, not a modified one.
                var existingInventoryDetail = purchaseInvoiceDetail.InventoryDetails.FirstOrDefault();
                if (existingInventoryDetail == null)
                {
                    inventoryDetails.Add(new InventoryDetail(inventory, measureUnit.ItemId, quantity, (reduction / quantity) * purchaseInvoice.ExchangeRate
                        , 0, updateInvoice.ExpiryDate, ItemState.Available, reductionf));
                    purchaseInvoiceDetail.Modify(
                        measureUnit,
                        updateInvoice.Quantity,
                        updateInvoice.TotelReduction,
                        updateInvoice.Expenses,
                        updateInvoice.Price,
                        updateInvoice.ExpiryDate,
                        updateInvoice.Reduction,
                        updateInvoice.LibyPrice);
                    purchaseInvoiceDetail.Modify(inventoryDetails);
                    var itemMovement = new ItemMovement(
                        measureUnit,
                        updateInvoice.Quantity,
                        account.Name.ToString(),
                        ItemMovementType.PurchaseBill,
                        model.Number,
                        updateInvoice.Price * purchaseInvoiceDetail.Quantity * -1,
                        CurrentUser.CurrentBranchId.Value);
                    await StampPurchaseMovementAsync(itemMovement, purchaseInvoiceDetail);
                    itemMovements.Add(itemMovement);
                }
                else
                {
                    // Change in base units is the old line quantity times the new unit's size
                    // minus the new base quantity. It must be computed before
                    // purchaseInvoiceDetail.Modify replaces Quantity. E.g. 36 old, 24 new gives
                    // 12, so 20 available becomes 8, while 10 available would give -2 and a
                    // conflict.
                    var avli = purchaseInvoiceDetail.Quantity * measureUnit.Quantity - quantity;
                    var avliq = existingInventoryDetail.AvailableQuantity - avli;
                    if (avliq < 0)
                        return Response.Fail(Core.Shared.ResponseState.Conflict, string.Format(Messages.saledAllItem, existingInventoryDetail.Item.Name));
                    existingInventoryDetail.Modify(
                        inventory,
                        measureUnit.ItemId,
                        avliq,
                        (reduction / quantity) * purchaseInvoice.ExchangeRate,
                        updateInvoice.ExpiryDate, ItemState.Available, reductionf);
                    purchaseInvoiceDetail.Modify(
                        measureUnit,
                        updateInvoice.Quantity,
                        updateInvoice.TotelReduction,
                        updateInvoice.Expenses,
                        updateInvoice.Price,
                        updateInvoice.ExpiryDate,
                        updateInvoice.Reduction,
                        updateInvoice.LibyPrice);
                    // The existing movement is looked up by the detail and invoice number and
                    // updated in place, so it is not added to itemMovements.
                    var itemMovement = FindPurchaseMovement(purchaseInvoiceDetail, purchaseInvoice.Number);
                    itemMovement.Modfiy(
                      measureUnit,
                      updateInvoice.Quantity,
                      account.Name.ToString(),
                      model.Date,
                      ItemMovementType.PurchaseBill,
                          model.Number,
                    updateInvoice.Price);
                }
            }
            // totelNet is the stored unpaid remainder and oldPayment is the new one, both in local
            // currency; e.g. 500 old and 400 new.
            var totelNet = purchaseInvoice.TotelLiby - purchaseInvoice.PaidValue;
            var oldPayment = model.TotalPurchaseLiby - model.PaidValue;
            // When the supplier changes, the old remainder is reversed on the old account if
            // positive. The new remainder is then posted as a creditor entry on the new account.
            if (oldAccount.Id != account.Id)
            {
                if (totelNet > 0)
                    await FixAccountBalanceForCreditorAfterUpdate(
                    user,
                    purchaseInvoice,
                    oldAccount,
                    totelNet,
                    Messages.RecoveredPurchaseReminderAfterUpdate,
                    Messages.PurchaseReminderAfterUpdate,
                    OperationType.UpdatePurchaseBill);
                // The new balance is computed before the entry is built, and GetMaxNumber supplies
                // the entry's number on the new account.
                if (oldPayment > 0)
                {
                    var balance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
                    {
                        AccountId = account.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = oldPayment,
                    });
                    var balanceIteam = balance;
                    var maxIteam = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);
                    await AddWalletStampedDetailAsync(new AccountDetail(maxIteam, 0, oldPayment, Messages.PurchaseReminderAfterUpdate, OperationType.UpdatePurchaseBill, purchaseInvoice.Number
                                             , balanceIteam, account, user, CurrentUser.CurrentBranchId.Value, model.Date));
                }
            }
            else
            {
                // For the same supplier only the difference is passed, 500 - 400 = 100 in the
                // example; the helper receives it whatever its sign.
                var total = totelNet - oldPayment;
                await FixAccountBalanceForCreditorAfterUpdate(
                    user,
                    purchaseInvoice,
                    account,
                    total,
                    Messages.RecoveredPurchaseReminderAfterUpdate,
                    Messages.PurchaseReminderAfterUpdate,
                    OperationType.UpdatePurchaseBill);
            }
            // The discount difference is the stored TotelReduction minus the new one. It is posted
            // to the account looked up by number into earnedDiscount.
            var oldTotelReduction = purchaseInvoice.TotelReduction - model.TotelReduction;
            var earnedDiscount =
                await UnitOfWork.Accounts.GetByNumberAsync("30100001");
            await FixAccountBalanceForCreditorAfterUpdate(
                    user,
                    purchaseInvoice,
                    earnedDiscount,
                    oldTotelReduction,
                    Messages.RecoveredEarnedDiscountAfterUpdate,
                    Messages.EarnedDiscountAfterUpdate,
                    OperationType.UpdatePurchaseBill);
            // The payment difference is posted against the stored payment account and, when
            // non-zero, also recorded on the model's session.
            var OldDifference = purchaseInvoice.PaidValue - model.PaidValue;
            await FixAccountBalanceForCreditorAfterUpdate(
                    user,
                    purchaseInvoice,
                  purchaseInvoice.PaymentAccount,
                    OldDifference,
                    Messages.RecoveredPaymentPurchaseNoteAfterUpdate,
                    Messages.PaymentPurchaseNoteAfterUpdate,
                    OperationType.UpdatePurchaseBill);
            if (OldDifference != 0) await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, oldPaymentAccount.Id, OperationType.UpdatePurchaseBill, OldDifference, model.Number));
            var inventoryAccount =
                await UnitOfWork.Accounts.GetByNumberAsync("40400001");
            // Stored and new gross totals are both converted at the stored rate; e.g. (100 + 10) ×
            // 4.8 = 528 against (90 + 10) × 4.8 = 480 sends 48 to the debtor helper.
            var oldTotel = (purchaseInvoice.Totel + purchaseInvoice.TotelReduction) * purchaseInvoice.ExchangeRate;
            var oldTotelNoII = (model.TotelNet + model.TotelReduction) * purchaseInvoice.ExchangeRate;
            var totel = oldTotel - oldTotelNoII;
            await FixAccountBalanceForDebtorAfterUpdate(
                  purchaseInvoice,
                  inventoryAccount,
                  totel,
                  Messages.PurchaseInvoiceValueAfterUpdate,
                  Messages.PurchaseInvoiceValueAfterUpdate,
                  OperationType.UpdatePurchaseBill, user);
            var oldNumber = purchaseInvoice.Number;
            // Number, Date, Status, Classification, ExchangeRate and TotelExpenses are kept from
            // the stored invoice, while the totals, payment and supplier come from the model.
            purchaseInvoice.Modify(account, oldPaymentAccount, currency, user, inventory, purchaseInvoice.Number
                    , model.TotelNet, model.TotalPurchaseLiby,
                    model.NewExchangeRate,
                    model.TotelReduction, purchaseInvoice.Date,
                    model.SupplierInvoiceDate, purchaseInvoice.Status,
                    model.Type, purchaseInvoice.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, purchaseInvoice.ExchangeRate,
                    purchaseInvoice.TotelExpenses,
                    purchaseInvoice.PurchaseInvoicedetails.ToList(), purchaseInvoice.PurchaseExpenses.ToList(), isCertified: true);

            // New movements are stamped against the inventory details before they are added to the
            // unit of work.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
            // The inventory value is read before the save, so it reflects the state before this
            // edit; newInventoryValue covers only the inventoryDetails list left by the final
            // line.
            var oldInventoryValue = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(Core.Models.Enums.InventoryDetails.CalculationType.RealPrice);
            var newInventoryValue = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);
            // The updated DTO is persisted with the number captured before Modify and the
            // invoice's next sequence, then everything is saved in one CompleteAsync.
            await purchaseInvoice.ToUpdatedDto(oldNumber).PersistAsync(purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            // The history entry records the combined value and is saved in a second CompleteAsync
            // after the invoice changes are already stored.
            var inventoryDetail = new InventoryDetailAccountingHistory(OperationType.UpdatePurchaseBill, purchaseInvoice.Number, oldInventoryValue + newInventoryValue);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetail);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit();
        }
    }
}
