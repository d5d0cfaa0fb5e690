/*
 * Returns account transfers matching a FilterModel through the same
 * AccountTransferBusiness.IndexAsync used by the filter query, but with no permission check and no
 * injected ApplicationParameters. Instead it takes the unit of work, current user and mediator
 * separately and assembles its own parameters for each request.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.AccountTransfers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.GetAccountTransfers
{
#pragma warning disable S6608 // Prefer indexing instead of "Enumerable" methods on types implementing "IList"
    public record GetAccountTransfersQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;

    public class GetAccountTransfersQueryHandler : IQueryHandler<GetAccountTransfersQuery, IEnumerable<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetAccountTransfersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public Task<Response<IEnumerable<OutputModel>>> Handle(GetAccountTransfersQuery request, CancellationToken cancellationToken)
            => new AccountTransferBusiness(new ApplicationParameters(_unitOfWork, _currentUser, _mediator, null, null, null, null, null)).IndexAsync(request.Filter);
    }
#pragma warning restore S6608 // Prefer indexing instead of "Enumerable" methods on types implementing "IList"
}
