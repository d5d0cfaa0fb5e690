/*
 * Returns every non-deleted user as key/value pairs, after the same ViewUser permission check the
 * other user queries use. The query carries no parameters, so nothing is filtered or paged here.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.User.Queries.GetUsers;

public record GetUsersQuery : IQuery<List<KeyValuePair>>;

public class GetUsersQueryHandler : IQueryHandler<GetUsersQuery, List<KeyValuePair>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetUsersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<List<KeyValuePair>>> Handle(GetUsersQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewUser))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        // AsUser.IgnoreDeleted is the filter and AsUser.KeyValuePairModel the projection. ToList
        // materialises the sequence so the response holds a concrete List rather than a deferred
        // query.
        var result = (await _unitOfWork.Users.SearchAsync(AsUser.KeyValuePairModel, AsUser.IgnoreDeleted)).ToList();

        return Response.Success(result);
    }
}
