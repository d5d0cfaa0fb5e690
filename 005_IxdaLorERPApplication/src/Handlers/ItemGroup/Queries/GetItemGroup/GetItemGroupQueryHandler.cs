/*
 * Returns one item group by id once the caller holds the view-item-group permission. The lookup is
 * handed to ItemGroupBusiness, built per request from the injected unit of work, current user and
 * mediator.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemGroups;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Queries.GetItemGroup;

public record GetItemGroupQuery(Guid Id) : IQuery<OutputModel>;

public class GetItemGroupQueryHandler : IQueryHandler<GetItemGroupQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetItemGroupQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response<OutputModel>> Handle(GetItemGroupQuery request,CancellationToken cancellationToken)
    {
        // A missing permission gives the NotFound state, the same as the other item group
        // handlers.
        if (!_currentUser.HasPermission(EnumPermission.ViewItemGroup))
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.DontHavePermission);
        
        // The business call's response is returned as-is, including its own not-found or failure
        // states.
        return await new ItemGroupBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator)).FindAsync(request.Id);
    }
}
