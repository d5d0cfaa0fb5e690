/*
 * Fetches a single marketer by id as an extended output model. Callers need the AddCustomer
 * permission, and missing or soft-deleted marketers are reported as not found.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Queries.GetMarketer
{
    /// <summary>
    /// استعلام جلب مسوّق واحد بواسطة المعرف
    /// </summary>
    public record GetMarketerQuery(Guid Id) : IQuery<ExtendOutputModel>;

    /// <summary>
    /// معالج استعلام جلب مسوّق واحد
    /// </summary>
    public class GetMarketerQueryHandler : IQueryHandler<GetMarketerQuery, ExtendOutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetMarketerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<ExtendOutputModel>> Handle(GetMarketerQuery request,
            CancellationToken cancellationToken)
        {
            // Without AddCustomer the handler returns BadRequest before any lookup is made.
            if (!_currentUser.HasPermission(EnumPermission.AddCustomer))
                return Response.Fail(ResponseState.BadRequest);

            // The second argument true is passed to FindAsync. The result is null-checked below
            // before any member is used.
            var marketer = await _unitOfWork.Marketers.FindAsync(request.Id, true);

            // A soft-deleted row is answered exactly like a missing one: NotFound with the
            // MarketerNotFound message, so callers cannot tell the two apart.
            if (marketer == null || marketer.IsDeleted)
                return Response.Fail(ResponseState.NotFound, 
                    Messages.MarketerNotFound);

            return Response.Success(marketer.ToExtendModel());
        }
    }
}
