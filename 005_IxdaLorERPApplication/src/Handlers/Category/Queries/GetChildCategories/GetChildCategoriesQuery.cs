/*
 * Returns the child categories of a given parent as key-value pairs. It follows the same pattern
 * as the other category queries: a permission check, then a CategoryBusiness built from the
 * injected services.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemComponent.Category;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Category.Queries.GetChildCategories
{
    /// <summary>
    /// ParentId is nullable and is forwarded unchanged, including null, to GetChildCategoryAsync.
    /// </summary>
    public record GetChildCategoriesQuery(Guid? ParentId) : IQuery<List<KeyValuePair>>;
    public class GetChildCategoriesQueryHandler : IQueryHandler<GetChildCategoriesQuery, List<KeyValuePair>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetChildCategoriesQueryHandler(IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response<List<KeyValuePair>>> Handle(GetChildCategoriesQuery request, CancellationToken cancellationToken)
        {
            // Without ViewCategory the caller gets Forbidden and no categories are read.
            if (!_currentUser.HasPermission(EnumPermission.ViewCategory))
                return Response.Fail(ResponseState.Forbidden);

            var parameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);

            var business = new CategoryBusiness(parameters);

            // The business result already has the Response<List<KeyValuePair>> type, so it is
            // returned without mapping.
            return await business.GetChildCategoryAsync(request.ParentId);
        }

    }
}
