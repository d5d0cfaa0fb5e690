/*
 * Creates a purchase invoice, logged as an opening-stock invoice, from an input model in one async
 * method. It validates the model and permission and checks the financial-operation guard. It loads
 * the inventory, payment account, target account, currency and current user, and returns NotFound
 * for any that are missing. It checks department ownership on the inventory and both accounts. For
 * each detail line it updates the stored sale prices of the item's measure units and builds a
 * detail entity. It then adds the invoice and a user log entry and saves them through one
 * CompleteAsync call.
 */
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos
{
    public partial class FirstPurchaseInvoiceBusiness : Business
    {
        #region Create uncertified purchase Invoice
        /// <summary>
        /// Every failure returns early with a typed failure response. A NotFound returned inside
        /// the detail loop leaves the method before CompleteAsync runs, even if earlier iterations
        /// already changed measure-unit prices.
        /// </summary>
        public async Task<Response<(Guid, List<CustemExtendOutputModel>)>> CreateUncertifiedAsync(Core.Models.PurchaseInvoices.InputModel model)
        {
            // When validation fails, the validator's own Response becomes the result, so the
            // caller gets its state and messages unchanged.
            if (!await _validation.IsCorrectAsync(model, EnumPermission.ViewPurchaseInvoice))
                return _validation.Response!;

            // The out variable fa holds the guard's failure response and is reused by each later
            // ownership check.
            if (!WriteGuard.CanPerformFinancialOperation(out var fa))
                return fa;

            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory == null)
                return Response.Fail<(Guid, List<CustemExtendOutputModel>)>(ResponseState.NotFound, Core.Resources.Messages.InventoryNotFound);
            // Ownership is decided by the entity's DepartmentId, and the same check is repeated
            // for the payment account and the target account.
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out fa))
                return fa;

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            if (paymentAccount == null)
                return Response.Fail<(Guid, List<CustemExtendOutputModel>)>(ResponseState.NotFound, Core.Resources.Messages.PaymentMethodNotFound);
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out fa))
                return fa;

            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount == null)
                return Response.Fail<(Guid, List<CustemExtendOutputModel>)>(ResponseState.NotFound, Core.Resources.Messages.AccountsNotFound);
            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out fa))
                return fa;

            // The currency gets no ownership check; its stored ExchangeRate is later passed to the
            // invoice next to the model's NewExchangeRate.
            var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            if (currencies == null)
                return Response.Fail<(Guid, List<CustemExtendOutputModel>)>(ResponseState.NotFound, Core.Resources.Messages.CurrencyNotFound);

            var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
            if (user == null)
                return Response.Fail<(Guid, List<CustemExtendOutputModel>)>(ResponseState.NotFound, Core.Resources.Messages.CurrentUserNotFound);

            // The invoice number is fetched before any detail is processed, so it is taken even
            // when a later line fails with NotFound.
            var invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();

            var purchaseInvoicedetails = new List<PurchaseInvoicedetail>();
            var purchaseExpenses = new List<PurchaseExpense>();
            // The status is only reassigned inside the loop, so an input with no detail lines
            // leaves the invoice in Initial.
            InvoiceStatus invoiceStatus = InvoiceStatus.Initial;

            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                // All measure units of the line's item are loaded so their stored sale prices can
                // be updated before the detail is built.
                var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
                // With several units, the unit whose Quantity is 1 gets the piece prices and the
                // first unit with Quantity above 1 gets the box prices. Each price is replaced
                // only when the input is non-zero, for example PiceSalePrice 0 and
                // SecondPiceSalePrice 12.5 keep Price and set SecondPrice to 12.5.
                if (itemMeasureUnits.Count() > 1)
                {
                    itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()
                  .ModifyPrice(
                      purchaseInvoiceDetail.PiceSalePrice == decimal.Zero ?
                          itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault().Price :
                          purchaseInvoiceDetail.PiceSalePrice,
                      purchaseInvoiceDetail.SecondPiceSalePrice == decimal.Zero ?
                          itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault().SecondPrice :
                          purchaseInvoiceDetail.SecondPiceSalePrice,
                      purchaseInvoiceDetail.ThirdPiceSalePrice == decimal.Zero ?
                          itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault().ThirdPrice :
                          purchaseInvoiceDetail.ThirdPiceSalePrice);

                    itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault()
                        .ModifyPrice(
                            purchaseInvoiceDetail.BoxSalePrice == decimal.Zero ?
                                itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault().Price :
                                purchaseInvoiceDetail.BoxSalePrice,
                            purchaseInvoiceDetail.SecondBoxSalePrice == decimal.Zero ?
                                itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault().SecondPrice :
                                purchaseInvoiceDetail.SecondBoxSalePrice,
                            purchaseInvoiceDetail.ThirdBoxSalePrice == decimal.Zero ?
                                itemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault().ThirdPrice :
                                purchaseInvoiceDetail.ThirdBoxSalePrice);
                }
                else
                {
                    // With a single unit only the three piece prices are applied, and the box
                    // prices in the input are not used.
                    itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault()
                    .ModifyPrice
                    (
                        purchaseInvoiceDetail.PiceSalePrice == decimal.Zero ?
                        itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault().Price :
                        purchaseInvoiceDetail.PiceSalePrice,

                        purchaseInvoiceDetail.SecondPiceSalePrice == decimal.Zero ?
                        itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault().SecondPrice :
                        purchaseInvoiceDetail.SecondPiceSalePrice,

                        purchaseInvoiceDetail.ThirdPiceSalePrice == decimal.Zero ?
                        itemMeasureUnits.Where(m => m.Quantity == 1).FirstOrDefault().ThirdPrice :
                        purchaseInvoiceDetail.ThirdPiceSalePrice
                    );
                }



                // The unit used for this line is matched by both measure unit and item. It can
                // differ from the units whose prices were just updated.
                var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit
                    .GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                if (itemMeasureUnit == null)
                    return Response.Fail<(Guid, List<CustemExtendOutputModel>)>(ResponseState.NotFound, Core.Resources.Messages.ItemMeasureunitnotfound);

                // The detail is built from the matched unit plus the line's quantity, reductions,
                // expenses, price, expiry date and the LibyPrice value, passed as given.
                var invoicedetail = new PurchaseInvoicedetail
                (
                    itemMeasureUnit,
                    purchaseInvoiceDetail.Quantity,
                    purchaseInvoiceDetail.TotelReduction,
                    purchaseInvoiceDetail.Expenses,
                    purchaseInvoiceDetail.Price,
                    purchaseInvoiceDetail.ExpiryDate,
                    purchaseInvoiceDetail.Reduction,
                    purchaseInvoiceDetail.LibyPrice
                );


                purchaseInvoicedetails.Add(invoicedetail);

                // Either classification assigns Received, so any invoice with at least one line
                // ends up Received.
                if (model.Classification == InvoiceClassification.Actual)
                {
                    invoiceStatus = InvoiceStatus.Received;
                }
                else
                {
                    invoiceStatus = InvoiceStatus.Received;
                }
            }

            // The invoice receives the loaded entities rather than their ids, the still-empty
            // expense list and the collected details. It also gets both exchange rates, the
            // model's NewExchangeRate and the currency's stored rate.
            PurchaseInvoice purchaseInvoice = new PurchaseInvoice
            (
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
                purchaseExpenses
            );
            await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);

            // The log entry records an Add by the current user, with a message formatted from a
            // fixed label and the invoice number.
            await UnitOfWork.UserLogs.AddAsync( new Core.Entities.UserLogs.UserLog(
                                                    CurrentUser.Id,
                                                    Core.Models.Enums.UserLogs.LogProcessType.Add,
                                                    string.Format(Core.Resources.Messages.InsertMessageNumber, "فاتورة شراء ( بضاعة أول المدة) ", purchaseInvoice.Number)
                                                    ));
            // The invoice and the log entry are added first and then saved together in this single
            // call.
            await UnitOfWork.CompleteAsync();

            // The created id and the details mapped to output models are returned, read from the
            // invoice after the save.
            return Response.SuccessCreate((purchaseInvoice.Id, purchaseInvoice.PurchaseInvoicedetails.ToExtendOutputModels().ToList()));
        }
        #endregion
    }

}
