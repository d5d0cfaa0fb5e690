/*
 * Deletes a place after checking permission, existence, that it has no child places and that it
 * has no items, then records a deleted event and saves. Each failed check returns a failed
 * response with a state and a message, and stops before anything is removed. CompleteAsync runs
 * last, after both the removal and the event call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Places.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.Delete;
public class DeletePlaceCommandHandler(IUnitOfWork unitOfWork,
                                       ICurrentUser currentUser,
                                       IEventPublisher eventPublisher)
    : ICommandHandler<DeletePlaceCommand>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;

    public async Task<Response> Handle(DeletePlaceCommand request,
                                       CancellationToken cancellationToken)
    {
        // Permission is checked before any lookup, so a caller without DeletePlace gets Forbidden
        // even for an id that does not exist.
        if (!_currentUser.HasPermission(EnumPermission.DeletePlace))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var place = await _unitOfWork.Places
                                     .FindAsync(request.Id);

        if (place is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CountryNotFound);
        }

        // A place with any child places is refused. The message follows the place's type, and any
        // type other than country, city or location falls back to the street message.
        if (place.Childrens.Any())
        {
            return Response.Fail(ResponseState.Unacceptable, place.PlaceType switch
            {
                Core.Models.Enums.Place.PlaceType.Country => Messages.CannotRemoveCountry,
                Core.Models.Enums.Place.PlaceType.City => Messages.CannotRemoveCity,
                Core.Models.Enums.Place.PlaceType.Location => Messages.CannotRemoveLocation,
                _ => Messages.CannotRemoveStreet,
            });
        }

        // Items attached to the place also block removal. This check queries the repository by id
        // rather than reading the loaded entity.
        if (await _unitOfWork.Places.HasItemAsync(request.Id))
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.PlaceHasItem);
        }

        await _unitOfWork.Places.RemoveAsync(place);

        // The event is built from the removed place and stored by the same save as the removal, so
        // a failed save stores neither.
        await _eventPublisher.PublishAsync(place.ToDeletedDto(), 
                                          place.Id,
                                          place.NextSequence(),
                                          cancellationToken);

        await _unitOfWork.CompleteAsync();

        // Reached only when every check passed and the save completed without throwing.
        return Response.SuccessDelete();
    }
}
