/*
 * Returns one accounts-tree node by id through the query pipeline. The handler bundles the unit of
 * work, the current user and the mediator into ApplicationParameters. It builds a new
 * AccountsTreeBusiness for each request and returns whatever that object's FinAsync gives for the
 * requested id. The cancellation token is not passed on.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountsTree.Queries.GetAccountsTree
{
    public record GetAccountsTreeQuery(Guid Id) : IQuery<OutputModel>;

    public class GetAccountsTreeQueryHandler : IQueryHandler<GetAccountsTreeQuery, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetAccountsTreeQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response<OutputModel>> Handle(GetAccountsTreeQuery request, CancellationToken cancellationToken)
        {
            // A new business object is created on every call, so nothing is kept on it between
            // requests.
            var business = new AccountsTreeBusiness(
                new ApplicationParameters(_unitOfWork, _currentUser, _mediator));
            return await business.FinAsync(request.Id);
        }
    }
}
