/*
 * Gathers the inventory list and the departments into one response. After the ViewInventory check,
 * the handler searches inventories with a fresh default filter, then loads departments as
 * key-value pairs. Both results are packed into a PreloadModel.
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
using IxdaLor.ERP.Core.Extensions.Departments;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Queries.Preload
{
    /// <summary>
    /// Has no members; the request exists only to route to this handler.
    /// </summary>
    public class PreloadInventoryQuery() : IQuery<PreloadModel>;

    public class PreloadInventoryQueryHandler : IQueryHandler<PreloadInventoryQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public PreloadInventoryQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<PreloadModel>> Handle(PreloadInventoryQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewInventory))
            {
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
            }

            // A new FilterModel carries no caller criteria, so the result is whatever the
            // repository returns for a default filter. The explicit OutputModel type argument
            // fixes the element type of the list.
            var inventories = await _unitOfWork.Inventory.SearchAsync<OutputModel>(
                new FilterModel(),
                AsInventory.Model,
                AsInventory.IgnoreDeleted);

            // Awaited after the inventory search, so the two queries run one after the other on
            // the same unit of work.
            var departments = await _unitOfWork.Departments.GetAllAsync(
                AsDepartment.KeyValuePair);

            return Response.Success(new PreloadModel 
            { 
                Inventory = inventories, 
                Departments = departments 
            });
        }
    }
}
