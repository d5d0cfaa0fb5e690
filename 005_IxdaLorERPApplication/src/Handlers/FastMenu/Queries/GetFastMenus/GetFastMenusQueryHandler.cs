/*
 * Lists fast menus. Once the view permission passes, a FastMenuBusiness built per request from the
 * same three dependencies produces the list through IndexAsync, and its Response is returned as
 * is.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Queries.GetFastMenus;

public class GetFastMenusQueryHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IMediator mediator) : IQueryHandler<GetFastMenusQuery, List<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IMediator _mediator = mediator;

    public async Task<Response<List<OutputModel>>> Handle(GetFastMenusQuery request, CancellationToken cancellationToken)
    {
        // Without view permission the list is never loaded, and a Forbidden failure is returned
        // instead.
        if (!_currentUser.HasPermission(EnumPermission.ViewFastMenu))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var fastMenuBusiness = new Business.FastMenus.FastMenuBusiness(new(_unitOfWork, _currentUser, _mediator));
        return await fastMenuBusiness.IndexAsync();
    }
}
