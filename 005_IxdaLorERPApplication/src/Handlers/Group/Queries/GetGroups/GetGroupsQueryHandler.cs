/*
 * Lists groups as KeyValuePair items by passing the work to GroupBusiness.IndexAsync and returning
 * its result unchanged. The handler builds an ApplicationParameters from its unit of work, current
 * user and mediator, leaving the other five arguments null, and makes no permission check of its
 * own.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Group.Queries.GetGroups;

public class GetGroupsQueryHandler: IQueryHandler<GetGroupsQuery, List<Core.Shared.KeyValuePair>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetGroupsQueryHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser, 
        IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response<List<Core.Shared.KeyValuePair>>> Handle(GetGroupsQuery request, CancellationToken cancellationToken)
    {
        // A new ApplicationParameters and GroupBusiness are built on every call, so this handler
        // keeps nothing between requests.
        var applicationParameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator, null, null, null, null, null);
        var business = new GroupBusiness(applicationParameters);
        return await business.IndexAsync();
    }
}
