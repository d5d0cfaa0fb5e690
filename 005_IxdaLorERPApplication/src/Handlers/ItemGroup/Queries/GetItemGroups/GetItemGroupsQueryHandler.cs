/*
 * Lists item groups for callers who have the ViewItemGroup permission; other callers get an
 * Unauthorized failure before any business object is built. For each request, the handler bundles
 * its unit of work, current user and possibly null mediator into ApplicationParameters. It passes
 * these to a new ItemGroupBusiness and returns whatever IndexAsync produces, unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemGroups;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Domains.Settings;


namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Queries.GetItemGroups
{
    public class GetItemGroupsQueryHandler : IQueryHandler<GetItemGroupsQuery, List<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        /// <summary>
        /// Declared nullable, so the handler can be constructed without a mediator; the value is
        /// passed on as is.
        /// </summary>
        private readonly IMediator? _mediator;




        public GetItemGroupsQueryHandler(
                        IUnitOfWork unitOfWork,
                        ICurrentUser currentUser,
                        IMediator? mediator

            )
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }
        public async Task<Response<List<OutputModel>>> Handle(GetItemGroupsQuery request, CancellationToken cancellationToken)
        {
            var permission = _currentUser.HasPermission(EnumPermission.ViewItemGroup);
            if (!permission)
                return Core.Shared.Response.Fail<List<OutputModel>>(ResponseState.Unauthorized, Messages.DontHavePermission);

            var parameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);
            // The business object is created on each call rather than injected, so it always uses
            // this request's unit of work and user.
            var _itemGroupBusiness = new ItemGroupBusiness(parameters);

            return await _itemGroupBusiness.IndexAsync();
        }
    }
}
