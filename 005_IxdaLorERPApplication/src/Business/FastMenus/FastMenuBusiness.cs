/*
 * Manages fast menus and the items attached to them, and every public method first runs a
 * FastMenuValidation permission check, returning its Response if the check fails. Creating,
 * renaming and deleting a menu also write outbox events with an ordered sequence number, starting
 * at 1 on creation and continuing through NextSequence. Each method commits those events together
 * with the entity change in one CompleteAsync. Adding and removing menu items writes no outbox
 * event; instead each change becomes a UserLog entry attributed to the user id captured in the
 * constructor.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.FastMenus;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities.FastMenusItems;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Entities.ItemComponent;

// ============================================================
//   ||        FastMenu Business          ||
// Manages CRUD operations and FastMenu Items Logic
// inherited from base business.
// ============================================================

namespace IxdaLor.ERP.Application.Business.FastMenus;

public class FastMenuBusiness : Business
{
    private readonly FastMenuValidation _validation;
    /// <summary>
    /// Copied once from parameters.CurrentUser and used only as the author of the UserLog entries.
    /// </summary>
    private readonly Guid _userId;

    public FastMenuBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new(parameters);
        _userId = parameters.CurrentUser.Id;
    }

    public async Task<Response<List<OutputModel>>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewFastMenu))
            return _validation.Response;
        var menus = await UnitOfWork.FastMenu.GetAllAsync(AsFastMenu.Model);
        return Response.Success(menus);
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddFastMenu))
            return _validation.Response;

        var fastMenu = new FastMenu(model.Name);
        await UnitOfWork.FastMenu.AddAsync(fastMenu);
        // ------------------------------------------------------------
        // Persist Event to Outbox
        await fastMenu.ToCreatedDto().PersistAsync(fastMenu.Id, 1, CurrentUser, UnitOfWork);
        fastMenu.SetSequence(1);
        // ------------------------------------------------------------
        await UnitOfWork.CompleteAsync(); // write events to DB
        return Response.SuccessCreate(fastMenu.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditFastMenu))
            return _validation.Response;


        var fastMenu = await UnitOfWork.FastMenu.FindAsync(id);
        if (fastMenu == null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.FastMenunotfound);

        // A menu that already holds items cannot be renamed; this case returns the NotFound state
        // with the CannotEditFastMenuItHaveItems message.
        if ((await UnitOfWork.FastMenuItem.GetItemsByFastMenuId(id)).Count > 0)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CannotEditFastMenuItHaveItems);

        // The previous name goes into the update event, with null replaced by an empty string.
        string priorName = fastMenu.Name;
        fastMenu.Modify(model.Name);

        // ------------------------------------------------------------
        // Persist Event to Outbox
        await fastMenu.ToUpdatedDto(priorName ?? string.Empty).PersistAsync(fastMenu.Id, fastMenu.NextSequence(), CurrentUser, UnitOfWork);
        // ------------------------------------------------------------
        await UnitOfWork.CompleteAsync();
        return Response.SuccessEdit(fastMenu.ToModel());
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewFastMenu))
            return _validation.Response;
        var fastMenu = await UnitOfWork.FastMenu.FindAsync(id, true);
        if (fastMenu == null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.FastMenunotfound);
        return Response.Success(fastMenu.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteFastMenu))
            return _validation.Response;

        var fastMenu = await UnitOfWork.FastMenu.FindAsync(id);
        if (fastMenu == null)
            return Response.Fail(ResponseState.NotFound, Messages.FastMenunotfound);

        // RemoveAsync runs before the delete event is persisted, and both take effect in the same
        // CompleteAsync; the event's sequence still comes from the removed menu's NextSequence.
        await UnitOfWork.FastMenu.RemoveAsync(fastMenu);

        // ------------------------------------------------------------
        // Persist Event to Outbox
        await fastMenu.ToDeletedDto().PersistAsync(fastMenu.Id, fastMenu.NextSequence(), CurrentUser, UnitOfWork);
        // ------------------------------------------------------------
        await UnitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }




    /// <summary>
    /// FastMenu Items Logic
    /// Add Item/Items to fast menu
    /// Remove Item/Items from fast menu
    /// Get and search Item/Items by barcode or name
    /// </summary>
    public async Task<Response> DeleteItemFromFastMenuAsync(Guid itemId, Guid itemFastMenuId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditFastMenu))
            return _validation.Response;
        // The menu id is used only to confirm the menu exists and to name it in the log message;
        // the FastMenuItem row itself is looked up by item id alone.
        FastMenu? fastMenu = await UnitOfWork.FastMenu.FindAsync(itemFastMenuId);

        if (fastMenu == null) return Response.Fail(ResponseState.NotFound, Messages.FastMenunotfound);

        FastMenuItem? dbItem = await UnitOfWork.FastMenuItem.GetFastMenuItemByItemId(itemId);
        if (dbItem == null) return Response.Fail(ResponseState.BadRequest, Messages.ItemNotFound);
        await UnitOfWork.FastMenuItem.RemoveAsync(dbItem);
        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Delete, string.Format(Messages.DeleteItemFromFastMenu,fastMenu.Name), null));

        await UnitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }


    public async Task<Response<List<FastMenuItemModel>>> FilterItemAsync(string itemSeacrchValue)
    {
        // Item search and barcode lookup require the AddFastMenu permission, not ViewFastMenu.
        if (!await _validation.IsCorrectAsync(EnumPermission.AddFastMenu))
            return _validation.Response;
        var res = await UnitOfWork.Item.GetPurchaseItemByNameAsync(itemSeacrchValue, AsItem.FastMenuItemModel);
        return Response.Success(res.ToList());
    }

    public async Task<Response<FastMenuItemModel>> GetItemByBarCodeAsync(string itemBarcode)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddFastMenu))
            return _validation.Response;
        var res = await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode, AsItem.FastMenuItemModel);
        // A barcode with no matching item returns NotFound instead of a success with a null
        // payload.
        if (res == null) return Response.Fail<FastMenuItemModel>(ResponseState.NotFound, Messages.ItemNotFound);
        return Response.Success<FastMenuItemModel>(res);
    }

    public async Task<Response> CreateFastMenuAsync(IxdaLor.ERP.Core.Models.FastMenuItems.InputModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddFastMenu))
            return _validation.Response;
        var fastMenudb = await UnitOfWork.FastMenu.FindAsync(model.FastMenuId);

        if (fastMenudb == null) return Response.Fail(ResponseState.NotFound, Messages.FastMenunotfound);

        var listOfItems = new List<FastMenuItem>();

        // Each entry's Key is the item id, and its Value is used only to name the item in the
        // duplicate message. The request stops at the first item that is missing, or for which
        // IsExistAsync reports an existing fast menu entry (checked by item id, not per menu). The
        // new FastMenuItem objects live only in the local list until Modify, so nothing is saved
        // in that case.
        foreach (var item in model.Items)
        {
            var itemdb = await UnitOfWork.Item.FindAsync(item.Key, true);
            if (itemdb == null) return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);
            var isExist = await UnitOfWork.FastMenuItem.IsExistAsync(item.Key);
            if (isExist) return Response.Fail(ResponseState.NotFound,  string.Format(Messages.itemExistInFastMenu, item.Value));       
            listOfItems.Add(new FastMenuItem(itemdb));
        }
        // All collected items are passed to the menu in one Modify call, and one log entry is
        // written for the whole batch.
        fastMenudb.Modify(listOfItems);
        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Add, string.Format(Messages.AddItemInFastMenu, fastMenudb.Name ), null));
        await UnitOfWork.CompleteAsync();
        return Response.SuccessCreate();
    }
    public async Task<Response<List<KeyValuePair>>> GetItemsByFastMenuId(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewFastMenu))
            return _validation.Response;
        var model = await UnitOfWork.FastMenuItem.GetItemsByFastMenuId(id);
        // The lookup uses the menu id only and does not separately check that the menu exists; a
        // null result maps to NotFound.
        if (model == null) return Response.Fail<List<KeyValuePair>>(ResponseState.NotFound, Messages.FastMenunotfound);
        return Response.Success(model);
    }


}
