/*
 * Edits a purchase invoice that is not yet certified and returns its id with the resulting detail
 * lines. The method runs in a fixed order. First it runs the permission, date, validation and
 * department-ownership checks. It then loads the stored invoice and its related accounts, currency
 * and user, and returns a NotFound response as soon as one is missing. Next it removes the detail
 * lines the model lists, updates item sale prices, and adds or modifies the remaining lines. It
 * then rewrites the invoice header, persists an update DTO and commits through UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices;

public partial class PurchaseInvoiceBusiness : Business
{
    public async Task<Response<(Guid, List<Core.Models.PurchaseInvoicedetails.CustemExtendOutputModel>)>>
        EditUnCertifiedAsync(Guid id, EditModel model)
    {
        // A non-null result from EnsurePreconditionsAsync is a ready failure response, so the
        // method returns it unchanged.
        var check = await EnsurePreconditionsAsync(
            IxdaLor.ERP.Core.EnumPermission.EditPurchaseInvoice, model.Date);
        if (check.HasValue) return check.Value;

        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPurchaseInvoice))
            return _validation.Response;

        // The later ownership and certification checks read this loaded entity, so the stored
        // invoice decides them, not the model.
        var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
        if (purchaseInvoice is null)
            return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceNotFound);

        if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownershipError))
            return ownershipError;

        // Once an invoice is certified, this method cannot edit it.
        if (purchaseInvoice.IsCertified)
            return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceIsCertified);

        // The payment account comes from the stored invoice, so an edit through this method keeps
        // the original payment account.
        var paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId);
        if (paymentAccount is null)
            return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PaymentMethodNotFound);

        var targetAccount = purchaseInvoice.TargetAccount;

        // The account given in the model becomes the invoice's target account. It must exist and
        // belong to a department the caller may write to.
        var account = await UnitOfWork.Accounts.FindAsync(model.AccountId);
        if (account is null)
            return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.AccountsNotFound);

        if (!WriteGuard.CheckOwnership(account.DepartmentId, out ownershipError))
            return ownershipError;

        targetAccount = account;

        // The currency and user are loaded from the stored invoice's ids and are passed back
        // unchanged to Modify below.
        var currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
        if (currencies is null)
            return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.CurrencyNotFound);

        var user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId);
        if (user is null)
            return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.CurrentUserNotFound);

        var inventory = purchaseInvoice.Inventory;

        // A removal id that matches no detail on this invoice is ignored rather than reported.
        foreach (var item in model.PurchaseInvoiceRemoveddetails)
        {
            var existing = purchaseInvoice.PurchaseInvoicedetails
                .FirstOrDefault(p => p.Id == item.PurchaseInvoiceDetailsId);
            if (existing is not null)
            {
                var stockHolder = existing.ItemMeasureUnit.Quantity * existing.Quantity;
                purchaseInvoice.PurchaseInvoicedetails.Remove(existing);
            }
        }

        // Sale prices on the item's measure units are updated before the detail lines are built.
        foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
        {
            var ItemMeasureUnititem = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
            // If the item has more than one measure unit, the unit with Quantity 1 gets the piece
            // prices and the first unit with Quantity above 1 gets the box prices. A price of zero
            // in the model keeps the unit's current price. For example, PiceSalePrice 0 with a
            // current Price of 5 leaves 5 in place, while BoxSalePrice 60 replaces the box price
            // with 60.
            if (ItemMeasureUnititem.Count() > 1)
            {
                ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().ModifyPrice((purchaseInvoiceDetail.PiceSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice), (purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice), (purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice));
                ItemMeasureUnititem.Where(m => m.Quantity > 1).FirstOrDefault().ModifyPrice((purchaseInvoiceDetail.BoxSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity > 1).FirstOrDefault().Price : purchaseInvoiceDetail.BoxSalePrice), (purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity > 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice), (purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity > 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice));
            }
            else
            {
                // If the item has a single measure unit, only the Quantity 1 unit is repriced, and
                // only from the piece prices.
                ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().ModifyPrice((purchaseInvoiceDetail.PiceSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice), (purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice), (purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? ItemMeasureUnititem.Where(m => m.Quantity == 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice));
            }
            // The detail line is tied to the unit that matches both the item and the chosen
            // measure unit. If none matches, the method stops with NotFound.
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
            if (itemMeasureUnit is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.ItemMeasureunitnotfound);

            var stockHolder1 = itemMeasureUnit.Quantity * purchaseInvoiceDetail.Quantity;
            var netCostPerBaseUnit = (purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity - purchaseInvoiceDetail.Reduction - purchaseInvoiceDetail.TotelReduction) / stockHolder1;
            var grossCostPerBaseUnit = purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity / stockHolder1;

            // The current line is itself in model.PurchaseInvoicedetails, so this test reduces to
            // its id. A default id adds a new detail, and any other id modifies the invoice detail
            // with that id.
            if (!model.PurchaseInvoicedetails.Any(c => c.PurchaseInvoiceDetailsId == purchaseInvoiceDetail.PurchaseInvoiceDetailsId && purchaseInvoiceDetail.PurchaseInvoiceDetailsId != default))
            {
                var PurchaseInvoicedetail = new Core.Entities.PurchaseInvoices.PurchaseInvoicedetail(itemMeasureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
                purchaseInvoice.PurchaseInvoicedetails.Add(PurchaseInvoicedetail);
            }
            else
            {
                purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId)
                  .FirstOrDefault().Modify(itemMeasureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
            }
        }
        // The number is captured before Modify so the update DTO can be built with the number the
        // invoice had before this edit.
        var numberOld = purchaseInvoice.Number;
        // Number, Date, Status, Classification, ExchangeRate and TotelExpenses are passed back
        // from the stored invoice, so this edit leaves them unchanged. The totals, type, supplier
        // fields, note and paid value come from the model.
        purchaseInvoice.Modify(targetAccount, paymentAccount, currencies, user, inventory, purchaseInvoice.Number, model.TotelNet, model.TotalPurchaseLiby, model.NewExchangeRate, model.TotelReduction, purchaseInvoice.Date, model.SupplierInvoiceDate, purchaseInvoice.Status, model.Type, purchaseInvoice.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, purchaseInvoice.ExchangeRate, purchaseInvoice.TotelExpenses, purchaseInvoice.PurchaseInvoicedetails.ToList(), purchaseInvoice.PurchaseExpenses.ToList());

        // The DTO is persisted under the invoice id, together with the invoice's next sequence
        // value and the current user.
        await purchaseInvoice.ToUpdatedDto(numberOld).PersistAsync(purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);

        // Every early return above comes before this call, so changes made by a failed edit,
        // including sale prices already modified, are not committed here.
        await UnitOfWork.CompleteAsync();

        // The returned detail list reflects the invoice after removals, additions and
        // modifications.
        return Response.SuccessEdit((purchaseInvoice.Id, purchaseInvoice.PurchaseInvoicedetails.ToExtendOutputModels().ToList()));
    }
}
