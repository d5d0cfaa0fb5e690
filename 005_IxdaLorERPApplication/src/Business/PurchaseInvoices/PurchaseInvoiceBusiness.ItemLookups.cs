/*
 * Each method is a read-only lookup for purchase invoices. It first checks the caller's permission
 * through the shared validation object. If that check fails, it returns that object's response
 * cast to the method's result type. Otherwise it fetches data from the unit of work and wraps it
 * in a success response. The item and invoice lookups turn a null result into a not-found failure,
 * while the measure-unit and price lookups pass their data through without a null check.
 */
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices;

public partial class PurchaseInvoiceBusiness : Business
{
    public async Task<Response<MeasureUnitWQuntityImportModel>> GetItemByBarCodeOrItemOrIdNameAsync(Guid id, string barcode, string name)
    {
        var valid = await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice);
        if (!valid)
        {
            // The cast relies on the response left on _validation by the permission check just
            // above.
            return (Response<MeasureUnitWQuntityImportModel>)_validation.Response;
        }

        // Fetch the item based on the barcode
        var item = await UnitOfWork.Item.GetItemByBarCodeOrItemOrIdNameAsync(id, barcode, name, AsItem.ImportModel);

        // A missing item is reported as NotFound rather than as a success carrying a null value.
        if (item is null)
        {
            return (Response<MeasureUnitWQuntityImportModel>)Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);
        }

        return Response.Success(item);
    }

    public async Task<Response<PricesItemMeasuerUnits?>> GetPricesMeasureUnitsByItemId(Guid itemId)
    {
        var valid = await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice);
        if (!valid)
        {
            return (Response<PricesItemMeasuerUnits?>)_validation.Response;
        }

        // No null check follows, so a missing item still yields success, and the nullable result
        // type allows the value to be null.
        var itemMeasureUnitPrice = await UnitOfWork.ItemMeasureUnit.GetPricesMeasureUnitsByItemId(itemId);

        return Response.Success(itemMeasureUnitPrice);
    }

    public async Task<Response<CustemExtendOutputModel>> GetExtendPurchaseWithDetailsById(Guid id)
    {
        // Unlike the other lookups, this one is gated by the edit permission.
        var valid = await _validation.IsCorrectAsync(EnumPermission.EditPurchaseInvoice);
        if (!valid)
        {
            return (Response<CustemExtendOutputModel>)_validation.Response;
        }

        var purchaseInvoice = await UnitOfWork.PurchaseInvoice.GetExtendPurchaseWithDetailsById(id);

        if (purchaseInvoice == null)
        {
            return (Response<CustemExtendOutputModel>)Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);
        }

        return Response.Success(purchaseInvoice);
    }
    public async Task<Response<ICollection<ItemMeasureUnitModel>?>> GetItemMeasureUnitsByItemIdAsync(Guid itemId)
    {
        var valid = await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice);
        if (!valid)
        {
            return (Response<ICollection<ItemMeasureUnitModel>?>)_validation.Response;
        }

        var itemMeasureUnits = await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(itemId);

        // The mapped models are copied into a new List so the value matches the nullable
        // ICollection type that the response declares.
        return Response.Success((ICollection<ItemMeasureUnitModel>?)new List<ItemMeasureUnitModel>(itemMeasureUnits.ToMeasureUnitModels()));
    }

    public async Task<Response<List<MeasureUnitModel>>> GetItemMeasureUnitByItemIdAsync(Guid itemId)
    {
        var valid = await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice);
        if (!valid)
        {
            return (Response<List<MeasureUnitModel>>)_validation.Response;
        }

        // ToList materialises the query result to match the List return type.
        return Response.Success((await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitByItemIdAsync(itemId)).ToList());
    }
}
