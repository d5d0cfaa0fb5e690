/*
 * Answers a single-locker read. The caller must hold the ViewLocker permission, or it gets a
 * BadRequest response. Otherwise the lookup goes to a LockerBusiness built for this call, which
 * wraps the injected unit of work, current user and mediator. Its response, including any
 * not-found result, is returned unchanged.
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

namespace IxdaLor.ERP.Application.Handlers.Locker.Queries.GetLocker;

public class GetLockerQueryHandler : IQueryHandler<GetLockerQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetLockerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response<OutputModel>> Handle(GetLockerQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewLocker))
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.DontHavePermission);

        // The business object is created per request from the injected services and is not kept in
        // a field.
        var business = new LockerBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator));
        return await business.FindAsync(request.Id);
    }
}
