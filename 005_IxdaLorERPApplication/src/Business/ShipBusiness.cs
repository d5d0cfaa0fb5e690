/*
 * Manages ship records: listing, lookup, create, edit and soft delete. Each operation first asks
 * ShipValidation for a permission check, plus an input check for create and edit, and returns the
 * validator's Response when that check fails. Each write operation changes the Ship entity, passes
 * an event DTO with a sequence number, the current user and the UnitOfWork to PersistAsync, and
 * only then calls CompleteAsync. A UniqueConstraintException raised while committing a create or
 * an edit becomes a Conflict response with Messages.ShipExists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFramework.Exceptions.Common;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Ships.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Ships;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Ships;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public class ShipBusiness : Business
{
    /// <summary>
    /// Built once per instance from the same parameters. After IsCorrectAsync returns false, its
    /// Response property holds the failure that is returned to the caller.
    /// </summary>
    private readonly ShipValidation _validation;

    public ShipBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new ShipValidation(parameters);
    }

    public async Task<Response<ICollection<OutputModel>>> IndexAsync(string? searchTerm = null)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewShip))
            return _validation.Response!;

        var ships = await UnitOfWork.Ships.SearchAsync(searchTerm);
        return Response.Success((ICollection<OutputModel>)ships.ToList());
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddShip))
            return _validation.Response!;

        var ship = new Ship(model.Name, model.Number, model.OwnerName, model.ReferenceNumber, CurrentUser.Id);
        await UnitOfWork.Ships.AddAsync(ship);

        // A new ship's first event uses sequence 1, and SetSequence(1) records that number on the
        // entity so that later edits and deletes continue from it through NextSequence.
        await ship.ToCreatedDto().PersistAsync(
            ship.Id,
            sequence: 1,
            CurrentUser,
            UnitOfWork);
        ship.SetSequence(1);

        // A duplicate that breaks a unique constraint only shows up at commit time. That case
        // returns Conflict instead of letting the exception escape.
        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (UniqueConstraintException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict,
                Messages.ShipExists);
        }

        return Response.SuccessCreate(ship.ToModel());
    }

    public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditShip))
            return _validation.Response!;

        var ship = await UnitOfWork.Ships.FindAsync(id);
        // Soft-deleted ships are reported as not found, the same as missing ones.
        if (ship is null || ship.IsDeleted)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.ShipNotFound);

        // Captured before Modify overwrites it, so the update DTO can carry the previous name.
        var oldName = ship.Name;

        // When nothing differs, the current model is returned with no event and no commit. For the
        // optional fields, null and empty count as equal, and all comparisons are ordinal. For
        // example, a stored Number of null with an input of "" is unchanged, but "Sea" to "sea"
        // counts as a change.
        if (string.Equals(oldName, model.Name, StringComparison.Ordinal) &&
            string.Equals(ship.Number ?? string.Empty, model.Number ?? string.Empty, StringComparison.Ordinal) &&
            string.Equals(ship.OwnerName ?? string.Empty, model.OwnerName ?? string.Empty, StringComparison.Ordinal) &&
            string.Equals(ship.ReferenceNumber ?? string.Empty, model.ReferenceNumber ?? string.Empty, StringComparison.Ordinal))
            return Response.SuccessEdit(ship.ToModel());

        ship.Modify(model.Name, model.Number, model.OwnerName, model.ReferenceNumber, CurrentUser.Id);

        await ship.ToUpdatedDto(oldName).PersistAsync(
            ship.Id,
            ship.NextSequence(),
            CurrentUser,
            UnitOfWork);

        try
        {
            await UnitOfWork.CompleteAsync();
        }
        catch (UniqueConstraintException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict,
                Messages.ShipExists);
        }

        return Response.SuccessEdit(ship.ToModel());
    }

    public async Task<Response> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteShip))
            return _validation.Response!;

        var ship = await UnitOfWork.Ships.FindAsync(id);

        if (ship is null || ship.IsDeleted)
            return Response.Fail(ResponseState.NotFound, Messages.ShipNotFound);

        ship.Remove(CurrentUser.Id);

        await ship.ToDeletedDto().PersistAsync(
            ship.Id,
            ship.NextSequence(),
            CurrentUser,
            UnitOfWork);

        // Unlike create and edit, this commit has no UniqueConstraintException handler, so any
        // exception it raises propagates to the caller.
        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        // Viewing needs only the ViewShip permission. Soft-deleted ships return NotFound here as
        // well.
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewShip))
            return _validation.Response!;

        var ship = await UnitOfWork.Ships.FindAsync(id);
        if (ship is null || ship.IsDeleted)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.ShipNotFound);

        return Response.Success(ship.ToModel());
    }
}
