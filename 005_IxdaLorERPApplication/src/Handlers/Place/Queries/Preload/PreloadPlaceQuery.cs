/*
 * Gathers in one response every place of each type, as full models for countries, cities,
 * locations and streets, plus key-value pairs for countries, cities and locations to use as parent
 * choices. The caller must hold the view-place permission, which is checked before any query.
 * Seven repository calls run one after another, each awaited before the next starts, and their
 * lists go into the matching PreloadModel properties.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Queries.Preload
{
    /// <summary>
    /// Carries no data; the request type alone selects this handler.
    /// </summary>
    public class PreloadPlaceQuery : IQuery<PreloadModel>
    {
    }
    public class PreloadPlaceQueryHandler : IQueryHandler<PreloadPlaceQuery, PreloadModel>
    {
        IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public PreloadPlaceQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }
        public async Task<Response<PreloadModel>> Handle(PreloadPlaceQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewPlace))
            {
                return Response<PreloadModel>.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
            }
            // Countries and cities are each read twice, once per output shape, because GetAllAsync
            // applies a single mapping delegate per call.
            List<OutputModel> countries = await _unitOfWork.Places.GetAllAsync<OutputModel>(PlaceType.Country, (Core.Entities.Places.Place c) => c.ToModel());
            List<OutputModel> cities = await _unitOfWork.Places.GetAllAsync<OutputModel>(PlaceType.City, (Core.Entities.Places.Place c) => c.ToModel());
            List<OutputModel> locations = await _unitOfWork.Places.GetAllAsync<OutputModel>(PlaceType.Location, (Core.Entities.Places.Place c) => c.ToModel());
            List<OutputModel> streets = await _unitOfWork.Places.GetAllAsync<OutputModel>(PlaceType.Street, (Core.Entities.Places.Place c) => c.ToModel());
            // Streets get no key-value list here; only countries, cities and locations are loaded
            // as pairs.
            List<Core.Shared.KeyValuePair> parentCountries = await _unitOfWork.Places.GetAllAsync<Core.Shared.KeyValuePair>(PlaceType.Country, (Core.Entities.Places.Place c) => c.ToKeyValuePair());
            List<Core.Shared.KeyValuePair> parentCities = await _unitOfWork.Places.GetAllAsync<Core.Shared.KeyValuePair>(PlaceType.City, (Core.Entities.Places.Place c) => c.ToKeyValuePair());
            List<Core.Shared.KeyValuePair> parentLocations = await _unitOfWork.Places.GetAllAsync<Core.Shared.KeyValuePair>(PlaceType.Location, (Core.Entities.Places.Place c) => c.ToKeyValuePair());
            // ParentPlace is filled from the city pairs and ParentLocation from the location
            // pairs, while ParentCountry takes the country pairs.
            return Response<PreloadModel>.Success(new PreloadModel
            {
                Countrys = countries,
                Citys = cities,
                Location = locations,
                Street = streets,
                ParentCountry = parentCountries,
                ParentLocation = parentLocations,
                ParentPlace = parentCities
            });
        }
    }
}
