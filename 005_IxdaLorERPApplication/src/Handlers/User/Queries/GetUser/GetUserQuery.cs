/*
 * Answers a single-user lookup by id. The handler first checks the caller's ViewUser permission,
 * then loads the user through the unit of work and maps it to an output model. Failures come back
 * as Forbidden or NotFound responses rather than exceptions.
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

namespace IxdaLor.ERP.Application.Handlers.User.Queries.GetUser;

public record GetUserQuery(Guid Id) : IQuery<OutputModel>;

public class GetUserQueryHandler : IQueryHandler<GetUserQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetUserQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<OutputModel>> Handle(GetUserQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewUser))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        var user = await _unitOfWork.Users.FindAsync(request.Id, true);

        // Soft-deleted users (IsDelete set) are reported as NotFound, the same as a missing row,
        // so callers cannot tell the two apart.
        if (user == null || user.IsDelete)
            return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

        return Response.Success(user.ToModel());
    }
}
