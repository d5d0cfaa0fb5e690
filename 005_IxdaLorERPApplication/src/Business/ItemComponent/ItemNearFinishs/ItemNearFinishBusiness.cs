/*
 * Returns the list of items that are near finishing in the current user's branch, after a ViewItem
 * permission check; if the check fails, the validator's response is returned instead.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.ItemNearFinishs;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.ItemComponent.ItemNearFinishs
{
    public class ItemNearFinishBusiness : Business
    {
        private ItemNearFinishValidation _validation;
        public ItemNearFinishBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new ItemNearFinishValidation(parameters);
        }

        public async Task<Response<ICollection<ItemNearFinishModel>>> GetItemNearFinishAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;
            // Scoped to CurrentUser.CurrentBranchId, so rows from other branches are not part of
            // the result.
            var inventory = await UnitOfWork.InventoryDetails.GetItemNearFinishAsync(CurrentUser.CurrentBranchId);
            return Response.Success<ICollection<ItemNearFinishModel>>(inventory.ToList());
        }
    }
}
