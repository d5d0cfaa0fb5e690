/*
 * Returns the collection of accounts-tree nodes through the query pipeline. The handler bundles
 * the unit of work, the current user and the mediator into ApplicationParameters. It builds a new
 * AccountsTreeBusiness for each request and returns that object's IndexAsync result unchanged. The
 * query carries no parameters, and the cancellation token is not passed on.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountsTree.Queries.GetAccountsTrees
{
    public record GetAccountsTreesQuery : IQuery<ICollection<OutputModel>>;

    public class GetAccountsTreesQueryHandler : IQueryHandler<GetAccountsTreesQuery, ICollection<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetAccountsTreesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response<ICollection<OutputModel>>> Handle(GetAccountsTreesQuery request, CancellationToken cancellationToken)
        {
            // A new business object is built for every request, the same way the single-node query
            // does it.
            var business = new AccountsTreeBusiness(
                new ApplicationParameters(_unitOfWork, _currentUser, _mediator));
            return await business.IndexAsync();
        }
    }
}
