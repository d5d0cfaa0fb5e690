/*
 * Handles the query for the category listing preload. It checks that the current user may view
 * categories, then builds a CategoryBusiness from the unit of work, user and mediator and returns
 * its IndexAsync result unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemComponent.Category;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Category.Queries.GetCategoriesPreload
{
    public record GetCategoriesPreloadQuery : IQuery<PreloadModel>;
    public class GetCategoriesPreloadQueryHandler : IQueryHandler<GetCategoriesPreloadQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetCategoriesPreloadQueryHandler(IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response<PreloadModel>> Handle(GetCategoriesPreloadQuery request, CancellationToken cancellationToken)
        {
            // Users without ViewCategory get a Forbidden response, and no business object is
            // created or queried.
            if (!_currentUser.HasPermission(EnumPermission.ViewCategory))
                return Response.Fail(ResponseState.Forbidden);

            // Bundles the injected services so CategoryBusiness works on the same unit of work and
            // user as this request.
            var parameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);

            var business = new CategoryBusiness(parameters);

            return await business.IndexAsync();
        }

    }
}
