/*
 * Offers listing, create, edit, find and delete operations for origen numbers. Each one first runs
 * the validation object against a permission, plus the input for writes, and returns its Response
 * on failure. A write stages the entity change and a created, updated or deleted DTO through the
 * shared unit of work. The DTO carries the entity id, a sequence number and the current user, and
 * CompleteAsync commits both together.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Validations.OrigenNumbers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Events;

namespace IxdaLor.ERP.Application.Business.OrigenNumbers;

public class OrigenNumberBusiness : Business
{
    /// <summary>
    /// After a failed IsCorrectAsync this object holds the failure Response that every method hands
    /// back unchanged.
    /// </summary>
    private readonly OrigenNumberValidation _validation;

    public OrigenNumberBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new OrigenNumberValidation(parameters);
    }

    public async Task<Response<List<KeyValuePair>>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewOrigenNumber)) return _validation.Response;

        return Response.Success(await UnitOfWork.OrigenNumbers.GetAllAsync(AsOrigenNumber.KeyValuePair));
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddOrigenNumber)) return _validation.Response;

        var origenNumber = new OrigenNumber(model.Name, CurrentUser.Id);
        await UnitOfWork.OrigenNumbers.AddAsync(origenNumber);
        // The creation record is written with sequence 1, and SetSequence(1L) then stores that
        // same value on the entity to keep it in step with the record.
        await origenNumber.ToCreatedDto()
            .PersistAsync(origenNumber.Id, 1L, CurrentUser, UnitOfWork);
        origenNumber.SetSequence(1L);
        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate(origenNumber.ToModel());
    }

    public async Task<Response<KeyValuePair>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditOrigenNumber)) return _validation.Response;

        var origenNumber = await UnitOfWork.OrigenNumbers.FindAsync(id, true);

        if (origenNumber is null) return Response.Fail(ResponseState.NotFound, Messages.OrigenNumbernotfound);

        // An ordinal comparison means an identical name returns success with no write and no
        // record, while a case-only change such as "abc" to "Abc" counts as an edit.
        if (string.Equals(origenNumber.Name, model.Name, StringComparison.Ordinal)) return Response.SuccessEdit(origenNumber.ToKeyValuePair());

        // The old name is captured before Modify overwrites it, and a null name becomes an empty
        // string for the update record.
        var originName = origenNumber.Name ?? string.Empty;

        origenNumber.Modify(model.Name, CurrentUser.Id);
        await origenNumber.ToUpdatedDto(originName)
            .PersistAsync(origenNumber.Id, origenNumber.NextSequence(), CurrentUser,UnitOfWork);
        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit(origenNumber.ToKeyValuePair());
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewOrigenNumber)) return _validation.Response;

        var origenNumber = await UnitOfWork.OrigenNumbers.FindAsync(id, true);

        if (origenNumber is null) return Response.Fail(ResponseState.NotFound, Messages.OrigenNumbernotfound);

        return Response.Success(origenNumber.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteOrigenNumber)) return _validation.Response;

        var origenNumber = await UnitOfWork.OrigenNumbers.FindAsync(id, true);

        if (origenNumber is null)
            return Response.Fail(ResponseState.NotFound, Messages.OrigenNumbernotfound);

        var hasItem = await UnitOfWork.OrigenNumbers.HasItemAsync(id);

        // A found entry that still has items is refused as Forbidden, so nothing is removed or
        // recorded.
        if (hasItem) return Response.Fail(ResponseState.Forbidden, Messages.OrigenNumberHasItem);

        await UnitOfWork.OrigenNumbers.RemoveAsync(origenNumber!);
        // The removal and the deletion record are staged together and committed by the single
        // CompleteAsync below.
        await origenNumber.ToDeletedDto()
            .PersistAsync(origenNumber.Id, origenNumber.NextSequence(), CurrentUser, UnitOfWork);
        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
