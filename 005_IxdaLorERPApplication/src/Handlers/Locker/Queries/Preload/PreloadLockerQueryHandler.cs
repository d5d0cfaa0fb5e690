/*
 * Builds the preload model for locker screens after a ViewLocker permission check. It reuses
 * LockerBusiness.IndexAsync for the locker list and wraps that list in a PreloadModel. The result
 * is always reported as success once the permission check passes.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Lockers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Locker.Queries.Preload;

public class PreloadLockerQueryHandler : IQueryHandler<PreloadLockerQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public PreloadLockerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response<PreloadModel>> Handle(PreloadLockerQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewLocker))
            return Response.Fail<PreloadModel>(ResponseState.BadRequest, Messages.DontHavePermission);

        var business = new LockerBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator));
        var lockerResponse = await business.IndexAsync();

        // A null Model from IndexAsync becomes an empty list. Any failure state or message from
        // that call is therefore dropped, and the caller gets success with no lockers.
        var model = new PreloadModel
        {
            Lockers = lockerResponse.Model ?? new List<Core.Shared.KeyValuePair>()
        };

        return Response.Success(model);
    }
}
