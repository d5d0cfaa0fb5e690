/*
 * Loads the preload data for one category by Id. After the ViewCategory permission check it hands
 * the request's Id to CategoryBusiness.FindAsync and returns that response unchanged.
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

namespace IxdaLor.ERP.Application.Handlers.Category.Queries.GetCategoryPreload
{
    /// <summary>
    /// Id names the category whose preload is requested; it is passed on as is, with no check for
    /// an empty Guid here.
    /// </summary>
    public record GetCategoryPreloadQuery(Guid Id) : IQuery<PreloadModel>;
    public class GetCategoryPreloadQueryHandler : IQueryHandler<GetCategoryPreloadQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public GetCategoryPreloadQueryHandler(IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response<PreloadModel>> Handle(GetCategoryPreloadQuery request, CancellationToken cancellationToken)
        {
            // The permission check comes first, so a forbidden user never reaches the lookup and
            // gets Forbidden whether or not the Id exists.
            if (!_currentUser.HasPermission(EnumPermission.ViewCategory))
                return Response.Fail(ResponseState.Forbidden);

            var parameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);

            var business = new CategoryBusiness(parameters);

            // FindAsync decides what is returned for an Id that matches no category.
            return await business.FindAsync(request.Id);
        }

    }
}
