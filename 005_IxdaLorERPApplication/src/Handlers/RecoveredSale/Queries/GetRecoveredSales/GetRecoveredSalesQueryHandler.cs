/*
 * Lists recovered sales through the same IndexAsync call as the filter handler, but takes its unit
 * of work, current user and mediator directly instead of a prepared ApplicationParameters. It
 * builds its own ApplicationParameters from those three services and passes null for the other
 * five constructor arguments. It makes no permission check of its own and returns the business
 * task without awaiting it.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.GetRecoveredSales;

public class GetRecoveredSalesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator) : IQueryHandler<GetRecoveredSalesQuery, IEnumerable<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IMediator _mediator = mediator;

    public Task<Response<IEnumerable<OutputModel>>> Handle(GetRecoveredSalesQuery request, CancellationToken cancellationToken)
    {
        // Only the first three ApplicationParameters arguments are set here, so any business path
        // that needs the five null ones receives null.
        return new RecoveredSaleBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator, null, null, null, null, null), null).IndexAsync(request.Filter);
    }
}
