/*
 * Builds the preload payload for item group screens. After the same view permission check, it
 * lists all item groups through ItemGroupBusiness.IndexAsync and wraps them in a PreloadModel.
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

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Queries.Preload;

/// <summary>
/// Holds no data; the handler loads everything.
/// </summary>
public class PreloadItemGroupQuery : IQuery<PreloadModel>
{
    public PreloadItemGroupQuery()
    {}
}

public class PreloadItemGroupQueryHandler : IQueryHandler<PreloadItemGroupQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public PreloadItemGroupQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response<PreloadModel>> Handle(PreloadItemGroupQuery request,CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewItemGroup))
            return Response.Fail<PreloadModel>(ResponseState.NotFound, Messages.DontHavePermission);

        var itemGroup = await new ItemGroupBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator)).IndexAsync();

        // A null Model from IndexAsync becomes an empty list, so this handler reports success even
        // then instead of passing on the business response's state.
        return Response.Success(new PreloadModel() { ItemGroups = itemGroup.Model ?? new() });
    }
}
