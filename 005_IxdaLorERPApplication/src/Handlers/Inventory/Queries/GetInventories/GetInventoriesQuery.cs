/*
 * Handles a request for a filtered list of inventories, gated by the ViewInventory permission. The
 * handler checks the current user first. Only then does it ask the unit of work's inventory
 * repository to search with the request's filter, and it wraps the results in a success response.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Queries.GetInventories
{
    /// <summary>
    /// Carries only the caller's filter, which is passed unchanged to the repository search.
    /// </summary>
    public record GetInventoriesQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;

    public class GetInventoriesQueryHandler : IQueryHandler<GetInventoriesQuery, IEnumerable<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetInventoriesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }
        public async Task<Response<IEnumerable<OutputModel>>> Handle(GetInventoriesQuery request, CancellationToken cancellationToken)
        {
            // The check comes before any data access, so a user without the permission gets an
            // Unauthorized failure and no query runs.
            if (!_currentUser.HasPermission(EnumPermission.ViewInventory))
            {
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
            }
            return Response.Success(await _unitOfWork.Inventory.SearchAsync(
                request.Filter,
                AsInventory.Model,
                AsInventory.IgnoreDeleted));
        }
    }
}
