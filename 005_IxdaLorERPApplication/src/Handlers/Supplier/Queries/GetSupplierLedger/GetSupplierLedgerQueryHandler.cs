/*
 * Builds a supplier's ledger for a date range once the caller is shown to have supplier view
 * permission. The supplier is looked up first, so an unknown id fails as NotFound. Its account id
 * then drives the repository's ledger query.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplierLedger
{
    public class GetSupplierLedgerQueryHandler : IQueryHandler<GetSupplierLedgerQuery, SupplierLedgerResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetSupplierLedgerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            this._currentUser = currentUser;
        }

        public async Task<Response<SupplierLedgerResult>> Handle(GetSupplierLedgerQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewSupplier))
                return Response.Fail<SupplierLedgerResult>(ResponseState.Unauthorized, Messages.DontHavePermission);

            // Only the supplier's existence and AccountId are used here, so this lookup passes
            // false where the single-supplier query passes true.
            var supplier = await _unitOfWork.Suppliers.FindAsync(request.SupplierId, false);
            if (supplier is null)
                return Response.Fail<SupplierLedgerResult>(ResponseState.NotFound, Messages.SupplierNotFound);

            // The filter's SupplierId field takes the supplier's AccountId, not the request's
            // SupplierId, so the ledger is fetched by account. The dates pass through unchanged.
            var filter = new FilterModel
            {
                SupplierId = supplier.AccountId,
                StartDate = request.StartDate,
                EndDate = request.EndDate
            };
            var ledger = await _unitOfWork.Suppliers.GetSupplierLedgerAsync(filter);

            return Response.Success(ledger);
        }
    }
}
