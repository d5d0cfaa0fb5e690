/*
 * Lists lockers for callers holding the ViewLocker permission. Callers without it get a BadRequest
 * response. LockerBusiness is built from the injected unit of work, current user and mediator. Its
 * IndexAsync response goes back to the caller as it is, so both the list and any failure state
 * come from the business layer.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Lockers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Locker.Queries.GetLockers;

public class GetLockersQueryHandler : IQueryHandler<GetLockersQuery, List<KeyValuePair>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetLockersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response<List<KeyValuePair>>> Handle(GetLockersQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewLocker))
            return Response.Fail<List<KeyValuePair>>(ResponseState.BadRequest, Messages.DontHavePermission);

        var business = new LockerBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator));
        return await business.IndexAsync();
    }
}
