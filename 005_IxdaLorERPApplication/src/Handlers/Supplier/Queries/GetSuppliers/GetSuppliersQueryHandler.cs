/*
 * Returns the supplier list after the view-permission check. It runs a search and a count with the
 * caller's filter and the deleted-ignoring option, and it also reads the highest stored supplier
 * number. All three results are packed into one index model.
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

namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSuppliers
{
    public class GetSuppliersQueryHandler : IQueryHandler<GetSuppliersQuery, IndexModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetSuppliersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            this._currentUser = currentUser;
        }



        public async Task<Response<IndexModel>> Handle(GetSuppliersQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewSupplier))
                return Response.Fail<IndexModel>(ResponseState.Unauthorized, Messages.DontHavePermission);

            var suppliers = await _unitOfWork.Suppliers.SearchAsync(request.Filter, AsSupplier.IgnoreDeleted);
            // The count uses the same filter and option as the search, so Count describes the same
            // set that Suppliers is drawn from.
            var count = await _unitOfWork.Suppliers.GetCountAsync(request.Filter, AsSupplier.IgnoreDeleted);

            int maxNumber = await _unitOfWork.Suppliers.GetMaxNumberAsync();
            // MaxNumber is returned as one above the highest stored number, so a stored maximum of
            // 41 yields 42.
            maxNumber = maxNumber + 1;

            return Response.Success(new IndexModel
            {
                Suppliers = suppliers.ToModels().ToList(),
                Count = count,
                MaxNumber = maxNumber,

            });
        }

    }
}
