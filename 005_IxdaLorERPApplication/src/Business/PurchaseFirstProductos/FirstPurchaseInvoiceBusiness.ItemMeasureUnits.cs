/*
 * Returns an item's measure units as models, but only after the caller passes the view permission
 * check for first-purchase products.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.PurchaseFirstProductos
{
    public partial class FirstPurchaseInvoiceBusiness : Business
    {
        public async Task<Response<ICollection<ItemMeasureUnitModel>>> GetItemMeasureUnitsByItemIdAsync(Guid itemId)
        {
            // On a failed check, the validator's own response is cast and returned, so the unit
            // query never runs.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseFirstProductos, false))
                return (Response<ICollection<ItemMeasureUnitModel>>)_validation.Response;

            // Units are loaded by item id, converted to models and copied into a new list before
            // being wrapped as a success.
            return Response.Success<ICollection<ItemMeasureUnitModel>>(new List<ItemMeasureUnitModel>((await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(itemId)).ToMeasureUnitModels()));
        }
    }
}
