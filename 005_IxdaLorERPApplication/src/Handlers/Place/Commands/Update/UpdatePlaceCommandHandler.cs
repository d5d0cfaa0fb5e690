/*
 * Renames a place and, for places other than countries, reattaches it to a parent of the type one
 * level up, then records an updated event and saves. Permission and existence are checked first.
 * The input field read for the name depends on the stored place type, not on anything in the
 * input. Concurrency failures and other database update failures during the save are returned as
 * Conflict responses instead of propagating.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Places.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.Update;
public class UpdatePlaceCommandHandler(IUnitOfWork unitOfWork,
                                       ICurrentUser currentUser,
                                       IEventPublisher eventPublisher)
    : ICommandHandler<UpdatePlaceCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;
    public async Task<Response<OutputModel>> Handle(UpdatePlaceCommand request,
                                                    CancellationToken cancellationToken)
    {
        // Permission is checked before the lookup, so an unknown id still yields Forbidden for a
        // caller without EditPlace.
        if (!_currentUser.HasPermission(EnumPermission.EditPlace))
        {
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var place = await _unitOfWork.Places
                                    .FindAsync(request.Id);

        if (place is null)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CountryNotFound);
        }

        // Captured before Modify runs, so ToUpdatedDto receives the name the place had before this
        // change.
        var oldName = place.Name;
        var input = request.Input;

        string? name = GetPlaceName(input, place.PlaceType);

        // Countries sit at the top level with no parent, so only their name changes.
        if (place.PlaceType is PlaceType.Country)
        {
            place.Modify(name);
        }
        else
        {
            // The parent id comes from the input field one level up and must match a place of
            // exactly that type. For example, a city looks up input.CountryId as a Country. Any
            // other type gives null.
            var parent = place.PlaceType switch
            {
                PlaceType.City => await _unitOfWork.Places.FindByTypeAsync(input.CountryId, PlaceType.Country),
                PlaceType.Location => await _unitOfWork.Places.FindByTypeAsync(input.CityId, PlaceType.City),
                PlaceType.Street => await _unitOfWork.Places.FindByTypeAsync(input.LocationId, PlaceType.Location),
                _ => null
            };

            // A missing parent, or one of the wrong type, returns NotFound with a message for the
            // parent level. Modify has not run at this point, so the place is unchanged.
            if (parent is null)
            {
                return Response.Fail<OutputModel>(ResponseState.NotFound, place.PlaceType switch
                {
                    PlaceType.City => Messages.CountryNotFound,
                    PlaceType.Location => Messages.CityNotFound,
                    PlaceType.Street => Messages.LocationNotFound,
                    _ => Messages.CountryNotFound,
                });
            }

            place.Modify(name, parent);
        }

        // The event is stored in the same unit of work as the change; if the save fails, neither is
        // stored.
        await _eventPublisher.PublishAsync(place.ToUpdatedDto(oldName),
                                          place.Id,
                                          place.NextSequence(),
                                          cancellationToken);
        // DbUpdateConcurrencyException derives from DbUpdateException, so it has to be caught
        // first. Otherwise the second clause would be unreachable and the code would not compile.
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.CountryNotFound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.CountryNotFound);
        }

        // Returns the place as modified in memory, converted to an output model.
        return Response.SuccessEdit(place.ToModel());
    }

    /// <summary>
    /// Picks the input field that holds the name for a given place type. Types not listed give an
    /// empty string.
    /// </summary>
    private static string GetPlaceName(InputModel input,
                                       PlaceType type)
    {
        return type switch
        {
            PlaceType.Country => input.CountryName,
            PlaceType.City => input.CityName,
            PlaceType.Location => input.LocationyName,
            PlaceType.Street => input.StreetName,
            _ => string.Empty,
        };
    }
}
