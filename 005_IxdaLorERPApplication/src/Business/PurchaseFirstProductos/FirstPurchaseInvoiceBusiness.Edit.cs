/*
 * Edits an existing first-period stock purchase invoice and brings inventory records, item
 * movements, item prices and account balances in line with the new figures. After the permission,
 * write-guard and ownership checks, it loads the invoice's inventory, payment account, currency
 * and user. It then drops the detail lines the model marks as removed, and walks the model's
 * detail lines, updating measure-unit prices and either adding a new line with its inventory
 * record or adjusting an existing one. Next it posts balance differences for the remaining amount,
 * reduction, paid value and invoice value, and rewrites the invoice header. Finally it adds the
 * new movements, an inventory accounting history entry and a user log, and saves everything with a
 * single CompleteAsync call.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos
{
    public partial class FirstPurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Returns the validator's response, a write-guard response or a Fail response when any
        /// check fails; every such return happens before CompleteAsync, so nothing is saved on
        /// those paths.
        /// </summary>
        public async Task<Response> EditAsync(Guid id, EditModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPurchaseInvoice))
                return _validation.Response;

            {
                Response w;
                // Each guard call sits in its own brace block so the out variable name `w` can be
                // declared again for the ownership check below.
                if (!WriteGuard.CanPerformFinancialOperation(out w)) return w;
            }

            // The loops below navigate the invoice's detail lines, their inventory records,
            // measure units and movements in memory, so all of these must be reachable from this
            // loaded entity.
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
            if (purchaseInvoice is null)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Core.Resources.Messages.PurchaseInvoiceNotFound);
            {
                Response w;
                // Ownership is checked against the invoice's department, so it can only run after
                // the invoice is loaded.
                if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out w)) return w;
            }

            // An invoice with any recorded expenses cannot be edited at all; only a TotelExpenses
            // of zero passes.
            if (purchaseInvoice.TotelExpenses > 0)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Core.Resources.Messages.CannotRemoveInvoiceHaveExpenses);

            Inventory inventory;
            Account paymentAccount;
            Account targetAccount;
            Currency currencies;
            User user;
            List<InventoryDetail> inventoryDetails = new();
            // Holds movements for newly added lines only; movements of existing lines are modified
            // in place further down.
            List<ItemMovement> itemMovements = new();

            inventory = await UnitOfWork.Inventory.FindAsync(purchaseInvoice.InventoryId);
            if (inventory is null)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Core.Resources.Messages.InventoryNotFound);

            paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId);
            if (paymentAccount is null)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Core.Resources.Messages.PaymentMethodNotFound);

            // Taken from the loaded invoice's navigation property; unlike the other related
            // entities it has no not-found check.
            targetAccount = purchaseInvoice.TargetAccount;

            currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
            if (currencies is null)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Core.Resources.Messages.CurrencyNotFound);

            user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId);
            if (user is null)
                return Response.Fail(Core.Shared.ResponseState.BadRequest, Core.Resources.Messages.CurrentUserNotFound);

            #region(inventory)


            // For each removed line, the whole quantity must still be in stock. Example: 3 boxes
            // with a measure-unit quantity of 12 need 36 base units available; if 6 were sold and
            // 30 remain, the loop returns Conflict before anything is removed.
            foreach (var item in model.PurchaseInvoiceRemoveddetails)
            {
                var inventoryDetail = purchaseInvoice.PurchaseInvoicedetails
                    .Where(p => p.Id == item.PurchaseInvoiceDetailsId)
                    .Select(v => v.InventoryDetails.FirstOrDefault())
                    .FirstOrDefault();

                var purchaseInvoiceDetails = purchaseInvoice.PurchaseInvoicedetails;

                var purchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.PurchaseInvoiceDetailsId).FirstOrDefault();

                // Converts the line quantity into base units by multiplying by the measure unit's
                // quantity.
                var totalQuantity = purchaseInvoiceDetail!.ItemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity;

                if (inventoryDetail!.AvailableQuantity < totalQuantity)
                    return Response.Fail(Core.Shared.ResponseState.Conflict, String.Format(Messages.saledfromItem, inventoryDetail!.Item.Name));

                // Removal happens only after the availability check above has passed for this
                // line.
                await UnitOfWork.InventoryDetails.RemoveAsync(inventoryDetail);

                purchaseInvoiceDetails.Remove(purchaseInvoiceDetail);

                // The line's movement is found by type FirstPeriodProductos and an operation
                // number equal to the invoice's current number.
                var itemMovento = purchaseInvoiceDetail.ItemMeasureUnit.ItemMovements.Where(i =>
                i.ItemMovementType == ItemMovementType.FirstPeriodProductos && i.OperationNumber == purchaseInvoice.Number).FirstOrDefault();

                await UnitOfWork.ItemMovements.RemoveAsync(itemMovento);

            }
            #endregion
            // Model lines are matched to stored lines by PurchaseInvoiceDetailsId; each line first
            // updates the item's sale and last purchase prices, then either creates or adjusts
            // stock.
            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                inventoryDetails = new();

                var itemMunits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);

                // The base unit is the measure unit whose Quantity is 1; an item without one is
                // rejected.
                var smallMeasureUnit = itemMunits.Where(m => m.Quantity == 1).FirstOrDefault();
                if (smallMeasureUnit is null)
                    return Response.Fail(Core.Shared.ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                var measureUni = itemMunits.Where(m => m.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId).FirstOrDefault();
                if (measureUni is null)
                    return Response.Fail(Core.Shared.ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);


                // With more than one unit, the first unit with Quantity above 1 is priced as the
                // large unit, and any further large units are left untouched. A sale price of 0 in
                // the model keeps the unit's current price.
                if (itemMunits.Count() > 1)
                {
                    var largeMeasureUnit = itemMunits.Where(m => m.Quantity > 1).FirstOrDefault();

                    if (largeMeasureUnit is null)
                        return Response.Fail(Core.Shared.ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                    smallMeasureUnit.ModifyPrice(
                   purchaseInvoiceDetail.PiceSalePrice == 0 ? smallMeasureUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                   purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? smallMeasureUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                   purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? smallMeasureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice
                   );
                    // Converts the purchase price to a base-unit price. Example: bought per box of
                    // 12 at 24, the base unit's last purchase price becomes 2; bought per piece at
                    // 2, it stays 2.
                    smallMeasureUnit.ModifyLastPurchasePrice(measureUni.Quantity > 1 ? purchaseInvoiceDetail.Price / measureUni.Quantity : purchaseInvoiceDetail.Price);

                    largeMeasureUnit.ModifyPrice(
                        purchaseInvoiceDetail.BoxSalePrice == 0 ? largeMeasureUnit.Price : purchaseInvoiceDetail.BoxSalePrice,
                        purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? largeMeasureUnit.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                        purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? largeMeasureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice
                        );
                    // Converts the purchase price the other way. Example: bought per piece at 2
                    // with a box of 12, the box's last purchase price becomes 24; bought per box,
                    // the price is kept.
                    largeMeasureUnit.ModifyLastPurchasePrice(
                        measureUni.Quantity == 1 ? purchaseInvoiceDetail.Price * largeMeasureUnit.Quantity : purchaseInvoiceDetail.Price
                        );
                }

                else
                {
                    // A single-unit item gets only base-unit prices; a zero model price again
                    // keeps the current one.
                    smallMeasureUnit.ModifyPrice(
                  purchaseInvoiceDetail.PiceSalePrice == 0 ? smallMeasureUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                  purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? smallMeasureUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                  purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? smallMeasureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice
                  );

                    smallMeasureUnit.ModifyLastPurchasePrice(measureUni.Quantity > 1 ? purchaseInvoiceDetail.Price / measureUni.Quantity : purchaseInvoiceDetail.Price);
                }
                // Its Quantity turns the line quantity into base units for the stock and cost
                // figures below.
                var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);

                if (itemMeasureUnit is null)
                    return Response.Fail(Core.Shared.ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                // Example: 2 boxes of 12 at price 30 with Reduction 4 and TotelReduction 2 give
                // quantity 24, purchasePrice (60 - 4 - 2) / 24 = 2.25, and purchaseOutReduction 60
                // / 24 = 2.5.
                var quantity = itemMeasureUnit!.Quantity * purchaseInvoiceDetail.Quantity;
                var purchasePrice = ((purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity) - purchaseInvoiceDetail.Reduction - purchaseInvoiceDetail.TotelReduction) / quantity;
                var purchaseOutReduction = ((purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity)) / quantity;
                // A line with no inventory record is treated as new; otherwise its existing record
                // and movement are adjusted.
                if (!await UnitOfWork.PurchaseInvoice.HasInventoryDetails(purchaseInvoiceDetail.PurchaseInvoiceDetailsId))
                {
                    // Stock cost is converted with the invoice's stored ExchangeRate, not
                    // model.NewExchangeRate, and the quantity is in base units.
                    inventoryDetails.Add(new InventoryDetail
                    (
                        inventory,
                        itemMeasureUnit.ItemId,
                        quantity, purchasePrice * purchaseInvoice.ExchangeRate,
                        0, purchaseInvoiceDetail.ExpiryDate,
                        ItemState.Available,
                        purchaseOutReduction,
                        InventorySource.Purchase
                    ));


                    // The new line takes the inventoryDetails list built just above as its
                    // inventory records.
                    var item = new PurchaseInvoicedetail(
                        itemMeasureUnit,
                        purchaseInvoiceDetail.Quantity,
                        purchaseInvoiceDetail.TotelReduction,
                        purchaseInvoiceDetail.Expenses,
                        purchaseInvoiceDetail.Price,
                        purchaseInvoiceDetail.ExpiryDate,
                        purchaseInvoiceDetail.Reduction,
                        purchaseInvoiceDetail.LibyPrice,
                        inventoryDetails);

                    // The movement value is the negative of price times quantity. The current
                    // user's branch id is cast from nullable, so a user without a current branch
                    // makes this throw.
                    itemMovements.Add(new ItemMovement(itemMeasureUnit, item.Quantity, targetAccount.Name!.ToString(), ItemMovementType.FirstPeriodProductos, model.Number,
                        purchaseInvoiceDetail.Price * item.Quantity * -1, (Guid)CurrentUser.CurrentBranchId!));

                    purchaseInvoice.PurchaseInvoicedetails.Add(item);
                }

                else
                {
                    var inventoryDetail = purchaseInvoice.PurchaseInvoicedetails
                    .Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId)
                    .Select(v => v.InventoryDetails.FirstOrDefault())
                    .FirstOrDefault();

                    var purchaseInvoiceDetail1 = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault();

                    // The difference between old and new base quantities is taken out of the
                    // available stock. Example: old 5 boxes of 12 (60) and new 4 boxes (48) give
                    // 12; with 50 available, 38 remain, and with 10 available the result is -2 and
                    // the call returns Conflict. Raising the quantity makes the difference
                    // negative and adds stock.
                    var totalQuantity = (purchaseInvoiceDetail1!.Quantity * itemMeasureUnit!.Quantity) - quantity;

                    var inventoryDetailQuantity = inventoryDetail!.AvailableQuantity - totalQuantity;

                    if (inventoryDetailQuantity < 0)
                        return Response.Fail(Core.Shared.ResponseState.Conflict, String.Format(Messages.saledAllItem, inventoryDetail!.Item.Name));

                    // Rewrites the existing record with the adjusted available quantity and the
                    // recalculated cost.
                    inventoryDetail.Modify(
                    inventory,
                    itemMeasureUnit!.ItemId,
                    inventoryDetailQuantity,
                    purchasePrice * purchaseInvoice.ExchangeRate,
                    purchaseInvoiceDetail.ExpiryDate,
                    ItemState.Available,
                    purchaseOutReduction
                    );

                    purchaseInvoiceDetail1!.Modify(
                        itemMeasureUnit,
                        purchaseInvoiceDetail.Quantity,
                        purchaseInvoiceDetail.TotelReduction,
                        purchaseInvoiceDetail.Expenses,
                        purchaseInvoiceDetail.Price,
                        purchaseInvoiceDetail.ExpiryDate,
                        purchaseInvoiceDetail.Reduction,
                        purchaseInvoiceDetail.LibyPrice
                        );

                    // The existing movement is located by type and the invoice's current number,
                    // then rewritten with the model's number, date, quantity and price.
                    purchaseInvoiceDetail1.ItemMeasureUnit.ItemMovements.Where(i =>
                    i.ItemMovementType == ItemMovementType.FirstPeriodProductos && i.OperationNumber == purchaseInvoice.Number)
                        .FirstOrDefault()!.Modfiy(
                         itemMeasureUnit,
                        purchaseInvoiceDetail.Quantity,
                        targetAccount.Name.ToString(),
                        model.Date,
                        ItemMovementType.FirstPeriodProductos,

                        model.Number,
                        purchaseInvoiceDetail.Price
                        );
                }
            }

            // Example: old TotelLiby 1000 with 400 paid leaves 600; new 900 with 500 paid leaves
            // 400; the difference of 200 is posted to the target account.
            var remaining = purchaseInvoice.TotelLiby - purchaseInvoice.PaidValue;
            var newRemaining = model.TotalPurchaseLiby - model.PaidValue;
            var differentRemaining = remaining - newRemaining;
            await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, targetAccount, differentRemaining
                , Messages.RecoveredPurchaseReminderAfterUpdate, Messages.PurchaseReminderAfterUpdate, OperationType.UpdateFirstPurchaseBill);

            // The difference in total reduction is posted to the account fetched by this fixed
            // number.
            var differentReduction = purchaseInvoice.TotelReduction - model.TotelReduction;
            var earnAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");
            await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, earnAccount, differentReduction
                , Messages.RecoveredEarnedDiscountAfterUpdate, Messages.EarnedDiscountAfterUpdate, OperationType.UpdateFirstPurchaseBill);


            // The paid-value difference is posted against the invoice's payment account, and a
            // session detail is written only when that difference is non-zero.
            var differentPaidValue = purchaseInvoice.PaidValue - model.PaidValue;

            await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, purchaseInvoice.PaymentAccount, differentPaidValue,
                           Messages.RecoveredPaymentPurchaseNoteAfterUpdate, Messages.PaymentPurchaseNoteAfterUpdate, OperationType.UpdateFirstPurchaseBill);

            if (differentPaidValue != 0)
            {

                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, paymentAccount.Id,
                OperationType.UpdateFirstPurchaseBill, differentPaidValue, model.Number));

            }
            var creditAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");
            // Both values use the stored exchange rate. Example: old Totel 950 plus reduction 50
            // at rate 1 gives 1000; new 880 plus 20 gives 900; the difference of 100 goes to the
            // debtor-side helper.
            var oldPruchaseValue = (purchaseInvoice.Totel + purchaseInvoice.TotelReduction) * purchaseInvoice.ExchangeRate;
            var newPruchaseValue = (model.TotelNet + model.TotelReduction) * purchaseInvoice.ExchangeRate;
            var differenceValue = oldPruchaseValue - newPruchaseValue;

            await FixAccountBalanceForDebtorAfterUpdate(purchaseInvoice, creditAccount, differenceValue, Core.Resources.Messages.PurchaseInvoiceValueAfterUpdate,
                Core.Resources.Messages.PurchaseInvoiceValueAfterUpdate, OperationType.UpdateFirstPurchaseBill, user);

            // Captured for the log message, which shows it beside model.Number.
            var oldNumber = purchaseInvoice.Number;

            // Every balance difference above is computed from the header's old values, so this
            // rewrite must come after them. The number, date, status, classification, stored
            // exchange rate and expenses are kept from the invoice. Totals, paid value and the
            // other fields come from the model. Both model.NewExchangeRate and the stored
            // ExchangeRate are passed, together with the detail list after this edit's additions
            // and removals.
            purchaseInvoice.Modify(
                targetAccount,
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
                purchaseInvoice.PurchaseExpenses.ToList(),
                true
            );

            // Only movements created for new lines go through the stamper; modified ones were
            // changed in place.
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);

            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // The history entry records the repository's real-price inventory total plus the value
            // of the records held in inventoryDetails at this point, under the invoice number.
            var totalAmount = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.RealPrice);

            var newInventoryDetailsTotalAmount = inventoryDetails.Sum(c => c.AvailableQuantity * c.PurchasePrice);

            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync
                (new InventoryDetailAccountingHistory(OperationType.UpdateFirstPurchaseBill, purchaseInvoice.Number, totalAmount + newInventoryDetailsTotalAmount));

            await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Edit,
            String.Format(Messages.UpdateMessage, "فاتورة شراء", oldNumber, model.Number)));
            // This single save persists the removals, additions, modifications, balance postings,
            // history entry and log together.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit();
        }
    }
}
