/*
 * Gathers the data an inventory adjustment screen needs before a new entry is made: the current
 * user's department inventories as key/value pairs and the next adjustment number. A user without
 * the view right gets an Unauthorized failure with the no-permission message. The inventory list
 * gets one extra entry, and the number is the repository's last number plus one.
 */
using IxdaLor.ERP.Core.Models.ItemDamages;
using System.Threading;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.Preload
{
    public record PreloadInventoryAdjustmentQuery() : IQuery<PreloadModel>;

    public class PreloadInventoryAdjustmentQueryHandler : IQueryHandler<PreloadInventoryAdjustmentQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        public PreloadInventoryAdjustmentQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }
        public async Task<Response<PreloadModel>> Handle(PreloadInventoryAdjustmentQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewInventoryAdjustment))
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
            // Inventories are limited to the current user's department and projected to key/value
            // pairs.
            var inventorys = await _unitOfWork.Inventory.GetAllAsync<KeyValuePair>(_currentUser.DepartmentId, Core.Extensions.GeneralExtentions.AsInventory.KeyValuePair);
            var Namber= await _unitOfWork.ItemDamages.GetLastInventoryAdjustmentNumberAsync();
            // Added after the department inventories, so this Guid.Empty entry ends up last in the
            // list; Guid.Empty marks it as a choice that is not a real inventory.
            inventorys.Add(new KeyValuePair() { Key = Guid.Empty , Value="الكل"});
            // The number is proposed, not reserved: if the last stored number is 41, the screen is
            // offered 42.
            return Response.Success(new PreloadModel() { Inventorys = inventorys, Namber = Namber + 1 });
        }
    }
}
