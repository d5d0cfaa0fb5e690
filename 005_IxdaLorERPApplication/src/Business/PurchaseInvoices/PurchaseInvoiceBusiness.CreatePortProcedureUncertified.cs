/*
 * Creates a purchase invoice in the Initial status from an input model. It checks permission and
 * date preconditions, validates the model, then loads the inventory, payment account and target
 * account (each checked for department ownership) plus the currency and user, failing with
 * BadRequest on the first one missing. It then builds expense lines and detail lines, and for each
 * detail it also updates the item's stored sale prices. The invoice is added, given the current
 * branch as its department, persisted through its created DTO, and all changes are committed by
 * one CompleteAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness : Business
    {
        public async Task<Response> CreatePortProcedureInvoiceUncertifiedAsync(InputModel model)
        {
            // A value here is a ready failure response; it is returned as is and nothing else
            // runs.
            var preconditionResponse = await EnsurePreconditionsAsync(Core.EnumPermission.AddPurchaseInvoice, model.Date);
            if (preconditionResponse.HasValue)
                return preconditionResponse.Value;

            // On failure the validator's own Response is returned.
            if (!await _validation.IsCorrectAsync(model, Core.EnumPermission.AddPurchaseInvoice))
                return _validation.Response;

            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory is null) return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);

            Response ownershipResponse;
            // The same out variable is reused for all three ownership checks; whichever check
            // fails first supplies the returned response.
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out ownershipResponse)) return ownershipResponse;

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            if (paymentAccount is null) return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out ownershipResponse)) return ownershipResponse;

            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount is null) return Response.Fail(ResponseState.BadRequest, Messages.AccountsNotFound);
            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out ownershipResponse)) return ownershipResponse;

            // Currency and user are only checked for existence, not for department ownership.
            var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            if (currencies is null) return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);

            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null) return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);

            // The next invoice number is fetched before any lines are built.
            var invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();

            List<PurchaseInvoicedetail> purchaseInvoicedetails = [];
            List<PurchaseExpense> purchaseExpenses = [];

            // Each expense is looked up by its key; a single unknown expense fails the whole
            // request.
            foreach (var purchaseExpense in model.PurchaseExpenses)
            {
                var expense = await UnitOfWork.Expenses.FindAsync(purchaseExpense.Expense.Key);
                if (expense is null) return Response.Fail(ResponseState.BadRequest, Messages.ExpenseNotFound);
                var purchaseExpenseObj = new PurchaseExpense(expense, purchaseExpense.Value);
                purchaseExpenses.Add(purchaseExpenseObj);
            }

            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                var itemMesesureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
                // With more than one measure unit, the unit with Quantity 1 gets the piece prices
                // and the first unit with Quantity above 1 gets the box prices. A zero input keeps
                // the stored price: PiceSalePrice 0 with stored Price 5 leaves 5, while an input
                // of 7 sets it to 7. The code requires a unit with Quantity 1 to exist.
                if (itemMesesureUnit.Count() > 1)
                {
                    itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.ModifyPrice(
                        purchaseInvoiceDetail.PiceSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice
                        );

                    itemMesesureUnit.Where(m => m.Quantity > 1).FirstOrDefault()!.ModifyPrice(
                        purchaseInvoiceDetail.BoxSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity > 1).FirstOrDefault()!.Price : purchaseInvoiceDetail.BoxSalePrice,
                        purchaseInvoiceDetail.SecondBoxSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity > 1).FirstOrDefault()!.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                        purchaseInvoiceDetail.ThirdBoxSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity > 1).FirstOrDefault()!.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice
                        );
                }
                else
                {
                    // With one unit or none, only the Quantity 1 unit is repriced and any box
                    // prices in the input are ignored.
                    itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.ModifyPrice(
                        purchaseInvoiceDetail.PiceSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == decimal.Zero ? itemMesesureUnit.Where(m => m.Quantity == 1).FirstOrDefault()!.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice
                        );
                }

                // The line uses the unit matching the requested MeasureUnitId, which need not be
                // the unit repriced above. The price updates have already been applied to the
                // loaded units when this lookup fails.
                var itemMesUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                if (itemMesUnit is null) return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);
                var purchaseInvoicedetal = new PurchaseInvoicedetail(
                        itemMesUnit,
                        purchaseInvoiceDetail.Quantity,
                        purchaseInvoiceDetail.TotelReduction,
                        purchaseInvoiceDetail.Expenses,
                        purchaseInvoiceDetail.Price,
                        purchaseInvoiceDetail.ExpiryDate,
                        purchaseInvoiceDetail.Reduction,
                        purchaseInvoiceDetail.LibyPrice
                    );

                purchaseInvoicedetails.Add(purchaseInvoicedetal);
            }

            // Both the model's NewExchangeRate and the currency's current ExchangeRate are passed
            // in, together with the built detail and expense lists.
            var purchaseInvoice = new PurchaseInvoice(targetAccount, paymentAccount, currencies, user, inventory, invoiceNumber, model.TotelNet, model.TotalPurchaseLiby, model.NewExchangeRate, model.TotelReduction, model.Date, model.SupplierInvoiceDate, InvoiceStatus.Initial, model.Type, model.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, currencies.ExchangeRate, model.TotelExpenses, purchaseInvoicedetails, purchaseExpenses, false);
            await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);
            // The department comes from the current branch and is set after AddAsync. The ! means
            // a current branch must be set.
            purchaseInvoice.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
            // The created DTO is persisted with the new invoice's Id and the value 1, and that
            // same 1 is then set as the invoice's sequence.
            await purchaseInvoice.ToCreatedDto()
                .PersistAsync(purchaseInvoice.Id, 1, CurrentUser, UnitOfWork);
            purchaseInvoice.SetSequence(1);
            // This one call commits the invoice, its lines and any other changes tracked through
            // UnitOfWork.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate();
        }
    }
}
