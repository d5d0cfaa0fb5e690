/*
 * Edits a purchase invoice that is not yet certified. It runs the permission, write and ownership
 * checks, then loads the invoice along with its payment account, currency and user. It removes the
 * requested detail lines and updates the sale prices on each item's measure units. It then adds or
 * modifies the remaining detail lines and rewrites the invoice header. All of these changes are
 * saved together in one commit.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using CustemExtendOutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.CustemExtendOutputModel;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos;

public partial class FirstPurchaseInvoiceBusiness : Business
{
    //Editing PurchaseInvoice
    public async Task<Response<(Guid, List<CustemExtendOutputModel> Items)>> EditUnCertifiedAsync(Guid id, EditModel model)
    {
        // Validation of the id, the model and the edit permission comes first, and its own failure
        // response is passed back unchanged.
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditPurchaseInvoice))
            return _validation.Response;

        // The financial write guard is checked before any invoice data is loaded.
        if (!WriteGuard.CanPerformFinancialOperation(out var denied))
        {
            return denied;
        }

        var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);
        if (purchaseInvoice is null)
            return Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceNotFound);
        // Ownership is checked against the invoice's stored department, so this check can only run
        // after the invoice is loaded.
        if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out denied))
        {
            return denied;
        }
        // Certified invoices are rejected here, so only uncertified ones reach the changes below.
        if (purchaseInvoice.IsCertified)
            return Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceIsCertified);


        // The payment account, currency and user all come from the ids stored on the invoice, not
        // from the model. A missing one stops the edit before anything is changed.
        var paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId);
        if (paymentAccount == null) return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);

        var targetAccount = purchaseInvoice.TargetAccount;

        var currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId);
        if (currencies is null) return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);

        var user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId);
        if (user is null) return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);

        // Removals run before the loop that adds and updates lines. An id that matches no current
        // line is skipped without error.
        foreach (var item in model.PurchaseInvoiceRemoveddetails)
        {
            var purchaseInvoiceDetails = purchaseInvoice.PurchaseInvoicedetails;
            var itemdelete = purchaseInvoice.PurchaseInvoicedetails.Where((p) => p.Id == item.PurchaseInvoiceDetailsId).FirstOrDefault();
            if (itemdelete is not null)
            {
                var totelitem = itemdelete.ItemMeasureUnit.Quantity * itemdelete.Quantity;
                purchaseInvoiceDetails.Remove(itemdelete);
            }
        }

        // For each incoming line, the item's measure units get new sale prices. A price of 0 in
        // the model keeps the unit's current price for that tier.
        foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
        {
            var measurUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
            // When the item has several units, the unit with Quantity 1 takes the piece prices and
            // the first unit with Quantity greater than 1 takes the box prices. Otherwise only the
            // Quantity 1 unit is repriced.
            if (measurUnits.Count() > 1)
            {
                measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault()
                    .ModifyPrice(
                    purchaseInvoiceDetail.PiceSalePrice == 0 ? measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice,
                    purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                    purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice
                    );

                measurUnits.Where((m) => m.Quantity > 1).FirstOrDefault().ModifyPrice(
                    purchaseInvoiceDetail.BoxSalePrice == 0 ? measurUnits.Where((m) => m.Quantity > 1).FirstOrDefault().Price : purchaseInvoiceDetail.BoxSalePrice,
                    purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? measurUnits.Where((m) => m.Quantity > 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                    purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? measurUnits.Where((m) => m.Quantity > 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice
                    );

            }
            else
            {
                measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault()
               .ModifyPrice(
                    purchaseInvoiceDetail.PiceSalePrice == 0 ? measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice,
                    purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                    purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? measurUnits.Where((m) => m.Quantity == 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice
                    );
            }

            // The unit chosen on the line must exist for the item. If it does not, the edit stops
            // with a failure, but the measure unit prices already changed in this call stay
            // tracked and unsaved.
            var itemMeasurnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
            if (itemMeasurnit is null)
                return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

            // These lines convert the line into base units. Example: a box of 12 bought 3 times at
            // 60 gives quantity 36 and price 180 / 36 = 5. With Reduction 6 and TotelReduction 12,
            // Purchaseprice is (180 - 6 - 12) / 36 = 4.5.
            var quantity = itemMeasurnit.Quantity * purchaseInvoiceDetail.Quantity;
            var Purchaseprice = ((purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity) - purchaseInvoiceDetail.Reduction - purchaseInvoiceDetail.TotelReduction) / quantity;
            var price = purchaseInvoiceDetail.Price * purchaseInvoiceDetail.Quantity / quantity;

            // The line being checked is itself in model.PurchaseInvoicedetails, so this test is
            // true whenever its PurchaseInvoiceDetailsId is not Guid.Empty. An empty id creates a
            // new line, and any other id modifies the existing one.
            if (!model.PurchaseInvoicedetails.Any((c) => (c.PurchaseInvoiceDetailsId == purchaseInvoiceDetail.PurchaseInvoiceDetailsId && purchaseInvoiceDetail.PurchaseInvoiceDetailsId != Guid.Empty)))
            {
                var purchaseInvoicedetail = new Core.Entities.PurchaseInvoices.PurchaseInvoicedetail(itemMeasurnit,
                                            purchaseInvoiceDetail.Quantity,

                                            purchaseInvoiceDetail.TotelReduction,
                                            purchaseInvoiceDetail.Expenses,
                                            purchaseInvoiceDetail.Price,
                                            purchaseInvoiceDetail.ExpiryDate,
                                            purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
                purchaseInvoice.PurchaseInvoicedetails.Add(purchaseInvoicedetail);
            }
            else
            {
                // The existing line is looked up among the invoice's current details, after the
                // removals above.
                var prodcutcost = purchaseInvoice.PurchaseInvoicedetails.Where((p) => p.Id == purchaseInvoiceDetail.PurchaseInvoiceDetailsId).FirstOrDefault();
                prodcutcost.Modify(itemMeasurnit,
                                    purchaseInvoiceDetail.Quantity,
                                    purchaseInvoiceDetail.TotelReduction,
                                    purchaseInvoiceDetail.Expenses,
                                    purchaseInvoiceDetail.Price,
                                    purchaseInvoiceDetail.ExpiryDate,
                                    purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
            }
        }
        // The stored number and inventory are kept as they are, so this edit never renumbers or
        // moves the invoice.
        var previousNumber = purchaseInvoice.Number;
        var inventory = purchaseInvoice.Inventory;

        #region Edit the invoice

        // The number, date, status, classification, exchange rate and total expenses come from the
        // stored invoice. The totals, type, supplier data, image, note, paid value and new
        // exchange rate come from the model. The current detail and expense lists are passed as
        // copies.
        purchaseInvoice.Modify(targetAccount, paymentAccount, currencies, user, inventory, purchaseInvoice.Number, model.TotelNet, model.TotalPurchaseLiby, model.NewExchangeRate, model.TotelReduction, purchaseInvoice.Date, model.SupplierInvoiceDate, purchaseInvoice.Status, model.Type, purchaseInvoice.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, purchaseInvoice.ExchangeRate, purchaseInvoice.TotelExpenses, purchaseInvoice.PurchaseInvoicedetails.ToList(), purchaseInvoice.PurchaseExpenses.ToList());
        #endregion
        // One commit saves the invoice, its line changes and the measure unit price changes.
        await UnitOfWork.CompleteAsync();
        // The response carries the invoice id and the updated detail lines mapped to output
        // models.
        return Response.SuccessEdit((purchaseInvoice.Id, purchaseInvoice.PurchaseInvoicedetails.ToExtendOutputModels().ToList()));

    }
}
