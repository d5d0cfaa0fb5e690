/*
 * Answers a single-supplier request by checking the caller's view permission, loading the supplier
 * through the unit of work and mapping it to the output model. Each failure comes back as a failed
 * response with a state and a message instead of an exception.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;


namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplier
{
    public class GetSupplierQueryHandler : IQueryHandler<GetSupplierQuery, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetSupplierQueryHandler(

            IUnitOfWork unitOfWork,



            ICurrentUser currentUser
        )
        {
            _unitOfWork = unitOfWork;

            this._currentUser = currentUser;
        }

        public async Task<Response<OutputModel>> Handle(GetSupplierQuery request, CancellationToken cancellationToken)
        {

            // The permission check runs before any database read, so an unauthorized caller learns
            // nothing about whether the id exists.
            if (!_currentUser.HasPermission(EnumPermission.ViewSupplier))
                return Response.Fail<OutputModel>(ResponseState.Unauthorized, Messages.DontHavePermission);

            // The account and the place chain are loaded with it, as ToModel reads them.
            var supplier = await _unitOfWork.Suppliers.FindAsync(request.Id, true);

            // An unknown id yields NotFound rather than an empty success.
            if (supplier is null)
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.SupplierNotFound);

            return Response.Success(supplier.ToModel());
        }
    }

}
