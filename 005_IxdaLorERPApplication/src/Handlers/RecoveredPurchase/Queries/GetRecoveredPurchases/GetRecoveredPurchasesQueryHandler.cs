/*
 * Answers the list query by calling IndexAsync on a RecoveredPurchaseBusiness, the same business
 * method the filter handler uses, and returns its task directly.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business.RecoveredPurchases;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.GetRecoveredPurchases;

public class GetRecoveredPurchasesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator) : IQueryHandler<GetRecoveredPurchasesQuery, ICollection<OutputModel>>
{
    public Task<Response<ICollection<OutputModel>>> Handle(GetRecoveredPurchasesQuery request, CancellationToken cancellationToken)
    {
        // ApplicationParameters is assembled here from the separately injected unit of work,
        // current user and mediator, in the constructor's argument order, rather than being
        // injected whole.
        var parameters = new ApplicationParameters(unitOfWork, currentUser, mediator);
        var business = new RecoveredPurchaseBusiness(parameters);

        return business.IndexAsync(request.Filter);
    }
}
