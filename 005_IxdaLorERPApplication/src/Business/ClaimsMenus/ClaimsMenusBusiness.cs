/*
 * Handles the business operations for claims menus and the claim detail rows they hold, from
 * listing and searching through creating, editing, deleting and moving details between menus.
 * Every public method runs a permission check through the shared validation object first and
 * returns its response unchanged when the check fails. Methods that change data stage entity
 * changes and a user log entry on the unit of work, then call CompleteAsync once, so the change
 * and its log entry are committed together. The current user's id, taken once at construction, is
 * stamped on every log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.ClaimsMenus;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.ClaimsMenus;
using IxdaLor.ERP.Core.Models.ClaimsMenus;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using ClaimsMenuSupplierSearchType = IxdaLor.ERP.Core.Models.Enums.ClaimsMenuSupplierSearchType;

namespace IxdaLor.ERP.Application.Business.ClaimsMenus;

public class ClaimsMenusBusiness : Business
{

    /// <summary>
    /// Holds the result of the last check; after a failed IsCorrectAsync call its Response is what
    /// the method returns.
    /// </summary>
    private readonly ClaimsMenuValidation _validation;
    /// <summary>
    /// Taken from the current user when the business object is built and used as the author of each
    /// UserLog written here.
    /// </summary>
    private readonly Guid _userId;

    public ClaimsMenusBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new ClaimsMenuValidation(parameters);
        _userId = parameters.CurrentUser.Id;
    }


    public async Task<Response<List<OutputModel>>> IndexAsync()
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.ViewClaimsMenu))
            return _validation.Response;

        var result = await UnitOfWork.ClaimsMenus
            .GetCalimsMenuAsync(AsClaimsMenu.Model);

        return Response.Success(result);
    }


    public async Task<Response<List<OutputModel>>> SearchAcync(FilterModel model)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.ViewClaimsMenu))
            return _validation.Response;

        // The search can return one row per matching detail, so several rows can share a menu Id;
        // grouping by Id and keeping the first row leaves one entry per menu.
        var result = (await UnitOfWork.ClaimsMenuDetails.SearchAcync(model, AsClaimsMenu.ModelClaimsMenuDetail))
            .GroupBy(c => c.Id)
            .Select(c => c.FirstOrDefault())
            .ToList();

        return Response.Success(result);
    }


    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {

        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddClaimsMenu))
            return _validation.Response;

        // The value returned here is passed straight to the new menu as its number; it is not
        // incremented in this method.
        var number = await UnitOfWork.ClaimsMenus.GetLastClaimsMenuNumberAsync();

        var ClaimsMenus = new Core.Entities.ClaimsMenus.ClaimsMenu(number, model.Date, model.FromHour, model.ToHour, model.Value);

        await UnitOfWork.ClaimsMenus.AddAsync(ClaimsMenus);


        // Only the menu and the log are staged before the single CompleteAsync call, so neither is
        // saved without the other.
        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Add,
            string.Format(Messages.InsertMessageNumber, "مطالبة", ClaimsMenus.Number)));

        await UnitOfWork.CompleteAsync();


        return Response.SuccessCreate(ClaimsMenus.ToModel());
    }


    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {

        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditClaimsMenu))
            return _validation.Response;

        var ClaimsMenus = await UnitOfWork.ClaimsMenus.FindAsync(id, false);

        if (ClaimsMenus == null)
            return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        // A menu that already has detail rows is refused with a NotFound state and the CannotEdit
        // message, so its date, hours and value can only change while it is empty.
        var ClaimActive = await UnitOfWork.ClaimsMenuDetails.GetDetailsByClaimsMenusId(id);
        if (ClaimActive.Count > 0)
        {
            return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.CannotEditClaimsMenusItHaveDetails);
        }

        ClaimsMenus.Modify(model.Date, model.FromHour, model.ToHour, model.Value);



        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Edit,
            string.Format(Messages.UpdateMessageNumber, "مطالبة", ClaimsMenus.Number)));

        await UnitOfWork.CompleteAsync();


        return Response.SuccessEdit(ClaimsMenus.ToModel());
    }


    public async Task<Response> EditValueAsync(Guid claimId, decimal value)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.ChangeValueClaim))
            return _validation.Response;

        var ClaimsMenusItem = await UnitOfWork.ClaimsMenuDetails.FindAsync(claimId, false);

        if (ClaimsMenusItem == null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        // The value is read before Modify so the log message can show both the previous and the
        // new amount.
        var oldValue = ClaimsMenusItem.Value;

        ClaimsMenusItem.Modify(value);



        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Edit,
            string.Format(Messages.UpdateMessageValue, "مطالبة مورد", ClaimsMenusItem.Number, oldValue, value)));


        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit();
    }


    public async Task<Response<bool>> ChangeStatusAsync(Guid claimId)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.ChangeStatusClaim))
            return _validation.Response;

        var ClaimsMenusItem = await UnitOfWork.ClaimsMenuDetails.FindAsync(claimId, false);

        if (ClaimsMenusItem == null)
            return Response<bool>.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);


        // Status is flipped, not set, so two calls in a row return the detail to its first state.
        var newStatus = !ClaimsMenusItem.Status;

        // The message is chosen from the new status: a detail whose Status was false becomes true
        // and is logged with the accept text, and a true one becomes false and is logged with the
        // un-accept text.
        var message = newStatus ? string.Format(Messages.UpdateMessageAccept, "مطالبة مورد", ClaimsMenusItem.Number)
            : string.Format(Messages.UpdateMessageUnAccept, "مطالبة مورد", ClaimsMenusItem.Number);

        ClaimsMenusItem.Modify(newStatus);


        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Edit,
            message));


        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit(newStatus);
    }



    /// <summary>
    /// Moves one claim detail to the menu whose number is one above its current menu, copying its
    /// number, value and supplier account into a new detail and removing the original.
    /// </summary>
    public async Task<Response> MigrationClaimAsync(Guid claimId)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.MigrationClaim))
            return _validation.Response;

        var Claim = await UnitOfWork.ClaimsMenuDetails.FindAsync(claimId);

        if (Claim == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);
        }

        // Only the menu numbered exactly one higher is considered; if there is none, for example
        // when the detail sits in menu 7 and no menu 8 exists, the move is refused and nothing
        // changes.
        var ClaimsMenu = await UnitOfWork.ClaimsMenus.GetClaimMenuByNumber(number: Claim.ClaimsMenu.Number + 1);

        if (ClaimsMenu == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.NoClimToTransfareSupplier);
        }

        var oldClaimNumber = Claim.ClaimsMenu.Number;

        var newClaimNumber = ClaimsMenu.Number;

        // The new detail is built fresh and attached to the target menu through Modify rather than
        // reusing the tracked original.
        List<ClaimsMenuDetail> ClaimsMenusItems = [];

        ClaimsMenusItems.Add(new ClaimsMenuDetail(Claim.Number, Claim.Value, Claim.SupplierAccount));

        ClaimsMenu.Modify(ClaimsMenusItems);

        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Edit,
            string.Format(Messages.TransfareMessage, "مورد", "مطالبة", oldClaimNumber, "مطالبة", newClaimNumber)));

        // The removal is staged after the copy and log, and all three are committed by the one
        // CompleteAsync call that follows.
        await UnitOfWork.ClaimsMenuDetails.RemoveAsync(Claim);
        await UnitOfWork.CompleteAsync();

        return Response.Success(Messages.TransfareSuccessed);
    }


    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.ViewClaimsMenu))
            return _validation.Response;

        var ClaimsMenus = await UnitOfWork.ClaimsMenus.FindAsync(id);

        if (ClaimsMenus == null)
            return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        return Response.Success(ClaimsMenus.ToModel());
    }



    public async Task<Response> DeleteAsync(Guid id)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteClaimsMenu))
            return _validation.Response;

        var ClaimsMenus = await UnitOfWork.ClaimsMenus.FindAsync(id, false);

        if (ClaimsMenus == null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        // The menu is removed without a check for existing detail rows here, unlike EditAsync.
        await UnitOfWork.ClaimsMenus.RemoveAsync(ClaimsMenus);

        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Delete,
            string.Format(Messages.DeleteMessageNumber, "مطالبة", ClaimsMenus.Number)));

        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }

    public async Task<Response> DeleteClaimFromClaimsMenusAsync(Guid iClaimsMenuId, Guid ClaimsMenuDetailId)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteClaim))
            return _validation.Response;

        // The menu is only loaded to confirm that it exists; the detail row is then looked up by
        // its own id.
        var ClaimsMenusDetail = await UnitOfWork.ClaimsMenus.FindAsync(iClaimsMenuId, false);

        if (ClaimsMenusDetail == null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        var ClaimsMenusItem = await UnitOfWork.ClaimsMenuDetails.FindAsync(ClaimsMenuDetailId, false);

        if (ClaimsMenusItem == null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        await UnitOfWork.ClaimsMenuDetails.RemoveAsync(ClaimsMenusItem);

        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Delete,
            string.Format(Messages.DeleteClaimsMenuDetailFromClaimsMenu, ClaimsMenusItem.Number)));

        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }

    /// <summary>
    /// Guarded by the add permission, since this lookup serves menu creation; a null result from
    /// the repository becomes a NotFound response.
    /// </summary>
    public async Task<Response<KeyValuePair>> GetSupplierAsync(ClaimsMenuSupplierSearchType searchType, int number)
    {


        if (!await _validation.IsCorrectAsync(EnumPermission.AddClaimsMenu))
            return _validation.Response;

        var supplier = await UnitOfWork.ClaimsMenus.GetSupplierAsync(searchType, number);

        if (supplier == null)
            return Response.Fail(ResponseState.NotFound, Messages.SupplierNotExist);

        return Response.Success(supplier);
    }

    public async Task<Response<List<Core.Models.ClaimsMenuDetails.OutputModel>>> GetItemsByClaimsMenusId(Guid id)
    {


        if (!await _validation.IsCorrectAsync(EnumPermission.ViewClaimsMenu))
            return _validation.Response;

        var listItem = await UnitOfWork.ClaimsMenuDetails.GetDetailsByClaimsMenusId(id);
        // A null list gives NotFound, while an empty list is returned as a successful empty
        // result.
        if (listItem == null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);

        return Response.Success(listItem);
    }


    /// <summary>
    /// Adds a batch of claim details to an existing menu, numbering them in sequence and resolving
    /// each supplier account before any are attached.
    /// </summary>
    public async Task<Response> CreateClaimsMenusAsync(List<Core.Models.ClaimsMenuDetails.InputModel> clims, Guid claimsMenuId)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.AddClaimsMenu))
            return _validation.Response;

        var claimsMenu = await UnitOfWork.ClaimsMenus
            .FindAsync(claimsMenuId, false);


        if (claimsMenu == null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);


        List<ClaimsMenuDetail> claimsMenuItems = [];


        // Numbering starts at this value and rises by one per input item: if it returns 10 and
        // three items are sent, they get 10, 11 and 12.
        var number = await UnitOfWork.ClaimsMenuDetails.GetLastClaimsMenuDetailNumberAsync();

        foreach (var clim in clims)
        {
            var supplier = await UnitOfWork.Accounts.FindAsync(clim.SupplierAccountId);

            // Returning here happens before Modify and CompleteAsync, so the details built so far
            // in the loop are dropped and the menu is left unchanged.
            if (supplier == null)
                return Response.Fail(ResponseState.NotFound, Messages.SupplierNotFound);


            claimsMenuItems.Add(new ClaimsMenuDetail(number, clim.Value, supplier));

            number++;
        }

        // An empty input list still reaches this call and still writes an add log entry for the
        // menu.
        claimsMenu.Modify(claimsMenuItems);

        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, LogProcessType.Add,
            string.Format(Messages.AddClaimInClaimsMenus, claimsMenu.Number)));

        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate();
    }

}
