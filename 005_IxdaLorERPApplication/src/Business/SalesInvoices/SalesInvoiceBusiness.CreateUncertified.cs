/*
 * Creates an uncertified sales invoice from an input model and returns its number and id. It
 * checks permission, preconditions and model validation first. It then loads each referenced
 * account, the inventory and the user, and checks department ownership for the accounts and
 * inventory. Payment lines are resolved into account and amount pairs, and each detail line is
 * mapped to a stored item measure unit. The invoice is built, foreign and shipping data are
 * applied, and it is added with its payments. Its created event is persisted with sequence 1, and
 * one CompleteAsync call saves the work.
 */
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Validations.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.SalesInvoices;

public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
{
    public async Task<Response<KeyValuePair<int, Guid>>> CreateUncertifiedAsync(InputModel model)
    {
        // Users who hold the draft permission are checked against it; everyone else is checked
        // against the full add-invoice permission, and the chosen value drives both the
        // preconditions and the validation.
        var draftPermission = CurrentUser.HasPermission(EnumPermission.AddSalesDraft)
            ? EnumPermission.AddSalesDraft
            : EnumPermission.AddSalesInvoice;
        // A non-null result is a failure response, which is converted to this method's result type
        // and returned.
        var pre = await EnsurePreconditionsAsync(draftPermission, model.Date);
        if (pre is not null) return pre.Value.To<KeyValuePair<int, Guid>>();
        if (!await _validation.IsCorrectAsync(model, draftPermission))
            return _validation.Response.To<KeyValuePair<int, Guid>>();
        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccount.AccountId);
        if (targetAccount is null) return Response.Fail(ResponseState.BadRequest, Messages.AccountsNotFound);
        // The ownership failure response comes back through the out parameter and is returned as
        // is, after conversion to the result type.
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var targetOwnership)) return targetOwnership.To<KeyValuePair<int, Guid>>();
        var resolvedPayments = new List<(Core.Entities.AccountingComponent.BonodAccount.Account, decimal)>();
        Core.Entities.AccountingComponent.BonodAccount.Account paymentAccount;
        // There are three payment cases: an explicit list of payments, no payment account (the
        // customer's own account is used), or a single payment account plus PaidValue.
        if (model.Payments?.Count > 0)
        {
            if (model.Payments.Any(p => p.Value <= 0))
                return Response.Fail(ResponseState.BadRequest, "قيمة كل طريقة دفع يجب أن تكون أكبر من صفر");
            // Grouping by account rejects a list that names the same account twice, for example
            // two entries for account A with values 50 and 30.
            if (model.Payments.GroupBy(p => p.PaymentAccountId).Any(g => g.Count() > 1))
                return Response.Fail(ResponseState.BadRequest, "تكرار نفس طريقة الدفع غير مسموح");

            foreach (var p in model.Payments)
            {
                var acc = await UnitOfWork.Accounts.FindAsync(p.PaymentAccountId);
                if (acc is null) return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);
                if (!WriteGuard.CheckOwnership(acc.DepartmentId, out var paymentOwnership)) return paymentOwnership.To<KeyValuePair<int, Guid>>();
                resolvedPayments.Add((acc, p.Value));
            }

            // The first resolved account becomes the invoice's main payment account, so the order
            // of the list matters; for [A:50, B:30] the main account is A and both entries become
            // payment rows.
            paymentAccount = resolvedPayments[0].Item1;
        }
        else if (model.PaymentAccountId == Guid.Empty)
        {
            // In this case no payment rows are recorded.
            paymentAccount = targetAccount;
        }
        else
        {
            paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
            if (paymentAccount is null) return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var paymentAccountOwnership)) return paymentAccountOwnership.To<KeyValuePair<int, Guid>>();
            // A payment row is added only for a positive PaidValue, so a single-account invoice
            // paid with zero has none.
            if (model.PaidValue > 0) resolvedPayments.Add((paymentAccount, model.PaidValue));
        }
        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory is null) return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);
        if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var inventoryOwnership)) return inventoryOwnership.To<KeyValuePair<int, Guid>>();

        Core.Entities.AccountingComponent.BonodAccount.Account? marketerAccount = null;
        if (model.MarketerAccount is not null)
        {
            marketerAccount = await UnitOfWork.Accounts.FindAsync(model.MarketerAccount.AccountId);
            if (marketerAccount is null) return Response.Fail(ResponseState.BadRequest, Messages.MarketerNotFound);
            if (!WriteGuard.CheckOwnership(marketerAccount.DepartmentId, out var marketerOwnership)) return marketerOwnership.To<KeyValuePair<int, Guid>>();
        }

        var user = await UnitOfWork.Users.FindAsync(model.UserId);
        if (user is null) return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);

        // decimal.Round uses banker's rounding to three places, so 2.0005 becomes 2.000 and 2.0015
        // becomes 2.002.
        var totalReduction = decimal.Round(model.TotalReduction, 3);
        // The value returned here is used unchanged as the invoice number and is also returned to
        // the caller.
        int invoiceNumber = await UnitOfWork.SalesInvoices.GetMaxNumber();
        var salesInvoiceDetails = new List<SalesInvoiceDetail>();

        foreach (var invoiceDetail in model.InvoiceDetails)
        {
            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(invoiceDetail.ItemId);
            // An item with no measure units and an item whose requested unit is missing fail with
            // the same message, with the item name added to it.
            if (itemMeasureUnits.Count() < 1)
                return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound + invoiceDetail.ItemName);

            var itemMeasureUnit =
                itemMeasureUnits.FirstOrDefault(im => im.MeasureUnitId == invoiceDetail.MeasureUnitId);
            if (itemMeasureUnit is null)
                return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound + invoiceDetail.ItemName);

            // Quantities, prices, reductions and net values are taken from the input as given and
            // are not recalculated here.
            var detail = new SalesInvoiceDetail(
                itemMeasureUnit.Id,
                invoiceDetail.Quantity,
                invoiceDetail.Price,
                invoiceDetail.TotalPrice,
                invoiceDetail.Reduction,
                invoiceDetail.InvoicePercentageReduction,
                invoiceDetail.NetValue,
                new List<SalesDetailLocation>());
            detail.SetForeignPrice(invoiceDetail.ForeignPrice);
            salesInvoiceDetails.Add(detail);
        }

        var salesInvoice = new SalesInvoice(
            invoiceNumber, model.Type,
            model.TotalValue, totalReduction, model.NetValue,
            model.PaidValue, model.Date, model.Note,
            targetAccount, paymentAccount, marketerAccount, inventory, user, salesInvoiceDetails, isCertified: false);
        salesInvoice.SetClientRequestId(model.ClientRequestId);
        // The null-forgiving access assumes the current user has a current branch; a null branch
        // would throw here.
        salesInvoice.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
        // A non-null result is a failure response and is returned before anything is added.
        var fx = await ApplyForeignAndShipAsync(salesInvoice, model);
        if (fx is not null) return fx.Value;
        await UnitOfWork.SalesInvoices.AddAsync(salesInvoice);
        // Payment rows are attached only after the invoice is added, and they are saved by the
        // final CompleteAsync.
        foreach (var (acc, amt) in resolvedPayments)
            salesInvoice.Payments.Add(new SalesInvoicePayment(acc, amt));
        // The created event and the invoice both use sequence 1, and they must stay in step for
        // later changes to continue the numbering.
        await salesInvoice.ToCreatedDto().PersistAsync(
            aggregateId: salesInvoice.Id, sequence: 1, currentUser: CurrentUser, unitOfWork: UnitOfWork);
        salesInvoice.SetSequence(1);
        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate(new KeyValuePair<int, Guid>(invoiceNumber,salesInvoice.Id));
    }
}
