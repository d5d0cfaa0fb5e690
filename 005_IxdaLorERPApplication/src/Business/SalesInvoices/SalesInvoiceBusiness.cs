/*
 * Creates a complete sales invoice in one pass. It first checks permission and date, field rules
 * and department ownership of every account and the inventory. It then allocates stock for each
 * line and queues the ledger rows, session rows, commissions and item movements. A single invoice
 * number is stamped on every detail, movement, ledger row and session row so they can be traced
 * back to one sale. Debits go to the target account for the unpaid remainder, to each payment
 * account and to the reductions account, and a credit of the total value goes to the sales
 * account. A first CompleteAsync commits the invoice and its created event, and a second one saves
 * the inventory valuation history, after which purchase-order drafts may be created.
 */
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Entities;
// Note: Inventory remains in Entities root namespace
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Extensions.Customers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Linq;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;

namespace IxdaLor.ERP.Application.Business.SalesInvoices
{
    public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
    {
        /// <summary>
        /// On success returns the invoice number paired with a payment display name; validation
        /// failures come back as failed responses, while an unknown marketer or market
        /// classification throws InvalidOperationException instead.
        /// </summary>
        public async Task<Response<KeyValuePair<int, string>>> CreateAsync(InputModel model)
        {
            // ── Pre-checks ──
            var pre = await EnsurePreconditionsAsync(
                EnumPermission.AddSalesInvoice, model.Date);
            // When the precondition check yields a response it is returned unchanged, before any
            // account, inventory or item lookup runs.
            if (pre.HasValue)
                return pre.Value;

            // ── Field-level validation ──
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddSalesInvoice))
                return _validation.Response;
            // The target account is the invoice's counterparty; its Name is later used as the
            // counterparty text on every item movement.
            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccount.AccountId);
            if (targetAccount is null)
                return Response.Fail<KeyValuePair<int, string>>(
                    ResponseState.NotFound, Messages.AccountsNotFound);

            // The same scopeDenial variable is reused by every ownership check below, and each
            // failing check returns it directly as the method's response.
            Response scopeDenial;
            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out scopeDenial))
                return scopeDenial;

            var resolvedPayments = new List<(Account Account, decimal Value)>();
            Account paymentAccount;

            // Two payment modes: a non-empty Payments list is a split payment, otherwise the
            // single PaymentAccountId with PaidValue is used.
            if (model.Payments is { Count: > 0 })
            {
                var sum = model.Payments.Sum(p => p.Value);
                // The split amounts must sum to PaidValue within 0.001; for example, 60 + 40.0005
                // against a PaidValue of 100 passes, while 60 + 39.99 fails with BadRequest.
                if (Math.Abs(sum - model.PaidValue) > 0.001m)
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.BadRequest, "مجموع طرق الدفع لا يطابق المدفوع");

                // Zero or negative amounts are rejected, so every split row that reaches the
                // ledger carries a positive value.
                if (model.Payments.Any(p => p.Value <= 0m))
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.BadRequest, "قيمة كل طريقة دفع يجب أن تكون أكبر من صفر");

                // Each payment account may appear only once; two rows with the same
                // PaymentAccountId fail the request even if their amounts differ.
                if (model.Payments.GroupBy(p => p.PaymentAccountId)
                                  .Any(g => g.Count() > 1))
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.BadRequest, "تكرار نفس طريقة الدفع غير مسموح");

                // Accounts are resolved in list order, and the first missing account or department
                // mismatch fails the whole request before any ledger row is built.
                foreach (var p in model.Payments)
                {
                    var a = await UnitOfWork.Accounts.FindAsync(p.PaymentAccountId);
                    if (a is null)
                        return Response.Fail<KeyValuePair<int, string>>(
                            ResponseState.NotFound, Messages.PaymentMethodNotFound);

                    if (!WriteGuard.CheckOwnership(a.DepartmentId, out scopeDenial))
                        return scopeDenial;

                    resolvedPayments.Add((a, p.Value));
                }
                // The first listed payment becomes the invoice's primary PaymentAccount; index 0
                // exists because this branch only runs when Payments has at least one entry.
                paymentAccount = resolvedPayments[0].Account;
            }
            else
            {
                // In the single-account mode the payment account must exist and pass ownership
                // even when PaidValue is zero, because it is still stored on the invoice.
                paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
                if (paymentAccount is null)
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.NotFound, Messages.PaymentMethodNotFound);

                if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out scopeDenial))
                    return scopeDenial;

                // With PaidValue of zero resolvedPayments stays empty, so no payment ledger rows,
                // session rows or SalesInvoicePayment rows are created later.
                if (model.PaidValue > 0m)
                    resolvedPayments.Add((paymentAccount, model.PaidValue));
            }
            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory is null)
                return Response.Fail<KeyValuePair<int, string>>(
                    ResponseState.NotFound, Messages.InventoryNotFound);

            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out scopeDenial))
                return scopeDenial;

            // Commissions are collected both from the marketer block just below and from the
            // direct-commission block further down, so one invoice can carry entries from both.
            var customerCommissions = new List<CustomerCommission>();
            var itemMovements = new List<ItemMovement>();
            Account? marketerAccount = null;

            // Only the total reduction is rounded, to three decimals; for example 12.3456 becomes
            // 12.346, and that rounded value is what gets posted and stored on the invoice.
            var totalReduction = decimal.Round(model.TotalReduction, 3);

            // The marketer commission is computed whenever a marketer is given, without the
            // NetValue, commission-type or zero-percentage conditions used for the target account
            // later.
            if (model.MarketerAccount != null)
            {
                marketerAccount = await UnitOfWork.Accounts.FindAsync(model.MarketerAccount.AccountId);
                if (marketerAccount is null)
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.NotFound, Messages.MarketerNotFound);

                var marketeerClassification = await UnitOfWork.Marketers.GetClassificationById(model.MarketerAccount.AccountId);

                // The marketer's classification picks the percentage; with OrdersCommission 5 and
                // NetValue 200 the commission is (5 / 100) * 200 = 10, and any other
                // classification throws rather than returning a failure response.
                switch (marketeerClassification)
                {
                    case MarketerClassification.Orders:
                        var marketeerCommission = (model.OrdersCommission / 100) * model.NetValue;
                        customerCommissions.Add(new CustomerCommission(marketerAccount, marketeerCommission));
                        break;

                    case MarketerClassification.DirectSale:
                        var marketeerDirectCommission = (model.DirectSellingCommission / 100) * model.NetValue;
                        customerCommissions.Add(new CustomerCommission(marketerAccount, marketeerDirectCommission));
                        break;

                    default:
                        throw new InvalidOperationException($"InvalidOperationException / calculate marketerAccount Commission");
                }
            }

            // Fetch current user
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            // The user comes from model.UserId rather than CurrentUser and is stamped as the
            // author on every ledger row and on the invoice itself.
            if (user is null)
                return Response.Fail<KeyValuePair<int, string>>(
                    ResponseState.NotFound, Messages.CurrentUserNotFound);

            var salesInvoiceDetails = new List<SalesInvoiceDetail>();
            // This one number identifies the whole invoice and is reused for movements, ledger
            // rows, session rows and the invoice entity.
            int invoiceNumber = await UnitOfWork.SalesInvoices.GetMaxNumber();

            // Any line with a missing unit or short stock fails the whole invoice; details from
            // earlier lines have already been passed to SalesDetails.AddAsync at that point, but
            // no CompleteAsync has run yet.
            foreach (var invoiceDetail in model.InvoiceDetails)
            {
                var salesDetailLocations = new List<SalesDetailLocation>();

                // 1. Get item measure units by Item ID
                var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(invoiceDetail.ItemId);
                // An item with no measure units at all fails with the same message as a wrong
                // unit, with the item name appended.
                if (itemMeasureUnits.Count() < 1)
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.NotFound, Messages.ItemMeasureunitnotfound + invoiceDetail.ItemName);

                // The unit chosen on the line must be one of the item's own units; its Quantity is
                // the conversion factor to the base unit.
                var itemMeasureUnit = itemMeasureUnits.Where(im => im.MeasureUnitId == invoiceDetail.MeasureUnitId).FirstOrDefault();
                if (itemMeasureUnit is null)
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.NotFound, Messages.ItemMeasureunitnotfound + invoiceDetail.ItemName);

                // 2. Convert target measure unit to base measure unit and calculate required quantity
                var requiredQuantity = invoiceDetail.Quantity * itemMeasureUnit.Quantity;

                // 3. Get Inventory Details 
                var existingInventoryDetails = await UnitOfWork.InventoryDetails.GetByItemId(model.InventoryId, invoiceDetail.ItemId);

                // 4. Allocate stock: manual selection when specific batches
                //    were picked, otherwise the configured allocator.
                IBatchAllocationStrategy allocationStrategy = (invoiceDetail.BatchPicks?.Count > 0)
                    ? new ManualSelectionStrategy(invoiceDetail.BatchPicks)
                    : _batchAllocator;
                // Allocation works in base units; for example, 3 of a unit whose Quantity is 12
                // requests 36. Manual selection is used only when BatchPicks is non-null and
                // non-empty, otherwise the injected allocator chooses, and only details from
                // model.InventoryId are offered.
                var allocation = allocationStrategy.Allocate(existingInventoryDetails, requiredQuantity, 0);
                salesDetailLocations.AddRange(allocation.Locations);

                // Any shortfall left by the allocator fails the whole invoice with Unacceptable;
                // partially allocated lines are never saved by this method.
                if (allocation.UnallocatedQuantity > 0)
                    return Response.Fail<KeyValuePair<int, string>>(
                        ResponseState.Unacceptable,
                        String.Format(Messages.ItemQuantityNotAvailable, invoiceDetail.ItemName));

                // 5. create SalesInvoiceDetail
                var saleDetail = new SalesInvoiceDetail(
                        itemMeasureUnit.Id,
                        invoiceDetail.Quantity,
                        invoiceDetail.Price,
                        invoiceDetail.TotalPrice,
                        invoiceDetail.Reduction,
                        invoiceDetail.InvoicePercentageReduction,
                        invoiceDetail.NetValue,
                        salesDetailLocations
                    );

                // Persist the foreign leg for FX line drill-down.
                saleDetail.SetForeignPrice(invoiceDetail.ForeignPrice);

                // Each detail is kept in the list handed to the SalesInvoice constructor and also
                // registered with the details repository.
                salesInvoiceDetails.Add(saleDetail);
                await UnitOfWork.SalesDetails.AddAsync(saleDetail);

                // 6. create ItemMovement for this Sales Invoice
                var itemMovement = new ItemMovement(
                    itemMeasureUnit,
                    invoiceDetail.Quantity,
                    targetAccount.Name.ToString()!,
                    ItemMovementType.SaleBill,
                    invoiceNumber,
                    invoiceDetail.Price * invoiceDetail.Quantity,
                    (Guid)CurrentUser.CurrentBranchId!);
                // The movement is linked to its sale detail row. It records the line quantity in
                // the chosen unit and an amount of Price times Quantity, before line reductions;
                // the branch cast throws InvalidOperationException when CurrentBranchId is null.
                itemMovement.SetSourceDetailId(saleDetail.Id);
                itemMovements.Add(itemMovement);
            }

            // ==========================

            var remainder = model.NetValue - model.PaidValue;

            // Only an unpaid remainder is posted to the target account; for example NetValue 500
            // with PaidValue 300 debits 200, while PaidValue equal to or above NetValue posts
            // nothing here.
            if (remainder > 0)
            {
                // Get balance
                var balance = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(targetAccount.Id);

                // Validate customer allowed value if account is customer type
                if (targetAccount.Type is AccountType.Customer or AccountType.Marketer or AccountType.Customer)
                {
                    // The credit limit applies only to customer or marketer accounts; the customer
                    // record is read by account id in AccountModel form.
                    var customer = await UnitOfWork.Customers.GetByAccountIdAsync<AccountModel>(targetAccount.Id, AsCustomer.AccountModel);

                    // Non-VIP customers need enough room under their limit; with AllowedValue 1000
                    // and balance 900 only 100 is free, so a remainder of 200 fails with
                    // AllowedValueNotEnough.
                    if (!customer!.IsVIP && (customer!.AllowedValue - balance) < remainder)
                        return Response.Fail<KeyValuePair<int, string>>(
                            ResponseState.BadRequest, Messages.AllowedValueNotEnough);
                }


                // Calculate account balance
                CalculateBalanceModel calculateRequiredAccountBalance = new()
                {
                    AccountId = targetAccount.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = remainder
                };

                // The running balance is computed as a debtor movement of the remainder, and the
                // row then records that remainder as debit with zero credit.
                var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateRequiredAccountBalance);

                // create account detail
                AccountDetail requiredAccountDetail = new(
                    await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                    remainder,
                    0,
                    Messages.RemainderFromSalesInvoice,
                    OperationType.SaleBill,
                    invoiceNumber,
                    targetNewBalance,
                    targetAccount,
                    user,
                    (Guid)CurrentUser.CurrentBranchId!,
                    model.Date
                    );

                // Every ledger row in this method is added through AddWalletStampedDetailAsync
                // rather than directly through the repository.
                await AddWalletStampedDetailAsync(requiredAccountDetail);
            }

            // Fan out to every resolved payment account. Each one gets its own
            // Debit AccountDetail + SessionDetail row so reporting / per-account
            // balance & per-cashier session totals all attribute correctly.
            foreach (var (payAccount, payValue) in resolvedPayments)
            {
                // Each resolved payment gets its own debtor ledger row and its own session row, so
                // a split of 60 and 40 produces two of each.
                CalculateBalanceModel calculatePayAccountBalance = new()
                {
                    AccountId = payAccount.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = payValue
                };
                var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculatePayAccountBalance);

                AccountDetail payDetail = new(
                    await UnitOfWork.AccountDetails.GetMaxNumber(payAccount.Id),
                    payValue,
                    0,
                    Messages.PaidValueFromSalesInvoice,
                    OperationType.SaleBill,
                    invoiceNumber,
                    newBalance,
                    payAccount,
                    user,
                    (Guid)CurrentUser.CurrentBranchId!,
                    model.Date
                    );
                // The payment ledger row carries PaidValueFromSalesInvoice and the shared invoice
                // number, with the computed balance for that account.
                await AddWalletStampedDetailAsync(payDetail);

                SessionDetail sessionDetail = new(
                    model.SessionId,
                    payAccount.Id,
                    OperationType.SaleBill,
                    payValue,
                    invoiceNumber
                );
                // Session rows tie each payment amount to model.SessionId and the payment account,
                // under the same invoice number.
                await UnitOfWork.SessionDetails.AddAsync(sessionDetail);
            }
            // Only a positive rounded reduction is posted, as a debit to the account resolved by
            // number below.
            if (totalReduction > 0)
            {
                // Reductions land on the sales-reductions account, resolved by number.
                var priceReductionAccount = await UnitOfWork.Accounts.GetByNumberAsync("40300001");

                // The reduction account lookup is assumed to succeed; its Id is dereferenced
                // directly.
                CalculateBalanceModel calculateSalesPriceReductionAccountBalance = new()
                {
                    AccountId = priceReductionAccount!.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = totalReduction
                };
                var salesInvoicePriceReductionNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateSalesPriceReductionAccountBalance);

                AccountDetail salesPriceReductionAccountDetail = new(
                    await UnitOfWork.AccountDetails.GetMaxNumber(priceReductionAccount.Id),
                    totalReduction,
                    0,
                    Messages.SalesInvoiceReduction,
                    OperationType.SaleBill,
                    invoiceNumber,
                    salesInvoicePriceReductionNewBalance,
                    priceReductionAccount,
                    user,
                    (Guid)CurrentUser.CurrentBranchId!,
                    model.Date
                    );
                await AddWalletStampedDetailAsync(salesPriceReductionAccountDetail);
            }

            // ==========================
            if (model.NetValue > 0)
            {
                // Direct commissions for the target account are added only when NetValue is
                // positive, the type is Direct and IsCommissionCalculater is false.
                if (model.CommissionCalculationType is CommissionCalculationType.Direct
                                                    && !model.IsCommissionCalculater)
                {
                    // A marketer target uses its own marketer classification; a zero percentage
                    // for that classification adds no commission entry.
                    if (model.TargetAccount.Type == AccountType.Marketer)
                    {
                        var marketeerClassification = await UnitOfWork.Marketers.GetClassificationById(model.TargetAccount.AccountId);
                        switch (marketeerClassification)
                        {
                            case MarketerClassification.Orders:
                                if (model.OrdersCommission != 0)
                                {
                                    // For example, OrdersCommission 2.5 on NetValue 1000 adds (2.5
                                    // / 100) * 1000 = 25 for the target account.
                                    var marketeerCommission = (model.OrdersCommission / 100) * model.NetValue;
                                    customerCommissions.Add(new CustomerCommission(targetAccount, marketeerCommission));
                                }
                                break;

                            case MarketerClassification.DirectSale:
                                if (model.DirectSellingCommission != 0)
                                {
                                    var marketeerDirectCommission = (model.DirectSellingCommission / 100) * model.NetValue;
                                    customerCommissions.Add(new CustomerCommission(targetAccount, marketeerDirectCommission));
                                }
                                break;

                            default:
                                throw new InvalidOperationException($"InvalidOperationException / calculate targetAccount Commission (Marketer)");
                        }
                    }
                    else if (model.TargetAccount.Type == AccountType.Customer)
                    {
                        // A customer target is classified by the MarketId sent in the model, and
                        // the matching market percentage is applied to NetValue.
                        var marketClassification = await UnitOfWork.Markets.GetClassificationById(model.TargetAccount.MarketId);
                        // Only the three market classes are handled; any other value throws, and a
                        // zero percentage for a handled class adds nothing.
                        switch (marketClassification)
                        {
                            case MarketClassification.JumletAljumla:
                                if (model.JumletAljumlaCommission != 0)
                                {
                                    var jumletAljumlaCommission = (model.JumletAljumlaCommission / 100) * model.NetValue;
                                    customerCommissions.Add(new CustomerCommission(targetAccount, jumletAljumlaCommission));
                                }
                                break;

                            case MarketClassification.Jumla:
                                if (model.JumlaCommission != 0)
                                {
                                    var jumlaCommission = (model.JumlaCommission / 100) * model.NetValue;
                                    customerCommissions.Add(new CustomerCommission(targetAccount, jumlaCommission));
                                }
                                break;

                            case MarketClassification.Sectoral:
                                if (model.SectoralCommission != 0)
                                {
                                    var qitaiCommission = (model.SectoralCommission / 100) * model.NetValue;
                                    customerCommissions.Add(new CustomerCommission(targetAccount, qitaiCommission));
                                }
                                break;

                            default:
                                throw new InvalidOperationException($"InvalidOperationException / calculate targetAccount Commission (Market) ");
                        }
                    }
                }
            }
            // ==========================

            // Resolve the sales account by its account number.
            var salesAccount = (await UnitOfWork.Accounts.GetByNumberAsync("30200001"))!;
            // The sales account is credited with TotalValue, the gross amount; reductions and the
            // remainder were debited separately above.
            CalculateBalanceModel calculateSalesAccountBalance = new()
            {
                AccountId = salesAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.TotalValue
            };

            var salesNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateSalesAccountBalance);

            // create account detail
            AccountDetail salesAccountDetail = new(
                await UnitOfWork.AccountDetails.GetMaxNumber(salesAccount.Id),
                0,
                model.TotalValue,
                Messages.TotalSalesInvoice,
                OperationType.SaleBill,
                invoiceNumber,
                salesNewBalance,
                salesAccount,
                user,
                (Guid)CurrentUser.CurrentBranchId!,
                model.Date
                );
            await AddWalletStampedDetailAsync(salesAccountDetail);

            // The invoice is built from the collected details and commissions; paymentAccount is
            // the primary or single payment account, and marketerAccount may be null.
            var salesInvoice = new SalesInvoice(
                invoiceNumber,
                model.Type,
                model.TotalValue,
                totalReduction,
                model.NetValue,
                model.PaidValue,
                model.Date,
                model.Note,
                targetAccount,
                paymentAccount,
                marketerAccount,
                inventory,
                user,
                salesInvoiceDetails,
                customerCommissions,
                true
            );

            // Stamp the operational Department = entering user's current branch.
            if (CurrentUser.CurrentBranchId.HasValue)
                salesInvoice.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

            // ── Optional foreign-currency stamp + shipping ──
            var metaFailure = await ApplyForeignAndShipAsync(salesInvoice, model);
            // A metadata failure returns after ledger rows were queued but before the invoice is
            // added and before any CompleteAsync.
            if (metaFailure.HasValue)
                return metaFailure.Value;

            // Payment rows are added through the invoice's Payments collection after AddAsync, one
            // per resolved payment, matching the ledger and session rows one to one.
            await UnitOfWork.SalesInvoices.AddAsync(salesInvoice);

            // Add payment rows through the aggregate.
            foreach (var (payAccount, payValue) in resolvedPayments)
                salesInvoice.Payments.Add(new SalesInvoicePayment(payAccount, payValue));

            // Stamp per-product running balance on the movements, then persist them.
            await IxdaLor.ERP.Application.Services.ItemMovementBalanceStamper.StampAsync(
                itemMovements,
                UnitOfWork.InventoryDetails);
            // Movements are stamped with their per-product running balance from the inventory
            // details repository first, then added as one batch.
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // Persist the created event and bump the aggregate's version.
            await salesInvoice.ToCreatedDto()
                .PersistAsync(salesInvoice.Id, 1L, CurrentUser, UnitOfWork);
            // The created event is persisted as version 1 and the aggregate's sequence is set to 1
            // to match, before the commit that saves both.
            salesInvoice.SetSequence(1L);

            // This first commit saves the invoice, details, payments, movements, ledger rows,
            // session rows and the created event together.
            await UnitOfWork.CompleteAsync();

            // Record the inventory value after the sale
            var inventoryInventoryDetailsValue = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
            // The inventory value is read with the average calculation only after the first commit
            // and recorded against this invoice number.
            InventoryDetailAccountingHistory newHistory = new(OperationType.SaleBill, invoiceNumber, inventoryInventoryDetailsValue / 1.0000000000m);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(newHistory);

            // The history row has its own commit, so a failure here leaves the invoice already
            // committed.
            await UnitOfWork.CompleteAsync();

            // ═══════ Automatic purchase order draft ═══════
            // After the invoice is committed, evaluate the sold items and
            // create (or extend) purchase order drafts.
            if (_autoReorder != null)
                await _autoReorder.CheckAndCreateDraftsForSaleAsync(salesInvoice.Id);

            string paymentDisplayName;
            // With one payment or none the primary account names the payment, and a treasury
            // account shows the localized Cash title instead of its name.
            if (resolvedPayments.Count <= 1)
            {
                // Single or no payment — cash accounts show the localized title.
                paymentDisplayName = paymentAccount.Type == AccountType.Treasury
                    ? Titles.Cash
                    : paymentAccount.Name;
            }
            else
            {
                // Split payment — render as "X + Y"; localize any Cash legs
                // the same way as the single-account path above.
                paymentDisplayName = string.Join(
                    " + ",
                    resolvedPayments.Select(p => p.Account.Type == AccountType.Treasury
                        ? Titles.Cash
                        : p.Account.Name));
            }

            // The response carries the invoice number and the display name built above.
            var dto = new KeyValuePair<int, string>(invoiceNumber, paymentDisplayName);

            return Response.SuccessCreate(dto);
        }
    }
}
