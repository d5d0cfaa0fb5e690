/*
 * Creates a pending purchase invoice from an input model and returns its id with the detail lines
 * mapped to output models. It checks permissions and preconditions first, then looks up every
 * referenced entity (inventory, payment account, supplier account, currency, user, expenses and
 * item measure units), returning a NotFound response at the first one that is missing. For each
 * detail line it rewrites the sale prices of the item's measure units before building the line. It
 * then assembles the invoice, assigns it to the current branch, persists a created snapshot with
 * sequence 1 and commits everything in one CompleteAsync call.
 */
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoices;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.InputModel;
using CustemExtendOutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.CustemExtendOutputModel;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Ordinary callers go through this overload, which always runs the full permission gate
        /// and model validation.
        /// </summary>
        public async Task<Response<(Guid, List<CustemExtendOutputModel>)>>CreateUncertifiedAsync(InputModel model)
        {
            return await CreateUncertifiedAsync(model, bypassPermission: false);
        }

        /// <summary>
        /// Creates an uncertified (pending) purchase invoice.
        /// <para>
        /// When <paramref name="bypassPermission"/> is <c>true</c> the generic
        /// <c>Uncertified_Invoice_Create</c> permission gate and the
        /// <see cref="PurchaseInvoiceValidation"/> permission sub-check are skipped.
        /// All other guards (write mode, date lock, branch ownership, entity existence)
        /// always run. Intended for system-level callers that already enforce their own
        /// authorisation boundary.
        /// </para>
        /// </summary>
        public async Task<Response<(Guid, List<CustemExtendOutputModel>)>> CreateUncertifiedAsync(
            InputModel model, bool bypassPermission)
        {
            // The date is normalised before any guard runs, so the date lock check and the stored
            // invoice both see the same adjusted value.
            model.Date = ApplyCurrentTime(model.Date);

            // ── Preconditions ──
            if (bypassPermission)
            {
                // System actor: skip permission + validation, keep security and lifecycle guards.
                if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
                    return (Response<(Guid, List<CustemExtendOutputModel>)>)writeError;
                // A non-null result from the date guard is the failure response itself, which is
                // cast to the generic response type and returned unchanged.
                if (await DateGuard.ValidateAsync(model.Date) is { } dateFail)
                    return (Response<(Guid, List<CustemExtendOutputModel>)>)dateFail;
            }
            else
            {
                // A null result means every precondition passed; any other value is the failure
                // response to return.
                var guard = await EnsurePreconditionsAsync(EnumPermission.AddPurchaseInvoice, model.Date);
                if (guard is not null) return (Response<(Guid, List<CustemExtendOutputModel>)>)guard;

                // When validation fails, the failure details are read from _validation.Response
                // rather than from the return value.
                if (!await _validation.IsCorrectAsync(model, EnumPermission.AddPurchaseInvoice))
                    return (Response<(Guid, List<CustemExtendOutputModel>)>)_validation.Response;
            }

            // Inventory: ownership + existence
            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            // Lookups run in a fixed order (inventory, payment account, supplier account,
            // currency, user), and the first missing one ends the call. Nothing has been added to
            // the unit of work at this point.
            if (inventory is null)
                return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(
                    ResponseState.NotFound, Messages.InventoryNotFound);
            // The out variable branchFail is reused by the two account ownership checks below.
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var branchFail))
                return (Response<(Guid, List<CustemExtendOutputModel>)>)branchFail;

            // Payment method account: ownership + existence
            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            if (paymentAccount is null)
                return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(
                    ResponseState.NotFound, Messages.PaymentMethodNotFound);
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out branchFail))
                return (Response<(Guid, List<CustemExtendOutputModel>)>)branchFail;

            // Supplier account: ownership + existence
            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount is null)
                return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(
                    ResponseState.NotFound, Messages.AccountsNotFound);
            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out branchFail))
                return (Response<(Guid, List<CustemExtendOutputModel>)>)branchFail;

            // Currency: existence
            var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            if (currencies is null)
                return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

            // User: existence
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user is null)
                return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

            // The number is fetched before the detail loop. If a later lookup fails, this number
            // has been read but no invoice is added.
            int invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();

            var purchaseInvoicedetails = new List<PurchaseInvoicedetail>();
            var purchaseExpenses = new List<PurchaseExpense>();
            InvoiceStatus invoiceStatus = default;
            // Each expense key must resolve to an existing expense. One missing expense fails the
            // whole request with NotFound before any detail line is processed.
            foreach (var purchaseExpense in model.PurchaseExpenses)
            {
                var expense = await UnitOfWork.Expenses.FindAsync(purchaseExpense.Expense.Key);
                if (expense is null) return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);
                var _purchaseExpense = new PurchaseExpense(expense, purchaseExpense.Value);
                purchaseExpenses.Add(_purchaseExpense);

            }
            // For each line, sale prices on the item's measure units are updated before the line's
            // own measure unit is looked up.
            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                var itemmeasureunits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);
                // With several units, the unit whose Quantity is 1 takes the piece prices and the
                // first unit with Quantity above 1 takes the box prices. A zero input keeps the
                // stored price. For example, PiceSalePrice 0 with a stored Price of 5 leaves 5,
                // while 7 sets 7.
                if (itemmeasureunits.Count() > 1)
                {
                    itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice,
                     purchaseInvoiceDetail.SecondPiceSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                     purchaseInvoiceDetail.ThirdPiceSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                    itemmeasureunits.Where(m => m.Quantity > 1).FirstOrDefault().ModifyPrice(purchaseInvoiceDetail.BoxSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity > 1).FirstOrDefault().Price : purchaseInvoiceDetail.BoxSalePrice,
                      purchaseInvoiceDetail.SecondBoxSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity > 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                       purchaseInvoiceDetail.ThirdBoxSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity > 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);
                }
                else if (itemmeasureunits.Count() == 1)
                {
                    // A single unit gets only the piece prices. An item with no measure units
                    // throws an exception instead of returning a failed response.
                    itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().ModifyPrice(purchaseInvoiceDetail.PiceSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().Price : purchaseInvoiceDetail.PiceSalePrice,
                     purchaseInvoiceDetail.SecondPiceSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                     purchaseInvoiceDetail.ThirdPiceSalePrice == decimal.Zero ? itemmeasureunits.Where(m => m.Quantity == 1).FirstOrDefault().ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);

                }
                 
                 else
                  throw new Exception("بيانات الصنف خطأ");
                // The unit recorded on the line is looked up by measure unit id and item id. If it
                // is missing, the method returns NotFound after price changes for this and earlier
                // lines have been made in memory, and CompleteAsync is not reached on that path.
                var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                if (itemMeasureUnit is null) return (Response<(Guid, List<CustemExtendOutputModel>)>)Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);
                var purchaseInvoicedetail = new PurchaseInvoicedetail(itemMeasureUnit, purchaseInvoiceDetail.Quantity, purchaseInvoiceDetail.TotelReduction, purchaseInvoiceDetail.Expenses, purchaseInvoiceDetail.Price, purchaseInvoiceDetail.ExpiryDate, purchaseInvoiceDetail.Reduction, purchaseInvoiceDetail.LibyPrice);
                purchaseInvoicedetails.Add(purchaseInvoicedetail);
                // Both classifications set the status to Initial. If there are no detail lines,
                // invoiceStatus keeps its default value.
                if (model.Classification == InvoiceClassification.Actual)
                {
                     invoiceStatus = InvoiceStatus.Initial;

                }
                else
                {
                    invoiceStatus = InvoiceStatus.Initial;

                }
            }

            // Two exchange rates are stored: the rate supplied in the model and the currency's
            // current ExchangeRate.
            var purchaseInvoice = new PurchaseInvoice(targetAccount, paymentAccount, currencies, user, inventory, invoiceNumber, model.TotelNet, model.TotalPurchaseLiby, model.NewExchangeRate, model.TotelReduction, model.Date, model.SupplierInvoiceDate, invoiceStatus, model.Type,
                 model.Classification, model.SupplierInvoiceNumber, model.ImagePath, model.Note, model.PaidValue, currencies.ExchangeRate,
                 model.TotelExpenses, purchaseInvoicedetails, purchaseExpenses, false);
            await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);
            // The department comes from the caller's current branch after the invoice is added. If
            // CurrentBranchId is null, .Value throws InvalidOperationException.
            purchaseInvoice.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

            // The created snapshot is persisted with sequence 1, and the entity is then given the
            // same sequence. A single CompleteAsync saves the invoice, its lines, its expenses,
            // the price changes and the snapshot together.
            await purchaseInvoice.ToCreatedDto().PersistAsync(purchaseInvoice.Id, 1L, CurrentUser, UnitOfWork, null);
            purchaseInvoice.SetSequence(1L);
            await UnitOfWork.CompleteAsync();

            // The response carries the new id together with the detail lines in extended output
            // form.
            return Response.SuccessCreate<(Guid, List<CustemExtendOutputModel>)>((purchaseInvoice.Id, purchaseInvoice.PurchaseInvoicedetails.ToExtendOutputModels().ToList()));
        }
    }
}
