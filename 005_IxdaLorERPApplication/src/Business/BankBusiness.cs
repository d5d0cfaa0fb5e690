/*
 * Handles listing, creating, renaming, soft-deleting and looking up banks for the current user.
 * Each action first asks BankValidation to check the permission, and the input where one is given,
 * and returns its Response if the check fails. A write changes the entity, persists an event DTO
 * through the same unit of work, and commits both with one CompleteAsync call. Event sequence
 * numbers start at 1 on create and come from NextSequence on later edits and deletes. A
 * unique-constraint violation during save becomes a Conflict result.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Banks.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Bank;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public class BankBusiness : Business
{
    /// <summary>
    /// Built once per instance from the same parameters. After a failed IsCorrectAsync check, its
    /// Response holds the failure result that the caller returns.
    /// </summary>
    private readonly BankValidation _validation;

    public BankBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new BankValidation(parameters);
    }

    public async Task<Response<PreloadModel>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewBank))
        {
            return _validation.Response;
        }

        var items = await UnitOfWork.Banks.SearchAsync(new FilterModel(), AsBank.IgnoreDeleted);

        return Response.Success(new PreloadModel
        {
            Banks = items.ToModels()
        });
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddBank))
        {
            return _validation.Response;
        }

        var entity = new Bank(model.Name, CurrentUser.Id);

        await UnitOfWork.Banks.AddAsync(entity);
        // The created event is written with sequence 1 before saving. SetSequence(1) records the
        // same number on the entity, so later edits and deletes continue from it through
        // NextSequence.
        await entity.ToCreatedDto().PersistAsync<BankCreatedDto>(
            entity.Id, 1, CurrentUser, UnitOfWork, null);
        entity.SetSequence(1);

        // The database enforces name uniqueness at save time. A violation surfaces from
        // CompleteAsync and is returned as Conflict instead of escaping as an exception.
        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (EntityFramework.Exceptions.Common.UniqueConstraintException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.BankExists);
        }

        return Response.SuccessCreate(entity.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditBank))
        {
            return _validation.Response;
        }

        var entity = await UnitOfWork.Banks.FindAsync(id);
        if (entity is null || entity.IsDeleted)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.BankNotFound);
        }

        var previousName = entity.Name;
        // If the name is unchanged, the method returns success without modifying the entity,
        // writing an event or saving, so no sequence number is used. The comparison is
        // case-sensitive, so "Abc" against "ABC" counts as a change.
        if (string.Equals(previousName, model.Name, StringComparison.Ordinal))
        {
            return Response.SuccessEdit(entity.ToModel());
        }

        entity.Modify(model.Name, CurrentUser.Id);
        // The name is captured before Modify, because Modify replaces it on the entity. The
        // updated event receives the old name.
        await entity.ToUpdatedDto(previousName).PersistAsync<BankUpdatedDto>(
            entity.Id, entity.NextSequence(), CurrentUser, UnitOfWork, null);

        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (EntityFramework.Exceptions.Common.UniqueConstraintException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.BankExists);
        }

        return Response.SuccessEdit(entity.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteBank, fromController: true))
        {
            return _validation.Response;
        }

        var entity = await UnitOfWork.Banks.FindAsync(id);
        if (entity is null || entity.IsDeleted)
        {
            return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
        }

        // A bank that is still referenced by payment methods is refused with Unacceptable before
        // anything is changed.
        if (await UnitOfWork.Banks.HasPaymentMethodsAsync(id))
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.BankHasItem);
        }

        entity.Remove(CurrentUser.Id);
        await entity.ToDeletedDto().PersistAsync<BankDeletedDto>(entity.Id, entity.NextSequence(), CurrentUser, UnitOfWork, null);

        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewBank))
        {
            return _validation.Response;
        }

        // A deleted bank is reported as NotFound, the same as a missing one.
        var entity = await UnitOfWork.Banks.FindAsync(id);
        if (entity is null || entity.IsDeleted)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.BankNotFound);
        }

        return Response.Success(entity.ToModel());
    }
}
