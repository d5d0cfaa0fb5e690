/*
 * Returns a paged, filtered list of marketers. Callers need the AddCustomer permission; without it
 * the handler answers with a BadRequest failure and does no repository lookup.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Queries.Filter
{
    /// <summary>
    /// استعلام فلترة المسوّقين مع الترقيم
    /// </summary>
    public record FilterMarketerQuery(FilterModel Filter) :
        IQuery<PaginationModel<OutputModel>>;

    /// <summary>
    /// معالج استعلام فلترة المسوّقين
    /// </summary>
    public class FilterMarketerQueryHandler :
        IQueryHandler<FilterMarketerQuery, PaginationModel<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public FilterMarketerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<PaginationModel<OutputModel>>> Handle(
            FilterMarketerQuery request,
            CancellationToken cancellationToken)
        {
            // The gate uses AddCustomer rather than a marketer-specific permission, and a refusal
            // is reported as BadRequest.
            if (!_currentUser.HasPermission(EnumPermission.AddCustomer))
                return Response.Fail(ResponseState.BadRequest);

            // The repository applies the caller's filter together with the AsMarketer projection
            // and deleted-record rule. The resulting page is wrapped as a success even when it
            // holds no items.
            return Response.Success(await _unitOfWork.Marketers.SearchAsync(
                request.Filter,
                AsMarketer.Model,
                AsMarketer.IgnoreDeleted));
        }
    }
}
