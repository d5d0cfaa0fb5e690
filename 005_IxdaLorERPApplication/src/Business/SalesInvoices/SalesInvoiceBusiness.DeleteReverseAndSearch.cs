/*
 * Deletes or reverses sales invoices, and answers the lookups the sales-invoice form needs. A
 * draft is removed outright after a permission check and a department-ownership check. A certified
 * invoice is instead reversed: unrecovered stock goes back to inventory, and each account the sale
 * posted to gets a counter-entry on the opposite side before the invoice is marked reversed and
 * logged. The search and payment-method methods each check the AddSalesInvoice permission first
 * and return the validator's response on denial. All writes are staged on the shared UnitOfWork
 * and saved only when CompleteAsync runs.
 */
using System.Linq.Expressions;
using IxdaLor.ERP.Application.Business.SalesInvoices;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Validations.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.SalesInvoices
{
    public partial class SalesInvoiceBusiness : IxdaLor.ERP.Application.Business.Business, ISalesInvoiceBusiness
    {
        /// <summary>
        /// Deletes an uncertified invoice by id. Certified invoices are refused so their postings
        /// stay in place; they have to go through ReverseAsync. The checks run in this order:
        /// permission, existence, ownership, certification. A caller without the cancel permission
        /// therefore gets the permission failure before the id is ever looked up.
        /// </summary>
        public async Task<Response> DeleteDraftAsync(Guid id)
        {
            var pre = await EnsurePreconditionsAsync(EnumPermission.CancelSalesInvoice);
            // A non-null result from the precondition check is already a failure response and is
            // returned as it is.
            if (pre is not null) return pre.Value;

            var invoice = await UnitOfWork.SalesInvoices.GetCompleteSaleInvoiceAsync(id);
            if (invoice is null)
                return Response.Fail(ResponseState.NotFound, Messages.SaleInvoiceNotFound);

            // When the ownership check on the invoice's department fails, its out parameter
            // carries the response to return.
            if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var denied))
                return denied;

            if (invoice.IsCertified)
                return Response.Fail(ResponseState.Unacceptable,
                    "حذف المسودات فقط — للفواتير المعتمدة استخدم الإلغاء (Reverse).");

            // The removal and a deleted-state record of the invoice share one unit of work. The
            // record is persisted with the invoice id, its next sequence value and the current
            // user, and the CompleteAsync below saves both together.
            await UnitOfWork.SalesInvoices.RemoveAsync(invoice);
            await invoice.ToDeletedDto().PersistAsync(invoice.Id,
                invoice.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }

        /// <summary>
        /// Reverses a sale identified by its number rather than its id. Stock returns, ledger
        /// counter-entries and the status change are staged on loaded entities and saved together
        /// by the first CompleteAsync. The user log is saved by a second CompleteAsync, after the
        /// reversal is already stored. Any exception inside the try is returned as an Unacceptable
        /// response instead of propagating.
        /// </summary>
        public async Task<Response> ReverseAsync(int invoiceNumber)
        {
            var pre = await EnsurePreconditionsAsync(EnumPermission.CancelSalesInvoice);
            if (pre is not null)
                return pre.Value;

            // The invoice is found in three steps: by number, then by scanning all invoices for
            // that number to get its id, then loaded in full by that id. The full load is what the
            // later steps read details, locations, payments and accounts from. Each step returns
            // NotFound, with the number in the message, when it yields nothing.
            var checkInvoiceExists = await UnitOfWork
                .SalesInvoices.GetSalesInvoiceByNumberAsync(invoiceNumber);
            if (checkInvoiceExists is null)
                return Response.Fail(ResponseState.NotFound,
                    $"فاتورة المبيعات رقم {invoiceNumber} غير موجودة");

            var invoiceId = (
                await UnitOfWork.SalesInvoices.GetAllAsync()
            ).FirstOrDefault(si => si.Number == invoiceNumber);
            if (invoiceId is null)
                return Response.Fail(
                    ResponseState.NotFound,
                    $"فاتورة المبيعات رقم {invoiceNumber} غير موجودة"
                );

            var salesInvoice = await UnitOfWork.SalesInvoices
                .GetCompleteSaleInvoiceAsync(invoiceId.Id);
            if (salesInvoice is null)
                return Response.Fail(ResponseState.NotFound,
                    $"فاتورة المبيعات رقم {invoiceNumber} غير موجودة");

            if (!WriteGuard.CheckOwnership(salesInvoice.DepartmentId, out var denied))
                return denied;

            // Internal branch invoices cannot be reversed here.
            if (salesInvoice.IsInternalBranchInvoice)
                return Response.Fail(ResponseState.Forbidden,
                    Messages.CannotModifyInternalBranchInvoice);

            // Without this check a second reversal would return stock and post counter-entries
            // again, so an invoice already in Reversed status is refused.
            if (salesInvoice.Status == SalesInvoiceStatus.Reversed)
                return Response.Fail(ResponseState.Unacceptable,
                                $"فاتورة المبيعات رقم {invoiceNumber} تم إلغاؤها مسبقاً");

            // Any recovery recorded against the invoice blocks reversal. A null collection counts
            // as having no recoveries.
            if (
                salesInvoice.RecoveredSales != null
                && salesInvoice.RecoveredSales.Any()
            )
                return Response.Fail(
                    ResponseState.Unacceptable,
                    $"لا يمكن إلغاء فاتورة المبيعات رقم {invoiceNumber} لأنها تحتوي على عمليات استرداد. يجب إلغاء عمليات الاسترداد أولاً."
                );

            // The user entity is needed as the author passed into every counter-entry built below.
            var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id, false);

            if (user is null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);
            try
            {
                foreach (
                    var salesInvoiceDetail in salesInvoice.SalesInvoiceDetails
                )
                {
                    foreach (
                        var SalesDetailLocation in salesInvoiceDetail.SalesDetailLocations
                    )
                    {
                        var inventoryDetail = SalesDetailLocation.InventoryDetail;

                        if (inventoryDetail != null)
                        {
                            // Only the part not already recovered goes back to stock. A location
                            // that sold 10 with 4 recovered returns 6; a fully recovered one gives
                            // 0 and is skipped. Locations with no inventory detail are skipped
                            // entirely.
                            var remainingQuantity = SalesDetailLocation.Quantity - SalesDetailLocation.RecoveredQuantity;

                            // Only return if quantity is positive
                            if (remainingQuantity > 0)
                            {
                                inventoryDetail.InecrementQuantity(remainingQuantity);
                            }
                        }
                    }
                }

                // All account details are loaded once and searched in memory. Each account's
                // original entry is matched on account id, operation type SaleBill and this
                // invoice number, and only the first match is used.
                var allAccountDetails = await UnitOfWork
                    .AccountDetails.GetAllAsync();

                // ============================================
                // Reverse target account (العميل)
                // ============================================
                if (
                    (salesInvoice.NetValue - salesInvoice.PaidValue)
                    > decimal.Zero
                )
                {
                    // The customer entry is reversed only when part of the invoice was left
                    // unpaid. For example, net 1000 with 400 paid leaves 600 > 0, so the block
                    // runs; a fully paid invoice skips it.
                    var targetAccount = salesInvoice.TargetAccount;
                    var targetAccountDetail = allAccountDetails
                        .FirstOrDefault(ad =>
                            ad.AccountId == targetAccount.Id &&
                            ad.OperationType == OperationType.SaleBill &&
                            ad.OperationNumber == invoiceNumber);

                    if (targetAccountDetail != null)
                    {
                        // The original debit is posted back as a credit. CalculateNewBalance gives
                        // the account's balance after a credit of that amount, and the value
                        // GetMaxNumber returns for this account becomes the new entry's number.
                        var balanceModel = new CalculateBalanceModel
                        {
                            AccountId = targetAccount.Id,
                            ProcessType = AccountNature.Creditor,
                            Value = targetAccountDetail.Debtor,
                        };
                        var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(balanceModel);
                        int MaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

                        // The entry has zero debit and the original debit as credit. It is tagged
                        // CancelSaleBill with the invoice number and dated with the invoice's date
                        // rather than the current one. If CurrentBranchId is null, the
                        // null-forgiving Value access throws, and the catch below turns that into
                        // a failure response.
                        var reverseDetail = new AccountDetail(
                            MaxNumber,
                            0m,
                            targetAccountDetail.Debtor,
                            $"إلغاء فاتورة مبيعات رقم {invoiceNumber}",
                            OperationType.CancelSaleBill,
                            invoiceNumber,
                            newBalance,
                            targetAccount,
                            user,
                            CurrentUser.CurrentBranchId!.Value,
                            salesInvoice.Date
                        );
                        // The entry is added through AddWalletStampedDetailAsync and saved by the
                        // commit that follows the status change.
                        await AddWalletStampedDetailAsync(reverseDetail);
                    }
                }

                // ============================================
                // Reverse payment accounts (حسابات الدفع)
                // ============================================
                List<(Account PaymentAccount, decimal Amount)> paymentsToReverse;
                // The accounts to reverse come from the invoice's payment list when it has
                // entries. Otherwise a positive PaidValue stands for one payment on the invoice's
                // PaymentAccount, and with neither the list is empty. A null Payments makes the
                // comparison false, so control falls through to the PaidValue check.
                if (salesInvoice.Payments?.Count > 0)
                {
                    paymentsToReverse = salesInvoice.Payments
                        .Select(p => (p.PaymentAccount, p.Value))
                        .ToList();
                }
                else if (salesInvoice.PaidValue > decimal.Zero)
                {
                    paymentsToReverse = [(salesInvoice.PaymentAccount, salesInvoice.PaidValue)];
                }
                else
                {
                    paymentsToReverse = [];
                }

                // Only the account of each pair is used. The amount reversed is the Debtor value
                // of that account's original entry, not the payment's own Value.
                foreach (var (payAccount, _) in paymentsToReverse)
                {
                    var paymentAccountDetail = allAccountDetails
                        .FirstOrDefault(ad =>
                            ad.AccountId == payAccount.Id &&
                            ad.OperationType == OperationType.SaleBill &&
                            ad.OperationNumber == invoiceNumber);

                    // A payment account with no original SaleBill entry for this invoice is passed
                    // over without a counter-entry.
                    if (paymentAccountDetail == null)
                        continue;

                    var creditBalanceModel = new CalculateBalanceModel
                    {
                        AccountId = payAccount.Id,
                        ProcessType = AccountNature.Creditor,
                        Value = paymentAccountDetail.Debtor,
                    };
                    var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(creditBalanceModel);
                    int MaxNumber2 = await UnitOfWork.AccountDetails.GetMaxNumber(payAccount.Id);

                    var reverseDetail = new AccountDetail(
                        MaxNumber2,
                        0m,
                        paymentAccountDetail.Debtor,
                        $"إلغاء فاتورة مبيعات رقم {invoiceNumber}",
                        OperationType.CancelSaleBill,
                        invoiceNumber,
                        newBalance,
                        payAccount,
                        user,
                        CurrentUser.CurrentBranchId!.Value,
                        salesInvoice.Date
                    );
                    await AddWalletStampedDetailAsync(reverseDetail);
                }

                // ============================================
                // Reverse TotalReduction (الخصم المسموح به على المبيعات)  إن وجد
                // ============================================
                if (salesInvoice.TotalReduction > decimal.Zero)
                {
                    // The account is looked up by a fixed number, and only when the invoice had a
                    // positive total reduction. Its original entry, when present, is reversed like
                    // the customer's, with its debit posted back as a credit.
                    var allowableDiscountAccount = await UnitOfWork
                        .Accounts.GetByNumberAsync("40300001");
                    var targetAccountDetail = allAccountDetails
                        .FirstOrDefault(ad =>
                            ad.AccountId == allowableDiscountAccount.Id &&
                            ad.OperationType == OperationType.SaleBill &&
                            ad.OperationNumber == invoiceNumber);

                    if (targetAccountDetail != null)
                    {
                        var balanceModelForDiscount = new CalculateBalanceModel
                        {
                            AccountId = allowableDiscountAccount.Id,
                            ProcessType = AccountNature.Creditor,
                            Value = targetAccountDetail.Debtor,
                        };
                        var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(balanceModelForDiscount);
                        int MaxNumber3 = await UnitOfWork.AccountDetails.GetMaxNumber(allowableDiscountAccount.Id);

                        var reverseDetail = new AccountDetail(
                            MaxNumber3,
                            0m,
                            targetAccountDetail.Debtor,
                            $"إلغاء فاتورة مبيعات رقم {invoiceNumber}",
                            OperationType.CancelSaleBill,
                            invoiceNumber,
                            newBalance,
                            allowableDiscountAccount,
                            user,
                            CurrentUser.CurrentBranchId!.Value,
                            salesInvoice.Date
                        );
                        await AddWalletStampedDetailAsync(reverseDetail);
                    }
                }

                // ============================================
                // Reverse sales account (المبيعات)
                // ============================================
                var accountNumber = await UnitOfWork
                    .Accounts.GetByNumberAsync("30200001");
                // accountNumber holds the Account entity fetched by the fixed number; it is used
                // from here on as salesAccount.
                var salesAccount = accountNumber;
                var salesAccountDetail = allAccountDetails
                    .FirstOrDefault(ad =>
                        ad.AccountId == salesAccount.Id &&
                        ad.OperationType == OperationType.SaleBill &&
                        ad.OperationNumber == invoiceNumber);

                if (salesAccountDetail != null)
                {
                    // The sales account was originally credited, so its amount is posted back in
                    // the debit column and the balance is worked out on the debit side.
                    var balanceModelForSales = new CalculateBalanceModel
                    {
                        AccountId = salesAccount.Id,
                        ProcessType = AccountNature.Debtor,
                        Value = salesAccountDetail.Creditor,
                    };
                    var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(balanceModelForSales);
                    int MaxNumber4 = await UnitOfWork.AccountDetails.GetMaxNumber(salesAccount.Id);

                    // Constructor columns are number, debit, then credit. Here the original credit
                    // lands in the debit column, the reverse of the three entries built above.
                    var reverseDetail = new AccountDetail(
                        MaxNumber4,
                        salesAccountDetail.Creditor,
                        0m,
                        $"إلغاء فاتورة مبيعات رقم {invoiceNumber}",
                        OperationType.CancelSaleBill,
                        invoiceNumber,
                        newBalance,
                        salesAccount,
                        user,
                        CurrentUser.CurrentBranchId!.Value,
                        salesInvoice.Date
                    );
                    await AddWalletStampedDetailAsync(reverseDetail);
                }

                // Reverse is called on the invoice before the commit so the status change is saved
                // together with the stock returns and counter-entries.
                salesInvoice.Reverse();

                await UnitOfWork.CompleteAsync();

                // The cancel log points at the invoice id and is saved by its own CompleteAsync,
                // after the reversal has already been committed.
                await UnitOfWork.UserLogs.AddAsync(
                    new Core.Entities.UserLogs.UserLog(
                        CurrentUser.Id,
                        LogProcessType.Cancel,
                        $"تم إلغاء فاتورة مبيعات رقم {invoiceNumber}",
                        salesInvoice.Id
                    )
                );
                await UnitOfWork.CompleteAsync();

                return Response.Success(
                    $"تم إلغاء فاتورة المبيعات رقم {invoiceNumber} بنجاح"
                );
            }
            catch (Exception ex)
            {
                // Exceptions from any step inside the try, such as a missing branch id, come back
                // as an Unacceptable response with the exception message appended rather than
                // being thrown.
                return Response.Fail(
                    ResponseState.Unacceptable,
                    "حدث خطأ أثناء إلغاء الفاتورة: " + ex.Message
                );
            }
        }

        /// <summary>
        /// Customer account search for the invoice form, projected to CustomerAccountModel. The
        /// name, which may be null, is passed straight to the repository. The selector is the fully
        /// qualified AccountAndBonod AsAccount.GetPurchaseAccount, a different AsAccount type from
        /// the one that supplies CustomerModel.
        /// </summary>
        public async Task<Response<IEnumerable<CustomerAccountModel>>> SearchAccountsAsync(
            string? accountName
        )
        {
            // Each lookup in the rest of the class uses the same gate: IsCorrectAsync with
            // AddSalesInvoice. On false, the validator's stored Response is returned instead of
            // data.
            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            return !checkAccess
                ? _validation.Response
                : Response.Success(
                    await UnitOfWork.Accounts.GetAccountsAsync(
                        accountName,
                        AsAccount.CustomerModel,
                        Core.Extensions.AccountAndBonod.Accounts.AsAccount.GetPurchaseAccount
                    )
                );
        }

        /// <summary>
        /// Works like SearchAccountsAsync, but the accounts are selected by GetMarketerAccounts.
        /// </summary>
        public async Task<Response<IEnumerable<CustomerAccountModel>>> SearchMarketerAccountsAsync(
            string? accountName
        )
        {
            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            return !checkAccess
                ? _validation.Response
                : Response.Success(
                    await UnitOfWork.Accounts.GetAccountsAsync(
                        accountName,
                        AsAccount.CustomerModel,
                        AsAccount.GetMarketerAccounts
                    )
                );
        }

        /// <summary>
        /// Returns payment and treasury accounts as key-value pairs, with no name filter.
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodAsync()
        {
            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            return !checkAccess
                ? _validation.Response
                : Response.Success(
                    await UnitOfWork.Accounts.GetAccountsAsync(
                        null,
                        AsAccount.KeyVal,
                        AsAccount.GetPaymentAndTreasuryAccounts
                    )
                );
        }

        /// <summary>
        /// Narrower than GetPaymentMethodAsync: the selector is GetPaymentAccounts, with no name
        /// filter.
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodsOnlyAsync()
        {
            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            return !checkAccess
                ? _validation.Response
                : Response.Success(
                    await UnitOfWork.Accounts.GetAccountsAsync(
                        null,
                        AsAccount.KeyVal,
                        AsAccount.GetPaymentAccounts
                    )
                );
        }

        public async Task<Response<IEnumerable<SalesModel>>> SearchItemAsync(
            string name, Guid inventoryId
        )
        {
            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            if (!checkAccess)
                return _validation.Response;

            // Guid.Empty means no inventory was chosen, so the search runs over items and projects
            // them to SalesModel. Any other id searches that inventory's details instead.
            var items =
                inventoryId == Guid.Empty
                    ? await UnitOfWork.Item.GetItemsByNameAsync(name, AsItem.SalesModel)
                    : await UnitOfWork.InventoryDetails.GetItemsByNameAsync(
                        name,
                        inventoryId
                    );

            return Response.Success(items);
        }

        /// <summary>
        /// Unlike SearchItemAsync, always searches inventory details, even when inventoryId is
        /// Guid.Empty.
        /// </summary>
        public async Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemAsync(
            string name, Guid inventoryId
        )
        {
            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            if (!checkAccess)
                return _validation.Response;

            var items =
                 await UnitOfWork.InventoryDetails.GetItemsByNameAsync(
                        name,
                        inventoryId
                    );

            return Response.Success(items);
        }

        public async Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemMAsync(
    string name,
    Guid inventoryId,
    bool includeZeroQuantities,
    bool IncludeSpace,
    bool AnyWord
)
        {

            var checkAccess = await _validation.IsCorrectAsync(
                EnumPermission.AddSalesInvoice
            );
            if (!checkAccess)
                return _validation.Response;

            // The three flags are passed unchanged to the inventory-detail search, after the
            // inventory id.
            var items =
                 await UnitOfWork.InventoryDetails.GetItemsByNameAsync(
                        name,
                        inventoryId, includeZeroQuantities, IncludeSpace, AnyWord
                    );

            return Response.Success(items);
        }
    }
}
