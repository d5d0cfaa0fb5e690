/*
 * Answers the customer search by building an ApplicationParameters from the unit of work, the
 * current user and the mediator. It passes that to a new CustomerBusiness, whose SearchAsync does
 * the filtering and builds the result.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Customers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Customer.Queries.GetCustomers
{
    public class GetCustomersQueryHandler : IQueryHandler<GetCustomersQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetCustomersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        /// <summary>
        /// A new business component is built on each call. Its task is returned without await, so
        /// any fault surfaces to the caller's await.
        /// </summary>
        public Task<Response<PreloadModel>> Handle(GetCustomersQuery request, CancellationToken cancellationToken)
        {
            var applicationParameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);
            var businessComponent = new CustomerBusiness(applicationParameters);
            return businessComponent.SearchAsync(request.Filter);
        }
    }
}
