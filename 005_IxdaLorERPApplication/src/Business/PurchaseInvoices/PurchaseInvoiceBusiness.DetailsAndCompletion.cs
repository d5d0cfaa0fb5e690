/*
 * Handles changes to a purchase invoice's line items and moves an invoice to the Received status.
 * Each public method runs the same steps in order: a financial-write guard, loading the invoice,
 * an ownership check on the invoice's department, changing the invoice, persisting an event
 * numbered by the invoice's NextSequence, and one CompleteAsync that commits the change and the
 * event together. Any failed check returns a Response early, before anything is saved. The two
 * private helpers stamp a chosen date with the current clock time, and attach a wallet and
 * department to an account detail while staging it.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;




using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness : Business
    {


        #region -  Detail Management Methods -

        /// <summary>
        /// Adds a detail (line item) to an existing purchase invoice
        /// </summary>
        public async Task<Core.Shared.Response<Guid>> AddDetailAsync(Guid invoiceId, IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.InputModel model)
        {
            // The guard runs before any database read, so a blocked write costs no query; its
            // non-generic error is cast to Response<Guid> to fit this method's return type.
            if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
                return (Core.Shared.Response<Guid>)writeError!;

            var invoice = await UnitOfWork.PurchaseInvoice.FindAsync(invoiceId, true);

            if (invoice == null)
                return (Core.Shared.Response<Guid>)Core.Shared.Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            // Ownership is checked only after loading, so a missing invoice reports NotFound
            // rather than an ownership error.
            if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var ownershipError))
                return (Core.Shared.Response<Guid>)ownershipError!;

            // The lookup pairs the measure unit with the item; a pairing that does not exist fails
            // here, before any detail is built or added.
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(model.MeasureUnitId, model.ItemId);
            if (itemMeasureUnit == null)
                return (Core.Shared.Response<Guid>)Core.Shared.Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // Create the detail
            var detail = new PurchaseInvoicedetail(
                itemMeasureUnit,
                model.Quantity,
                model.TotelReduction,
                model.Expenses,
                model.Price,
                model.ExpiryDate,
                model.Reduction,
                model.LibyPrice);

            // Add to invoice
            invoice.PurchaseInvoicedetails.Add(detail);


            // PERSIST event for event sourcing
            await detail.ToDetailAddedDto(invoice.Id, invoice.DepartmentId!.Value).PersistAsync(invoice.Id, invoice!.NextSequence(), CurrentUser, UnitOfWork);

            // The new detail and its persisted event are saved in this one commit; the response
            // carries the detail's Id. The event takes the invoice's DepartmentId as present.
            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessCreate(detail.Id);
        }


        /// <summary>
        /// Removes a detail from an existing purchase invoice
        /// </summary>
        public async Task<Core.Shared.Response> RemoveDetailAsync(Guid invoiceId, Guid detailId)
        {
            if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
                return writeError!;

            var invoice = await UnitOfWork.PurchaseInvoice.FindAsync(invoiceId, true);
            if (invoice == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var ownershipError))
                return ownershipError!;

            // The search covers only the loaded invoice's own details, so a detail id belonging to
            // another invoice also returns NotFound, with the same message used for a missing
            // measure unit.
            var purchaseInvoiceDetail = invoice.PurchaseInvoicedetails.FirstOrDefault(d => d.Id == detailId);
            if (purchaseInvoiceDetail == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // Remove from invoice
            invoice.PurchaseInvoicedetails.Remove(purchaseInvoiceDetail);

            // PERSIST event for event sourcing
            await invoice.ToDetailRemovedDto(detailId).PersistAsync(invoice.Id, invoice!.NextSequence(), CurrentUser, UnitOfWork);

            // This commit saves the removal and the DetailRemoved event together.
            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessDelete();
        }


        /// <summary>
        /// Updates an existing detail in a purchase invoice
        /// </summary>
        public async Task<Core.Shared.Response> UpdateDetailAsync(Guid invoiceId, Guid detailId, IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.InputModel model)
        {
            if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
                return writeError!;

            var invoice = await UnitOfWork.PurchaseInvoice.FindAsync(invoiceId, true);
            if (invoice == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var ownershipError))
                return ownershipError!;

            // As in removal, only this invoice's details can match.
            var detail = invoice.PurchaseInvoicedetails.FirstOrDefault(d => d.Id == detailId);
            if (detail == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // The new item and measure unit are resolved before Modify, so a failed lookup leaves
            // the detail untouched.
            var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(model.MeasureUnitId, model.ItemId);
            if (itemMeasureUnit == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // Every field of the detail is replaced from the model, including its item measure
            // unit, not only the fields that changed.
            detail.Modify(
                itemMeasureUnit,
                model.Quantity,
                model.TotelReduction,
                model.Expenses,
                model.Price,
                model.ExpiryDate,
                model.Reduction,
                model.LibyPrice);

            // PERSIST event for event sourcing
            await detail.ToDetailUpdatedDto(invoice.Id, invoice.DepartmentId!.Value).PersistAsync(invoice.Id, invoice!.NextSequence(), CurrentUser, UnitOfWork);

            // This commit saves the modified detail and the DetailUpdated event together.
            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessEdit();
        }


        #endregion

        #region -  Invoice State Management Methods -

        /// <summary>
        /// Completes a purchase invoice (sets status to Complete)
        /// </summary>
        public async Task<Core.Shared.Response> CompleteInvoiceAsync(Guid invoiceId)
        {
            if (!WriteGuard.CanPerformFinancialOperation(out var writeError))
                return writeError!;

            var invoice = await UnitOfWork.PurchaseInvoice.FindAsync(invoiceId, false);
            if (invoice == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);

            if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var ownershipError))
                return ownershipError!;

            // Every argument passes the invoice's current value back unchanged except the status,
            // which becomes InvoiceStatus.Received. The details and expenses collections are
            // passed as they are.
            invoice.Modify(
                invoice.TargetAccount,
                invoice.PaymentAccount,
                invoice.Currency,
                invoice.User,
                invoice.Inventory,
                invoice.Number,
                invoice.Totel,
                invoice.TotelLiby,
                invoice.NewExchangeRate,
                invoice.TotelReduction,
                invoice.Date,
                invoice.SupplierInvoiceDate,
                InvoiceStatus.Received,
                invoice.Type,
                invoice.Classification,
                invoice.SupplierInvoiceNumber,
                invoice.ImagePath,
                invoice.Note,
                invoice.PaidValue,
                invoice.ExchangeRate,
                invoice.TotelExpenses,
                invoice.PurchaseInvoicedetails,
                invoice.PurchaseExpenses,
                invoice.IsCertified);

            // PERSIST event for event sourcing
            await invoice.ToCompletedDto().PersistAsync(invoice.Id, invoice!.NextSequence(), CurrentUser, UnitOfWork);

            // This commit saves the new status and the completed event together.
            await UnitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessEdit();
        }
        #endregion

        #region -  Wallet Stamping Helpers -

        /// <summary>
        /// Keeps the calendar day of selectedDate and replaces its time with the current clock's
        /// hour, minute and second. For example, a day given at midnight, stamped when the clock
        /// reads 14:05:30.7, becomes that same day at 14:05:30, because milliseconds are dropped.
        /// </summary>
        private static DateTime ApplyCurrentTime(DateTime selectedDate)
        {
            // DateTime.Now is local server time, and the DateTime built below has Kind
            // Unspecified.
            var now = DateTime.Now;
            return new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day,
                now.Hour, now.Minute, now.Second);
        }


        /// <summary>
        /// Resolves the DENAR wallet from the account entity, sets WalletId and DepartmentId
        /// on the detail, stages it in EF, and conditionally persists the event envelope + projection
        /// via <see cref="WalletTransactionPublisher.PublishTransactionAsync"/>.
        /// </summary>
        private async Task AddWalletStampedDetailAsync(AccountDetail detail)
        {
            // The detail's Account navigation is taken as loaded, since it is passed on with the
            // null-forgiving operator.
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(detail.Account!);

            // The wallet id is set before AddAsync, so the staged entity and any published
            // transaction carry it.
            detail.SetWalletId(wallet.Id);

            // Only a missing department is filled, from the current user's branch; a department
            // already set is kept.
            if (detail.DepartmentId == null)
                detail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);

            // The detail is only staged here. This helper calls no CompleteAsync, so the caller
            // must commit.
            await UnitOfWork.AccountDetails.AddAsync(detail);


            // When event sourcing is off, nothing is published and the staged detail is the only
            // record.
            if (UnitOfWork.IsEventSourcingEnabled)
                await WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
        }
        #endregion
    }

}
