/*
 * Creates a place in a four-level hierarchy of Country, City, Location and Street, where every
 * level except Country is attached to a parent of the level above. After a permission check and a
 * duplicate check on the whole input, the handler picks the name field that matches the place type
 * and loads the parent where one is needed. It then adds the entity, publishes a Created event
 * with sequence 1, and commits both with one CompleteAsync.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Places.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.Create
{
    public class CreatePlaceCommandHandler : ICommandHandler<CreatePlaceCommand, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public CreatePlaceCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response<OutputModel>> Handle(CreatePlaceCommand request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.AddPlace))
                return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);

            // The duplicate check runs before any parent lookup, so a duplicate input fails with
            // BadRequest even when its parent id is unknown.
            if (await _unitOfWork.Places.IsExistAsync(request.Input))
                return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.PlaceExist);

            var input = request.Input;
            var placeType = input.PlaceType;
            var name = GetPlaceName(input, placeType);

            Core.Entities.Places.Place place;

            if (placeType == Core.Models.Enums.Place.PlaceType.Country)
            {
                place = new Core.Entities.Places.Place(name, placeType);
            }
            else
            {
                // Only the id field for the level directly above is used, with that parent's type
                // passed along: a City reads CountryId, a Location reads CityId, a Street reads
                // LocationId.
                var parent = placeType switch
                {
                    Core.Models.Enums.Place.PlaceType.City => await _unitOfWork.Places.FindByTypeAsync(input.CountryId, Core.Models.Enums.Place.PlaceType.Country),
                    Core.Models.Enums.Place.PlaceType.Location => await _unitOfWork.Places.FindByTypeAsync(input.CityId, Core.Models.Enums.Place.PlaceType.City),
                    Core.Models.Enums.Place.PlaceType.Street => await _unitOfWork.Places.FindByTypeAsync(input.LocationId, Core.Models.Enums.Place.PlaceType.Location),
                    _ => null
                };

                // A type outside the four listed gets a null parent and so fails here with
                // NotFound and the country message.
                if (parent == null)
                    return Response.Fail<OutputModel>(ResponseState.NotFound, placeType switch
                    {
                        Core.Models.Enums.Place.PlaceType.City => Messages.CountryNotFound,
                        Core.Models.Enums.Place.PlaceType.Location => Messages.CityNotFound,
                        Core.Models.Enums.Place.PlaceType.Street => Messages.LocationNotFound,
                        _ => Messages.CountryNotFound
                    });

                place = new Core.Entities.Places.Place(name, placeType, parent);
            }

            await _unitOfWork.Places.AddAsync(place);

            // نشر الحدث في نفس الـ Transaction
            await _eventPublisher.PublishAsync(
                payload: place.ToCreatedDto(),
                aggregateId: place.Id,
                sequence: 1,
                cancellationToken: cancellationToken);

            // Sets the entity's own sequence to 1 so the saved row agrees with the event just
            // published.
            place.SetSequence(1);

            await _unitOfWork.CompleteAsync();

            // Responds with the created status through SuccessCreate and the entity mapped by
            // ToModel.
            return Response.SuccessCreate(place.ToModel());
        }

        /// <summary>
        /// Returns the name field for the given type; any other type gives an empty string.
        /// </summary>
        private static string GetPlaceName(InputModel input, Core.Models.Enums.Place.PlaceType type)
        {
            return type switch
            {
                Core.Models.Enums.Place.PlaceType.Country => input.CountryName,
                Core.Models.Enums.Place.PlaceType.City => input.CityName,
                Core.Models.Enums.Place.PlaceType.Location => input.LocationyName,
                Core.Models.Enums.Place.PlaceType.Street => input.StreetName,
                _ => string.Empty
            };
        }
    }
}
