/*
 * Handles item groups and their items: listing, creating, editing, finding and deleting groups,
 * searching items to add, attaching items to a group and removing one. Every public method first
 * asks ItemGroupValidation to check a permission (and, for create and edit, the input), and
 * returns that validator's Response unchanged when the check fails. Changes are staged on
 * UnitOfWork repositories and written by a single CompleteAsync call, made only after all of that
 * path's checks have passed. Group create, edit and delete also persist an event DTO through
 * PersistAsync with a sequence number, while attaching or removing items writes a UserLog entry
 * instead.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.ItemGroups;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Entities.ItemGroups;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.ItemGroups;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;

namespace IxdaLor.ERP.Application.Business.ItemGroups
{
    public class ItemGroupBusiness : Business
    {
        private readonly ItemGroupValidation _validation;
        /// <summary>
        /// Read once from the current user at construction, and used as the author of the UserLog
        /// entries written when items are attached or removed.
        /// </summary>
        private readonly Guid _userId;
        public ItemGroupBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new ItemGroupValidation(parameters);
            _userId = parameters.CurrentUser.Id;
        }
        public async Task<Response<List<OutputModel>>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemGroup)) return _validation.Response;
            return Response.Success(await UnitOfWork.ItemGroups.GetAllAsync(x => x.ToModel()));
        }

        public async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddItemGroup)) return _validation.Response;


            var dto = new ItemGroup
         (model.Name,
            model.Sizelevel,
            model.Quantity);

            await UnitOfWork.ItemGroups.AddAsync(dto!);

            // The created event always carries sequence 1.
            await dto.ToCreatedDto().PersistAsync(
                dto.Id,
                1,
                CurrentUser,
                UnitOfWork);
            // Sets the entity's sequence to the same 1 used by the created event, so that later
            // NextSequence calls on edit or delete follow on from it.
            dto.SetSequence(1);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(dto!.ToModel());
        }

        public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditItemGroup)) return _validation.Response;

            var dto = await UnitOfWork.ItemGroups.FindAsync(id);

            if (dto == null) return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.itemGroupnotfound);

            // A group that already has any items cannot be edited; this case is reported with
            // ResponseState.NotFound and its own message.
            if((await UnitOfWork.ItemGroupItems.GetItemsByItemGroupId(id)).Count > 0) 
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CannotEditItemGroupItemsItHaveItems);

            // The name is captured before Modify overwrites it, so the updated event can carry the
            // previous name; a null name is sent as an empty string.
            var oldName = dto.Name;

            dto.Modify
            (model.Name,
            model.Sizelevel,
            model.Quantity);

            await dto.ToUpdatedDto(oldName ?? string.Empty).PersistAsync(
                dto.Id,
                dto.NextSequence(),
                CurrentUser,
                UnitOfWork);
            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit(dto!.ToModel());
        }
        public async Task<Response<OutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemGroup)) return _validation.Response;

            var dto = await UnitOfWork.ItemGroups.FindAsync(id, true);
            if (dto == null) return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.itemGroupnotfound);
            return Response.Success(dto!.ToModel());
        }

        public async Task<Response> DeleteAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteItemGroup)) return _validation.Response;

            var dto = await UnitOfWork.ItemGroups.FindAsync(id);
            if (dto == null) return Response.Fail(ResponseState.NotFound, Messages.itemGroupnotfound);
            // Removal is staged before the deleted event is persisted; both are saved together by
            // CompleteAsync.
            await UnitOfWork.ItemGroups.RemoveAsync(dto);

            await dto.ToDeletedDto().PersistAsync(
                dto.Id,
                dto.NextSequence(),
                CurrentUser,
                UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }

        public async Task<Response> DeleteItemFromItemGroupAsync(Guid itemId, Guid itemItemGroupId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditItemGroup)) return _validation.Response;

            // itemItemGroupId is only used to confirm the group exists and to put its name in the
            // log message.
            var itemGroup = await UnitOfWork.ItemGroups.FindAsync(itemItemGroupId);
            if (itemGroup == null) return Response.Fail(ResponseState.NotFound, Messages.itemGroupnotfound);
            // The link row is looked up by itemId alone.
            var dto = await UnitOfWork.ItemGroupItems.GetItemGroupItemByItemId(itemId);

            if (dto == null) return Response.Fail(ResponseState.Unavailable, Messages.ItemNotFound);

            await UnitOfWork.ItemGroupItems.RemoveAsync(dto);
            await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Delete, string.Format(Messages.DeleteItemFromitemGroup, itemGroup.Name), null));
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }
        public async Task<Response<List<ItemGroupItemModel>>> FilterItemAsync(string itemSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItemGroup)) return _validation.Response;
            // Guarded by AddItemGroup rather than ViewItemGroup, as are the barcode lookup and the
            // attach method.
            return Response.Success((await UnitOfWork.Item.GetPurchaseItemByNameAsync(itemSeacrchValue, AsItem.ItemGroupItemModel)).ToList());
        }
        public async Task<Response<ItemGroupItemModel>> GetItemByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItemGroup)) return _validation.Response;
            var model = await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode, AsItem.ItemGroupItemModel);
            if (model == null) return Response.Fail<ItemGroupItemModel>(ResponseState.NotFound, Messages.ItemNotFound);
            return Response.Success(model);
        }
        public async Task<Response> CreateItemGroupAsync(ItemGroupInputModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItemGroup)) return _validation.Response;

            var itemGroup = await UnitOfWork.ItemGroups.FindAsync(model.ItemGroupId);

            if (itemGroup == null) return Response.Fail(ResponseState.NotFound, Messages.itemGroupnotfound);

            // Each entry of model.Items is keyed by item id, and its Value is the text inserted
            // into error messages. Entries are checked in order, and the first failure returns
            // before anything is attached. An item must exist, must not already be in an item
            // group, and must share the group's Sizelevel.
            var listItemGroupItem = new List<ItemGroupItem>();
            foreach (var item in model.Items)
            {
                var Iteme = await UnitOfWork.Item.FindAsync(item.Key, true);
                if (Iteme == null) return Response.Fail(ResponseState.NotFound, Messages.itemGroupnotfound);
                if (await UnitOfWork.ItemGroupItems.IsExistAsync(item.Key))
                    return Response.Fail(ResponseState.NotFound, string.Format(Messages.itemExistInGroupItem, item.Value));
                if (Iteme.Sizelevel != itemGroup.Sizelevel)
                    return Response.Fail(ResponseState.Unavailable, string.Format(Messages.Cann_tAdditemInGroupItem, item.Value));
                // For Towlevel groups, the first measure-unit quantity above 1 must equal the
                // group's Quantity. For example, with a group Quantity of 12, units of 1 and 12
                // pass, while units that are all 1 give FirstOrDefault's default of 0 and fail.
                if (itemGroup.Sizelevel == SizeLevel.Towlevel &&
                    Iteme.ItemMeasureUnits
                    .Where(i => i.Quantity > 1)
                    .Select(i => i.Quantity)
                    .FirstOrDefault() != itemGroup.Quantity)
                    return Response.Fail(ResponseState.Unavailable, string.Format(Messages.CanntAdditemInGroupItemQuantity, item.Value));


                listItemGroupItem.Add(new ItemGroupItem(Iteme));
            }

            // The whole list is handed to the group only after every item has passed its checks.
            itemGroup.Modify(listItemGroupItem);
            await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Add, string.Format(Messages.AddItemInItemGroup,itemGroup.Name), null));
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }
        public async Task<Response<List<KeyValuePair>>> GetItemsByItemGroupId(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemGroup)) return _validation.Response;

            var dto = await UnitOfWork.ItemGroupItems.GetItemsByItemGroupId(id);
            // A null result is reported as the group not being found.
            if (dto == null) return Response.Fail<List<KeyValuePair>>(ResponseState.NotFound, Messages.itemGroupnotfound);
            return Response.Success(dto!);
        }
    }
}
