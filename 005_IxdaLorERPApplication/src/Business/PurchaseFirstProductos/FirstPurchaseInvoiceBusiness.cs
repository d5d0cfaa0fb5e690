/*
 * Records an opening-stock purchase invoice. PreloadAsync gathers the lookup data for the entry
 * form. CreateCertifiedAsync checks the request, then checks that the inventory and both accounts
 * exist and pass the ownership guard. It then walks the invoice lines to update each item's unit
 * prices and build invoice details. For the Actual classification it also builds inventory
 * details, item movements and two opposing ledger entries. All records are queued on UnitOfWork
 * and committed by the one CompleteAsync call at the end, and every early return comes before that
 * call.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.PreloadModel;
using AsAccount = IxdaLor.ERP.Core.Extensions.Accounts.AsAccount;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos;

    public partial class FirstPurchaseInvoiceBusiness : IxdaLor.ERP.Application.Business.Business
    {
        /// <summary>
        /// Builds the invoice validator from the same parameters and keeps the current user, whose
        /// department later limits the inventories offered by PreloadAsync.
        /// </summary>
        public FirstPurchaseInvoiceBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new Validations.PurchaseInvoices.PurchaseInvoiceValidation(parameters);
            _user = parameters.CurrentUser;
        }
        /// <summary>
        /// After a failed IsCorrectAsync call, its Response holds the failure, and both methods
        /// return that failure unchanged.
        /// </summary>
        private readonly Validations.PurchaseInvoices.PurchaseInvoiceValidation _validation;
        private readonly ICurrentUser _user;


        /// <summary>
        /// Gathers the form data: payment and treasury accounts, currencies, the caller's
        /// department inventories, one account fetched by its fixed number, and the next invoice
        /// number as the last one plus one. For example, if the last number is 41, the form shows
        /// 42.
        /// </summary>
        public async Task<Response<PreloadModel>> PreloadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddPurchaseFirstProductos, false))
                return (Response<PreloadModel>)_validation.Response;

            var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync<CustomModel>(null, AsAccount.CustomModel, AsAccount.GetPaymentAndTreasuryAccounts);
            var currencies = await UnitOfWork.Currencies.GetAllAsync<Core.Models.Currencies.OutputModel>(AsCurrencies.Model);
            var inventory = await UnitOfWork.Inventory.GetAllByDepartmentIdAsync(_user.DepartmentId);
            // The target-account choice list is built from this single account, so the form offers
            // only it.
            var account = await UnitOfWork.Accounts.GetByNumberAsync("50100001");
            var number = await UnitOfWork.PurchaseInvoice.GetLastInvoiceNumberAsync();

            return Response.Success(new PreloadModel
            {
                PaymentMethods = paymentAccounts,
                Currencies = currencies,
                Inventorys = inventory,
                Accounts = new List<KeyValuePair>() { account.ToKeyValuePair() },
                LastInvoiceNumber = number+1
            });
        }


        /// <summary>
        /// Checks run in this order: model validation with permission, the financial-operation
        /// guard, then existence of each referenced record. The inventory, payment account and
        /// target account must also pass CheckOwnership against their department. The currency and
        /// user are only checked for existence.
        /// </summary>
        public async Task<Response> CreateCertifiedAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddPurchaseFirstProductos))
                return _validation.Response;

            // When the guard refuses, it supplies its own response through deny, and that response
            // is returned as is.
            if (!WriteGuard.CanPerformFinancialOperation(out var deny))
                return deny;

            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId);
            if (inventory == null)
                return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var invDeny))
                return invDeny;

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentMethodId);
            if (paymentAccount == null)
                return Response.Fail(ResponseState.BadRequest, Messages.PaymentMethodNotFound);
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var paymentDeny))
                return paymentDeny;

            var targetAccount = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (targetAccount == null)
                return Response.Fail(ResponseState.BadRequest, Messages.AccountsNotFound);
            if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var accDeny))
                return accDeny;

            var currencies = await UnitOfWork.Currencies.FindAsync(model.CurrencyId);
            if (currencies == null)
                return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);

            var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
            if (user == null)
                return Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);

            // This one number is reused on the item movements, both ledger entries, the invoice
            // and the accounting history, which ties them together.
            var invoiceNumber = await UnitOfWork.PurchaseInvoice.GetNextInvoiceNumberAsync();
            List<PurchaseInvoicedetail> purchaseInvoicedetails = new List<PurchaseInvoicedetail>();
            List<InventoryDetail> inventoryDetails = new List<InventoryDetail>();
            List<ItemMovement> itemMovements = new List<ItemMovement>();
            List<PurchaseExpense> purchaseExpenses = new List<PurchaseExpense>();
            // Both classification branches set Received. An invoice with at least one line is
            // therefore Received, and one with no lines keeps the default status.
            InvoiceStatus invoiceStatus = default;

            // The currency's exchange rate converts the net unit cost of inventory details and
            // movements. Per-unit expenses are added after the conversion, without it.
            var currencePrice = currencies.ExchangeRate;
            foreach (var purchaseInvoiceDetail in model.PurchaseInvoicedetails)
            {
                // Each item's measure units are reloaded for every line, so the same item on two
                // lines has its prices modified twice. The later line's values win.
                var units = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(purchaseInvoiceDetail.ItemId);

                // Get the one with Quantity == 1 from the list
                var itemMeasureUnit = units.Where(c => c.Quantity == 1).FirstOrDefault();
                // Every item needs a base unit with Quantity 1. Purchase prices are stored per
                // base unit, so the line is refused without one.
                if (itemMeasureUnit == null)
                    return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                // Get the selected measure unit (could be the same as itemMeasureUnit if Quantity == 1)
                var itemMeasureUnitForSelected = units.FirstOrDefault(c => c.MeasureUnitId == purchaseInvoiceDetail.MeasureUnitId);
                // The unit chosen on the line must be one of the item's units. Its Quantity is the
                // conversion factor to base units.
                if (itemMeasureUnitForSelected == null)
                    return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                // Multi-unit item: modify Base (Quantity==1) and the larger
                // unit (Quantity>1). Single-unit item: the same PiceSalePrice
                // is written to Base.Price.
                if (units.Count() > 1) {
                    // Only the first unit with Quantity above 1 is treated as the bulk unit, even
                    // if the item has several larger units.
                    var multiItemMeasureUnit = units
                        .Where(c => c.Quantity > 1)
                        .FirstOrDefault();
                    if (multiItemMeasureUnit == null)
                        return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                    // A zero sale price on the line keeps the unit's current price. Example for
                    // the purchase price below: a line of boxes of 12 priced 120 gives the base
                    // unit a last purchase price of 120 / 12 = 10.
                    itemMeasureUnit.ModifyPrice(
                        purchaseInvoiceDetail.PiceSalePrice == 0 ? itemMeasureUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? itemMeasureUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? itemMeasureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                    // itemMeasureUnit (Quantity==1 base unit) purchase price is per
                    // smallest-unit, so divide line price by its conversion factor.
                    itemMeasureUnit.ModifyLastPurchasePrice(
                        itemMeasureUnitForSelected.Quantity > 1
                            ? purchaseInvoiceDetail.Price / itemMeasureUnitForSelected.Quantity
                            : purchaseInvoiceDetail.Price);

                    // The bulk unit's last purchase price is the line price as entered, whichever
                    // unit the line used. For example, a box line at 120 writes 120, and a piece
                    // line at 10 writes 10.
                    multiItemMeasureUnit.ModifyPrice(
                        purchaseInvoiceDetail.BoxSalePrice == 0 ? multiItemMeasureUnit.Price : purchaseInvoiceDetail.BoxSalePrice,
                        purchaseInvoiceDetail.SecondBoxSalePrice == 0 ? multiItemMeasureUnit.SecondPrice : purchaseInvoiceDetail.SecondBoxSalePrice,
                        purchaseInvoiceDetail.ThirdBoxSalePrice == 0 ? multiItemMeasureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdBoxSalePrice);
                    // Bulk-unit purchase price is the whole package price; write it raw.
                    multiItemMeasureUnit.ModifyLastPurchasePrice(
                        itemMeasureUnitForSelected.Quantity == 1
                            ? purchaseInvoiceDetail.Price * itemMeasureUnitForSelected.Quantity
                            : purchaseInvoiceDetail.Price);
                }
                else
                {
                    // With a single unit, that unit is the base unit with Quantity 1. The selected
                    // unit is therefore the same unit, and the line price is written without
                    // division.
                    itemMeasureUnit.ModifyPrice(
                        purchaseInvoiceDetail.PiceSalePrice == 0 ? itemMeasureUnit.Price : purchaseInvoiceDetail.PiceSalePrice,
                        purchaseInvoiceDetail.SecondPiceSalePrice == 0 ? itemMeasureUnit.SecondPrice : purchaseInvoiceDetail.SecondPiceSalePrice,
                        purchaseInvoiceDetail.ThirdPiceSalePrice == 0 ? itemMeasureUnit.ThirdPrice : purchaseInvoiceDetail.ThirdPiceSalePrice);
                    itemMeasureUnit.ModifyLastPurchasePrice(
                        itemMeasureUnitForSelected.Quantity > 1
                            ? purchaseInvoiceDetail.Price / itemMeasureUnitForSelected.Quantity
                            : purchaseInvoiceDetail.Price);
                }

                // The selected item unit is fetched again by measure-unit and item ids. Its
                // Quantity converts line quantities to base units below.
                var invoicedetail = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByMeasureUnitIdItemId(purchaseInvoiceDetail.MeasureUnitId, purchaseInvoiceDetail.ItemId);
                if (invoicedetail == null)
                    return Response.Fail(ResponseState.BadRequest, Messages.ItemMeasureunitnotfound);

                // TotalExpenses, used for the per-unit expense share below, is read from this
                // record rather than from the input line.
                var invoicedetailRecord = new PurchaseInvoicedetail(
                    invoicedetail,
                    purchaseInvoiceDetail.Quantity,
                    purchaseInvoiceDetail.TotelReduction,
                    purchaseInvoiceDetail.Expenses,
                    purchaseInvoiceDetail.Price,
                    purchaseInvoiceDetail.ExpiryDate,
                    purchaseInvoiceDetail.Reduction,
                    purchaseInvoiceDetail.LibyPrice
                );
                purchaseInvoicedetails.Add(invoicedetailRecord);
                // Only Actual invoices add stock and movements. Other classifications record just
                // the invoice details.
                if (model.Classification == InvoiceClassification.Actual)
                {
                    invoiceStatus = InvoiceStatus.Received;
                    // The line quantity is converted to base units. For example, 3 boxes of 12
                    // gives 36.
                    var invoiceQuantity = invoicedetail.Quantity * invoicedetailRecord.Quantity;
                    var itemPriceAfterRedactions = default(decimal);
                    // A zero base quantity skips the inventory detail, which avoids dividing by
                    // zero here.
                    if (invoiceQuantity > 0)
                    {
                        // This is the net cost per base unit: the gross line value minus both
                        // reductions, divided by the base quantity. Example: 3 boxes at 120 gives
                        // 360. With a reduction of 10 and a total reduction of 20, the cost is
                        // (360 - 30) / 36 ≈ 9.1667.
                        itemPriceAfterRedactions = ((invoicedetailRecord.Price * invoicedetailRecord.Quantity) -
                                                    purchaseInvoiceDetail.Reduction - invoicedetailRecord.TotelReduction) /
                                                   invoiceQuantity;
                        var itemPublicCost = (invoicedetailRecord.Price * invoicedetailRecord.Quantity)/invoiceQuantity;
                        // The stock purchase price is the net unit cost times the exchange rate,
                        // plus expenses per base unit. With a rate of 1 and expenses of 36, that
                        // is 9.1667 + 1 = 10.1667. The public cost is the gross per-unit cost,
                        // before reductions and without the rate.
                        inventoryDetails.Add(new InventoryDetail(inventory: inventory,itemId:invoicedetail.ItemId,purchaseInvoicedetail:invoicedetailRecord,
                            invoicedetail.Quantity * invoicedetailRecord.Quantity, itemPriceAfterRedactions*currencePrice+invoicedetailRecord.TotalExpenses/invoiceQuantity,
                            invoicedetailRecord.TotalExpenses/invoiceQuantity, invoicedetailRecord.ExpiryDate, ItemState.Available,itemPublicCost));
                    }
                    // The movement value is the same unit cost multiplied by the line quantity in
                    // the selected unit, not in base units, and negated. It is labelled with the
                    // target account's name and the current branch.
                    itemMovements.Add(new ItemMovement(invoicedetail,invoicedetailRecord.Quantity,
                        targetAccount.Name.ToString(), ItemMovementType.FirstPeriodProductos, invoiceNumber,
                        (itemPriceAfterRedactions * currencePrice +
                         invoicedetailRecord.TotalExpenses / invoiceQuantity) * invoicedetailRecord.Quantity *
                        decimal.MinusOne, CurrentUser.CurrentBranchId!.Value));
                }
                else
                {
                    invoiceStatus = InvoiceStatus.Received;
                }
            }

            // Two entries of PaidValue are posted: a debit to the target account and a credit to
            // an account fetched by a fixed number.
            if (model.Classification == InvoiceClassification.Actual)
            {
                
                var accountDetailmodel = new CalculateBalanceModel()
                {
                    AccountId = targetAccount.Id,
                    ProcessType = AccountNature.Debtor,
                    Value = model.PaidValue
                };
                // The new balance is computed from the account's existing entries before this
                // entry is queued, treating PaidValue as a debit.
                var supplierNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(accountDetailmodel);
                var supplierNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
                var supplierAccountDetailcr = new AccountDetail(number: supplierNumber,
                    debtor: model.PaidValue,
                    creditor: default,
                    note: Messages.BeginningInventoryValue,
                    operationType: OperationType.StartedPurchaseBill,
                   operationNumber: invoiceNumber,balance: supplierNewBalance,
                    account: targetAccount,
                    user: user, departmentId: CurrentUser.CurrentBranchId!.Value, operationDate: model.Date);
                await AddWalletStampedDetailAsync(supplierAccountDetailcr, targetAccount);

                // The credit side is always this fixed-number account, whatever target account the
                // caller chose.
                var shareCapitalAccount = await UnitOfWork.Accounts.GetByNumberAsync("20200001");
                
                var accountDetailmodel2 = new CalculateBalanceModel()
                {
                    AccountId = shareCapitalAccount.Id,
                    ProcessType = AccountNature.Creditor,
                    Value = model.PaidValue
                };
                // The credit balance is computed the same way as the debit balance, but with
                // creditor nature.
                var purchasesForSaleNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(accountDetailmodel2);
                var purchasesForSaleNumber = await UnitOfWork.AccountDetails.GetMaxNumber(shareCapitalAccount.Id);
                var purchasesForSaleAccountDetailcr = new AccountDetail(number: purchasesForSaleNumber,
                    debtor: default,
                    creditor: model.PaidValue,
                    note: Messages.FirstPurchasePriceValue,
                    operationType: OperationType.StartedPurchaseBill,
                    operationNumber: invoiceNumber,
                    balance: purchasesForSaleNewBalance,
                    account: shareCapitalAccount,
                    user: user, departmentId: CurrentUser.CurrentBranchId!.Value, operationDate: model.Date);
                await AddWalletStampedDetailAsync(purchasesForSaleAccountDetailcr, shareCapitalAccount);
            }

            // The invoice takes the detail list collected in the loop. The exchange rate stored on
            // it is the currency's current rate, while NewExchangeRate comes from the model.
            var purchaseInvoice = new PurchaseInvoice(targetAccount: targetAccount, paymentAccount: paymentAccount,
                currency: currencies, user: user, inventory: inventory, number: invoiceNumber,
                model.TotelNet, totelLiby: model.TotalPurchaseLiby, newExchangeRate: model.NewExchangeRate,
                totelReduction: model.TotelReduction, date: model.Date,
                supplierInvoiceDate: model.SupplierInvoiceDate, invoiceStatus: invoiceStatus, type: model.Type,
                classification: model.Classification, supplierInvoiceNumber: model.SupplierInvoiceNumber,
                imagePath: model.ImagePath, note: model.Note, paidValue: model.PaidValue,
                exchangeRate: currencies.ExchangeRate, totelExpenses: model.TotelExpenses,
                purchaseInvoicedetails: purchaseInvoicedetails, purchaseExpenses: purchaseExpenses, true);

            await UnitOfWork.PurchaseInvoice.AddAsync(purchaseInvoice);
            // Inventory details are queued before the movements are stamped. The stamper is passed
            // the InventoryDetails repository, and the movements are added only after stamping.
            await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
            
            // The stored inventory, valued at last price, is added to this invoice's new details
            // summed in memory. Example: 5000 stored plus 36 × 10.1667 ≈ 366 gives 5366 in the
            // history record.
            var inventoryValue = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.LastPrice);
            var inventoriValue = inventoryDetails.Sum(c=>c.AvailableQuantity*c.PurchasePrice);
            var inventoryDetailAccountHistory = new InventoryDetailAccountingHistory(OperationType.StartedPurchaseBill, invoiceNumber, inventoriValue + inventoryValue);
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailAccountHistory);

            // The log message embeds the invoice number.
            await UnitOfWork.UserLogs.AddAsync(new Core.Entities.UserLogs.UserLog(CurrentUser.Id,
                LogProcessType.Add,
                string.Format(Messages.InsertMessageNumber, "فاتورة شراء ( بضاعة أول المدة) ", purchaseInvoice.Number)));

            // One commit persists the invoice, stock, movements, ledger entries, history and log
            // together.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate();
        }
    }
