/*
 * Runs transfers from one inventory to another: it supplies preload data, lists transfer
 * documents, and creates a transfer that moves quantity batch by batch from a source inventory to
 * a destination. Every public method first asks InventoryMovementValidation about a permission
 * (for creation, about the input model too) and returns that validation's response on failure.
 * CreateAsync stages the header with its detail lines, new destination batches, paired out/in item
 * movements and a created event in the unit of work, then commits them with one CompleteAsync
 * call; any early return comes before that call. List queries are narrowed to a department when
 * the optional department filter service asks for it.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.InventoryMovements.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.InventoryMovements;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Extensions.InventoryDetails;
using IxdaLor.ERP.Core.Extensions.InventoryMovementDetails;
using IxdaLor.ERP.Core.Extensions.InventoryMovements;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryMovementDetails;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;
using System.Linq;

using static IxdaLor.ERP.Core.Extensions.InventoryMovements.AsInventoryMovement;
using static IxdaLor.ERP.Core.Extensions.InventoryMovementDetails.AsInventoryMovementDetail;

using FilterModel = IxdaLor.ERP.Core.Models.InventoryMovements.FilterModel;
using InputModel = IxdaLor.ERP.Core.Models.InventoryMovements.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.InventoryMovements.OutputModel;
using DetailOutputModel = IxdaLor.ERP.Core.Models.InventoryMovementDetails.OutputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.InventoryMovements.PreloadModel;

namespace IxdaLor.ERP.Application.Business.InventoryMovements
{
    public class InventoryMovementBusiness : Business
    {
        private readonly InventoryMovementValidation _validation;
        /// <summary>
        /// _user is the parameters' current user; its Id is stored on the created header and passed
        /// to event persistence.
        /// </summary>
        private readonly ICurrentUser _user;
        private readonly IDepartmentFilterService _departmentFilterService;

        /// <summary>
        /// The department filter service is optional; when it is null, both IndexAsync overloads
        /// search without forcing a department.
        /// </summary>
        public InventoryMovementBusiness(ApplicationParameters parameters, IDepartmentFilterService departmentFilterService = null) : base(parameters)
        {
            _validation = new InventoryMovementValidation(parameters);
            _user = parameters.CurrentUser;
            _departmentFilterService = departmentFilterService;
        }

        /// <summary>
        /// استرجاع بيانات اولية لصفحة تنفيذ معاملة النقل بين المخازن
        /// </summary>
        public async Task<Response<PreloadModel>> PreloadAsync()
        {
            // Gated by AddInventoryMovement, the same permission CreateAsync checks, rather than
            // the view permission.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddInventoryMovement))
                return _validation.Response;
            // All inventories are projected to KeyValuePair items through
            // AsInventory.KeyValuePair.
            var inventorys = await UnitOfWork.Inventory.GetAllAsync<KeyValuePair>(Guid.Empty, AsInventory.KeyValuePair);
            var lastNumber = await UnitOfWork.InventoryMovements.GetLastInventoryMovementNumberAsync();
            // Namber is the last stored number plus one, e.g. a last number of 57 gives 58;
            // CreateAsync does not read it back and draws its own number from
            // GetNextInventoryMovementNumberAsync.
            return Response.Success(new PreloadModel
            {
                Inventorys = inventorys,
                Namber = lastNumber + 1
            });
        }

        /// <summary>
        /// استرجاع جميع معاملات نقل مخزني.
        /// </summary>
        public async Task<Response<ICollection<OutputModel>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventoryMovement))
                return _validation.Response;
            var model = new FilterModel();

            // When the filter service applies, its department is put into a fresh filter, so the
            // listing covers only that department.
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
            }

            // The search result is materialized with ToList, so the response carries a concrete
            // collection and not a deferred sequence.
            return Response.Success<ICollection<OutputModel>>((await UnitOfWork.InventoryMovements.SearchAsync<OutputModel>(model, AsInventoryMovement.Model)).ToList());
        }

        /// <summary>
        /// استرجاع جميع معاملات نقل مخزني مع خاصية التصفية.
        /// </summary>
        /// <param name="model"></param>
        public async Task<Response<ICollection<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventoryMovement))
                return _validation.Response;

            // Overwrites any DepartmentId the caller set in the model; when no filter applies, the
            // caller's value is used as given.
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
            }

            return Response.Success<ICollection<OutputModel>>((await UnitOfWork.InventoryMovements.SearchAsync<OutputModel>(model, AsInventoryMovement.Model)).ToList());
        }
        
        /// <summary>
        /// انشاء معاملة نقل مخزني.
        /// </summary>
        /// <param name="model"></param>
        public async Task<Response> CreateAsync(InputModel model)
        {
            // 1. Validation
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddInventoryMovement))
                return _validation.Response;

            // The write guard runs after validation and before any lookup; its error response is
            // returned unchanged.
            if (!WriteGuard.CanPerformFinancialOperation(out var guardError)) return guardError;

            // 2. Data Fetching & Basic Checks
            var fromInventory = await UnitOfWork.Inventory.FindAsync(model.FromInventoryId);
            // Each lookup fails fast with NotFound, and the source is resolved and
            // ownership-checked before the destination is loaded.
            if (fromInventory == null)
                return Response.Fail(ResponseState.NotFound, Messages.FromInventoryNotFound);

            // Ownership is checked against each inventory's department, the source here and the
            // destination below, so the transfer stops if the guard rejects either side.
            if (!WriteGuard.CheckOwnership(fromInventory.DepartmentId, out guardError)) return guardError;

            var toInventory = await UnitOfWork.Inventory.FindAsync(model.ToInventoryId);
            if (toInventory == null)
                return Response.Fail(ResponseState.NotFound, Messages.ToInventoryNotFound);

            if (!WriteGuard.CheckOwnership(toInventory.DepartmentId, out guardError)) return guardError;

            // The recorded user comes from the model's UserId; the caller's own id (_user.Id) is
            // stored separately on the header.
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user == null)
                return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

            // 3. Prepare Data Structures

            // جلب الرقم التسلسلي للمعاملة الجديدة
            var number = await UnitOfWork.InventoryMovements.GetNextInventoryMovementNumberAsync();

            // These lists gather new records across all lines and are handed to the unit of work
            // only after the loop ends.
            List<InventoryMovementDetail> inventoryMovementDetail = new List<InventoryMovementDetail>();
            List<InventoryDetail> inventoryDetails = new List<InventoryDetail>();
            List<ItemMovement> itemMovements = new List<ItemMovement>();
            // Running on-hand tracker per item within this document
            Dictionary<Guid, decimal> runningOnHand = new Dictionary<Guid, decimal>();
            // 4. Process Each Item
            foreach (var movement in model.InventoryMovementDetails)
            {
                // A. Get Item & Calculate Quantity
                var item = await UnitOfWork.Item.FindAsync(movement.ItemId);
                // Total in smallest units: boxes times units per box, plus loose pieces. For
                // example, 3 boxes of 12 and 5 pieces give 41.
                decimal newQuantity = (movement.SizingBoxQuantity * movement.SizingBoxMeasureUnitQuantity) + movement.SizingPieceQuantity;

                // B. Deduct from Source Inventory
                var frominventoryDatil =await UnitOfWork.InventoryDetails.FindAsync(movement.InvoiceDetailId,true);
                // The line's InvoiceDetailId is looked up as an inventory detail, which is the
                // source batch. It must exist and carry a purchase invoice detail, because that id
                // keys the batch in both inventories.
                if (frominventoryDatil == null || !frominventoryDatil.PurchaseInvoicedetailId.HasValue)
                    return Response.Fail(ResponseState.NotFound, Messages.FromInventoryNotFound);

                var sourceBatch = await UnitOfWork.InventoryDetails.GetInventoryDetails(model.FromInventoryId, frominventoryDatil.PurchaseInvoicedetailId.Value);
                // Fetching the batch again by source inventory and purchase invoice detail, and
                // requiring the same Id, ties the chosen batch to the declared source inventory; a
                // batch held in another inventory fails with FromInventoryNotFound.
                if (sourceBatch == null || sourceBatch.Id != frominventoryDatil.Id)
                    return Response.Fail(ResponseState.NotFound, Messages.FromInventoryNotFound);


                // Checked against the batch's AvailableQuantity before anything is decremented;
                // for example, 30 available against 41 requested fails, and the message names the
                // item.
                if (frominventoryDatil.AvailableQuantity < newQuantity)
                {
                    return Response.Fail(ResponseState.Unavailable,string.Format(Messages.QuantityForMovementNotAvailable, item.Name));
                }

                // The source batch is reduced in place, and the change reaches storage only
                // through the CompleteAsync at the end.
                frominventoryDatil.DecrementQuantity(newQuantity);

                // C. Prepare Destination Inventory
                var toInventoryDatils = await UnitOfWork.InventoryDetails.GetInventoryDetails(model.ToInventoryId, frominventoryDatil.PurchaseInvoicedetailId.Value);

                // Audit Log
                var detailAudit = new InventoryMovementDetail(item, movement.SizingPieceQuantity, movement.SizingBoxQuantity);
                // One audit detail is kept per input line, whether or not the destination batch
                // already exists.
                inventoryMovementDetail.Add(detailAudit);

                // An existing destination batch for the same purchase invoice detail is topped up.
                // Otherwise a new batch is staged that copies price, expenses, expiry date, state
                // and out reduction from the source, so cost data moves with the goods.
                if (toInventoryDatils != null)
                {
                    toInventoryDatils.InecrementQuantity(newQuantity);
                }
                else
                {
                    // Create new batch if this purchase invoice detail doesn't exist in target
                    inventoryDetails.Add(new InventoryDetail(
                        toInventory,
                        frominventoryDatil.ItemId,
                        frominventoryDatil.PurchaseInvoicedetailId,
                        newQuantity,
                        frominventoryDatil.PurchasePrice,
                        frominventoryDatil.PurchaseExpenses,
                        frominventoryDatil.ItemExpiryDate,
                        frominventoryDatil.State,
                        frominventoryDatil.PurchaseOutReduction
                    ));
                }

                // D. ITEM MOVEMENT TRACKING
                var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(item.Id);
                // The base unit is the measure unit whose Quantity is 1; if no unit has that
                // value, the first unit is used.
                var baseUnit = itemMeasureUnits.FirstOrDefault(u => u.Quantity == 1)
                               ?? itemMeasureUnits.FirstOrDefault();

                // Items with no measure units skip item movement tracking entirely, while the
                // batch changes and audit detail still go ahead.
                if (baseUnit != null)
                {
                    // A zero or negative unit quantity is treated as 1, so the division below
                    // never divides by zero.
                    int baseUnitQty = baseUnit.Quantity <= 0 ? 1 : baseUnit.Quantity;
                    // Converts to the chosen unit. With a base quantity of 1, 41 stays 41; if the
                    // fallback unit has Quantity 6, the result is 41/6.
                    decimal movementQuantity = newQuantity / baseUnitQty;
                    // Cost uses the source batch's purchase price. For example, 41 at 2.5 gives
                    // 102.5; the out movement records -102.5 and the in movement +102.5.
                    decimal cost = newQuantity * frominventoryDatil.PurchasePrice;

                    decimal runningOnHandQty;
                    // The global on-hand total is read once per item per document, and later lines
                    // for the same item reuse the tracked value.
                    if (!runningOnHand.TryGetValue(item.Id, out runningOnHandQty))
                    {
                        runningOnHandQty = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(item.Id, default);
                    }
                    // Balance after the quantity leaves the source; for example, 500 on hand minus
                    // 41 gives 459.
                    decimal newBalanceQty = runningOnHandQty - newQuantity;

                    // The out movement carries the destination inventory's name and is stamped
                    // with the source inventory and, if set, the source department.
                    var outMovement = new ItemMovement(
                        baseUnit,
                        movementQuantity,
                        toInventory.Name,
                        ItemMovementType.TransferOut,
                        number,
                        cost * -1,
                        CurrentUser.CurrentBranchId.Value
                    );
                    if (fromInventory.DepartmentId.HasValue)
                        outMovement.SetDepartmentId(fromInventory.DepartmentId.Value);
                    outMovement.SetInventoryId(fromInventory.Id);
                    // The out leg is given the on-hand total and the reduced figure (500, 459);
                    // the in leg below gets the same pair reversed (459, 500).
                    outMovement.SetBalances(runningOnHandQty, newBalanceQty);
                    itemMovements.Add(outMovement);

                    // The in movement mirrors the out one, with the source inventory's name, the
                    // destination inventory and the destination department.
                    var inMovement = new ItemMovement(
                        baseUnit,
                        movementQuantity,
                        fromInventory.Name,
                        ItemMovementType.TransferIn,
                        number,
                        cost,
                        CurrentUser.CurrentBranchId.Value
                    );
                    if (toInventory.DepartmentId.HasValue)
                        inMovement.SetDepartmentId(toInventory.DepartmentId.Value);
                    inMovement.SetInventoryId(toInventory.Id);
                    // After both legs the balance is back at the starting total, which is why the
                    // tracker below stores runningOnHandQty unchanged.
                    inMovement.SetBalances(newBalanceQty, runningOnHandQty);
                    itemMovements.Add(inMovement);

                    // Update tracker
                    runningOnHand[item.Id] = runningOnHandQty;
                }
            }

            // 5. Create Header & Save Changes
            var inventoryMovement = new InventoryMovement(user, fromInventory, toInventory, model.Note, model.Date, number, inventoryMovementDetail, _user.Id);

            // The header with its detail lines, the new destination batches and the item movements
            // are added in that order, and the commit happens at CompleteAsync below.
            await UnitOfWork.InventoryMovements.AddAsync(inventoryMovement);
            await UnitOfWork.InventoryDetails.AddRangeAsync(inventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // The created event is persisted before the single CompleteAsync so
            // it is committed together with the aggregate write.
            await inventoryMovement.ToCreatedDto().PersistAsync(
                inventoryMovement.Id, 1L, _user, UnitOfWork, null);
            // The sequence is set to 1L, the same value passed to PersistAsync, so the aggregate's
            // sequence matches its first event.
            inventoryMovement.SetSequence(1L);

            // This is the method's only commit, so the decremented and incremented batches, the
            // new records and the event are saved together.
            await UnitOfWork.CompleteAsync();

            // The success response has no body, so the new id and number are not returned to the
            // caller.
            return Response.SuccessCreate();
        }

        /// <summary>
        /// استرجاع اخر رقم تسلسلي لمعاملة نقل مخزني
        /// </summary>
        public async Task<Response<int>> GetLastInventoryMovementNumberAsync()
        {
            // 1. التحقق من الصلاحيات
            if (!await _validation.IsCorrectAsync(EnumPermission.AddInventoryMovement))
                return _validation.Response;
            // 3. جلب آخر سند
            return Response.Success(await UnitOfWork.InventoryMovements.GetLastInventoryMovementNumberAsync() + 1);
        }

        /// <summary>
        /// استرجاع تفاصيل مخزون حسب رقم المخزن
        /// </summary>
        /// <param name="id"></param>
        public async Task<Response<IEnumerable<CustomOutputModel>>> GetInventoryDetailsByInventoryId(Guid id)
        {
            // 1. التحقق من الصلاحيات
            if (!await _validation.IsCorrectAsync(EnumPermission.AddInventoryMovement))
                return _validation.Response;
            // 3. جلب تفاصيل المخزون
            var inventoryDetails = await UnitOfWork.InventoryDetails.GetInventoryDetailsByInventoryId(id, AsInventoryDetails.IgnoreZeroQuantity);
            // An empty result after the IgnoreZeroQuantity projection is reported as NotFound with
            // inventoryIsEmpty, not as an empty success list.
            if (inventoryDetails.Count() == 0)
                return Response.Fail<IEnumerable<CustomOutputModel>>(ResponseState.NotFound, Messages.inventoryIsEmpty);
            return Response.Success(inventoryDetails.ToCustomModels());
        }

        /// <summary>
        ///  استرجاع تفاصيل سند نقل المخزن حسب رقم الوثيقة
        /// </summary>
        /// <param name="id"></param>
        public async Task<Response<IEnumerable<DetailOutputModel>>> GetInventoryMovementDetailsById(Guid id)
        {
            // 1. التحقق من الصلاحيات
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventoryMovement))
                return _validation.Response;
            // 3. جلب تفاصيل المخزون
            var inventoryMovementDetails = await UnitOfWork.InventoryMovementDetails.GetInventoryMovementDetailsById(id);
            // A document id with no detail lines gives NotFound with the InventoryMovement
            // message, not an empty list.
            if (inventoryMovementDetails.Count() < 1)
                return Response.Fail<IEnumerable<DetailOutputModel>>(ResponseState.NotFound, Messages.InventoryMovement);

            return Response.Success(inventoryMovementDetails.ToOutputModel());
        }
    }
}
