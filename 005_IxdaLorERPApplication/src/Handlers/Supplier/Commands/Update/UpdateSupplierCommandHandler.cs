/*
 * Edits a supplier and its account. After the EditSupplier permission check it loads the supplier
 * by Id and resolves the street place. It then changes the account's name and active flag, applies
 * the remaining fields to the supplier, publishes one supplier Updated event and saves. Entity
 * Framework Core save errors come back as a Conflict response instead of an exception.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.Update;

public class UpdateSupplierCommandHandler : ICommandHandler<UpdateSupplierCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateSupplierCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }
    public async Task<Response<OutputModel>> Handle
        (UpdateSupplierCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditSupplier))
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var supplier = await _unitOfWork.Suppliers.FindAsync(request.Id, true);

        if (supplier == null)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.SupplierNotFound);
        }

        var place = await _unitOfWork.Places.FindByTypeAsync(request.Input.StreetId, PlaceType.Street);

        if (place == null)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.StreetNotFound);
        }

        // The old account name is read before Modify overwrites it, so ToUpdatedDto can be given
        // the previous name alongside the new one.
        var previousName = supplier.Account.Name;
        supplier.Account.Modify(request.Input.Name, request.Input.IsActive);

        supplier.Modify(
            place,
            request.Input.EnglishName,
            request.Input.OwnarName,
            request.Input.Number,
            request.Input.PhoneNumber,
            request.Input.SecondPhoneNumber,
            request.Input.Classification,
            request.Input.Email,
            request.Input.StartDate,
            request.Input.Note,
            _currentUser.Id);

        // The event is published before CompleteAsync, so this call has already run when the save
        // below fails and returns Conflict.
        await _eventPublisher.PublishAsync(
            supplier.ToUpdatedDto(previousName),
            supplier.Id,
            supplier.NextSequence(),
            cancellationToken);

        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Conflict, Messages.SupplierNotFound);
        }
        catch (DbUpdateException)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Conflict, Messages.SupplierNotFound);
        }

        // This success path is reached only after the save completes without an Entity Framework
        // Core update error.
        return Response.SuccessEdit(supplier.ToModel());

    }
}
