/*
 * Lists treasuries by delegating to the treasury business logic's IndexAsync and returning its
 * response as is.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business.Treasury;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Shared;

using AppParams = IxdaLor.ERP.Application.Application.ApplicationParameters;

namespace IxdaLor.ERP.Application.Handlers.Treasury.Queries.GetTreasuries;

public class GetTreasuriesQueryHandler : IQueryHandler<GetTreasuriesQuery, IEnumerable<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetTreasuriesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    /// <summary>
    /// The business object gets application parameters built from the injected unit of work,
    /// current user and mediator, with null for the five remaining parameters. A new instance is
    /// created for each request.
    /// </summary>
    public Task<Response<IEnumerable<OutputModel>>> Handle(GetTreasuriesQuery request, CancellationToken cancellationToken) => new TreasuryBusiness(new AppParams(_unitOfWork, _currentUser, _mediator, null, null, null, null, null)).IndexAsync();
}
