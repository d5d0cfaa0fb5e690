/*
 * Serves the paged marketer listing by handing the filter to MarketerBusiness.IndexAsync. The
 * business object is built from the unit of work, current user and mediator, so any checks and
 * mapping happen there.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business.Marketers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Queries.GetMarketers
{
    /// <summary>
    /// استعلام جلب قائمة المسوّقين مع تصفح
    /// </summary>
    public record GetMarketersQuery(FilterModel Filter) :
        IQuery<PaginationModel<OutputModel>>;

    /// <summary>
    /// معالج استعلام جلب قائمة المسوّقين
    /// </summary>
    public class GetMarketersQueryHandler :
        IQueryHandler<GetMarketersQuery, PaginationModel<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        /// <summary>
        /// Held only to pass into the business object's context, together with the other two
        /// dependencies.
        /// </summary>
        private readonly MediatR.IMediator _mediator;

        public GetMarketersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, MediatR.IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public Task<Response<PaginationModel<OutputModel>>> Handle(GetMarketersQuery request, CancellationToken cancellationToken)
        {
            // A fresh business object is created per request. The Task from IndexAsync is returned
            // without awaiting, so its result and any exception pass straight to the caller.
            return new MarketerBusiness(new(_unitOfWork, _currentUser, _mediator)).IndexAsync(request.Filter);
        }
    }
}
