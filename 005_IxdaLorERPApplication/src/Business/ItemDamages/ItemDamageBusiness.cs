/*
 * Records stock written off as damaged, and serves the lookups the damage form and damage history
 * need. Every public method first runs a permission check through the validation object and
 * returns its failure response when the check fails. CreateAsync goes through each requested line:
 * it converts box and piece counts to base units, decrements the matched inventory detail, and
 * builds negative-valued damage movements whose balances chain per item. It then adds the damage
 * record, the movements and an accounting history row, persists a created DTO, and commits
 * everything with one CompleteAsync call. When the optional department filter service is supplied
 * and says to apply, it narrows both the inventory list and the damage search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.ItemDamages;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Extensions.InventoryDetails;
using IxdaLor.ERP.Core.Extensions.ItemDamageDetails;
using IxdaLor.ERP.Core.Extensions.ItemDamages;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using PreloadModel = IxdaLor.ERP.Core.Models.ItemDamages.PreloadModel;
using FilterModel = IxdaLor.ERP.Core.Models.ItemDamages.FilterModel;
using InputModel = IxdaLor.ERP.Core.Models.ItemDamages.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.ItemDamages.OutputModel;

namespace IxdaLor.ERP.Application.Business.ItemDamages
{
    public class ItemDamageBusiness : Business
    {
        private readonly ItemDamageValidation _validation;
        private readonly ICurrentUser _user;
        /// <summary>
        /// Optional; when null, no department filtering happens in PreloadAsync or IndexAsync.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService;

        public ItemDamageBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            _validation = new(parameters);
            _user = parameters.CurrentUser;
            _departmentFilterService = departmentFilterService;
        }

        public async Task<Response<PreloadModel>> PreloadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItemDamage))
                return _validation.Response;

            // Stays null when there is no service or the service says not to filter; that null is
            // passed straight to GetAllAsync.
            Guid? filterDeptId = _departmentFilterService != null && _departmentFilterService.ShouldApplyFilter()
                ? _departmentFilterService.GetFilterDepartmentId()
                : null;

            var inventorys = await UnitOfWork.Inventory.GetAllAsync(filterDeptId, m => m.ToKeyValuePair());
            // The returned number is only a preview. CreateAsync draws its own number from
            // GetNextItemDamageNumberAsync rather than using this value.
            var lastNamber = await UnitOfWork.ItemDamages.GetLastItemDamageNumberAsync();
            return Response.Success(new PreloadModel
            {
                Inventorys = inventorys,
                Namber = lastNamber + 1,
            });
        }

        public async Task<Response<IEnumerable<CustomDamageModel>>> GetInventoryDetailsByInventoryId(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItemDamage))
                return _validation.Response;

            var inventoryDetails = await UnitOfWork.InventoryDetails.GetInventoryDetailsByInventoryId(id, AsInventoryDetails.IgnoreZeroQuantity);
            // An inventory with no rows left after the zero-quantity filter is reported as
            // BadRequest instead of an empty success.
            if (inventoryDetails.Count() == 0)
                return Response.Fail<IEnumerable<CustomDamageModel>>(ResponseState.BadRequest, Messages.inventoryIsEmpty);

            return Response.Success(inventoryDetails.ToDamageModels());
        }

        public async Task<Response<decimal>> CreateAsync(InputModel model)
        {
            // A non-null guard result from the permission and date check is returned as-is, before
            // the model itself is validated.
            var guard = await EnsurePreconditionsAsync(
                EnumPermission.AddItemDamage,
                model.Date);
            if (guard != null) return guard.Value;

            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddItemDamage))
                return _validation.Response;

            // The damage is attributed to the user named in the model, not to the caller.
            var user = await UnitOfWork.Users.FindAsync(model.UserId);
            if (user == null)
                return Response.Fail<decimal>(ResponseState.BadRequest, Messages.UserNotFound);

            var number = await UnitOfWork.ItemDamages.GetNextItemDamageNumberAsync();
            var itemDamageDetails = new List<ItemDamageDetail>();
            // Accumulates the purchase-price cost of every line. It is the value returned to the
            // caller and the amount subtracted in the accounting row.
            decimal Total = 0;

            var itemMovements = new List<ItemMovement>();
            // Keyed by item id. When several lines name the same item, each later line starts from
            // the balance the earlier line left, not from the stored on-hand again.
            var runningOnHand = new Dictionary<Guid, decimal>();

            foreach (var itemDamageDetil in model.ItemDamageDetils)
            {
                var item = await UnitOfWork.Item.FindAsync(itemDamageDetil.ItemId);
                var iMUs = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(item.Id);
                // Prefers the box unit (Quantity > 1) and falls back to the single-piece unit as
                // the multiplier.
                var iMU = iMUs.FirstOrDefault(c => c.Quantity > 1) ?? iMUs.FirstOrDefault(c => c.Quantity == 1)!;

                // Base units for the line; for example, 3 boxes of 12 plus 5 pieces gives 3 * 12 +
                // 5 = 41.
                var newQuantity = itemDamageDetil.SizingBoxQuantity * iMU.Quantity + itemDamageDetil.SizingPieceQuantity;
                var inventory = await UnitOfWork.Inventory.FindAsync(itemDamageDetil.InventoryId);

                // Ensure the target inventory passes the ownership check before it is changed.
                if (!WriteGuard.CheckOwnership(inventory?.DepartmentId, out var ownershipFailure))
                    return ownershipFailure;

                var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(itemDamageDetil.ItemId);

                var inventoryDetail = await UnitOfWork.InventoryDetails.FindAsync(itemDamageDetil.InventoryDetailId, true);
                // Captured before the decrement and stored on the detail line as the quantity
                // before damage.
                var oldQuantity = inventoryDetail.AvailableQuantity;
                // Checked per line. A failure returns before CompleteAsync runs, so this call
                // saves nothing, including earlier lines' decrements.
                if (inventoryDetail.AvailableQuantity < newQuantity)
                    return Response.Fail<decimal>(ResponseState.Conflict, string.Format(Messages.QuantityForMovementNotAvailable, item.Name));

                inventoryDetail.DecrementQuantity(newQuantity);
                // Cost uses this detail's purchase price; for example, 41 units at 2.50 adds
                // 102.50.
                Total += newQuantity * inventoryDetail.PurchasePrice;

                itemDamageDetails.Add(new(inventory, item, itemDamageDetil.SizingPieceQuantity, itemDamageDetil.SizingBoxQuantity, oldQuantity));

                ItemMovement? damageMovement = null;
                ItemMovement? boxDamageMovement = null;
                if (itemDamageDetil.SizingPieceQuantity > 0)
                {
                    var pieceIMU = itemMeasureUnit.Where(i => i.Quantity == 1).FirstOrDefault();
                    // The movement counts pieces and carries a negative value, pieces times the
                    // piece unit price; for example, 5 pieces at 1.00 gives -5.00.
                    damageMovement = new ItemMovement(
                        pieceIMU,
                        itemDamageDetil.SizingPieceQuantity,
                        Messages.EmptyString,
                        ItemMovementType.Damage,
                        number,
                        itemDamageDetil.SizingPieceQuantity * itemMeasureUnit.Where(i => i.Quantity == 1).FirstOrDefault().Price * -1,
                        CurrentUser.CurrentBranchId!.Value);
                }
                if (itemDamageDetil.SizingBoxQuantity > 0)
                {
                    var boxIMU = itemMeasureUnit.Where(i => i.Quantity > 1).FirstOrDefault();
                    // Same as the piece movement, but priced with the box unit; for example, 3
                    // boxes at 12.00 gives -36.00.
                    boxDamageMovement = new ItemMovement(
                        boxIMU,
                        itemDamageDetil.SizingBoxQuantity,
                        Messages.EmptyString,
                        ItemMovementType.Damage,
                        number,
                        itemDamageDetil.SizingBoxQuantity * itemMeasureUnit.Where(i => i.Quantity > 1).FirstOrDefault().Price * -1,
                        CurrentUser.CurrentBranchId!.Value);
                }

                if (damageMovement != null || boxDamageMovement != null)
                {
                    // Only the first line for an item reads the global base on-hand; later lines
                    // reuse the running value.
                    if (!runningOnHand.TryGetValue(item.Id, out var startingOnHand))
                        startingOnHand = await UnitOfWork.InventoryDetails.GetGlobalOnHandBaseQuantityAsync(item.Id);
                    // Subtracts the full base quantity, so the box movement below ends exactly at
                    // this balance.
                    var finalOnHand = startingOnHand - newQuantity;
                    runningOnHand[item.Id] = finalOnHand;
                    if (damageMovement != null)
                    {
                        // Pieces are applied first. For example, starting at 100 with 5 pieces and
                        // 3 boxes of 12, the piece movement goes 100 to 95 and the box movement 95
                        // to 59.
                        var afterPieces = startingOnHand - itemDamageDetil.SizingPieceQuantity;
                        damageMovement.SetBalances(startingOnHand, afterPieces);
                        itemMovements.Add(damageMovement);
                        startingOnHand = afterPieces;
                    }
                    if (boxDamageMovement != null)
                    {
                        boxDamageMovement.SetBalances(startingOnHand, finalOnHand);
                        itemMovements.Add(boxDamageMovement);
                    }
                }
            }

            // Total is the summed cost from the loop, and the state is fixed to Damage.
            var itemDamage = new ItemDamage(user, model.Note, number, itemDamageDetails, Total, Core.Models.Enums.ItemDamages.DamageState.Damage);

            await UnitOfWork.ItemDamages.AddAsync(itemDamage);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements); // ledger rows
            var averagePriceInventory = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

            // The accounting row's amount is the average-priced inventory value minus this
            // damage's Total.
            var bonod = new InventoryDetailAccountingHistory(OperationType.Damage, number, averagePriceInventory - Total);

            await UnitOfWork.InventoryDetailAccountingHistories.AddAsync(bonod);

            // Uses the same current branch id that was stamped on each movement.
            itemDamage.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);

            // The created DTO is persisted with sequence 1, and the entity is then given the
            // matching sequence.
            await itemDamage.ToCreatedDto().PersistAsync(itemDamage.Id, 1, _user, UnitOfWork);
            itemDamage.SetSequence(1);

            // The single commit for the damage, the detail decrements, the movements and the
            // history row.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(Total);
        }

        public async Task<Response<ICollection<OutputModel>>> IndexAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemDamage))
                return _validation.Response;

            // When the filter applies and yields an id, it overwrites whatever department values
            // the caller sent. If no id comes back, the model is left as sent.
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                var filterDeptId = _departmentFilterService.GetFilterDepartmentId();
                if (filterDeptId.HasValue)
                {
                    // With sub-departments requested, the search gets the whole descendant id set;
                    // otherwise it gets just the one id.
                    if (model.IncludeSubDepartments)
                        model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDeptId.Value);
                    else
                        model.DepartmentId = filterDeptId.Value;
                }
            }

            // Each search result is mapped with ToModel and copied into a list to fit the
            // ICollection response type.
            return Response.Success<ICollection<OutputModel>>(new List<OutputModel>((await UnitOfWork.ItemDamages.SearchAsync(model, p => p.ToModel())).ToList()));
        }

        public async Task<Response<IEnumerable<Core.Models.ItemDamageDetils.OutputModel>>> GetItemDamageDetailsById(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemDamage))
                return _validation.Response;

            var itemSizes = await UnitOfWork.ItemDamages.GetItemDamageDetailsById(id);

            // An id with no detail rows fails as BadRequest, whether the damage is missing or
            // merely has no details.
            if (itemSizes.Count() < 1)
                return Response.Fail<IEnumerable<Core.Models.ItemDamageDetils.OutputModel>>(ResponseState.BadRequest, Messages.InventoryMovementNotFound);

            return Response.Success(itemSizes.ToOutputModel());
        }

        public async Task<Response<int>> GetLastItemDamageNumberAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItemDamage))
                return _validation.Response;
            // Returns the same last-plus-one preview that PreloadAsync puts in its model.
            return Response.Success(await UnitOfWork.ItemDamages.GetLastItemDamageNumberAsync() + 1);
        }
    }
}
