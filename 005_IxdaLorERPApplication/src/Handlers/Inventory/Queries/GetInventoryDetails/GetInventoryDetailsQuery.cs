/*
 * Lists inventory detail rows that match a filter. It reuses the ViewInventory permission from the
 * inventory queries, so anyone who may see inventories may also see their details. The search on
 * the details repository takes only the filter, and its result is wrapped in a success response.
 */
using MediatR;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Queries.GetInventoryDetails
{
    /// <summary>
    /// OutputModel here resolves to the InventoryDetails models namespace, not the Inventorys one
    /// used by the other inventory handlers.
    /// </summary>
    public record GetInventoryDetailsQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;

    public class GetInventoryDetailsQueryHandler : IQueryHandler<GetInventoryDetailsQuery, IEnumerable<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetInventoryDetailsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }
        public async Task<Response<IEnumerable<OutputModel>>> Handle(GetInventoryDetailsQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewInventory))
            {
                return Response.Fail(ResponseState.Unauthorized, Core.Resources.Messages.DontHavePermission);
            }
            return Response.Success(await _unitOfWork.InventoryDetails.SearchAsync( request.Filter));
        }
    }
}
