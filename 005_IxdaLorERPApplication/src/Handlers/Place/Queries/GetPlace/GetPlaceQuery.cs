/*
 * Returns one place by id to a caller who holds the view-place permission, and wraps either the
 * mapped model or a failure state in a Response. The permission check runs before any repository
 * access, so a forbidden caller never triggers a lookup. A missing id gives NotFound rather than
 * an exception.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Queries.GetPlace
{
    public sealed record GetPlaceQuery(Guid Id) : IQuery<OutputModel>;

    public class GetPlaceQueryHandler : IQueryHandler<GetPlaceQuery, OutputModel>
    {
        IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetPlaceQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<OutputModel>> Handle(GetPlaceQuery request, CancellationToken cancellationToken)
        {

            if (!_currentUser.HasPermission(EnumPermission.ViewPlace))
            {
                return Response<OutputModel>.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
            }

            // The second argument is passed as true; a null result here is the only not-found
            // path.
            var place = await _unitOfWork.Places.FindAsync(request.Id,true);
            if (place == null)
            {
                return Response<OutputModel>.Fail(ResponseState.NotFound, Messages.CountryNotFound);

            }
            // ToModel runs only on an entity that passed the null check above.
            return Response<OutputModel>.Success(place.ToModel());
        }
    }
}
