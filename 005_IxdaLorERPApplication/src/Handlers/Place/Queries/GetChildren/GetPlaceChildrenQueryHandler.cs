/*
 * Lists the places belonging to a parent as key-value pairs, for callers holding ViewPlace
 * permission. Without that permission the handler returns Forbidden and never queries. The
 * repository receives the parent id and a static projection that converts each place model with
 * ToKeyValuePair. An empty list still yields a success response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Queries.GetChildren;
public class GetPlaceChildrenQueryHandler(IUnitOfWork unitOfWork,
                                          ICurrentUser currentUser)
    : IQueryHandler<GetPlaceChildrenQuery, List<KeyValuePair>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<Response<List<KeyValuePair>>> Handle(GetPlaceChildrenQuery request,
                                                           CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(Core.EnumPermission.ViewPlace))
        {
            return Response.Fail<List<KeyValuePair>>(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        // The projection lambda is static, so it captures nothing and cannot reach handler state.
        var places = await _unitOfWork.Places
                                      .GetAllAsync<KeyValuePair>(request.ParentId,
                                                                 static model => model.ToKeyValuePair());

        return Response.Success(places);
    }
}
