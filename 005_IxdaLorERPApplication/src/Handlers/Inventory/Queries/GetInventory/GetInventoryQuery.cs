/*
 * Fetches a single inventory by its Guid for users holding ViewInventory. After the permission
 * check, the handler looks the entity up through the unit of work. A missing row becomes a
 * NotFound failure; otherwise the entity is mapped to its output model with ToModel.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Queries.GetInventory
{
    public record GetInventoryQuery(Guid Id) : IQuery<OutputModel>;

    public class GetInventoryQueryHandler : IQueryHandler<GetInventoryQuery, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetInventoryQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }
        public async Task<Response<OutputModel>> Handle(GetInventoryQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewInventory))
            {
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
            }
            // The lookup result is declared nullable, so the null check below must stay ahead of
            // the ToModel call.
            Core.Entities.Inventory? entity = await _unitOfWork.Inventory.FindAsync(request.Id, true);
            if (entity is null)
            {
                // Unauthorized and NotFound are separate states, so a caller can tell a denied
                // request from an unknown Id.
                return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
            }
            return Response.Success(entity.ToModel());
        }
    }
}
