/*
 * Answers a request for one group by its Guid. Each call builds a new GroupBusiness from the
 * injected unit of work, current user and mediator, then returns the Response from its FindAsync
 * unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Group;

namespace IxdaLor.ERP.Application.Handlers.Group.Queries.GetGroup;

public class GetGroupQueryHandler : IQueryHandler<GetGroupQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetGroupQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Core.Shared.Response<OutputModel>> Handle(GetGroupQuery request, CancellationToken cancellationToken)
    {
        // The business object is created on every call rather than kept in a field, so it lives
        // only for this one request.
        var business = new GroupBusiness(new Application.ApplicationParameters(_unitOfWork, _currentUser, _mediator));
        return await business.FindAsync(request.Id);
    }
}
