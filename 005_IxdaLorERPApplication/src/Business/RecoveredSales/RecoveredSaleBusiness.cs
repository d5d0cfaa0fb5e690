/*
 * Handles recovered sales, where items from an existing sales invoice go back into stock and money
 * goes back to the customer. CreateAsync, CancelSalesInvoiceAsync and EditAsync follow the same
 * steps. Each checks permission and department ownership, then walks the sales detail locations to
 * raise or lower recovered and stock quantities in base units. It then posts account details on
 * the refund accounts, on the account fetched by number 40600001 and on the customer, and adds
 * session details and item movements. Finally it calls UnitOfWork.CompleteAsync twice, the second
 * time for an average-price history row. BuildRefundAllocation splits a refund across the original
 * invoice payments. The read methods only check a permission before querying a repository.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.RecoveredSales.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.RecoveredSaleDetails;
using IxdaLor.ERP.Core.Extensions.RecoveredSales;
using IxdaLor.ERP.Core.Extensions.SalesInvoiceDetails;
using IxdaLor.ERP.Core.Extensions.SalesInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Linq;
using OutputModel = IxdaLor.ERP.Core.Models.RecoveredSales.OutputModel;
using EditModel = IxdaLor.ERP.Core.Models.RecoveredSales.EditModel;
using FilterModel = IxdaLor.ERP.Core.Models.RecoveredSales.FilterModel;
using InputModel = IxdaLor.ERP.Core.Models.RecoveredSales.InputModel;

namespace IxdaLor.ERP.Application.Business.RecoveredSales;

/// <summary>
/// UnitOfWork, CurrentUser and WriteGuard are not declared here and come from the base Business
/// class built on parameters. The department filter service is optional; when it is null, list
/// queries are left unfiltered by department.
/// </summary>
public class RecoveredSaleBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null) : Business(parameters)
{
    /// <summary>
    /// Every permission check below calls IsCorrectAsync on this one instance and, when it returns
    /// false, returns its Response property, so failure details are read from the instance right
    /// after the call that set them.
    /// </summary>
    private readonly RecoveredSalesValidation _validation = new(parameters);
    private readonly IDepartmentFilterService? _departmentFilterService = departmentFilterService;
    /// <summary>
    /// Read only in CreateAsync, through a null-conditional call, so a null settings service lets
    /// creation go ahead.
    /// </summary>
    private readonly ISettingsService _settings = parameters.Settings;

    /// <summary>
    /// Gathers what the add form needs, behind the AddRecoveredSales permission: the current
    /// highest recovered-sale number and the payment and treasury accounts as key-value pairs.
    /// </summary>
    public async Task<Response<PreloadModel>> LoadAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales))
            return _validation.Response;

        var maxNumber = await UnitOfWork.RecoveredSales.GetMaxNumber();
        // Accounts are narrowed by AsAccount.GetPaymentAndTreasuryAccounts and shaped by
        // AsAccount.KeyVal, with the first argument passed as null.
        var accounts = await UnitOfWork.Accounts.GetAccountsAsync<KeyValuePair>(
              null
            , AsAccount.KeyVal
            , AsAccount.GetPaymentAndTreasuryAccounts
            );

        return Response.Success(new PreloadModel()
        {
            MaxNumber = maxNumber,
            PaymentAccounts = accounts
        });
    }

    /// <summary>
    /// Returns the recovered sale with its details for the edit form. The repository result is
    /// wrapped in Success as is, so no NotFound response is built here for an unknown id.
    /// </summary>
    public async Task<Response<OutputEditModel>> LoadEditAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditRecoveredSales))
            return _validation.Response;

        return Response.Success(await UnitOfWork.RecoveredSales.GetRecoveredSalesWithDetailsAsync(id));
    }

    /// <summary>
    /// Narrows a search model to the current user's department when the filter service says so.
    /// With IncludeSubDepartments set, DepartmentIds receives the ids from
    /// GetDescendantDepartmentIdsAsync; otherwise only DepartmentId is set. With no service,
    /// ShouldApplyFilter false, or a null filter department, the model is left untouched.
    /// </summary>
    private async Task ApplyDepartmentFilterAsync(FilterModel model)
    {
        if (_departmentFilterService == null || !_departmentFilterService.ShouldApplyFilter())
            return;

        var filterDeptId = _departmentFilterService.GetFilterDepartmentId();
        if (filterDeptId == null)
            return;

        if (model.IncludeSubDepartments)
            model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDeptId.Value);
        else
            model.DepartmentId = filterDeptId.Value;
    }

    /// <summary>
    /// Lists recovered sales without caller filters. The fresh model asks for sub-departments, so a
    /// filtered user gets the descendant department ids rather than a single department id.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredSales))
            return _validation.Response;

        var filterModel = new FilterModel { IncludeSubDepartments = true };
        await ApplyDepartmentFilterAsync(filterModel);

        return Response.Success(await UnitOfWork.RecoveredSales.SearchAsync(filterModel, AsRecoveredSale.Model));
    }

    /// <summary>
    /// Runs the same department filter on the caller's model. Whenever the filter applies, it
    /// overwrites DepartmentIds (with IncludeSubDepartments) or DepartmentId that the caller may
    /// have set.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredSales))
            return _validation.Response;

        // Apply department filtering
        await ApplyDepartmentFilterAsync(model);

        return Response.Success(await UnitOfWork.RecoveredSales.SearchAsync(model, AsRecoveredSale.Model));
    }
    /// <summary>
    /// Records a recovered sale from chosen lines of one sales invoice. The order is:
    /// preconditions, the settings gate, model validation, lookups with ownership checks, stock
    /// updates per line, refund postings, the posting on account 40600001, a customer posting for
    /// any unpaid part, then the RecoveredSale, item movements and created event. All of it is
    /// saved by CompleteAsync, and every early return comes before the first CompleteAsync call.
    /// </summary>
    public async Task<Response<int>> CreateAsync(InputModel model)
    {
        // EnsurePreconditionsAsync returns a value only on failure. It receives the sale date as
        // well as the permission, so the date takes part in the check.
        var precondition = await EnsurePreconditionsAsync(EnumPermission.AddRecoveredSales, model.Date);
        if (precondition.HasValue) return precondition.Value;

        // Reject when the manual recovered-sale mode is enabled.
        if (_settings?.Get<bool>("ManualRecoveredSale.Enabled") == true)
        {
            // Creation through this method is refused whenever the setting
            // ManualRecoveredSale.Enabled reads true; a missing settings service counts as not
            // enabled.
            return Response.Fail(ResponseState.Unacceptable, Messages.ReferencedRecoveredSaleModeDisabled);
        }

        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddRecoveredSales))
            return _validation.Response;

        var salesInvoice = await UnitOfWork.SalesInvoices.FindAsync(model.SalesInvoiceId);
        if (salesInvoice == null)
            return Response.Fail(ResponseState.NotFound, Messages.SalesInvoiceNotFound);

        // CheckOwnership hands back a ready failure response through its out parameter. The same
        // pattern repeats for the payment account, the customer account and, later, each refund
        // account.
        if (!WriteGuard.CheckOwnership(salesInvoice.DepartmentId, out var invoiceOwnership)) return invoiceOwnership;

        // Sales invoices flagged as internal branch invoices cannot be recovered against.
        if (salesInvoice.IsInternalBranchInvoice)
            return Response.Fail(ResponseState.Unacceptable, Messages.CannotModifyInternalBranchInvoice);

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (paymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var paymentOwnership)) return paymentOwnership;

        // The customer is the invoice's TargetAccountId, not anything in the model. Its name
        // labels the item movements, and it takes the posting for any unpaid remainder.
        var targetAccount = await UnitOfWork.Accounts.FindAsync(salesInvoice.TargetAccountId);
        if (targetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);

        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var targetOwnership)) return targetOwnership;

        // The user entity is loaded rather than just the id because the AccountDetail and
        // RecoveredSale constructors below take the user object.
        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        
        // Both lists are built up line by line and only attached and queued after every line has
        // passed its stock check.
        var recoveredDetails = new List<RecoveredSaleDetail>();
        var itemMovements = new List<ItemMovement>();

        // Process each recovered detail row
        foreach (var recoverdDetail in model.RecoveredDetails)
        {
            // الباقي القيمه المبيعات قبل الاسترداد يجب ان تفهم التعديل على البيعه التفصيل المرتبطه بها 
            var saleDetail = await UnitOfWork.SalesDetails.FindAsync(recoverdDetail.SalesDetailId, true);
            // The sales detail is loaded with the true flag; its SalesDetailLocations and their
            // InventoryDetail entries are read and changed below.
            if (saleDetail == null)
                return Response.Fail(ResponseState.NotFound, Messages.SalesDetailNotFound);

            // Measure units are fetched by the item key from the request row. An item with none is
            // rejected, and then the unit whose MeasureUnitId matches the requested measure unit
            // key is chosen.
            var itemmeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(recoverdDetail.Item.Key);
            if (itemmeasureUnits.Count() < 1)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + recoverdDetail.Item.Value);

            var itemMeasureUnit = itemmeasureUnits.Where(im => im.MeasureUnitId == recoverdDetail.MeasureUnit.Key).FirstOrDefault();
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + recoverdDetail.Item.Value);

            // Converts the requested quantity to base units by the measure unit's factor: 3 boxes
            // with a factor of 12 gives 36.
            var quantityToIncrease = recoverdDetail.Quantity * itemMeasureUnit.Quantity;

            // Spreads the base quantity over the sale's locations in their stored order, taking
            // from each only what was sold there and not yet recovered. With 36 to place and
            // locations holding 20 and 30 unrecovered, the first takes 20 and the second 16. Each
            // taken amount is also added back to that location's inventory detail.
            foreach (var saleDetailLocation in saleDetail.SalesDetailLocations)
            {
                var availableRow = saleDetailLocation.Quantity - saleDetailLocation.RecoveredQuantity;
                // A location whose sold quantity is already fully recovered is skipped.
                if (availableRow == 0)
                    continue;
                if (availableRow >= quantityToIncrease)
                {
                    /// remark: update the recoverd QTY
                    saleDetailLocation.IncrementRecoveredQuantity(quantityToIncrease);
                    saleDetailLocation.InventoryDetail.InecrementQuantity(quantityToIncrease);
                    quantityToIncrease = 0;
                    break;
                }
                else
                {
                    // Takes the whole remaining room of this location and carries the rest on to
                    // the next one.
                    quantityToIncrease -= availableRow;
                    /// remark: update the recoverd QTY
                    saleDetailLocation.IncrementRecoveredQuantity(availableRow);
                    saleDetailLocation.InventoryDetail.InecrementQuantity(availableRow);

                }
            }

            // Anything left after all locations means more was requested than remains unrecovered
            // on the sale line. The locations changed so far were only changed in memory, and this
            // returns before any CompleteAsync call.
            if (quantityToIncrease > 0)
                return Response.Fail(ResponseState.Unacceptable, string.Format(Messages.QuantityForRecoveredNotAvailable, recoverdDetail.Item.Value));

            // The recovered line keeps the quantity in the chosen unit and the price and total as
            // sent in the request; only the stock side uses base units.
            recoveredDetails.Add(new RecoveredSaleDetail(
                   itemMeasureUnitId: itemMeasureUnit.Id,
                   quantity: recoverdDetail.Quantity,
                   price: recoverdDetail.Price,
                   totalPrice: recoverdDetail.TotalPrice
               ));

            // The movement carries the quantity in the chosen unit and a negative value of price
            // times quantity, so 2 at 15 gives -30, labelled with the customer name and
            // model.Number. CurrentBranchId!.Value throws if the current user has no branch.
            itemMovements.Add(
                new ItemMovement(
                    itemMeasureUnit,
                    quantity: recoverdDetail.Quantity,
                    targetAccount.Name.ToString(),
                    ItemMovementType.RecoveredSale,
                    model.Number,
                    recoverdDetail.Price * recoverdDetail.Quantity * -1,
                    CurrentUser.CurrentBranchId!.Value
                )
            );
        }

        // تحديد حساب إرجاع المبلغ — عند الدفع المجزأ: تقسيم المبلغ بين حسابات الدفع بنسبة كل مبلغ
        var refundAllocation = BuildRefundAllocation(salesInvoice, model.PaidValue, paymentAccount);

        // Process one payment per refund account
 
        foreach (var (refundAccount, refundValue) in refundAllocation)
        {
            // Ownership is checked per refund account inside the loop, after earlier passes may
            // already have queued their postings; a failure still returns before CompleteAsync.
            if (!WriteGuard.CheckOwnership(refundAccount.DepartmentId, out var refundGuard)) return refundGuard;

            // Refunds post as creditor on the paying account. CalculateNewBalance works out the
            // balance this posting leaves on the account, which is stored on the detail.
            var paymentCalculateBalanceModel = new CalculateBalanceModel
            {
                AccountId = refundAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = refundValue
            };
            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentCalculateBalanceModel);

           var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(refundAccount);
        // The detail number comes from GetMaxNumber for the refund account, queried afresh on each
        // pass, and the detail is stamped with the wallet id from EnsureDenarWalletAsync.
        var paymentAccountDetail = new AccountDetail(
                   number: await UnitOfWork.AccountDetails.GetMaxNumber(refundAccount.Id),
                   debtor: 0,
                   creditor: refundValue,
                   note: Messages.PaidValueFromRecoveredSalesInvoice,
                   operationType: OperationType.RecoveredSale,
                   operationNumber: model.Number,
                   balance: paymentNewBalance,
                   account: refundAccount,
                   user: user,
                   departmentId: CurrentUser.CurrentBranchId!.Value,
                   operationDate: model.Date
               );

        // Stamp the DENAR wallet
        paymentAccountDetail.SetWalletId(paymentWallet.Id);
             
       // The detail is queued before publishing. The wallet transaction is only published when the
       // unit of work reports event sourcing as enabled.
       await UnitOfWork.AccountDetails.AddAsync(paymentAccountDetail);

        // Publish the wallet transaction when event sourcing is enabled
        if (UnitOfWork.IsEventSourcingEnabled)
           await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(paymentAccountDetail, paymentWallet, CurrentUser, UnitOfWork);

            // The session records each refund as a negative amount, so 150 refunded from one
            // account appears as -150 in session model.SessionId.
            await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                    sessionId: model.SessionId,
                    refundAccount.Id,
                    operationType: OperationType.RecoveredSale,
                    value: refundValue * -1,
                    operationNumber: model.Number
              ));
        }

        // Recored sales Update Details Accounts movements
        var recoveredSales = await UnitOfWork.Accounts.GetByNumberAsync("40600001");

        // The whole model.Total is posted as debtor on the account fetched by number 40600001,
        // whatever part was paid back. The paid part went to the refund accounts above and the
        // unpaid part goes to the customer below.
        var recoveredSalesCalculateBalanceModel = new CalculateBalanceModel
        {
            AccountId = recoveredSales.Id,
            ProcessType = AccountNature.Debtor,
            Value = model.Total
        };
        var recoveredSalesNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(recoveredSalesCalculateBalanceModel);

        var recoveredSalesWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(recoveredSales);

        var recoveredSalesAccountDetail = new AccountDetail(
           number: await UnitOfWork.AccountDetails.GetMaxNumber(recoveredSales.Id),
           debtor: model.Total,
           creditor: 0,
          note: Messages.PaidValueFromRecoveredSalesInvoice,
           operationType: OperationType.RecoveredSale,
           operationNumber: model.Number,
           balance: recoveredSalesNewBalance,
           account: recoveredSales,
           user: user,
           departmentId: CurrentUser.CurrentBranchId!.Value,
           operationDate: model.Date
       );

        // Stamp the DENAR wallet
        recoveredSalesAccountDetail.SetWalletId(recoveredSalesWallet.Id);
        
        await UnitOfWork.AccountDetails.AddAsync(recoveredSalesAccountDetail);

        // Publish the wallet transaction when event sourcing is enabled
        if (UnitOfWork.IsEventSourcingEnabled)
            await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(recoveredSalesAccountDetail, recoveredSalesWallet, CurrentUser, UnitOfWork);

        // Customer account movement for the unpaid remainder
        var reminder = model.Total - model.PaidValue;
        // Only a positive remainder is posted: with Total 500 and PaidValue 350, the customer
        // account is credited 150. A PaidValue at or above Total posts nothing to the customer
        // here.
        if (reminder > 0)
        {
            var calculateBalanceModel = new CalculateBalanceModel
            {
                AccountId = salesInvoice.TargetAccountId,
                ProcessType = AccountNature.Creditor,
                Value = reminder
            };
            // Holds the customer account's balance after this credit; it becomes the balance
            // stored on the customer's detail.
            var refundValue = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);

            var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(targetAccount);

            var paymentAccountDetail = new AccountDetail(
                       number: await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id),
                       debtor: 0,
                       creditor: reminder,
                       note: Messages.RequiredValueFromRecoveredSalesInvoice,
                       operationType: OperationType.RecoveredSale,
                       operationNumber: model.Number,
                       balance: refundValue,
                       account: targetAccount,
                       user: user,
                       departmentId: CurrentUser.CurrentBranchId!.Value,
                       operationDate: model.Date
                   );

            // Stamp the DENAR wallet
            paymentAccountDetail.SetWalletId(paymentWallet.Id);
            await UnitOfWork.AccountDetails.AddAsync(paymentAccountDetail);

            // Publish the wallet transaction when event sourcing is enabled
            if (UnitOfWork.IsEventSourcingEnabled)
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(paymentAccountDetail, paymentWallet, CurrentUser, UnitOfWork);
        }

        // Stamp the first refund account on the invoice
        var primaryRefundAccount = refundAllocation.Count > 0 ? refundAllocation[0].account : paymentAccount;

        // RecoverdSales 
        var recoveredSalesInvoice = new RecoveredSale(
                       salesInvoiceId: salesInvoice.Id,
                       user: user,
                       number: model.Number,
                       total: model.Total,
                       date: model.Date,
                       paidValue: model.PaidValue,
                       paymentAccount: primaryRefundAccount,
                       recoveredSaleDetails: recoveredDetails);

        // The header stores the first allocated refund account, or the chosen payment account when
        // nothing was allocated, so a split refund keeps only its first account on the header.
        await UnitOfWork.RecoveredSales.AddAsync(recoveredSalesInvoice);

        // Stamp item movement balances
        await Services.ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        // Balances are stamped on the movements from UnitOfWork.InventoryDetails before the
        // movements are queued for adding.
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

        // Events-first: persist the RecoveredSaleCreated event.
        recoveredSalesInvoice.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
        // The department is set from the current branch before the created event is persisted with
        // sequence 1, and the entity's sequence is then set to match. EditAsync continues the
        // count through NextSequence.
        await recoveredSalesInvoice.ToCreatedDto().PersistAsync(recoveredSalesInvoice.Id, 1, CurrentUser, UnitOfWork);
        recoveredSalesInvoice.SetSequence(1);

        // First save: stock changes, postings, session details, the recovered sale, movements and
        // the event go in together.
        await UnitOfWork.CompleteAsync();

        // جاري معدل سعر الوحدة
         var averagePrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
        // The average inventory price is read only after the first save, then recorded against
        // this operation number in a history row that needs a second save.
        var history = new InventoryDetailAccountingHistory(
                         operationType: OperationType.RecoveredSale,
                         operationNumber: model.Number,
                         averagePrice);
        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);
        await UnitOfWork.CompleteAsync();

        // Answers with the repository's highest recovered-sale number read after saving, the same
        // query LoadAsync offers as MaxNumber, not the new entity's id.
        return Response.SuccessCreate(await UnitOfWork.RecoveredSales.GetMaxNumber());

    }

    /// <summary>
    /// Lists sales invoices a recovery can start from; it requires the add permission, not the view
    /// one.
    /// </summary>
    public async Task<Response<IEnumerable<Core.Models.SalesInvoice.OutputModel>>> GetSalesAsync(SalesInvoiceFilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales))
            return _validation.Response;

        return Response.Success(await UnitOfWork.SalesInvoices.GetSalesInvoiceAsync(model, AsSalesInvoice.Model));
    }

    /// <summary>
    /// Returns the lines of one sales invoice projected into the recovery form's row model, under
    /// the add permission.
    /// </summary>
    public async Task<Response<IEnumerable<RecoveredModel>>> GetSalesDetailAsync(Guid salesInvoiceId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddRecoveredSales))
            return _validation.Response;

        return Response.Success(await UnitOfWork.SalesDetails.GetByInvoiceIdAsync(salesInvoiceId, AsSalesInvoiceDetail.RecoveredModel));
    }

    /// <summary>
    /// Reads a saved recovered sale's lines under the view permission.
    /// </summary>
    public async Task<Response<IEnumerable<IxdaLor.ERP.Core.Models.RecoveredSalesDetails.OutputModel>>> GetRecoveredSaleDetailAsync(Guid rerecoveredSaleId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewRecoveredSales))
            return _validation.Response;

        return Response.Success(await UnitOfWork.RecoveredDetails.GetByRecoveredSaleIdAsync(rerecoveredSaleId, AsRecoveredSaleDetail.Model));
    }

    /// <summary>
    /// Recovers everything still unrecovered on one sales invoice in a single step and refunds its
    /// full value. The new recovered sale is numbered from GetMaxNumber and dated now. The method
    /// returns the session id used, which is a newly opened session when sessionId is Guid.Empty.
    /// </summary>
    public async Task<Response<Guid>> CancelSalesInvoiceAsync(Guid salesInvoiceId, Guid sessionId)
    {
        // This validation overload also receives the invoice id. CanPerformFinancialOperation is
        // checked separately because this path does not go through EnsurePreconditionsAsync.
        if (!await _validation.IsCorrectAsync(salesInvoiceId, EnumPermission.CancelSalesInvoice))
            return _validation.Response;

        if (!WriteGuard.CanPerformFinancialOperation(out var writeGuardResult)) return writeGuardResult;

        // The current maximum number becomes this recovered sale's number and is used for every
        // posting, movement and session row it creates.
        var invoiceNumber = await UnitOfWork.RecoveredSales.GetMaxNumber();
        // DateTime.Now gives the server's local time, which becomes the sale date and every
        // posting's operation date.
        var date = DateTime.Now;
        var salesInvoice = await UnitOfWork.SalesInvoices.FindAsync(salesInvoiceId);
        if (salesInvoice == null)
            return Response.Fail(ResponseState.NotFound, Messages.SalesInvoiceNotFound);

        if (!WriteGuard.CheckOwnership(salesInvoice.DepartmentId, out var invoiceOwnership)) return invoiceOwnership;

        if (salesInvoice.IsInternalBranchInvoice)
            return Response.Fail(ResponseState.Unacceptable, Messages.CannotModifyInternalBranchInvoice);

        // Invoices of type PaymentType.Delayed are refused.
        if (salesInvoice.Type == PaymentType.Delayed) // Deferred
            return Response.Fail(ResponseState.NotFound, Messages.CannotCancelSalesInvoice);

        // The invoice's own payment account is the refund target when the invoice has no entries
        // in its Payments list.
        var paymentAccount = await UnitOfWork.Accounts.FindAsync(salesInvoice.PaymentAccountId);
        if (paymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
        
        var targetAccount = await UnitOfWork.Accounts.FindAsync(salesInvoice.TargetAccountId);
        if (targetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // Create RecoveredSaleDetails for each SalesInvoiceDetail by ItemMeasureUnit
        var recoveredDetails = new List<RecoveredSaleDetail>();
        var itemMovements = new List<ItemMovement>();

        // Every line of the invoice is visited. Lines with nothing left to recover add no
        // recovered detail and no movement.
        foreach (var salesDetail in salesInvoice.SalesInvoiceDetails)
        {
            // الباقي القيمه المبيعات قبل الاسترداد يجب ان تفهم التعديل على البيعه التفصيل المرتبطه بها 
            var itemDetail = await UnitOfWork.SalesDetails.FindAsync(salesDetail.Id, true);

            // Unlike CreateAsync, the unit comes from the sale line itself, so the recovery is
            // expressed in the unit that was sold.
            var itemMeasureUnit = itemDetail.ItemMeasureUnit;
            // The amount to recover is the sum of sold minus recovered over the line's locations,
            // in base units, so the loop below empties every location it visits.
            var recoveredQuantity = itemDetail.SalesDetailLocations.Sum(sl => sl.Quantity - sl.RecoveredQuantity);
            var quantityToIncrease = recoveredQuantity;
            if (quantityToIncrease > 0)
            {
                foreach (var saleDetailLocation in itemDetail.SalesDetailLocations)
                {
                    var availableRow = saleDetailLocation.Quantity - saleDetailLocation.RecoveredQuantity;

                    if (availableRow == 0)
                        continue;

                    if (availableRow >= quantityToIncrease)
                    {
                        /// remark: update the recoverd QTY
                        saleDetailLocation.IncrementRecoveredQuantity(quantityToIncrease);
                        saleDetailLocation.InventoryDetail.InecrementQuantity(quantityToIncrease);
                        break;
                    }
                    else
                    {
                        quantityToIncrease -= availableRow;
                        /// remark: update the recoverd QTY
                        saleDetailLocation.IncrementRecoveredQuantity(availableRow);
                        saleDetailLocation.InventoryDetail.InecrementQuantity(availableRow);

                    }
                }
                // Converts back to the sold unit: 24 base units with a factor of 12 give 2. The
                // price is the line's NetValue over its Quantity rounded to three places, so
                // NetValue 96 over Quantity 4 gives 24.000, and 2 units give a total of 48.
                var newItemMeasureUnitQuantity = recoveredQuantity / itemMeasureUnit.Quantity;
                var itemDetailPrice = decimal.Round(itemDetail.NetValue / itemDetail.Quantity, 3);
                var newItemDetailPrice = itemDetailPrice * newItemMeasureUnitQuantity;
                recoveredDetails.Add(new RecoveredSaleDetail(
                    itemMeasureUnitId: itemMeasureUnit.Id, quantity: newItemMeasureUnitQuantity,
                    price: itemDetailPrice, totalPrice: newItemDetailPrice));

                // The movement value repeats the rounded price times the unit quantity, negated,
                // matching the recovered line's total.
                itemMovements.Add(
             new ItemMovement(
                    itemMeasureUnit,
                    quantity: newItemMeasureUnitQuantity,
                    targetAccount.Name,
                    ItemMovementType.RecoveredSale,
                    invoiceNumber,
                    (decimal.Round(itemDetail.NetValue / itemDetail. Quantity, 3) * 
                        newItemMeasureUnitQuantity) * -1,
                    CurrentUser.CurrentBranchId !.Value
                )
            );
            }

        }


        // The refund equals the sum of the recovered line totals. The paid value is set to the
        // same sum, so no customer remainder is posted on this path.
        var totalValue = recoveredDetails.Sum(rd => rd.TotalPrice);

     

        // Recored sales Update Details Accounts movements
        var recoveredSales = await UnitOfWork.Accounts.GetByNumberAsync("40600001");

        // Here the account fetched by 40600001 is debited before the refunds are posted, the
        // reverse of the order in CreateAsync.
        var recoveredSalesCalculateBalanceModel = new CalculateBalanceModel
        {
            AccountId = recoveredSales.Id,
            ProcessType = AccountNature.Debtor,
            Value = totalValue
        };
        var recoveredSalesNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(recoveredSalesCalculateBalanceModel);

        var recoveredSalesWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(recoveredSales);

        var recoveredSalesAccountDetail = new AccountDetail(
           number: await UnitOfWork.AccountDetails.GetMaxNumber(recoveredSales.Id),
           debtor: totalValue,
           creditor: 0,
           note: Messages.PaidValueFromRecoveredSalesInvoice,
           operationType: OperationType.RecoveredSale,
           operationNumber: invoiceNumber,
           balance: recoveredSalesNewBalance,
           account: recoveredSales,
           user: user,
           departmentId: CurrentUser.CurrentBranchId!.Value,
           operationDate: date
       );

        // Stamp the DENAR wallet
        recoveredSalesAccountDetail.SetWalletId(recoveredSalesWallet.Id);

        await UnitOfWork.AccountDetails.AddAsync(recoveredSalesAccountDetail);

        // Publish the wallet transaction when event sourcing is enabled
        if (UnitOfWork.IsEventSourcingEnabled)
            await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(recoveredSalesAccountDetail, recoveredSalesWallet, CurrentUser, UnitOfWork);

        // تحديد حساب إرجاع المبلغ — عند الدفع المجزأ: تقسيم المبلغ بين حسابات الدفع بنسبة كل مبلغ
        var refundAllocation = BuildRefundAllocation(salesInvoice, totalValue, paymentAccount);

        // Process one payment per refund account (split across multiple cash payments)
        foreach (var (refundAccount, refundValue) in refundAllocation)
        {
            // A refund account owned by another department stops the cancel at this point, before
            // either save.
            if (!WriteGuard.CheckOwnership(refundAccount.DepartmentId, out var refundGuard)) return refundGuard;
         
            var paymentCalculateBalanceModel = new CalculateBalanceModel
            {
                AccountId = refundAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = refundValue
            };

            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentCalculateBalanceModel);

            var paymentWallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(refundAccount);

            var paymentAccountDetail = new AccountDetail(
                       number: await UnitOfWork.AccountDetails.GetMaxNumber(refundAccount.Id),
                       debtor: 0,
                       creditor: refundValue,
                       note: Messages.PaidValueFromRecoveredSalesInvoice,
                       operationType: OperationType.RecoveredSale,
                       operationNumber: invoiceNumber,
                       balance: paymentNewBalance,
                       account: refundAccount,
                       user: user,
                       departmentId: CurrentUser.CurrentBranchId!.Value,
                       operationDate: date
                   );

            // Stamp the DENAR wallet
            paymentAccountDetail.SetWalletId(paymentWallet.Id);
            await UnitOfWork.AccountDetails.AddAsync(paymentAccountDetail);

            // Publish the wallet transaction when event sourcing is enabled
            if (UnitOfWork.IsEventSourcingEnabled)
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(paymentAccountDetail, paymentWallet, CurrentUser, UnitOfWork);
        }

        // Update Session — reuse provided session or open a new one when none is given
        Session? newSession = null;
        Guid currentSessionId;
        // Without a session id, a new Session is opened for the user and current branch with 0 as
        // its second argument; its details are added to it in memory. The session itself is queued
        // once, after the loop.
        if (sessionId == Guid.Empty)
        {
            newSession = new Session(user.Id, 0, CurrentUser.CurrentBranchId!.Value);
            currentSessionId = newSession.Id;
        }
        else
        {
            currentSessionId = sessionId;
        }

        foreach (var (refundAccount, refundValue) in refundAllocation)
        {
         
            var sessionDetail = new SessionDetail(
                    sessionId: currentSessionId,
                    refundAccount.Id,
                    operationType: OperationType.RecoveredSale,
                    value: refundValue * -1,
                    operationNumber: invoiceNumber
              );
            // Details go onto the new session's collection, or straight to the repository when an
            // existing session id was supplied.
            if (newSession != null)
                newSession.SessionDetails.Add(sessionDetail);
            else
                await UnitOfWork.SessionDetails.AddAsync(sessionDetail);
        }
        if (newSession != null) await UnitOfWork.Sessions.AddAsync(newSession);
        // RecoverdSales 
        var refundPaymentAccount = refundAllocation.Count > 0 ? refundAllocation[0].account : paymentAccount;
        // Total and paid value are both totalValue, and the header records the first refund
        // account, falling back to the invoice's payment account.
        var recoveredSalesInvoice = new RecoveredSale(
                       salesInvoiceId: salesInvoice.Id,
                       user: user,
                       number: invoiceNumber,
                       total: totalValue,
                       date: date,
                       paidValue: totalValue,
                       paymentAccount: refundPaymentAccount,
                        recoveredSaleDetails: recoveredDetails);

        await UnitOfWork.RecoveredSales.AddAsync(recoveredSalesInvoice);

        // Stamp item movement balances
        await Services.ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
        // Logs an Add entry whose formatted message includes the new recovered-sale number, linked
        // to the original sales invoice id.
        await UnitOfWork.UserLogs.AddAsync(new UserLog(
                 CurrentUser.Id,
                 LogProcessType.Add,
                 string.Format(Messages.InsertMessageNumber, "فاتورة مسترد مبيعات", recoveredSalesInvoice.Number),
                 salesInvoice.Id
                 ));
        // First save of stock, postings, session, recovered sale, movements and log; the
        // average-price history follows after it.
        await UnitOfWork.CompleteAsync();

        // جاري معدل سعر الوحدة
        var averagePrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
        var history = new InventoryDetailAccountingHistory(
                         operationType: OperationType.RecoveredSale,
                         operationNumber: invoiceNumber,
                         averagePrice);
        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);
        await UnitOfWork.CompleteAsync();
        // Returns the session id, so a caller that passed Guid.Empty learns the id of the session
        // opened here.
        return Response.Success(currentSessionId, Messages.SuccessCancelSalesInvoice);
    }

    /// <summary>
    /// Splits a refund of paidValue across the invoice's payments in proportion to what each
    /// originally paid. Every payment but the last gets its share rounded to three places. The last
    /// gets paidValue minus those shares, so rounding does not change the sum. With payments of 300
    /// and 100 and a refund of 200, the first gets 150 and the last 50.
    /// </summary>
    private static List<(Account account, decimal amount)> BuildRefundAllocation(Core.Entities.SalesInvoices.SalesInvoice salesInvoice, decimal paidValue, Account fallbackAccount)
    {
        var result = new List<(Account account, decimal amount)>();
        // Zero or a negative refund yields an empty list, so callers post no refund and fall back
        // to their own account for the header.
        if (paidValue <= 0)
            return result;

        // Payments?.Count > 0 is false for both a null and an empty list, so both cases go to the
        // fallback account with the full amount.
        if (salesInvoice.Payments?.Count > 0)
        {
            var originalPaidTotal = salesInvoice.Payments.Sum(p => p.Value);
            // If the payments exist but sum to zero or less, nothing is allocated, not even to the
            // fallback account.
            if (originalPaidTotal > 0)
            {
                var paymentsList = salesInvoice.Payments.ToList();
                for (int i = 0; i < paymentsList.Count - 1; i++)
                {
                    // Shares that round to zero are dropped, so the result can list fewer accounts
                    // than payments. The same account can appear twice when two payments used it.
                    var prop = decimal.Round(paidValue * (paymentsList[i].Value / originalPaidTotal), 3);
                    if (prop > 0)
                        result.Add((paymentsList[i].PaymentAccount, prop));
                }

                var sumSoFar = result.Sum(r => r.amount);
                var reminderToLast = paidValue - sumSoFar;
                // The last payment's account is added only when the remainder is positive.
                if (reminderToLast > 0)
                    result.Add((paymentsList[paymentsList.Count - 1].PaymentAccount, reminderToLast));
            }
        }
        else
        {
            result.Add((fallbackAccount, paidValue));
        }

        return result;
    }

    /// <summary>
    /// Edits a recovered sale by applying only differences. Stock moves by the change in base
    /// quantity per line, and postings are made for the change in total, the change in refund per
    /// account and the change in the customer's unpaid part, all under the invoice's existing
    /// number and dated model.Date. Removed lines are handled first, then edited lines, then new
    /// ones; the header and updated event are saved before the average-price history row.
    /// </summary>
    public async Task<Response<string>> EditAsync(EditModel model)
    {
        var guardResult = await EnsurePreconditionsAsync(EnumPermission.EditRecoveredSales, model.Date);
        if (guardResult.HasValue) return guardResult.Value;

        // التحقق من وجود الجلسة
        if (model.SessionId == Guid.Empty)
            return Response.Fail(ResponseState.NotFound, Messages.SessionNotFound);

        // PaidValue must lie between 0 and Total inclusive; for a total of 500, any paid value
        // from 0 to 500 passes.
        if (model.PaidValue < 0)
            return Response.Fail(ResponseState.Unacceptable, Messages.PaidValueShouldBeZeroOrMore);

        if (model.PaidValue > model.Total)
            return Response.Fail(ResponseState.Unacceptable, Messages.TotelPaidValueMustBelessThanItemTotel);

        // Load composite aggregate root (invoice + details)
        var invoice = await UnitOfWork.RecoveredSales.GetCompleteRecoveredSalesInvoiceAsync(model.Id);
        if (invoice == null)
            return Response.Fail(ResponseState.NotFound, Messages.RecoveredSalesInvoiceNotFound);

        if (!WriteGuard.CheckOwnership(invoice.DepartmentId, out var invoiceOwnership)) return invoiceOwnership;

        // IsInternalBranchInvoice is read through the loaded aggregate. The sales invoice is also
        // fetched on its own below for its customer and payments.
        if (invoice.SalesInvoice.IsInternalBranchInvoice)
            return Response.Fail(ResponseState.Unacceptable, Messages.CannotModifyInternalBranchInvoice);

        // Load sales invoice for target account (customer account) — needed for customer account movement
        var salesInvoice = await UnitOfWork.SalesInvoices.FindAsync(invoice.SalesInvoiceId);
        if (salesInvoice == null)
            return Response.Fail(ResponseState.NotFound, Messages.SalesInvoiceNotFound);

        var targetAccount = await UnitOfWork.Accounts.FindAsync(salesInvoice.TargetAccountId);
        if (targetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);

        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var targetOwnership)) return targetOwnership;

        var newPaymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (newPaymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(newPaymentAccount.DepartmentId, out var paymentOwnership)) return paymentOwnership;

        // Recover old refund account — snapshot stamped at creation, fallback to new if null (legacy rows)
        var oldPaymentAccount = invoice.PaymentAccountId.HasValue
            ? await UnitOfWork.Accounts.FindAsync(invoice.PaymentAccountId.Value) ?? newPaymentAccount
            : newPaymentAccount;

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // The old number, total and paid value are captured before any change, so the deltas below
        // compare against what was saved.
        var invoiceNumber = invoice.Number;
        var oldTotal = invoice.Total;
        var oldPaidValue = invoice.PaidValue;
        // Only new rows add to this list; edited rows change their existing movement in place, and
        // removed rows delete theirs.
        var itemMovements = new List<ItemMovement>();


        // Running balance cache: tracks in-memory balance per account across multiple line items
        var runningBalance = new Dictionary<Guid, decimal>();
        // Per-account caches let several postings to the same account within this edit chain their
        // balance and number, because details queued earlier in this method have not been saved
        // when the next one is computed.
        var runningNumber = new Dictionary<Guid, int>();

        // Starts from the stored balance the first time an account is seen, then adds debtor
        // values and subtracts creditor values. A stored 1000 followed by a creditor 200 gives
        // 800, and a later debtor 50 on the same account gives 850.
        async Task<decimal> RecordBalanceAsync(Account account, AccountNature nature, decimal value)
        {
            if (!runningBalance.TryGetValue(account.Id, out var current))
                current = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(account.Id);
            current = nature == AccountNature.Debtor ? current + value : current - value;
            runningBalance[account.Id] = current;
            return current;
        }

        async Task CreateMovementAsync(Account account, AccountNature nature, decimal value, string note)
        {
            // The first posting on an account uses GetMaxNumber as its number; each later one on
            // the same account takes the cached number plus one.
            if (runningNumber.TryGetValue(account.Id, out var maxNum))
                maxNum++;
            else
                maxNum = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);
            runningNumber[account.Id] = maxNum;

            var balance = await RecordBalanceAsync(account, nature, value);

            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);

            // Only one of debtor and creditor carries the value, chosen by nature; the other is
            // zero.
            var detail = new AccountDetail(
                number: maxNum,
                nature == AccountNature.Debtor ? value : 0,
                nature == AccountNature.Creditor ? value : 0,
                note,
                operationType: OperationType.RecoveredSale,
                operationNumber: invoiceNumber,
                balance,
                account: account,
                user: user,
                CurrentUser.CurrentBranchId!.Value,
                operationDate: model.Date
            );
            // Stamp the DENAR wallet
            detail.SetWalletId(wallet.Id);
            await UnitOfWork.AccountDetails.AddAsync(detail);

            // Publish the wallet transaction when event sourcing is enabled
            if (UnitOfWork.IsEventSourcingEnabled)
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
        }

        // Remove deleted details
       if (model.RemovedDetails.Any())
        {
            // For each removed row found on the invoice, its base quantity (quantity times the
            // unit factor) is taken back out of recovered and stock. Ids not found on the invoice
            // are skipped here but are still passed to RemoveSalesInvoiceDetails.
            var removedItemMeasureUnitIds = new List<Guid>();
            foreach (var removedRow in model.RemovedDetails)
            {
                var removedDetail = invoice.RecoveredSaleDetails.FirstOrDefault(rd => rd.Id == removedRow.Id);
                if (removedDetail != null)
                {
                    var itemDetail = await UnitOfWork.SalesDetails.FindAsync(removedRow.SalesDetailId, true);
                    if (itemDetail == null)
                        return Response.Fail(ResponseState.NotFound, Messages.SalesDetailNotFound);

                    var unrecoverGuard = UnrecoverQuantity(itemDetail,
                        removedDetail.Quantity * removedDetail.ItemMeasureUnit.Quantity,
                        removedRow.Item.Value);
                    if (unrecoverGuard.HasValue)
                        return unrecoverGuard.Value;

                    removedItemMeasureUnitIds.Add(removedDetail.ItemMeasureUnitId);
                }
            }
            invoice.RemoveSalesInvoiceDetails(model.RemovedDetails.Select(rd => rd.Id).ToList());
            // Item movements to delete are found by operation type, this invoice number and the
            // removed lines' measure unit ids.
            var itemMovementsTobeDeleted = await UnitOfWork.ItemMovements.FindAllAsync(ItemMovementType.RecoveredSale, invoiceNumber, removedItemMeasureUnitIds);
            await UnitOfWork.ItemMovements.RemoveRangeAsync(itemMovementsTobeDeleted);
        }

        // Update existing (non-deleted) details
        foreach (var recoveredDetail in invoice.RecoveredSaleDetails.ToList())
        {
            // Loops over a copy of the remaining lines; a line missing from model.RecoveredDetails
            // keeps its quantity and movement.
            var editedRow = model.RecoveredDetails.FirstOrDefault(r => r.Id == recoveredDetail.Id);
            if (editedRow == null) continue; // safety: row no longer in edit model

            // Get measure units for validation
            var itemmeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(editedRow.Item.Key);
            // The old unit is matched by its own id and the new one by MeasureUnitId, because the
            // line stores an item-measure-unit id while the request sends a measure unit key.
            var oldMeasureUnit = itemmeasureUnits.FirstOrDefault(im => im.Id == recoveredDetail.ItemMeasureUnitId);
            var newMeasureUnit = itemmeasureUnits.FirstOrDefault(im => im.MeasureUnitId == editedRow.MeasureUnit.Key);

            if (oldMeasureUnit == null || newMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + editedRow.Item.Value);

            // Adjust Location quantities based on new vs old measure unit
            var saleDetail = await UnitOfWork.SalesDetails.FindAsync(editedRow.SalesDetailId, true);
            if (saleDetail == null)
                return Response.Fail(ResponseState.NotFound, Messages.SalesDetailNotFound);

            // Comparing in base units lets a unit change cancel out: 2 boxes of 12 changed to 24
            // pieces of factor 1 gives 24 both times and touches no stock.
            var oldBaseQty = recoveredDetail.Quantity * oldMeasureUnit.Quantity;
            var newBaseQty = editedRow.Quantity * newMeasureUnit.Quantity;

            // Extra quantity is placed on the locations first-fit as in CreateAsync; a lower
            // quantity is handed to UnrecoverQuantity.
            if (newBaseQty > oldBaseQty)
            {
                // Need additional recovered quantity
                var additional = newBaseQty - oldBaseQty;
                foreach (var saleDetailLocation in saleDetail.SalesDetailLocations)
                {
                    var availableRow = saleDetailLocation.Quantity - saleDetailLocation.RecoveredQuantity;
                    if (availableRow <= 0) continue;
                    if (availableRow >= additional)
                    {
                        saleDetailLocation.IncrementRecoveredQuantity(additional);
                        saleDetailLocation.InventoryDetail.InecrementQuantity(additional);
                        additional = 0;
                        break;
                    }
                    else
                    {
                        additional -= availableRow;
                        saleDetailLocation.IncrementRecoveredQuantity(availableRow);
                        saleDetailLocation.InventoryDetail.InecrementQuantity(availableRow);
                    }
                }

                // Extra quantity left over after all locations means the sale line has no more
                // unrecovered quantity to give.
                if (additional > 0)
                    return Response.Fail(ResponseState.Unacceptable,
                        string.Format(Messages.QuantityForRecoveredNotAvailable, editedRow.Item.Value));
            }
            else if (newBaseQty < oldBaseQty)
            {
                // Unrecover quantity
                var diff = oldBaseQty - newBaseQty;
                var unrecoverGuard = UnrecoverQuantity(saleDetail, diff, editedRow.Item.Value);
                if (unrecoverGuard.HasValue)
                    return unrecoverGuard.Value;
            }

            // Modify the recovered detail
            recoveredDetail.Modify(newMeasureUnit.Id, editedRow.Quantity, editedRow.Price, editedRow.TotalPrice);
            // The line's movement is looked up by the old measure unit id and rewritten with the
            // new unit, quantity, price and date; when none is found, nothing is changed.
            var movement = await UnitOfWork.ItemMovements.FindAsync(ItemMovementType.RecoveredSale, invoiceNumber, oldMeasureUnit.Id);
            movement?.Modfiy(newMeasureUnit, editedRow.Quantity, targetAccount.Name, model.Date, ItemMovementType.RecoveredSale, invoiceNumber, editedRow.Price);
        }

        // Add new detail rows
        var newRows = model.RecoveredDetails.Where(r => r.Id == Guid.Empty).ToList();
        // Rows with an empty id are new; they go through AddNewRecoveredDetailsAsync, which fills
        // itemMovements.
        if (newRows.Count > 0)
        {
            var addGuard = await AddNewRecoveredDetailsAsync(newRows, invoice, targetAccount.Name, itemMovements);
            if (addGuard.HasValue) return addGuard.Value;
        }

        // Apply total change to Sales Returns (40600001) balance
        var totalDelta = model.Total - oldTotal;
        // The account fetched by 40600001 moves by the change in total: a change from 500 to 450
        // credits it 50, and a change from 500 to 600 debits it 100.
        if (totalDelta != 0)
        {
            var recoveredSales = await UnitOfWork.Accounts.GetByNumberAsync("40600001");
            // Increase in total → Debtor; decrease → Creditor
            await CreateMovementAsync(
                recoveredSales,
                totalDelta > 0 ? AccountNature.Debtor : AccountNature.Creditor,
                Math.Abs(totalDelta),
                Messages.RecoveredSaleValueAfterUpdate
            );
        }

        // Refund allocations before and after the edit
        var oldAllocation = BuildRefundAllocation(salesInvoice, oldPaidValue, oldPaymentAccount);
        // The old and new refunds are both split against the same sales invoice payments, so the
        // old split is rebuilt here rather than read from stored postings.
        var newRefundAllocation = BuildRefundAllocation(salesInvoice, model.PaidValue, newPaymentAccount);

        // Build account map: what comes OUT (old - negative) and what goes IN (new - positive)
        var accountNetChange = new Dictionary<Guid, (Account account, decimal delta)>();

        // Nets the old and new splits per account. Old A 100 and new A 60 with B 90 give A -40 and
        // B +90. A then gets a debtor posting of 40 and a session value of +40, and B gets a
        // creditor posting of 90 and a session value of -90.
        foreach (var (acct, amt) in oldAllocation)
        {
            accountNetChange.TryGetValue(acct.Id, out var existing);
            accountNetChange[acct.Id] = (acct, existing.delta - amt);
        }

        foreach (var (acct, amt) in newRefundAllocation)
        {
            accountNetChange.TryGetValue(acct.Id, out var existing);
            accountNetChange[acct.Id] = (acct, existing.delta + amt);
        }

        // Apply one movement per unique refund account (net change only, no duplicate noise)
        foreach (var (refundAccount, refundDelta) in accountNetChange.Values)
        {
            // An account whose old and new shares are equal gets no posting and no session row.
            if (refundDelta == 0) continue;

            if (!WriteGuard.CheckOwnership(refundAccount.DepartmentId, out var refundGuard)) return refundGuard;

            // Increase in refund (more money returned) → Creditor; Decrease → Debtor
            await CreateMovementAsync(
                refundAccount,
                refundDelta > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                Math.Abs(refundDelta),
                refundDelta > 0 ? Messages.PaidValueFromUpdateRecoveredSale : Messages.RecoverPaidValueFromUpdateRecoveredSale
            );

            // Session detail records the refund change as a negative value
            await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                sessionId: model.SessionId,
                refundAccount.Id,
                operationType: OperationType.RecoveredSale,
                value: -refundDelta,
                operationNumber: invoiceNumber
            ));
        }

        // Target account: change in the unpaid remainder
        var targetDebitDelta = (model.Total - model.PaidValue) - (oldTotal - oldPaidValue);
        // The customer moves by the change in the unpaid part. With a total of 500, a paid value
        // changed from 300 to 400 lowers the unpaid part from 200 to 100; that delta of -100 is
        // posted as a debtor 100 on the customer.
        if (targetDebitDelta != 0)
        {
            await CreateMovementAsync(
                targetAccount,
                targetDebitDelta > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                Math.Abs(targetDebitDelta),
                Messages.RequiredValueFromUpdateRecoveredSale
            );
        }

        // The header keeps the first account of the new split, or the chosen payment account when
        // the new refund allocates nothing.
        var primaryRefundAccount = newRefundAllocation.Count > 0 ? newRefundAllocation[0].account : newPaymentAccount;

        invoice.Modify(model.Total, model.Date, model.PaidValue, primaryRefundAccount);

        // Events-first: persist the RecoveredSaleUpdated event.
        await invoice.ToUpdatedDto().PersistAsync(invoice.Id, invoice.NextSequence(), CurrentUser, UnitOfWork);

        // Stamp item movement balances
        await Services.ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
        // Only the new rows' movements are stamped and added here; edited ones were changed in
        // place above.
        await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
        // First save of all line, posting, header and event changes; the average-price history row
        // below needs a second save.
        await UnitOfWork.CompleteAsync();

        // جاري معدل سعر الوحدة
        var averagePrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);
        var history = new InventoryDetailAccountingHistory(
                         operationType: OperationType.RecoveredSale,
                         operationNumber: invoiceNumber,
                         averagePrice);
        await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(history);
        await UnitOfWork.CompleteAsync();

        // Answers with Titles.Cash when the first refund account is a treasury account, otherwise
        // with that account's name.
        return Response.SuccessEdit<string>(
            primaryRefundAccount.Type == AccountType.Treasury ? Titles.Cash : primaryRefundAccount.Name
        );
    }

    /// <summary>
    /// Adds each new request row as a recovered line on the invoice. It places the row's base
    /// quantity on the sale's locations first-fit and appends a movement to the shared list. It
    /// returns null on success, or a failure response at the first row that fails, leaving earlier
    /// rows already applied in memory.
    /// </summary>
    private async Task<Response?> AddNewRecoveredDetailsAsync(
        List<IxdaLor.ERP.Core.Models.RecoveredSalesDetails.InputModel> newRows,
        RecoveredSale invoice,
        string targetAccountName,
        List<ItemMovement> itemMovements)
    {
        foreach (var newRow in newRows)
        {
            var saleDetail = await UnitOfWork.SalesDetails.FindAsync(newRow.SalesDetailId, true);
            if (saleDetail == null)
                return Response.Fail(ResponseState.NotFound, Messages.SalesDetailNotFound);

            var itemmeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(newRow.Item.Key);

            var itemMeasureUnit = itemmeasureUnits.Where(im => im.MeasureUnitId == newRow.MeasureUnit.Key).FirstOrDefault();
            if (itemMeasureUnit == null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound + newRow.Item.Value);

            // Base quantity is the row quantity times the unit factor. Locations with no room
            // left, including negative room, are skipped.
            var quantityToIncrease = newRow.Quantity * itemMeasureUnit.Quantity;
            foreach (var saleDetailLocation in saleDetail.SalesDetailLocations)
            {
                var availableRow = saleDetailLocation.Quantity - saleDetailLocation.RecoveredQuantity;
                if (availableRow <= 0) continue;

                if (availableRow >= quantityToIncrease)
                {
                    saleDetailLocation.IncrementRecoveredQuantity(quantityToIncrease);
                    saleDetailLocation.InventoryDetail.InecrementQuantity(quantityToIncrease);
                    quantityToIncrease = 0;
                    break;
                }
                else
                {
                    quantityToIncrease -= availableRow;
                    saleDetailLocation.IncrementRecoveredQuantity(availableRow);
                    saleDetailLocation.InventoryDetail.InecrementQuantity(availableRow);
                }
            }

            if (quantityToIncrease > 0)
                return Response.Fail(ResponseState.Unacceptable,
                    string.Format(Messages.QuantityForRecoveredNotAvailable, newRow.Item.Value));

            // The line is added to the invoice's own collection, so it is saved with the invoice
            // rather than through a repository call.
            invoice.RecoveredSaleDetails.Add(new RecoveredSaleDetail(
                itemMeasureUnitId: itemMeasureUnit.Id,
                quantity: newRow.Quantity,
                price: newRow.Price,
                totalPrice: newRow.TotalPrice));

            // The movement uses the invoice's existing number and a negative value of price times
            // quantity, as in CreateAsync.
            itemMovements.Add(new ItemMovement(
                itemMeasureUnit,
                quantity: newRow.Quantity,
                targetAccountName,
                ItemMovementType.RecoveredSale,
                invoice.Number,
                newRow.Price * newRow.Quantity * -1,
                CurrentUser.CurrentBranchId!.Value));
        }
        return null;
    }

    /// <summary>
    /// Reverses recovered quantity on a sale line's locations in their stored order. It takes from
    /// each at most the smaller of what was recovered there and what its inventory detail reports
    /// as available, so no location gives back more than it has. Needing 10 with locations at
    /// recovered 6/available 4 and recovered 8/available 20 takes 4 and then 6. It returns a
    /// failure naming the item if any quantity is left, otherwise null.
    /// </summary>
    private static Response? UnrecoverQuantity(Core.Entities.SalesInvoices.SalesInvoiceDetail saleDetail, decimal quantity, string itemName)
    {
        var remaining = quantity;
        foreach (var location in saleDetail.SalesDetailLocations)
        {
            // Stops as soon as the whole quantity has been reversed.
            if (remaining <= 0) break;
            var available = Math.Min(location.RecoveredQuantity, location.InventoryDetail.AvailableQuantity);
            if (available <= 0) continue;
            // Each location gives the smaller of its limit and what is still needed, and both its
            // recovered quantity and its stock drop by that amount.
            var toUnrecover = Math.Min(available, remaining);
            location.DecrementRecoveredQuantity(toUnrecover);
            location.InventoryDetail.DecrementQuantity(toUnrecover);
            remaining -= toUnrecover;
        }
        if (remaining > 0)
            return Response.Fail(ResponseState.Unacceptable,
                string.Format(Messages.ItemQuantityNotAvailable, itemName));
        return null;
    }
}
