/*
 * Certifies an existing sales invoice: it validates the request and every account, inventory and
 * marketer it names, rebuilds the invoice's lines from the model while taking stock from inventory
 * batches, and posts the ledger entries. The ledger entries are the unpaid remainder, each
 * payment, any reduction and the sales credit. Each step either returns a failed response or adds
 * tracked changes to the shared UnitOfWork. All of those changes are written together by the
 * single CompleteAsync near the end. The result pairs the invoice number with a label naming the
 * payment accounts used.
 */
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories.SalesInvoices;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Extensions.Customers;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;

namespace IxdaLor.ERP.Application.Business.SalesInvoices;

public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
{
    #region Log

    public async Task<Response<KeyValuePair<int, string>>> SetCertifiedAsync(InputModel model, Guid id)
    {
        // Permission and date checks come first; a non-null result is returned as the response
        // before any data is loaded.
        var preconditions = await EnsurePreconditionsAsync(EnumPermission.EditSalesInvoice, model.Date);

        if (preconditions != null) return preconditions.Value;

        if (!await _validation.IsCorrectAsync(model, EnumPermission.EditSalesInvoice))
            return _validation.Response;

        var invoice = await UnitOfWork.SalesInvoices.GetCompleteSaleInvoiceAsync(id);

        if (invoice is null)
            return Response.Fail(ResponseState.NotFound, Messages.SaleInvoiceNotFound);
        // Every record this method touches (invoice, target, payment accounts, inventory) must
        // pass the department ownership check, and a failure returns the guard's own response.
        if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var preducted))
            return preducted;

        // Certifying twice would post the ledger entries and take the stock a second time, so an
        // already certified invoice is refused with a conflict.
        if (invoice.IsCertified)
            return Response.Fail(ResponseState.Conflict, "الفاتورة معتمدة بالفعل.");

        // A non-null result from this step ends certification with that response.
        var stamp = await ApplyForeignAndShipAsync(invoice, model);
        if (stamp != null) return stamp.Value;
        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccount.AccountId);

        if (targetAccount is null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out preducted))
            return preducted;

        // No payment methods: fall back to single PaymentAccount/PaidValue field.
        var resolvedPayments = new List<(Account Account, decimal Value)>();
        Account paymentAccount;
        // Two input shapes are accepted: a list of payment methods, or the single PaymentAccountId
        // and PaidValue pair used when the list is null or empty.
        if (model.Payments is { Count: > 0 })
        {
            // Rounding tolerance of 0.001: payments of 60 and 40 against PaidValue 100 pass, while
            // 60 and 39.99 fail.
            if (Math.Abs(model.Payments.Sum(p => p.Value) - model.PaidValue) > 0.001m)
                return Response.Fail(ResponseState.Unacceptable, "مجموع طرق الدفع لا يطابق المدفوع");

            if (model.Payments.Any(p => p.Value <= 0))
                return Response.Fail(ResponseState.Unacceptable, "قيمة كل طريقة دفع يجب أن تكون أكبر من صفر");

            // Each payment account may appear once, so one ledger line and one session line are
            // posted per account.
            if (model.Payments.GroupBy(p => p.PaymentAccountId).Any(g => g.Count() > 1))
                return Response.Fail(ResponseState.Unacceptable, "تكرار نفس طريقة الدفع غير مسموح");

            foreach (var payment in model.Payments)
            {
                var account = await UnitOfWork.Accounts.FindAsync(payment.PaymentAccountId);
                if (account is null)
                    return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
                if (!WriteGuard.CheckOwnership(account.DepartmentId, out preducted))
                    return preducted;
                resolvedPayments.Add((account, payment.Value));
            }

            // The first listed payment account becomes the invoice's main payment account; the
            // rest are kept only in invoice.Payments.
            paymentAccount = resolvedPayments[0].Account;
        }
        else
        {
            paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
            if (paymentAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out preducted))
                return preducted;
            // With PaidValue zero no payment is resolved, so no payment entry or session detail is
            // posted, but paymentAccount is still validated and stored on the invoice.
            if (model.PaidValue > 0)
                resolvedPayments.Add((paymentAccount, model.PaidValue));
        }

        var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
        if (inventory is null)
            return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
        if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out preducted))
            return preducted;
        var customerCommissions = invoice.CustomerCommissions;
        // Rounded to three decimals; both the reduction entry and the invoice use this rounded
        // value.
        var totalReduction = decimal.Round(model.TotalReduction, 3);

        if (model.MarketerAccount != null)
        {
            var marketerAccount = await UnitOfWork.Accounts.FindAsync(model.MarketerAccount.AccountId);
            if (marketerAccount is null)
                return Response.Fail(ResponseState.NotFound, Messages.MarketerNotFound);
            switch (await UnitOfWork.Marketers.GetClassificationById(model.MarketerAccount.AccountId))
            {
                case MarketerClassification.Orders:
                    customerCommissions.Add(new CustomerCommission
                        (marketerAccount, model.OrdersCommission / 100 * model.NetValue));
                    break;
                case MarketerClassification.DirectSale:
                    customerCommissions.Add(new CustomerCommission
                        (marketerAccount, model.DirectSellingCommission / 100 * model.NetValue));
                    break;
                default:
                    // A marketer of any other classification throws instead of returning a failed
                    // response.
                    throw new InvalidOperationException("InvalidOperationException / SetCertified marketer commission");
            }
        }

        var user = await UnitOfWork.Users.FindAsync(model.UserId);

        if (user is null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        int invoiceNumber = invoice.Number;
        var itemMovements = new List<ItemMovement>();

        var detailIds = invoice.SalesInvoiceDetails.Select(d => d.Id).ToList();

        // The invoice's current lines are removed by id and rebuilt below from
        // model.InvoiceDetails, so the model's lines replace the stored ones rather than adding to
        // them.
        invoice.RemoveSalesInvoiceDetails(detailIds);

        foreach (var invoiceDetail in model.InvoiceDetails)
        {
            var salesDetailLocations = new List<SalesDetailLocation>();

            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit
                .GetItemMeasureUnitsByItemId(invoiceDetail.ItemId);

            // An item with no measure units at all fails here, before the lookup for the requested
            // unit.
            if (itemMeasureUnits.Count() < 1)
                return Response.Fail(ResponseState.NotFound, Messages
                    .ItemMeasureunitnotfound+ invoiceDetail.ItemName);

            var itemMeasureUnit = itemMeasureUnits.FirstOrDefault(im =>
                im.MeasureUnitId == invoiceDetail.MeasureUnitId);
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, Messages
                    .ItemMeasureunitnotfound + invoiceDetail.ItemName);

            // Converts to the base unit: 3 of a unit whose Quantity is 12 requires 36.
            var requiredQuantity = invoiceDetail.Quantity * itemMeasureUnit.Quantity;

            var inventoryDetails = await UnitOfWork.InventoryDetails.GetByItemId(model.InventoryId, invoiceDetail.ItemId);
            int count = 0;

            // Takes stock batch by batch in the order GetByItemId returns them. Example with 10
            // required and batches holding 4, 0 and 8: the first gives 4 at position 1, the empty
            // one is skipped, and the third gives 6 at position 2.
            foreach (var inventoryDetail in inventoryDetails)
            {
                count++;

                if (inventoryDetail.AvailableQuantity >= requiredQuantity)
                {
                    inventoryDetail.DecrementQuantity(requiredQuantity);

                    salesDetailLocations.Add(new SalesDetailLocation(inventoryDetail, requiredQuantity, count));

                    // Fully satisfied
                    requiredQuantity = 0;
                    break;
                }
                else if (inventoryDetail.AvailableQuantity > 0)
                {
                    requiredQuantity -= inventoryDetail.AvailableQuantity;

                    salesDetailLocations.Add(new SalesDetailLocation(inventoryDetail, inventoryDetail.AvailableQuantity, count));
                    inventoryDetail.DecrementQuantity(inventoryDetail.AvailableQuantity);
                }
                else
                {
                    // Undoes the increment so the position numbers count only batches that
                    // actually supplied stock.
                    count--;
                }
            }

            // Leftover demand means the inventory cannot cover the line; batches already
            // decremented in this loop are not restored here.
            if (requiredQuantity > 0)
            {
                return Response.Fail(ResponseState.Unacceptable, string.Format(
                Messages.ItemQuantityNotAvailable, invoiceDetail.ItemName));
            }

            var addedSaleDetail = new SalesInvoiceDetail(itemMeasureUnit.Id, invoiceDetail.Quantity, invoiceDetail.Price,
                invoiceDetail.TotalPrice, invoiceDetail.Reduction, invoiceDetail.InvoicePercentageReduction,
                invoiceDetail.NetValue, salesDetailLocations);

            invoice.SalesInvoiceDetails.Add(addedSaleDetail);

            await UnitOfWork.SalesDetails.AddAsync(addedSaleDetail);


            var itemMovement = new ItemMovement(itemMeasureUnit, invoiceDetail.Quantity, targetAccount.Name.ToString(),
                ItemMovementType.SaleBill, invoiceNumber,
                invoiceDetail.Price * invoiceDetail.Quantity, CurrentUser.CurrentBranchId!.Value);
            // Links the movement back to the sale line it records.
            itemMovement.SetSourceDetailId(addedSaleDetail.Id);
            itemMovements.Add(itemMovement);
        }

        // The unpaid part: NetValue 500 with PaidValue 300 leaves 200 to debit to the target
        // account.
        var remainder = model.NetValue - model.PaidValue;


        if (remainder > 0)
        {
            var targetBalance = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(targetAccount.Id);
            switch (targetAccount.Type)
            {
                case AccountType.Customer:
                case AccountType.Marketer:
                case AccountType.SupplierCompany:
                {
                    var customer =
                        await UnitOfWork.Customers.GetByAccountIdAsync<AccountModel>(targetAccount.Id,
                            AsCustomer.AccountModel);

                    // Credit limit: a non-VIP with AllowedValue 1000 and balance 900 has 100 of
                    // room, so a remainder of 200 is refused; other account types skip this check.
                    if (!customer.IsVIP && (customer.AllowedValue - targetBalance) < remainder)
                        return Response.Fail(ResponseState.Unacceptable, Messages.AllowedValueNotEnough);
                }
                    break;
            }
            var inputClientCalculateBalance = new CalculateBalanceModel
            {
                AccountId = targetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = remainder
            };
            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(inputClientCalculateBalance);
            // Each ledger line takes the next number for its own account and the running balance
            // computed just above.
            await AddWalletStampedDetailAsync(new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                remainder, 0, Messages.RemainderFromSalesInvoice,
                OperationType.SaleBill, invoiceNumber, targetNewBalance,
                targetAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date));
        }

        // Each resolved payment debits its account and records the amount against the session in
        // model.SessionId.
        foreach (var (payAccount, payValue) in resolvedPayments)
        {
            var updatedDebit = new CalculateBalanceModel
            {
                AccountId = payAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = payValue
            };
            var paidBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(updatedDebit);
            await AddWalletStampedDetailAsync(new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(payAccount.Id),
                payValue, 0, Messages.PaidValueFromSalesInvoice,
                OperationType.SaleBill, invoiceNumber, paidBalance,
                payAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date));
            await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(model.SessionId, payAccount.Id,
                OperationType.SaleBill, payValue, invoiceNumber));
        }

        // Posted only when a positive reduction remains after rounding; it debits the account
        // fetched by its fixed number.
        if (totalReduction > 0)
        {
            var reductionGiftAccount = await UnitOfWork.Accounts.GetByNumberAsync("40300001");
            var updatedTotalDebit = new CalculateBalanceModel
            {
                AccountId = reductionGiftAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = totalReduction
            };
            var reductionBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(updatedTotalDebit);
            await AddWalletStampedDetailAsync(new AccountDetail(
                await UnitOfWork.AccountDetails.GetMaxNumber(reductionGiftAccount.Id),
                totalReduction, 0,
                Messages.SalesInvoiceReduction, OperationType.SaleBill, invoiceNumber, reductionBalance,
                reductionGiftAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date));
        }

        // The sales account, also fetched by a fixed number, is credited with the gross
        // TotalValue.
        var salesAccount = await UnitOfWork.Accounts.GetByNumberAsync("30200001");
        var updatedCredit = new CalculateBalanceModel
        {
            AccountId = salesAccount.Id,
            ProcessType = AccountNature.Creditor,
            Value = model.TotalValue
        };
        var salesNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(updatedCredit);
        await AddWalletStampedDetailAsync(new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(salesAccount.Id),
            0, model.TotalValue,
            Messages.TotalSalesInvoice, OperationType.SaleBill, invoiceNumber, salesNewBalance,
            salesAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date));

        // Movement balances are stamped from the inventory details as already decremented above,
        // before the movements are added.
        await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

        invoice.Modify(model.TotalValue, totalReduction, model.NetValue, model.PaidValue,
            model.Note, model.Type, paymentAccount, targetAccount);

        invoice.Modify(true);
        // The stored payment rows are replaced so they match resolvedPayments exactly.
        invoice.Payments.Clear();
        foreach (var (account, value) in resolvedPayments)
            invoice.Payments.Add(new SalesInvoicePayment(account, value));

        // Snapshot of inventory value under average costing, tagged with this invoice number.
        var totalPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
        var inventoryDetailAccountingHistory = new InventoryDetailAccountingHistory(OperationType.SaleBill,
            invoiceNumber, totalPrice / 1.0000000000m);

        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountingHistory);

        // Adds the update event, with an outbox message when event sourcing is on and an audit
        // line, under the invoice's next sequence; it is saved with the CompleteAsync below.
        await invoice.ToUpdatedDto(invoiceNumber)
            .PersistAsync(invoice.Id, invoice.NextSequence(), CurrentUser, UnitOfWork);

        // Single save point: every failing return above comes before this call.
        await UnitOfWork.CompleteAsync();

        // With zero or one payment the label comes from paymentAccount; treasury accounts show as
        // the cash title, so a treasury plus a bank account reads as the cash title, " + ", then
        // the bank account's name.
        var paidAccountsLabel = resolvedPayments.Count <= 1
            ? (paymentAccount.Type == AccountType.Treasury ? Titles.Cash : paymentAccount.Name)
            : string.Join(" + ", resolvedPayments.Select(p => p.Account.Type == AccountType.Treasury ? Titles.Cash : p.Account.Name));

        return Response.SuccessEdit(new KeyValuePair<int, string>(invoiceNumber, paidAccountsLabel!));
    }
    #endregion
}
