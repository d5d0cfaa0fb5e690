/*
 * Records inventory adjustments and serves the screens that prepare them. Read endpoints pass when
 * the user has either the add or the view permission; they hand filtering, paging and stock
 * lookups to the unit-of-work repositories. Write endpoints run EnsurePreconditionsAsync first,
 * then check department ownership of the inventory and its detail rows. Only after those checks do
 * they overwrite stock quantities and build an ItemDamage document in the Adjustment state, plus
 * item movements that carry global on-hand before/after balances. A new document persists a
 * created snapshot at sequence 1 before it is saved. CreateV2Async and CreateV4Async can instead
 * merge into an existing document with the same number; after a first save they persist a
 * detail-level added or updated event at the document's next sequence. A per-branch setting
 * selects per-item or per-batch display.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IBusiness.InventoryAdjustment;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Validations.InventoryAdjustments;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Extensions.InventoryDetails;
using IxdaLor.ERP.Core.Extensions.ItemDamageDetails;
using IxdaLor.ERP.Core.Extensions.ItemDamages;
using IxdaLor.ERP.Core.Extensions.Lockers;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using FilterModelV3 = IxdaLor.ERP.Core.Models.FilterModelV3;
using ItemDamageDetailOutputModel = IxdaLor.ERP.Core.Models.ItemDamageDetils.OutputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ItemDamages.PreloadModel;
using FilterModel = IxdaLor.ERP.Core.Models.ItemDamages.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.ItemDamages.OutputModel;

namespace IxdaLor.ERP.Application.Business.InventoryAdjustments
{
    /// <summary>
    /// Stateless apart from its injected collaborators, so each method reads the user, settings and
    /// repositories afresh; all persistence goes through the UnitOfWork inherited from Business.
    /// </summary>
    public class InventoryAdjustmentBusiness : Business, IInventoryAdjustmentBusiness
    {
        /// <summary>
        /// Built from the same parameters as the base; after IsCorrectAsync returns false, its
        /// Response holds the failure that the create methods return.
        /// </summary>
        private readonly InventoryAdjustmentValidation _validation;
        /// <summary>
        /// Supplies the permission checks and CurrentBranchId, which becomes the department of
        /// every movement and of every new document.
        /// </summary>
        private readonly ICurrentUser _user;
        /// <summary>
        /// Optional and null by default; PreloadAsync uses a null-conditional call on it and the
        /// other methods do not touch it.
        /// </summary>
        private readonly IDepartmentFilterService _departmentFilterService;
        /// <summary>
        /// May be null; GetDisplayMode falls back to the default and ToggleDisplayModeAsync refuses
        /// when it is null.
        /// </summary>
        private readonly ISettingsService _settings;

        public InventoryAdjustmentBusiness(ApplicationParameters parameters, IUnitOfWork unitOfWork, IDepartmentFilterService? departmentFilterService = null)
            : base(parameters)
        {
            _validation = new InventoryAdjustmentValidation(parameters);
            _user = parameters.CurrentUser;
            _departmentFilterService = departmentFilterService!;
            _settings = parameters.Settings!;
            // An injected unit of work replaces the inherited one only when it is not null;
            // otherwise the inherited UnitOfWork stays as it was.
            if (unitOfWork is not null)
            {
                UnitOfWork = unitOfWork;
            }
        }

        // Read access to the adjustment screen: either the create or the read permission.
        private bool CanReadAdjustmentScreen()
        {
            // Every read endpoint below returns Forbidden when this is false, so view-only users
            // can browse but never reach the write paths.
            return _user.HasPermission(EnumPermission.AddInventoryAdjustment)
                || _user.HasPermission(EnumPermission.ViewInventoryAdjustment);
        }

        /// <summary>
        /// قراءة وضع العرض الحالي (PerItem / PerBatch) من إعدادات الفرع الحالي.
        /// </summary>
        public string GetDisplayMode()
        {
            // The lookup is department-scoped and keyed by the user's current branch id;
            // "PerBatch" is returned when there is no settings service and again when the stored
            // value comes back null.
            if (_settings == null) return "PerBatch";
            return _settings.Get<string>("InventoryAdjustment.DisplayMode", "PerBatch", SettingScope.Department, _user.CurrentBranchId) ?? "PerBatch";
        }

        /// <summary>
        /// تبديل وضع العرض بين PerItem و PerBatch.
        /// </summary>
        public async Task<Response> ToggleDisplayModeAsync()
        {
            // Switching the mode is a write and needs the add permission; the view permission
            // alone is not enough here.
            if (!_user.HasPermission(EnumPermission.AddInventoryAdjustment))
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            if (_settings == null)
            {
                return Response.Fail(ResponseState.BadRequest, "خدمة الإعدادات غير متاحة في هذا السياق");
            }

            // The setting is stored per branch, so without a current branch there is no scope to
            // write the new value into.
            if (!_user.CurrentBranchId.HasValue)
            {
                return Response.Fail(ResponseState.BadRequest, "لا فرع تشغيل محدَّد لكتابة الإعداد");
            }

            string currentMode = GetDisplayMode();
            // Only a current value equal to "PerItem", ignoring case, flips to "PerBatch";
            // anything else, including the default, becomes "PerItem". For example "peritem" gives
            // "PerBatch" and "PerBatch" gives "PerItem".
            string newMode = string.Equals(currentMode, "PerItem", StringComparison.OrdinalIgnoreCase) ? "PerBatch" : "PerItem";
            // The new value is written with the same key, scope and branch that GetDisplayMode
            // reads, so the next read returns it.
            await _settings.SetAsync<string>("InventoryAdjustment.DisplayMode", newMode, SettingScope.Department, _user.CurrentBranchId);
            return Response.SuccessEdit();
        }

        public async Task<Response<PaginationModel<CustomDamageModelV3>>> SearchItemAggregatedV3Async(FilterModelV3 model)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // The filter model goes to the repository unchanged; paging and aggregation happen
            // there.
            return Response.Success(await UnitOfWork.InventoryDetails.SearchItemAggregatedV3Async(model));
        }

        public async Task<Response<PreloadModel>> PreloadAsync(bool fromController = false)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // The department id is applied only when the filter service exists and reports that
            // filtering is on; otherwise it stays null.
            var departmentId = _departmentFilterService?.ShouldApplyFilter() == true
                                    ? _departmentFilterService.GetFilterDepartmentId() : null;

            var inventorys = await UnitOfWork.Inventory.GetAllAsync(departmentId, AsInventory.KeyValuePair);
            // This only reads the last used number and reserves nothing, so the number shown is a
            // suggestion for the next document.
            var lastNamber = await UnitOfWork.ItemDamages.GetLastInventoryAdjustmentNumberAsync();
            // A catch-all entry keyed by Guid.Empty is appended after the real inventories so the
            // screen can offer it as one more choice.
            inventorys.Add(new KeyValuePair() { Key = Guid.Empty, Value = "الكل" });
            // The proposed number is one past the last; if the last is 41, Namber is 42.
            return Response.Success(new PreloadModel() { Inventorys = inventorys, Namber = (lastNamber + 1) });
        }

        /// <summary>
        /// ترجع تفاصيل المخزن المحدد (مع الكميات الصفرية) كصفوف تسوية.
        /// </summary>
        public async Task<Response<IEnumerable<CustomDamageModel>>> GetInventoryDetailsByInventoryId(Guid? lockerId, Guid? id)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // Zero-quantity rows are included so items with no stock can still be counted up.
            var details = await UnitOfWork.InventoryDetails.GetInventoryDetailsByInventoryId(id, AsInventoryDetails.GetWithZeroQuantity);
            // An empty result becomes NotFound with the inventoryIsEmpty message instead of an
            // empty list.
            if (details.Count() == 0)
            {
                return Response.Fail(ResponseState.NotFound, Messages.inventoryIsEmpty);
            }
            return Response.Success(details.ToDamageModels());
        }

        /// <summary>
        /// ترجع صفوف التسوية حسب الخزانة والمخزن ورقم التسوية (مع الكميات الصفرية).
        /// لا تحفظ شيئاً.
        /// </summary>
        public async Task<Response<IEnumerable<CustomDamageModelV2>>> GetInventoryDetailsByInventoryIdV2(Guid? lockerId, Guid? id, int number, bool getAll)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // The getAll flag, inventory, locker and adjustment number are all passed through; the
            // rows come back already in the V2 shape.
            var details = await UnitOfWork.InventoryDetails.GetInventoryDetailsAsync(
                getAll, id, lockerId, number,
                AsInventoryDetails.GetWithZeroQuantity);

            if (details.Count() == 0)
            {
                return Response.Fail(ResponseState.NotFound, Messages.inventoryIsEmpty);
            }

            return Response.Success(details);
        }

        /// <summary>
        /// ترجع صفوف التسوية حسب الخزانة والمخزن ورقم التسوية (مع الكميات الصفرية).
        /// لا تحفظ شيئاً.
        /// </summary>
        public async Task<Response<IEnumerable<CustomDamageModelV3>>> GetInventoryDetailsByInventoryIdV3Async(Guid? lockerId, Guid? inventoryId, int number)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // Unlike the V2 call, the first argument is fixed to true here.
            var details = await UnitOfWork.InventoryDetails.GetInventoryDetailsV3Async(
                true, inventoryId, lockerId, number,
                AsInventoryDetails.GetWithZeroQuantity);

            if (details.Count() == 0)
            {
                return Response.Fail(ResponseState.NotFound, Messages.inventoryIsEmpty);
            }

            return Response.Success<IEnumerable<CustomDamageModelV3>>(details);
        }

        public async Task<Response<int>> GetLastInventoryAdjustmentNumberAsync()
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // Adds one to the last number, as PreloadAsync does, without reserving it.
            int Result = await UnitOfWork.ItemDamages.GetLastInventoryAdjustmentNumberAsync() + 1;
            return Response.Success(Result);
        }

        public async Task<Response> CreateAsync(InputModel model)
        {
            // The guard receives the document date from the model; a non-null result is returned
            // unchanged and stops the create.
            var guard = await EnsurePreconditionsAsync(EnumPermission.AddInventoryAdjustment, model.Date);
            if (guard is not null) return guard.Value;

            // Validation runs only after the permission and date guard have passed.
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddInventoryAdjustment)) return _validation.Response;

            var user = await UnitOfWork.Users.FindAsync(model.UserId, false);
            if (user is null) return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);
            // The document number comes from the repository's next-number call, not from the
            // client.
            var number = await UnitOfWork.ItemDamages.GetNextInventoryAdjustmentNumberAsync();

            List<ItemDamageDetail> itemDamageDetails = new();
            List<ItemMovement> itemMovements = new();
            // Sums the signed value of every line and becomes the document's total price.
            decimal totalDocument = 0;

            // Running global on-hand per item across this multi-line adjustment.
            Dictionary<Guid, decimal> runningOnHand = new();

            // Each line resolves its unit, computes an absolute new quantity, checks ownership,
            // captures the old quantity and price, overwrites the stock and records a detail and a
            // movement. Any failed check returns before CompleteAsync is reached.
            foreach (var itemDamageDetil in model.ItemDamageDetils)
            {
                Item? item = await UnitOfWork.Item.FindAsync(itemDamageDetil.ItemId, false);
                var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(item.Id);
                // Prefers a unit holding more than one piece and falls back to the one-piece unit;
                // its Quantity converts boxes to base pieces.
                var itemMeasureUnit = itemMeasureUnits.FirstOrDefault(c => c.Quantity > 1) ??
                                     itemMeasureUnits.FirstOrDefault(c => c.Quantity == 1);
                // This is the new absolute on-hand for the batch, not a delta. With 12 pieces per
                // box, 3 boxes and 5 pieces give 41.
                decimal newQuantity = (itemDamageDetil.SizingBoxQuantity * itemMeasureUnit.Quantity) + itemDamageDetil.SizingPieceQuantity;
                var inventory = await UnitOfWork.Inventory.FindAsync(itemDamageDetil.InventoryId, false);
                // Ownership is checked on the inventory's department; a missing inventory passes a
                // null department id to the guard.
                if (!WriteGuard.CheckOwnership(inventory?.DepartmentId, out var ownershipFailure)) return ownershipFailure;
                // Unlike most other lookups here, the detail row is loaded with the second
                // argument set to true.
                InventoryDetail inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(itemDamageDetil.InventoryDetailId, true);
                if (inventoryDetail is null) return Response.Fail(ResponseState.NotFound);
                if (!WriteGuard.CheckOwnership(inventoryDetail.Inventory?.DepartmentId, out var detailOwnershipFailure)) return detailOwnershipFailure;
                // Captured before UpdateQuantity overwrites it; it feeds the line value, the
                // detail's recorded old quantity and the balance delta.
                decimal oldQuantity = inventoryDetail.AvailableQuantity;
                decimal purchasePrice = inventoryDetail.PurchasePrice;
                // Rows already below zero are refused; a zero quantity may still be adjusted.
                if (inventoryDetail.AvailableQuantity < 0)
                {
                    return Response.Fail(ResponseState.BadRequest, $"{string.Format(Messages.QuantityForMovementNotAvailable, item.Name)}");
                }
                inventoryDetail.UpdateQuantity(newQuantity);

                // Increases give a positive value and decreases a negative one; old 50, new 41 at
                // price 2.5 gives -22.5.
                decimal lineValue = LineInventoryAdjustmentValue(newQuantity, oldQuantity, purchasePrice);
                totalDocument += lineValue;

                ItemDamageDetail itemDamageDetail = new(inventory, item,
                    itemDamageDetil.SizingPieceQuantity, itemDamageDetil.SizingBoxQuantity, oldQuantity);
                itemDamageDetails.Add(itemDamageDetail);

                decimal globalBefore;
                // The first line for an item reads global on-hand from the repository; later lines
                // for the same item continue from the previous line's after value. With global
                // 100, a line moving 50 to 41 ends at 91, and a second line moving 20 to 25 runs
                // 91 to 96.
                if (!runningOnHand.TryGetValue(item.Id, out globalBefore))
                {
                    globalBefore = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(item.Id);
                }
                decimal globalAfter = globalBefore + (newQuantity - oldQuantity);
                runningOnHand[item.Id] = globalAfter;

                // The movement carries the document number and the signed line value. Reading
                // Value on a CurrentBranchId without a value throws InvalidOperationException.
                ItemMovement movement = new(
                    itemMeasureUnit: itemMeasureUnit,
                    itemDamageDetil.SizingPieceQuantity,
                    string.Empty,
                    itemMovementType: ItemMovementType.Adjustment,
                    number,
                    lineValue,
                    departmentId: CurrentUser.CurrentBranchId.Value);
                movement.SetBalances(globalBefore, globalAfter);
                itemMovements.Add(movement);
            }

            // The document is built once, after the loop, from every collected detail and the
            // summed total.
            ItemDamage itemDamage = new(user, model.Note, number, itemDamageDetails, totalDocument, DamageState.Adjustment);
            await UnitOfWork.ItemDamages.AddAsync(itemDamage);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);
            // The department is set from the current branch after the document has been added.
            itemDamage.SetDepartmentId(_user.CurrentBranchId!.Value);

            // Document-scope emission: full create snapshot, persisted before the commit
            // so it is saved together with the document.
            await itemDamage.ToCreatedDto().PersistAsync(itemDamage.Id, 1, _user, UnitOfWork);
            // The created snapshot was persisted at sequence 1, so the document is stamped 1 to
            // match; later events take NextSequence from there.
            itemDamage.SetSequence(1);

            // One save covers the document, the movements, the changed detail rows and the
            // snapshot.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }

        /// <summary>
        /// إنشاء تسوية لسطر واحد. إذا وُجدت تسوية بنفس الرقم يُدمج السطر فيها
        /// (إضافة سطر جديد أو تعديل سطر الصنف الموجود) ويُضاف فرق القيمة إلى الإجمالي.
        /// </summary>
        public async Task<Response> CreateV2Async(InputModelV2 model)
        {
            // No date comes from the model here, so the guard is checked against the current time.
            var guard = await EnsurePreconditionsAsync(EnumPermission.AddInventoryAdjustment, DateTime.Now);
            if (guard is not null) return guard.Value;

            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddInventoryAdjustment)) return _validation.Response;

            var user = await UnitOfWork.Users.FindAsync(model.UserId, false);
            if (user is null) return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

            // Exactly one line per call; the document number comes from the model, so repeated
            // calls with the same number build up one document.
            var itemDamageDetil = model.ItemDamageDetil;
            var item = await UnitOfWork.Item.FindAsync(itemDamageDetil.ItemId, false);
            if (item is null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(item.Id);
            var itemMeasureUnit = itemMeasureUnits.FirstOrDefault(c => c.Quantity > 1) ??
                                 itemMeasureUnits.FirstOrDefault(c => c.Quantity == 1);
            // Same conversion as in CreateAsync: an absolute new quantity in base pieces.
            decimal newQuantity = (itemDamageDetil.SizingBoxQuantity * itemMeasureUnit.Quantity) + itemDamageDetil.SizingPieceQuantity;

            var inventory = await UnitOfWork.Inventory.FindAsync(itemDamageDetil.InventoryId, false);
            // A missing inventory fails with NotFound before the ownership check runs.
            if (inventory is null) return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var ownershipFailure)) return ownershipFailure;

            InventoryDetail inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(itemDamageDetil.InventoryDetailId, true);
            if (inventoryDetail is null) return Response.Fail(ResponseState.NotFound);
            if (!WriteGuard.CheckOwnership(inventoryDetail.Inventory?.DepartmentId, out var detailOwnershipFailure)) return detailOwnershipFailure;
            decimal oldQuantity = inventoryDetail.AvailableQuantity;
            decimal purchasePrice = inventoryDetail.PurchasePrice;
            if (inventoryDetail.AvailableQuantity < 0)
            {
                return Response.Fail(ResponseState.BadRequest, $"{string.Format(Messages.QuantityForMovementNotAvailable, item.Name)}");
            }
            // The stock row is updated before the transaction opens; it is saved by the first
            // CompleteAsync inside it.
            inventoryDetail.UpdateQuantity(newQuantity);

            // Line delta = (new - old) * purchasePrice.
            decimal lineValue = LineInventoryAdjustmentValue(newQuantity, oldQuantity, purchasePrice);

            // Document lookup, merge, movement, save and event all run in one transaction. It
            // saves twice so that the detail event can be built from the reloaded, saved
            // aggregate.
            await UnitOfWork.ExecuteInTransactionAsync(async () =>
                {
                    // Check if we already have an item damage with the same Number (upsert case).
                    ItemDamage? itemDamage = await UnitOfWork.ItemDamages.GetInventoryAdjustmentByNumberAsync(model.Number);
                    // Captured before itemDamage is reassigned, so the code after the save still
                    // knows which case ran.
                    bool isNewDocument = (itemDamage == null);

                    // A pre-existing document line for this item (only when merging into an
                    // existing document). Its presence decides LineAdded vs LineUpdated.
                    ItemDamageDetail? preExistingLineForItem = null;
                    if (!isNewDocument)
                    {
                        // Read before the merge, so it reflects whether the item had a line before
                        // this call.
                        preExistingLineForItem = itemDamage!.ItemDamageDetails
                            .FirstOrDefault(x => x.ItemId == item.Id);
                    }

                    if (itemDamage == null)
                    {
                        // New adjustment document: create with only this row.
                        ItemDamageDetail detail = new(
                            inventory, item,
                            itemDamageDetil.SizingPieceQuantity, itemDamageDetil.SizingBoxQuantity,
                            oldQuantity);
                        itemDamage = new ItemDamage(
                            user: user,
                            note: model.Note,
                            number: model.Number,
                            itemDamageDetails: new List<ItemDamageDetail> { detail },
                            totalPrice: lineValue,
                            damageState: DamageState.Adjustment);
                        await UnitOfWork.ItemDamages.AddAsync(itemDamage);
                    }
                    else
                    {
                        // Upsert: merge into existing details.
                        var existing = itemDamage.ItemDamageDetails
                            .FirstOrDefault(itemDamageDetails => itemDamageDetails.ItemId == item.Id);
                        // With no line for the item, a new detail is appended; otherwise Modify
                        // overwrites that line's piece, box and old-quantity values.
                        if (existing == null)
                        {
                            itemDamage.ItemDamageDetails.Add(new ItemDamageDetail(
                                inventory, item,
                                itemDamageDetil.SizingPieceQuantity, itemDamageDetil.SizingBoxQuantity,
                                oldQuantity));
                        }
                        else
                        {
                            existing.Modify(itemDamageDetil.SizingPieceQuantity, itemDamageDetil.SizingBoxQuantity, oldQuantity);
                        }
                        // Only this call's delta is added. A total of 100 with a line value of
                        // -22.5 becomes 77.5, and each repeat adjustment of the item adds its own
                        // delta.
                        itemDamage.AddToTotalPrice(lineValue);
                    }

                    // Compute global on-hand BEFORE/AFTER.
                    decimal globalBefore = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(item.Id);

                    // Global on-hand is read fresh here because only one line is processed per
                    // call.
                    ItemMovement movement = new(
                        itemMeasureUnit: itemMeasureUnit,
                        itemDamageDetil.SizingPieceQuantity,
                        string.Empty,
                        itemMovementType: ItemMovementType.Adjustment,
                        model.Number,
                        lineValue,
                        departmentId: CurrentUser.CurrentBranchId!.Value);
                    // The after balance adds the signed change; before 200 with 50 going to 41
                    // gives after 191.
                    movement.SetBalances(globalBefore, globalBefore + (newQuantity - oldQuantity));
                    await UnitOfWork.ItemMovements.AddAsync(movement);

                    // Document create emits the full-document create event (which already
                    // embeds this first line) and stamps sequence 1. A merge into an existing
                    // document emits a detail-scope add/update event instead.
                    if (isNewDocument)
                    {
                        // A new document takes the current operating branch; a merge into an
                        // existing document keeps its branch.
                        itemDamage.SetDepartmentId(_user.CurrentBranchId!.Value);
                        // A new document gets the full created snapshot at sequence 1, which
                        // already contains this first line, so no detail event follows.
                        await itemDamage.ToCreatedDto().PersistAsync(itemDamage.Id, 1, _user, UnitOfWork);
                        itemDamage.SetSequence(1);
                    }
                    // For a merge, this first save writes the merged line so the reload below sees
                    // it.
                    await UnitOfWork.CompleteAsync();

                    if (!isNewDocument)
                    {
                        // The aggregate is reloaded with its details; a missing one throws instead
                        // of emitting an event without a line.
                        var saved = await UnitOfWork.ItemDamages.FindWithDetailsByIdAsync(itemDamage.Id)
                            ?? throw new InvalidOperationException("ItemDamage aggregate missing after save; cannot emit detail line event.");
                        // First throws if the saved aggregate has no line for the item.
                        var line = saved.ItemDamageDetails.First(x => x.ItemId == item.Id);
                        // The sequence comes from the saved document, so the event follows the
                        // last one stored for it.
                        var nextSeq = saved.NextSequence();
                        // A line that existed before this call yields an updated event; otherwise
                        // an added event is emitted.
                        if (preExistingLineForItem != null)
                        {
                            await saved.ToDetailUpdatedDto(line).PersistAsync(saved.Id, nextSeq, _user, UnitOfWork);
                        }
                        else
                        {
                            await saved.ToDetailAddedDto(line).PersistAsync(saved.Id, nextSeq, _user, UnitOfWork);
                        }
                        // The second save persists the detail event inside the same transaction.
                        await UnitOfWork.CompleteAsync();
                    }
                });

            return Response.SuccessCreate();
        }

        /// <summary>
        /// Per-item adjustment where the server owns the batch handling.
        ///
        /// The client sends only the new total quantity of an item in an inventory. The server
        /// reads every batch of the item in that inventory, compares the new total with the
        /// current total and applies the difference: a decrease is burned across the batches in
        /// the order they are returned, an increase is added to the batch with the highest id.
        /// Each affected batch gets its own movement. The document is created, or merged into
        /// an existing one with the same number, inside a single transaction.
        /// </summary>
        public async Task<Response> CreateV4Async(InputModelV4 model)
        {
            // Checked against the current time, as in CreateV2Async.
            var guard = await EnsurePreconditionsAsync(EnumPermission.AddInventoryAdjustment, DateTime.Now);
            if (guard is not null) return guard.Value;

            var user = await UnitOfWork.Users.FindAsync(model.UserId, false);
            if (user is null) return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

            var item = await UnitOfWork.Item.FindAsync(model.ItemId, false);
            if (item is null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            var inventory = await UnitOfWork.Inventory.FindAsync(model.InventoryId, false);
            if (inventory is null) return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            if (!WriteGuard.CheckOwnership(inventory.DepartmentId, out var ownershipFailure)) return ownershipFailure;

            var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(item.Id);
            var itemMeasureUnit = itemMeasureUnits.FirstOrDefault(c => c.Quantity > 1) ??
                                 itemMeasureUnits.FirstOrDefault(c => c.Quantity == 1);
            // An item with no unit of either kind fails here with the ItemNotFound message.
            if (itemMeasureUnit is null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            // Boxes times pieces per box, plus loose pieces; 2 boxes of 24 and 3 pieces give 51.
            decimal newTotalQuantity = (model.NewSizingBoxQuantity * itemMeasureUnit.Quantity)
                                      + model.NewSizingPieceQuantity;

            // Every batch of this item in the selected inventory.
            var batches = (await UnitOfWork.InventoryDetails
                .GetBatchesForItemInInventoryAsync(item.Id, inventory.Id)).ToList();
            // An item with no batches in this inventory cannot be adjusted and fails as an empty
            // inventory.
            if (batches.Count == 0) return Response.Fail(ResponseState.NotFound, Messages.inventoryIsEmpty);

            decimal oldTotalQuantity = batches.Sum(b => b.AvailableQuantity);
            // Batches holding 30 and 25 total 55; a new total of 51 gives a delta of -4.
            decimal delta = newTotalQuantity - oldTotalQuantity;
            // No change in quantity is rejected.
            if (delta == 0) return Response.Fail(ResponseState.BadRequest, "لا تغيير في الكمية — لم يتم حفظ شيء.");

            decimal totalLineValue = 0;
            List<ItemMovement> itemMovements = new();
            // Global on-hand is read once, then advanced by each movement so the balances chain.
            decimal globalCurrent = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(item.Id);

            if (delta < 0)
            {
                // Decrease: burn the batches in order until the difference is covered. The
                // running global on-hand advances per batch, so each movement gets its own
                // before/after pair.
                decimal remaining = -delta;
                foreach (var batch in batches)
                {
                    // Stops once the decrease is covered, leaving later batches untouched.
                    if (remaining <= 0) break;
                    // Empty or negative batches are skipped, so only positive stock is burned.
                    if (batch.AvailableQuantity <= 0) continue;
                    // Takes as much as the batch holds up to what remains. With batches of 3 and
                    // 25 and a decrease of 4, the code burns 3 and then 1.
                    decimal burn = Math.Min(batch.AvailableQuantity, remaining);
                    batch.DecrementQuantity(burn);
                    remaining -= burn;
                    // Each burned amount is valued at its own batch's purchase price and is
                    // negative.
                    decimal lineValue = -burn * batch.PurchasePrice;
                    totalLineValue += lineValue;
                    ItemMovement movement = new(
                        itemMeasureUnit: itemMeasureUnit,
                        burn,
                        string.Empty,
                        itemMovementType: ItemMovementType.Adjustment,
                        model.Number,
                        lineValue,
                        departmentId: CurrentUser.CurrentBranchId!.Value);
                    // With global 200, burning 3 runs 200 to 197 and then burning 1 runs 197 to
                    // 196.
                    movement.SetBalances(globalCurrent, globalCurrent - burn);
                    globalCurrent -= burn;
                    itemMovements.Add(movement);
                }
                // If the positive stock across batches could not cover the decrease, the call
                // fails before the transaction opens.
                if (remaining > 0)
                    return Response.Fail(ResponseState.BadRequest,
                        $"{string.Format(Messages.QuantityForMovementNotAvailable, item.Name)}");
            }
            else
            {
                // Increase: a single top-up of the batch with the highest id.
                var target = batches.OrderByDescending(b => b.Id).First();
                target.InecrementQuantity(delta);
                // The increase is valued at the target batch's purchase price.
                decimal lineValue = delta * target.PurchasePrice;
                totalLineValue += lineValue;
                ItemMovement movement = new(
                    itemMeasureUnit: itemMeasureUnit,
                    delta,
                    string.Empty,
                    itemMovementType: ItemMovementType.Adjustment,
                    model.Number,
                    lineValue,
                    departmentId: CurrentUser.CurrentBranchId!.Value);
                // Before and after balances differ by the full increase.
                movement.SetBalances(globalCurrent, globalCurrent + delta);
                globalCurrent += delta;
                itemMovements.Add(movement);
            }

            // Stock changes and movements are prepared above; the document work and both saves run
            // inside this transaction.
            await UnitOfWork.ExecuteInTransactionAsync(async () =>
                {
                    ItemDamage? itemDamage = await UnitOfWork.ItemDamages.GetInventoryAdjustmentByNumberAsync(model.Number);
                    // Captured before reassignment, as in CreateV2Async, to choose between the
                    // created event and a detail event.
                    bool isNewDocument = (itemDamage == null);
                    ItemDamageDetail? preExistingLineForItem = null;
                    if (!isNewDocument)
                    {
                        preExistingLineForItem = itemDamage!.ItemDamageDetails
                            .FirstOrDefault(x => x.ItemId == item.Id);
                    }

                    if (itemDamage == null)
                    {
                        // The detail records the entered box and piece counts and the old total
                        // across all batches, not any single batch.
                        itemDamage = new ItemDamage(
                            user: user,
                            note: model.Note,
                            number: model.Number,
                            itemDamageDetails: new List<ItemDamageDetail>
                            {
                                new(inventory, item, model.NewSizingPieceQuantity,
                                    model.NewSizingBoxQuantity, oldTotalQuantity)
                            },
                            totalPrice: totalLineValue,
                            damageState: DamageState.Adjustment);
                        await UnitOfWork.ItemDamages.AddAsync(itemDamage);
                    }
                    else
                    {
                        var existing = itemDamage.ItemDamageDetails
                            .FirstOrDefault(d => d.ItemId == item.Id);
                        if (existing == null)
                        {
                            itemDamage.ItemDamageDetails.Add(new ItemDamageDetail(
                                inventory, item,
                                model.NewSizingPieceQuantity, model.NewSizingBoxQuantity,
                                oldTotalQuantity));
                        }
                        else
                        {
                            // An existing line for the item is overwritten with the new counts and
                            // the old batch total.
                            existing.Modify(model.NewSizingPieceQuantity, model.NewSizingBoxQuantity, oldTotalQuantity);
                        }
                        // The summed value of all movements from this call is added to the
                        // document total.
                        itemDamage.AddToTotalPrice(totalLineValue);
                    }

                    // Movements built before the transaction are added here so they are saved with
                    // the document.
                    await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

                    if (isNewDocument)
                    {
                        itemDamage.SetDepartmentId(_user.CurrentBranchId!.Value);
                        // A new document emits only the created snapshot at sequence 1.
                        await itemDamage.ToCreatedDto().PersistAsync(itemDamage.Id, 1, _user, UnitOfWork);
                        itemDamage.SetSequence(1);
                    }
                    // The first save writes the document, movements and batch changes before any
                    // detail event is built.
                    await UnitOfWork.CompleteAsync();

                    if (!isNewDocument)
                    {
                        // The document is reloaded so the event is built from the saved line and
                        // the saved sequence.
                        var saved = await UnitOfWork.ItemDamages.FindWithDetailsByIdAsync(itemDamage.Id)
                            ?? throw new InvalidOperationException("ItemDamage aggregate missing after save; cannot emit detail line event.");
                        var line = saved.ItemDamageDetails.First(x => x.ItemId == item.Id);
                        var nextSeq = saved.NextSequence();
                        // Updated versus added depends on whether the item had a line before this
                        // call.
                        if (preExistingLineForItem != null)
                        {
                            await saved.ToDetailUpdatedDto(line).PersistAsync(saved.Id, nextSeq, _user, UnitOfWork);
                        }
                        else
                        {
                            await saved.ToDetailAddedDto(line).PersistAsync(saved.Id, nextSeq, _user, UnitOfWork);
                        }
                        // The second save stores the detail event in the same transaction.
                        await UnitOfWork.CompleteAsync();
                    }
                });

            return Response.SuccessCreate();
        }

        public async Task<Response<ICollection<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // Results are materialised and then copied into a new List so they can be returned as
            // an ICollection.
            var Result = (await UnitOfWork.ItemDamages.SearchAsync(model, AsItemDamage.Model)).ToList();
            return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(Result));
        }

        public async Task<Response<IEnumerable<ItemDamageDetailOutputModel>>> GetInventoryAdjustmentDetailsById(Guid id)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            var itemDamageDetails = await UnitOfWork.ItemDamages.GetItemDamageDetailsById(id);
            // A document with no detail rows is reported as NotFound with the
            // InventoryMovementNotFound message.
            if(itemDamageDetails.Count() < 1)
            {
                return Response.Fail(ResponseState.NotFound, Messages.InventoryMovementNotFound);
            }

            // Detail rows are mapped to output models by the ToOutputModel extension.
            return Response.Success(itemDamageDetails.ToOutputModel());
        }

        public async Task<Response<PaginationModel<CustomDamageModelV3>>> SearchItemV3Async(FilterModelV3 model)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            return Response.Success(await UnitOfWork.InventoryDetails.SearchItemV3Async(model));
        }

        public async Task<Response<PaginationModel<CustomAdjustmentModelV3>>> SearchV3Async(FilterModelV3 model)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            return Response.Success(await UnitOfWork.InventoryDetails.SearchV3Async(model));
        }

        public async Task<Response<List<KeyValuePair>>> FilterLockerAsync(string lockerName)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // Matching lockers are turned into key/value pairs for a dropdown.
            return Response.Success((await UnitOfWork.Lockers.GetAsync(lockerName)).ToListKeyPair());
        }

        public async Task<Response<List<KeyValuePair>>> FilterInventoryAsync(string lockerName)
        {
            if (!CanReadAdjustmentScreen())
            {
                return Response.Fail(ResponseState.Forbidden);
            }

            // The string is passed straight to the inventory lookup, which already returns
            // key/value pairs.
            return Response.Success(await UnitOfWork.Inventory.GetAsync(lockerName));
        }

        public async Task<Response> UpdateExpirationDateAsync(Guid InventoryDetailId, DateTime? dateTime)
        {
            // The guard is called without a date argument, unlike the create methods.
            var guard = await EnsurePreconditionsAsync(EnumPermission.AddInventoryAdjustment);
            if (guard is not null) return guard.Value;

            InventoryDetail inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(InventoryDetailId, true);
            // Ownership is checked only for a found row; a missing row returns NotFound.
            if (inventoryDetail is not null)
            {
                if (!WriteGuard.CheckOwnership(inventoryDetail.Inventory?.DepartmentId, out var ownershipFailure)) return ownershipFailure;
            }
            else
            {
                return Response.Fail(ResponseState.NotFound);
            }
            // The new date, which may be null, is passed to Modify unchanged, and the single save
            // writes it.
            inventoryDetail.Modify(dateTime);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit();
        }

        /// <summary>
        /// Used by CreateAsync and CreateV2Async; CreateV4Async values each batch inline. Going
        /// from 10 to 14 at price 3 gives 12.
        /// </summary>
        private static decimal LineInventoryAdjustmentValue(decimal newQuantity, decimal oldQuantity, decimal purchasePrice)
            => (newQuantity - oldQuantity) * purchasePrice;

    }
}
