/*
 * Builds the preload data for fast menus. It follows the same path as the list query, a view
 * permission check and then FastMenuBusiness.IndexAsync, but it wraps the list in a PreloadModel.
 * Once permission passes, it reports success.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Queries.Preload;

public class PreloadFastMenuQueryHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IMediator mediator) : IQueryHandler<PreloadFastMenuQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IMediator _mediator = mediator;

    public async Task<Response<PreloadModel>> Handle(PreloadFastMenuQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewFastMenu))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var fastMenuBusiness = new Business.FastMenus.FastMenuBusiness(new(_unitOfWork, _currentUser, _mediator));

        // The whole Response is kept here, but only its Model is used below.
        var fastMenusResponse = await fastMenuBusiness.IndexAsync();

        return Response.Success(new PreloadModel
        {
            FastMenus = fastMenusResponse.Model ?? []
        });
    }
}
