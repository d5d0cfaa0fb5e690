using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.AccountsTree;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.AccountsTrees;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business;

/// <summary>
/// شجره حسابات - لیست سطوح حساب ها
/// </summary>
public class AccountsTreeBusiness : Business
{
    private readonly AccountsTreeValidation _validation;

    public AccountsTreeBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new(parameters);
    }

    /// <summary>
    /// نمایش شجره حسابات
    /// </summary>
    /// <returns></returns>
    public async Task<Response<ICollection<OutputModel>>> IndexAsync()
    {
        // اعتبارسنجی کاربر مجاز به عملیات، عضویت در گروه، غیر مسدودی بودن، نال چک
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewAccountTree))
        {
            return _validation.Response;
        }

        // برگشت نتیجه
        return Response.Success((await UnitOfWork.AccountsTrees.GetAccountsTreeAsync()).ToModel());
    }

    /// <summary>
    /// نمایش شجره حسابات
    /// </summary>
    /// <param name="id">شماره گره شاخه</param>
    /// <returns></returns>
    public async Task<Response<OutputModel>> FinAsync(Guid id)
    {
        // اعتبارسنجی کاربر مجاز به عملیات، عضویت در گروه، غیر مسدودی بودن، نال چک
        if (!await _validation.IsCorrectAsync(id, Core.EnumPermission.ViewAccountTree))
        {
            return _validation.Response;
        }

        // برگشت نتیجه
        return Response.Success(_validation.AccountsTree.ToModel());
    }

    /// <summary>
    /// اضافه کردن شاخه زیر مجموعه جدید برای حساب والد
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public async Task<Response<OutputModel>> CreateAsync(Guid parentId, InputModel model)
    {
        // اعتبارسنجی کاربر مجاز به عملیات، عضویت در گروه، غیر مسدودی بودن و مدل
        if (!await _validation.IsCorrectAsync(model, Core.EnumPermission.AddAccountTree))
        {
            return _validation.Response;
        }

        // شاخه والد
        AccountsTree parentAccount = await UnitOfWork.AccountsTrees.FindAsync(parentId, true);

        // بررسی نال چک بودن شاخه والد
        if (parentAccount is null)
        {
            return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.AccountsTreeNotFound);
        }

        // چک وضعیت براساس سطح شش
        if (parentAccount.Level == AccountsTreeLevel.SixthLevel)
        {
            // A child of a sixth-level branch would be a seventh level, which is refused.
            return Response.Fail(Core.Shared.ResponseState.Unacceptable, Messages.UnacceptableAccountsSeventhLevel);
        }

        // شماره های زیر مجموعه های والد
        ICollection<string> parentChilderensNumber = await UnitOfWork.AccountsTrees.GetParentChilderensNumbers(parentId);

        // بررسی تکمیل ظرفیت زیر مجموعه های والد
        if (parentChilderensNumber.Count >= 99)
        {
            // The limit of 99 comes from the two-digit suffix, which only has the values 01 to 99.
            return Response.Fail(ResponseState.Unacceptable, string.Format(Messages.AccountsTreeFull, parentAccount.Name));
        }

        // یافتن اولین شماره آزاد زیر مجموعه والد
        string newAccountTreeNumber = string.Empty;
        // Suffixes 01 to 99 are tried in order and the first unused one is taken, so gaps left by
        // deleted branches are filled first. For example, parent "11" with children "1101" and
        // "1103" gets "1102". The count check above leaves at most 98 children, so at least one of
        // the 99 candidates is always free.
        for (int i = 1; i <= 99; i++)
        {
            // The index is padded to two digits, so 1 becomes "01", and parent "11" yields "1101".
            // Each level therefore adds exactly two characters to the number.
            newAccountTreeNumber = parentAccount.Number + i.ToString().PadLeft(2, '0');
            if (!parentChilderensNumber.Any(n => n == newAccountTreeNumber))
            {
                // Stopping here keeps the first free number. Without the break, the loop would end
                // on the "99" candidate even if that number were taken.
                break;
            }
        }

        // ایجاد کلاس شاخه جدید
        AccountsTree accountTree = new(model.Name, newAccountTreeNumber, true, parentAccount.Nature, parentAccount, true);
        await UnitOfWork.AccountsTrees.AddAsync(accountTree);

        // The creation record always uses sequence 1, and the entity's sequence is set to match it
        // before saving.
        await accountTree.ToCreatedDto().PersistAsync(accountTree.Id, 1, CurrentUser, UnitOfWork);
        accountTree.SetSequence(1);
        // ذخیره تغییرات
        await UnitOfWork.CompleteAsync();

        // برگشت نتیجه
        return Response.SuccessCreate(accountTree.ToModel());
    }

    /// <summary>
    /// ویرایش شاخه
    /// </summary>
    /// <param name="id">شماره گره شاخه</param>
    /// <param name="model"></param>
    /// <returns></returns>
    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, Core.EnumPermission.EditAccountTree))
        {
            return _validation.Response;
        }

        AccountsTree accountTree = await UnitOfWork.AccountsTrees.FindAsync(id);
        if (accountTree is null)
        {
            return Response.Fail(Core.Shared.ResponseState.NotFound, Messages.AccountsTreeNotFound);
        }

        // The name is captured before Modify so the update record can carry both the old and the
        // new name.
        var oldName = accountTree.Name;
        accountTree.Modify(model.Name);
        await accountTree.ToUpdatedDto(oldName).PersistAsync(accountTree.Id, accountTree.NextSequence(), CurrentUser, UnitOfWork);
        // A single save commits the rename and its history record together.
        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit(accountTree.ToModel());
    }

    /// <summary>
    /// حذف شاخه
    /// </summary>
    /// <param name="id">شماره گره شاخه</param>
    /// <returns></returns>
    public async Task<Response<OutputModel>> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(id, Core.EnumPermission.DeleteAccountTree))
        {
            return _validation.Response;
        }

        // Delete works on the branch that the validation already loaded for this id.
        AccountsTree account = _validation.AccountsTree;
        // The checks run in this order and all of them run before RemoveAsync. Base branches,
        // branches with children and branches holding accounts are never removed.
        if (!account.CanDelete)
        {
            return Response.Fail(Core.Shared.ResponseState.Unacceptable, Messages.CannotRemoveBaseAccountTree);
        }

        if (await UnitOfWork.AccountsTrees.HasChilderens(id))
        {
            return Response.Fail(Core.Shared.ResponseState.Unacceptable, Messages.CannotRemoveAccountTree);
        }

        if (await UnitOfWork.AccountsTrees.HasAccounts(id))
        {
            return Response.Fail(Core.Shared.ResponseState.Unacceptable, Messages.CannotRemoveAccountTreeHasAccount);
        }

        await UnitOfWork.AccountsTrees.RemoveAsync(account);
        // The delete record is written after removal but before the save, so both are committed in
        // the same call.
        await account.ToDeletedDto().PersistAsync(account.Id, account.NextSequence(), CurrentUser, UnitOfWork);
        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
