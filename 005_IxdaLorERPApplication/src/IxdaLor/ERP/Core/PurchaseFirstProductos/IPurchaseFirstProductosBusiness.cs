/*
 * Declares the business operations behind PurchaseFirstProductos: preloading data as a
 * PreloadModel, creating from an InputModel, and finding items with measure unit and quantity data
 * by search text or barcode, each result wrapped in a Response.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;
using PreloadModel = IxdaLor.ERP.Core.Models.PurchaseFirstProductos.PreloadModel;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseFirstProductos.InputModel;

namespace IxdaLor.ERP.Core.PurchaseFirstProductos;

public interface IPurchaseFirstProductosBusiness
{
    Task<Response<PreloadModel>> PreloadAsync();
    Task<Response> CreateAsync(InputModel model);
    Task<Response<List<MeasureUnitWQuntityModel>>> FilterItemoldAsync(string itemSeacrchValue);
    Task<Response<MeasureUnitWQuntityModel>> GetItemByBarCodeAsync(string itemBarcode);
}
