/*
 * Manages inventories (storage locations) and the stock lines held in them: create, edit, delete,
 * list and find, plus item lookups, unit-cost estimates, expiry alerts, a default-inventory switch
 * and the posting of a recovered purchase. Every public method first asks a validation object to
 * check the caller's permission and returns that validator's response when the check fails. Writes
 * are only staged on UnitOfWork and saved by one CompleteAsync call at the end, so any early
 * return leaves nothing saved. An optional department filter service narrows list queries to one
 * department. Every ledger entry goes through AddWalletStampedDetailAsync, which attaches a wallet
 * and a branch before adding the entry.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Inventory;
using IxdaLor.ERP.Application.Validations.RecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Extensions.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using InputModel = IxdaLor.ERP.Core.Models.Inventorys.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.Inventorys.PreloadModel;
using FilterModel = IxdaLor.ERP.Core.Models.Inventorys.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.Inventorys.OutputModel;
namespace IxdaLor.ERP.Application.Business
{
    public class InventoryBusiness : Business
    {
        /// <summary>
        /// Checks permissions, and input where it is passed in, for the inventory operations.
        /// </summary>
        private readonly InventoryValidation _validation;
        /// <summary>
        /// A separate validator is used only by CreateRecoveredPurchaseAsync.
        /// </summary>
        private readonly RecoveredPurchaseValidation _validationCreateRecoveredPurchaseAsync;
        private readonly ICurrentUser _user;
        /// <summary>
        /// Optional. When it is null, list methods apply no department scoping of their own.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService;

        /// <summary>
        /// The department filter service defaults to null, so callers that omit it get unscoped
        /// queries.
        /// </summary>
        public InventoryBusiness(ApplicationParameters parameters
            , IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            _validation = new InventoryValidation(parameters);
            _validationCreateRecoveredPurchaseAsync = new RecoveredPurchaseValidation(parameters);
            // The null-forgiving operator assumes the parameters always carry a current user;
            // later methods read its Id and department without checking.
            _user = parameters.CurrentUser!;
            _departmentFilterService = departmentFilterService;

        }

        /// <summary>
        /// Builds the preload screen data: inventories that are not deleted, scoped to the filter
        /// department when the service says to, plus every department as key/value pairs.
        /// </summary>
        public async Task<Response<PreloadModel>> LoadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            var filter = new FilterModel();
            // The service is used only when it is present and reports that filtering applies;
            // otherwise DepartmentId stays unset and no department narrowing is asked for.
            if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
                filter.DepartmentId = _departmentFilterService.GetFilterDepartmentId();

            var inventories = await UnitOfWork.Inventory.SearchAsync(filter, AsInventory.Model, AsInventory.IgnoreDeleted);
            var department = await UnitOfWork.Departments.GetAllAsync(AsDepartment.KeyValuePair);
            return Response.Success(new PreloadModel { Inventory = inventories, Departments = department });
        }
        /// <summary>
        /// Lists inventories through GetAllAsync with an optional branch id, not through
        /// SearchAsync with IgnoreDeleted as LoadAsync does. It also returns no department list.
        /// </summary>
        public async Task<Response<PreloadModel>> IndxAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }
            // Null means no branch restriction is passed to the repository.
            Guid? _branchId = _departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter() 
                ? _departmentFilterService.GetFilterDepartmentId() : null;
            var inventories = await UnitOfWork.Inventory.GetAllAsync(_branchId,AsInventory.Model);
    
            return Response.Success(new PreloadModel { Inventory = inventories });
        }

        /// <summary>
        /// Creates an inventory under an existing department and writes its first change record
        /// with sequence 1.
        /// </summary>
        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddInventory))
            { return _validation.Response!; }

            // The department must exist, because the Inventory constructor takes the entity itself
            // and not only its id.
            var department = await UnitOfWork.Departments.FindAsync(model.DepartmentId);
            if (department == null)
            {
                return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);
            }

            var inventory = new Inventory(
                model.Name,
                model.PlaseId,
                model.Area,
                model.RentValue,
                model.StartDate,
                department,
                _user.Id
            );

            // The entity is added first so that inventory.Id is available to the change record
            // persisted next.
            await UnitOfWork.Inventory.AddAsync(inventory);
            // The creation record always takes sequence 1, and SetSequence(1) then aligns the
            // entity, so the next NextSequence call continues from there.
            await inventory.ToCreatedDto().PersistAsync(inventory.Id, 1L, CurrentUser, UnitOfWork);
            inventory.SetSequence(1L);
            // One commit saves the inventory, its change record and the sequence together.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate(inventory.ToModel());
        }
        /// <summary>
        /// Updates an inventory after validation, an existence check, a department-ownership check
        /// and a check that the target department exists, then records the change with the next
        /// sequence number.
        /// </summary>
        public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditInventory))
            { return _validation.Response!; }

            var inventory = await UnitOfWork.Inventory.FindAsync(id);
            if (inventory == null)
            {
                return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            }
            // WriteGuard compares the inventory's current department with the caller's. On failure
            // it hands back a ready-made response through accessFail.
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var accessFail))
                return accessFail;
            var department = await UnitOfWork.Departments.FindAsync(model.DepartmentId);
            if (department == null)
            {
                return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);
            }
            // The name has to be read before Modify overwrites it, because the update record
            // carries the old name.
            var oldName = inventory.Name; // Capture before modification
            inventory.Modify(
                model.Name,
                model.PlaseId,
                model.Area,
                model.RentValue,
                model.StartDate,
                department,
                _user.Id
            );
            
            // NextSequence is called after Modify and is passed straight into PersistAsync, so
            // every edit record gets a number that follows the one before it.
            await inventory.ToUpdatedDto(oldName).PersistAsync(inventory.Id, inventory.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit(inventory.ToModel());
        }

        /// <summary>
        /// Marks an inventory as removed by the current user and records a deletion change.
        /// Ownership is checked just as in EditAsync.
        /// </summary>
        public async Task<Response> DeleteAsync(Guid id)
        {

            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteInventory, id))
            { return _validation.Response!; }
            var inventory = await UnitOfWork.Inventory.FindAsync(id);
            if (inventory == null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            }
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var accessFail))
                return accessFail;
            // Remove takes the user id; the deletion record is then built from the entity in its
            // removed state.
            inventory.Remove(_user.Id);
            await inventory.ToDeletedDto().PersistAsync(inventory.Id, inventory.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }
        /// <summary>
        /// Searches inventories with a caller-supplied filter, leaving out deleted ones.
        /// </summary>
        public async Task<Response<IEnumerable<OutputModel>?>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            // When the service is present, it overrides whatever DepartmentId the caller sent: it
            // sets the filter department, or clears it to null when filtering does not apply. Only
            // when there is no service is the caller's value kept.
            if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
                model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
            else if (_departmentFilterService is not null)
                model.DepartmentId = null;

            return Response.Success(await UnitOfWork.Inventory.SearchAsync(model, AsInventory.Model, AsInventory.IgnoreDeleted));
        }

        /// <summary>
        /// Returns one inventory as an output model, or NotFound when the repository returns null.
        /// </summary>
        public async Task<Response<OutputModel?>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
                return _validation.Response!;

            var inventory = await UnitOfWork.Inventory.FindAsync(id, true);
            if (inventory is null) return Response<OutputModel?>.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            return Response.Success(inventory.ToModel());
        }

        //InventoryDetail

        public async Task<Response<Core.Models.InventoryDetails.PreloadModel>> IndexDetailsAsync()
        {
            // Lists the inventories of the current user's DepartmentId, which can differ from
            // CurrentBranchId used elsewhere.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            var departmentInventroy = await UnitOfWork.Inventory.GetAllByDepartmentIdAsync(_user.DepartmentId);
            return Response.Success(new Core.Models.InventoryDetails.PreloadModel { Inventorys = departmentInventroy });
        }
        /// <summary>
        /// Overload that searches stock lines with a filter and applies no department scoping here.
        /// </summary>
        public async Task<Response<IEnumerable<Core.Models.InventoryDetails.OutputModel>?>> IndexDetailsAsync(Core.Models.InventoryDetails.FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            return Response.Success(await UnitOfWork.InventoryDetails.SearchAsync(model));
        }
        /// <summary>
        /// Requires the separate ViewExpirationItem permission. The isExpiry flag is passed on
        /// untouched to the repository query.
        /// </summary>
        public async Task<Response<ICollection<Core.Models.InventoryDetails.OutputModel>>> GetExpirationAlertItemAsync(bool isExpiry)
        {

            if (!await _validation.IsCorrectAsync(EnumPermission.ViewExpirationItem))
            { return _validation.Response!; }

            // The query result is copied into a List so that it fits the ICollection response
            // type.
            return Response.Success<ICollection<Core.Models.InventoryDetails.OutputModel>>(new List<Core.Models.InventoryDetails.OutputModel>(
                                            (await UnitOfWork.InventoryDetails.GetExpirationAlertItemAsync(isExpiry))
                                                      .ToList()));
        }


        /// <summary>
        /// Returns the inventories of one department as key/value pairs, searched across branches.
        /// </summary>
        public async Task<Response<ICollection<KeyValuePair>>> GetByDepartmentAsync(Guid departmentId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }
            // Users outside the main department may only ask about their current branch. Any other
            // id gets BadRequest rather than an empty result.
            if (!_user.IsMainDepartment && departmentId != _user.CurrentBranchId)
                return Response<ICollection<KeyValuePair>>.Fail(
                    ResponseState.BadRequest,
                    Messages.CrossDepartmentOperationNotAllowed);

            var result = await UnitOfWork.Inventory.GetByDepartmentAcrossBranchesAsync(departmentId);

            return Response.Success(result);
        }


        /// <summary>
        /// Searches purchasable items by name only.
        /// </summary>
        public async Task<Response<List<PurchaseItemModel>>> FilterItemAsync(string itemSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }
            return Response.Success((await UnitOfWork.Item.GetPurchaseItemByNameAsync(itemSeacrchValue, AsItem.PurchaseBarcodeModel)).ToList());
        }

        /// <summary>
        /// Same as FilterItemAsync, except that the search matches either the name or the barcode.
        /// </summary>
        public async Task<Response<List<PurchaseItemModel>>> FilterItemByNameOrBarcodeAsync(string itemSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }
            return Response.Success((await UnitOfWork.Item.GetPurchaseItemByNameOrBarcodeAsync(itemSeacrchValue, AsItem.PurchaseBarcodeModel)).ToList());
        }

        /// <summary>
        /// Looks up a single item by exact barcode and returns NotFound when there is no match.
        /// </summary>
        public async Task<Response<PurchaseItemModel?>> GetItemByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            var existingItem = await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode, AsItem.PurchaseItemModel);

            if (existingItem is null)
                return Response<PurchaseItemModel?>.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(existingItem);
        }

        /// <summary>
        /// Returns the cost of one measure unit of an item in an inventory. When the item has
        /// available stock, this is the quantity-weighted average purchase price times the unit's
        /// quantity; otherwise it is the unit's last purchase price. The result is rounded to 4
        /// decimal places.
        /// </summary>
        public async Task<Response<decimal>> GetItemUnitCostAsync(
                Guid inventoryId,
                Guid itemMeasureUnitId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
                return _validation.Response!;

            var imu = await UnitOfWork.ItemMeasureUnit.FindAsync(itemMeasureUnitId);
            if (imu is null)
                return Response<decimal>.Fail(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // The stock lines are fetched by the measure unit's ItemId, so lines bought in any
            // unit of the same item count toward the average.
            var details = (await UnitOfWork.InventoryDetails.GetByItemId(inventoryId, imu.ItemId))?.ToList();
            decimal averageCost = decimal.Zero;
            if (details is not null && details.Count > 0)
            {
                var totalQuantity = details.Sum(d => d.AvailableQuantity);
                // Guards the division. With no available stock, averageCost stays zero and the
                // fallback is used.
                if (totalQuantity > decimal.Zero)
                    averageCost = details.Sum(d => d.PurchasePrice * d.AvailableQuantity) / totalQuantity;
            }

            // Example: lines with 10 at 2 and 30 at 4 give 140 / 40 = 3.5; a unit with Quantity 12
            // then costs 42. Math.Round on decimal rounds midpoints to even.
            return Response.Success(Math.Round(averageCost > decimal.Zero ? averageCost * imu.Quantity : imu.LastPurchasePrice, 4));
        }

        /// <summary>
        /// Moves the default flag: the current default inventory, if any, is unset and the
        /// requested one is set.
        /// </summary>
        public async Task<Response<bool>> SetAsDefaultAsync(Guid inventoryId)
        {
            // The permission checked here is AddInventory, not EditInventory.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddInventory))
            { return _validation.Response!; }

            var oldInventory = await UnitOfWork.Inventory.GetDefaultInventoryAsync();
            var inventory = await UnitOfWork.Inventory.FindAsync(inventoryId);

            if (oldInventory is not null)
            {
                oldInventory.SetIsDefault(false);
            }

            if (inventory is not null)
            {
                inventory.SetIsDefault(true);
            }

            // Both flag changes are saved in the same commit.
            await UnitOfWork.CompleteAsync();

            return Response.Success(Messages.SuccessComplete);
        }

        /// <summary>
        /// Posts a recovered purchase for one stock line. The whole available quantity of the line
        /// goes back at its PurchaseOutReduction price; an item movement is recorded, the line is
        /// zeroed, ledger entries are written and a user log is added, all in one commit.
        /// </summary>
        public async Task<Response<Core.Models.RecoveredPurchases.ExtendOutputModel?>> CreateRecoveredPurchaseAsync(Core.Models.InventoryDetails.RecoveredPurchaseInputModel model)
        {
            // Uses the recovered-purchase validator, checking the ViewInventory permission only.
            if (!await _validationCreateRecoveredPurchaseAsync.IsCorrectAsync(EnumPermission.ViewInventory))
                return _validationCreateRecoveredPurchaseAsync.Response!;
            // Blocks the operation when financial operations are not allowed; the guard supplies
            // the response.
            if (!WriteGuard.CanPerformFinancialOperation(out var blocked))
                return blocked;
            // The invoice number is fetched up front. The movement, the ledger entries and the
            // recovered purchase all share it.
            var number = await UnitOfWork.RecoveredPurchases.GetNextInvoiceNumberAsync();

            var invoiceDetail = await UnitOfWork.InventoryDetails.FindAsync(model.InvoiceDetailId, true);
            // Takes the item's measure unit whose Quantity is 1 as the unit for the returned
            // detail line.
            var itemMeasureUnit = invoiceDetail!.Item.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault();
            var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
            var recoveredPurchaseDetails = new List<RecoveredPurchaseDetail>();

            //1.step
            var paymentAccount = invoiceDetail.PurchaseInvoicedetail.PurchaseInvoice.PaymentAccount;
            var targetAccount = invoiceDetail.PurchaseInvoicedetail.PurchaseInvoice.TargetAccount;
            // The currency is only checked for existence; a missing one ends the call with
            // NotFound before anything is staged.
            var currency = await UnitOfWork.Currencies.FindAsync(invoiceDetail.PurchaseInvoicedetail.PurchaseInvoice.CurrencyId);
            if (currency is null)
                return Response<Core.Models.RecoveredPurchases.ExtendOutputModel?>.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);
            decimal totelRecoveryQuantity = decimal.Zero;
            // The recovered quantity is always the line's entire AvailableQuantity; the model
            // supplies no quantity of its own.
            totelRecoveryQuantity += invoiceDetail.AvailableQuantity;

            // The paid amount may not exceed the recovered value. Example: 5 units at 8 give 40,
            // so a PaidValue of 41 is rejected with BadRequest.
            if (model.PaidValue > (totelRecoveryQuantity * invoiceDetail.PurchaseOutReduction))
                return Response<Core.Models.RecoveredPurchases.ExtendOutputModel?>.Fail(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotel);
            var newRecoveredPurchaseDetail = new RecoveredPurchaseDetail(itemMeasureUnit!, invoiceDetail.AvailableQuantity, invoiceDetail.PurchaseOutReduction);

            //2.step
            var productItemMovement = new ItemMovement(invoiceDetail.PurchaseInvoicedetail.ItemMeasureUnit, invoiceDetail.AvailableQuantity, targetAccount.Name.ToString(), ItemMovementType.RecoveredPurchase, number, invoiceDetail.PurchaseInvoicedetail.ItemMeasureUnit.Price * invoiceDetail.AvailableQuantity,
                CurrentUser.CurrentBranchId!.Value);
            // On-hand stock is read before this line is zeroed and before anything is saved, so it
            // still includes the quantity being returned.
            decimal onHand = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(invoiceDetail.ItemId);

            // The balance before is the current on-hand figure, and the balance after subtracts
            // the returned quantity.
            productItemMovement.SetBalances(onHand,
                    onHand - productItemMovement.Quantity);

            // Subtracting the quantity from itself sets the line's available quantity to zero.
            invoiceDetail.Modify(invoiceDetail.AvailableQuantity - invoiceDetail.AvailableQuantity);


            //5.step

            await UnitOfWork.ItemMovements.AddAsync(productItemMovement);

            //6.step
            recoveredPurchaseDetails.Add(newRecoveredPurchaseDetail);
            // The recovered purchase is tied to the original purchase invoice and its user. Its
            // total is the recovered quantity times PurchaseOutReduction, and it records the paid
            // value from the model.
            var recoveredPurchase = new RecoveredPurchase(invoiceDetail.PurchaseInvoicedetail.PurchaseInvoice, invoiceDetail.PurchaseInvoicedetail.PurchaseInvoice.User, number,
                totelRecoveryQuantity * invoiceDetail.PurchaseOutReduction, model.Date, recoveredPurchaseDetails, 
                model.PaidValue);
            //7.step
            #region paymentAccount 
            decimal paymentNewBalance;
            // A payment-account debit is written only when something was paid. A zero PaidValue
            // leaves the whole value to the target account below.
            if (model.PaidValue > 0)
            {
                var paymentNewBalanceModel = new CalculateBalanceModel { AccountId = paymentAccount.Id, ProcessType = AccountNature.Debtor, Value = model.PaidValue };
                paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentNewBalanceModel);
                var paymentDetailNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);
                // Debit column = PaidValue, credit column = zero. The new balance comes from
                // CalculateNewBalance for a debtor-side movement.
                await AddWalletStampedDetailAsync(new AccountDetail(paymentDetailNumber, model.PaidValue, decimal.Zero, Messages.PaidRecoveredPurchaseValue, OperationType.RecoveredPurchase, number, paymentNewBalance, paymentAccount, user, CurrentUser.RequireAuthenticated().CurrentBranchId, recoveredPurchase.Date));

            }
            //7.step
            #region recoveredPurchas
            var recoveredPurchasAccount = await UnitOfWork.Accounts.GetByNumberAsync("30300001");
                // The account found by this fixed number is credited with the full recovered
                // value. The null-forgiving operator assumes the account exists.
                var recoveredPurchasNewBalanceModel = new CalculateBalanceModel { AccountId = recoveredPurchasAccount!.Id, ProcessType = AccountNature.Creditor, Value = totelRecoveryQuantity * invoiceDetail.PurchaseOutReduction };
                var recoveredPurchasNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(recoveredPurchasNewBalanceModel);
                var recoveredPurchasDetailNumber = await UnitOfWork.AccountDetails.GetMaxNumber(recoveredPurchasAccount.Id);
                await AddWalletStampedDetailAsync(new AccountDetail(recoveredPurchasDetailNumber, decimal.Zero, totelRecoveryQuantity * invoiceDetail.PurchaseOutReduction, Messages.RequiredRecoveredPurchaseValue, OperationType.RecoveredPurchase, number, recoveredPurchasNewBalance, recoveredPurchasAccount, user, CurrentUser.RequireAuthenticated().CurrentBranchId, recoveredPurchase.Date));

            #endregion recoveredPurchas

            // The unpaid part of the recovered value. Example: value 40, paid 25, so 15 remains.
            var reminder = (totelRecoveryQuantity * invoiceDetail.PurchaseOutReduction) - model.PaidValue;

            // The remainder is debited to the purchase invoice's target account, so the debits (25
            // + 15) match the 40 credit.
            if (reminder > decimal.Zero)
            {
                var newBalanceModel = new CalculateBalanceModel { AccountId = targetAccount.Id, ProcessType = AccountNature.Debtor, Value = reminder };
                paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newBalanceModel);
                var reminderDetailNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
                await AddWalletStampedDetailAsync(new AccountDetail(reminderDetailNumber, reminder, decimal.Zero, Messages.ReminderRequiredRecoveredPurchaseValue, OperationType.RecoveredPurchase, number, paymentNewBalance, targetAccount, user, CurrentUser.RequireAuthenticated().CurrentBranchId, recoveredPurchase.Date));

            }
            #endregion paymentAccount

            //14.step
            var price = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

            // Records an accounting history row whose value is the average-priced inventory value
            // minus the recovered value, under the PurchaseBill operation type.
            var inventoryDetailHistory = new InventoryDetailAccountingHistory(OperationType.PurchaseBill, 1, price - (totelRecoveryQuantity * invoiceDetail.PurchaseOutReduction));
            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(inventoryDetailHistory);
            await UnitOfWork.RecoveredPurchases.AddAsync(recoveredPurchase);

            // The log text is formatted from a message template, a fixed label and the recovered
            // purchase number.
            await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Add, string.Format(Messages.InsertMessageNumber, "فاتورة مسترد شراء", recoveredPurchase.Number)));

            // Saves the movement, the ledger entries, the history row, the recovered purchase, the
            // log and the zeroed stock line in one commit.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(recoveredPurchase.ToExtendModel());
        }

        /// <summary>
        /// Supplies the accounts offered for payment as key/value pairs, using the
        /// payment-and-treasury account filter.
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> PrelodRecoveredPurchaseAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            return Response.Success(await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.KeyVal, AsAccount.GetPaymentAndTreasuryAccounts));
        }

        /// <summary>
        /// Sets or replaces a stock line's expiration date. A null date is passed straight to
        /// Modify.
        /// </summary>
        public async Task<Response> UpdateExpirationDateAsync(Guid InventoryDetailId, DateTime? dateTime)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventory))
            { return _validation.Response!; }

            var item = await UnitOfWork.InventoryDetails.FindAsync(InventoryDetailId);
            item!.Modify(dateTime);
            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit();
        }
        /// <summary>
        /// Rewrites the cost of every stock line, but only once a year has passed since the
        /// earliest purchase invoice.
        /// </summary>
        public async Task<Response> UpdateInventoryCostsAfterYearAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditInventory)) return _validation.Response!;

            var firstInvoiceDate = await UnitOfWork.PurchaseInvoice.GetFirstInvoiceDateAsync();
            
            // With no purchase invoice at all, the call returns success with a message and changes
            // nothing.
            if (!firstInvoiceDate.HasValue)
                return Response.Success("No purchase invoices found in the system");

            // Compares local DateTime.Now with the first invoice date plus one year; before that
            // point it returns success without changes.
            if (DateTime.Now < firstInvoiceDate.Value.AddYears(1))
                return Response.Success("Year period has not completed yet since first purchase");

            var inventoryDetails = await UnitOfWork.InventoryDetails.GetAllAsync();

            // An empty stock table also counts as success.
            if (!inventoryDetails.Any())
                return Response.Success("No inventory items need yearly update");
            foreach (var item in inventoryDetails)
            {
                var currentCost = item.PurchaseOutReduction;
                var newCost = (decimal)new Random().NextDouble();
                item.ModifyCost(newCost);
            }

            // All cost changes are saved in a single commit.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit();
        }

        #region utilties 
        /// <summary>
        /// Adds one ledger entry after stamping it with its account's wallet and, when it has no
        /// department, the current branch. If event sourcing is on, the entry is then published as
        /// a wallet transaction.
        /// </summary>
        private async Task AddWalletStampedDetailAsync(AccountDetail detail)
        {
            // Resolves, creating it when needed going by the method name, the Denar wallet of the
            // entry's account, so that the wallet id is set before the entry is added.
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(detail.Account);
            detail.SetWalletId(wallet.Id);
            // An existing DepartmentId is kept; the branch fills it only when it is empty and the
            // current user has a branch.
            if (!detail.DepartmentId.HasValue && CurrentUser.CurrentBranchId is Guid branchId)
                detail.SetDepartmentId(branchId);
            await UnitOfWork.AccountDetails.AddAsync(detail);
            // Publishing happens after the entry is staged but before CompleteAsync, so it runs
            // even if the later commit fails.
            if (UnitOfWork.IsEventSourcingEnabled)
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
        }
        #endregion
    }
}
