/*
 * Manages treasuries, each backed by its own ledger account created under accounts-tree node
 * 10201. Every operation first passes a permission check in TreasuryValidation. Writes are staged
 * on the shared UnitOfWork and committed once by CompleteAsync at the end of the method. Create,
 * edit and delete persist change events for both the account and the treasury with increasing
 * sequence numbers. ChangeAvailabilityAsync moves the in-use flag from one treasury to another.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Treasury;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Extensions.Treasury;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.Treasury;

public class TreasuryBusiness : Business
{
    private readonly TreasuryValidation _validation;

    public TreasuryBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new TreasuryValidation(parameters);
    }

    /// <summary>
    /// Lists treasuries projected straight to OutputModel, skipping deleted ones; only the view
    /// permission is checked, no input model.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewTreasury))
            return _validation.Response!;

        return Response.Success(
            await UnitOfWork.Treasuries.SearchAsync<OutputModel>(
                AsTreasury.Model,
                AsTreasury.IgnoreDeleted)
        );
    }
    
    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddTreasury))
            return _validation.Response!;
        
        // Every new treasury account hangs under tree node 10201 as an active treasury-type
        // account named after the treasury.
        AccountData accountData = new()
        {
            AccountsTreeNumber = "10201",
            Name = model.Name,
            AccountType = AccountType.Treasury,
            IsActive = true
        };

        AccountsTree? accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
        // The next child number is the value from GetChildAccountNumbersAsync plus one, taken from
        // the node found by number just above.
        int lastNumber = await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree!.Id) + 1;

        // The suffix is padded to five digits, so 99999 is the largest that fits; 100000 would
        // lengthen the account number.
        if (lastNumber > 99999) return Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);

        // Example: node number 10201 with a result of 41 gives lastNumber 42 and account number
        // "1020100042".
        string accountNumber = accountTree.Number + lastNumber.ToString().PadLeft(5, '0');

        Account? account = new(
            name      : accountData.Name,
            number    : accountNumber,
            type      : accountData.AccountType,
            isActive  : accountData.IsActive,
            accountsTree: accountTree,
            baseCurrency: await UnitOfWork.Currencies.GetBaseCurrencyAsync()
        );
        
        if (account is null)
            return Response.Fail(ResponseState.Conflict, Messages.AccountsTreeIsFull);


        Core.Entities.Treasuries.Treasury treasury = new(
            account: account,
            createdBy: CurrentUser.Id
        );
        
        await UnitOfWork.Treasuries.AddAsync(treasury);

        // ── 9. حفظ حدث الحساب في outbox ─────────────────────────────────
        await account.ToCreatedDto().PersistAsync(account.Id, 1, CurrentUser, UnitOfWork);
        // A new account's first event carries sequence 1, so the entity's counter is set to match,
        // letting later NextSequence calls continue from it.
        account.SetSequence(1);

        // ── 10. حفظ حدث الخزينة + تعيين الفرع ───────────────────────────
        // الفرع مأخوذ من الجلسة الحالية
        if (!CurrentUser.CurrentBranchId.HasValue)
            return Response.Fail(ResponseState.Conflict,
                "لا فرع تشغيل محدَّد لإنشاء الخزينة");

        // The branch check above runs after the treasury was added and the account event
        // persisted, but failing it returns before CompleteAsync, so this method commits nothing.
        treasury.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

        await treasury.ToCreatedDto().PersistAsync(
            treasury.Id, 1, CurrentUser, UnitOfWork);
        treasury.SetSequence(1);
        
        // One commit saves the account, the treasury and both creation events together.
        await UnitOfWork.CompleteAsync();
        
        return Response.SuccessCreate(treasury.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditTreasury))
            return _validation.Response!;

        var treasury = await UnitOfWork.Treasuries.FindAsync(id);
        if (treasury is null)
            return Response.Fail(ResponseState.NotFound, Messages.TreasuryNotFound);

        // The old name is read before Modify so both update events can carry the previous name
        // alongside the new one.
        var oldName = treasury.Account.Name;
        treasury.Account.Modify(model.Name, default);

        // NextSequence continues the counter that creation started at 1; the account and treasury
        // each keep their own sequence.
        await treasury.Account.ToUpdatedDto(oldName)
                            .PersistAsync(treasury.Account.Id,
                                          treasury.Account.NextSequence(),
                                          CurrentUser, UnitOfWork);
        
        await treasury.ToUpdatedDto(oldName)
                      .PersistAsync(treasury.Id, treasury.NextSequence(),
                                    CurrentUser, UnitOfWork);
        
        await UnitOfWork.CompleteAsync();
        
        return Response.SuccessEdit(treasury.ToModel());
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewTreasury))
            return _validation.Response!;

        Core.Entities.Treasuries.Treasury? treasury = await UnitOfWork.Treasuries.FindAsync(id);
        if (treasury is null)
            return Response.Fail(ResponseState.NotFound, Messages.TreasuryNotFound);

        return Response.Success(treasury.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteTreasury))
            return _validation.Response!;

        Core.Entities.Treasuries.Treasury? treasury = await UnitOfWork.Treasuries.FindAsync(id, true);

        if (treasury is null)
            return Response.Fail(ResponseState.NotFound, Messages.TreasuryNotFound);

        // A treasury marked unavailable is in use and cannot be deleted; nothing has been changed
        // yet at this point.
        if (!treasury.IsAvailable)
            return Response.Fail(ResponseState.Conflict, Messages.TreasuryInUse);

        // The account is disabled rather than removed, the treasury is removed by the current
        // user, then a disabled event and a deleted event are persisted and committed in one step.
        treasury.Account.Disable();
        treasury.Remove(CurrentUser.Id);

        await treasury.Account
                        .ToDisabledDto()
                        .PersistAsync(treasury.Account.Id,
                                    treasury.Account.NextSequence(),
                                    CurrentUser, UnitOfWork);

        await treasury.ToDeletedDto()
                        .PersistAsync(treasury.Id, treasury.NextSequence(),
                                    CurrentUser, UnitOfWork);
        
        await UnitOfWork.CompleteAsync();
        
        return Response.SuccessDelete();
    }
    
    public async Task<Response<OutputModel>> ChangeAvailabilityAsync(Guid oldId, Guid newId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditTreasury))
            return _validation.Response!;

        // 1. Reset old treasury availability
        if (oldId != default)
        {
            // A default oldId means there is nothing to release, and an old id that is not found
            // is ignored rather than failing the call.
            Core.Entities.Treasuries.Treasury? oldTreasury = await UnitOfWork.Treasuries.FindAsync(oldId);
            oldTreasury?.ChangeAvailability(true, updatedBy: CurrentUser.Id);
        }

        // 2. Check and set new treasury
        Core.Entities.Treasuries.Treasury? newTreasury = await UnitOfWork.Treasuries.FindAsync(newId);

        if (newTreasury is null)
            return Response.Fail(ResponseState.NotFound, Messages.TreasuryNotFound);

        if (!newTreasury.IsAvailable)
            return Response.Fail(ResponseState.Conflict, Messages.TreasuryNotAvailable);
  
        newTreasury.ChangeAvailability(false, CurrentUser.Id);
        
        // Releasing the old treasury and claiming the new one commit together; if the new one is
        // missing or unavailable, the method returns first, so this call does not save the old
        // release.
        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit(newTreasury.ToModel());
    }
}
