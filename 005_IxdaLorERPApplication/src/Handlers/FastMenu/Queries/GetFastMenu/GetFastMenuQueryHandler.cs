/*
 * Returns one fast menu by id. After the view permission check, it builds a FastMenuBusiness for
 * this request from the unit of work, the current user and the mediator. It then returns the
 * Response from that object's FindAsync unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Queries.GetFastMenu;

public class GetFastMenuQueryHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IMediator mediator) : IQueryHandler<GetFastMenuQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IMediator _mediator = mediator;

    public async Task<Response<OutputModel>> Handle(GetFastMenuQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewFastMenu))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        // A new instance is made on each call, and nothing from it is kept on the handler.
        var fastMenuBusiness = new Business.FastMenus.FastMenuBusiness(new(_unitOfWork, _currentUser, _mediator));
        return await fastMenuBusiness.FindAsync(request.Id);
    }
}
