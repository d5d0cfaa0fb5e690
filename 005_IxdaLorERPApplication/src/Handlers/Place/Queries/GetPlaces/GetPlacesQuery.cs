/*
 * Searches places of one type by a name filter for callers with the view-place permission. Each
 * entity is mapped to an output model through the delegate passed to the repository's SearchAsync,
 * and the resulting sequence is returned wrapped in a success Response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Queries.GetPlaces
{
    public sealed record GetPlacesQuery(FilterModel Filter, PlaceType Type) : IQuery<IEnumerable<OutputModel>>;

    public class GetPlacesQueryHandler : IQueryHandler<GetPlacesQuery, IEnumerable<OutputModel>>
    {
        IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetPlacesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<IEnumerable<OutputModel>>> Handle(GetPlacesQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewPlace))
            {
                return Response<IEnumerable<OutputModel>>.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
            }
            // Filter must not be null, because its Name is read directly. The mapping lambda is
            // handed to the repository, so the conversion to OutputModel happens inside
            // SearchAsync rather than here.
            return Response<IEnumerable<OutputModel>>.Success(await _unitOfWork.Places.SearchAsync<OutputModel>(request.Filter.Name, request.Type, (Core.Entities.Places.Place c) => c.ToModel()));
        }
    }
}
