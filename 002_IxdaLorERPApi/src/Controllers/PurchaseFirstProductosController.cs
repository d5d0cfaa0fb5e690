/*
 * Accepts a simplified first-purchase entry. Create fills in the invoice fields the client does
 * not supply and passes the model to the business layer. Preload returns lookup data, and a
 * barcode lookup returns the matching item units.
 */
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.PurchaseFirstProductos;

namespace IxdaLor.ERP.Api.Controllers;

[Route(RouteConstants.ClientVersionV1)]
[ApiExplorerSettings(GroupName = RouteConstants.ClientVersionV1Group)]
public class PurchaseFirstProductosController : ApiController
{
    private readonly IPurchaseFirstProductosBusiness _business;
    private readonly ICurrentUser _currentUser;

    public PurchaseFirstProductosController(IPurchaseFirstProductosBusiness business, ICurrentUser currentUser)
    {
        _business = business;
        _currentUser = currentUser;
    }

    [HttpGet("preload")]
    public async Task<IActionResult> Preload()
    {
        var result = await _business.PreloadAsync();
        return Ok(result);
    }

    [HttpPost]
    public async Task<IActionResult> Create([FromBody] InputModel model)
    {

        // Both totals are copied from the net total, and expenses, reduction, invoice number and
        // image are blanked, overwriting anything the client sent for them. The invoice date is
        // the server's local time and the exchange rate is 1.
        model.TotalPrice = model.TotelNet;  
        model.TotalPurchaseLiby = model.TotelNet;  
        model.ImagePath = "";
        model.SupplierInvoiceDate = DateTime.Now;
        model.NewExchangeRate = 1;
        model.TotelExpenses = 0;
        model.SupplierInvoiceNumber = "";
        model.TotelReduction = 0;
        // The user always ends up as the signed-in user, whatever id the body carried.
        if (model.UserId != _currentUser.Id)
        {
            model.UserId = _currentUser.Id;
        }
        // A null details list counts as empty; a line with Price 12.5 and LibyPrice 0 ends with
        // LibyPrice 12.5.
        foreach (var item in model.PurchaseInvoicedetails ?? Enumerable.Empty<IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.InputModel>())
        {
            if (item.LibyPrice == 0)
            {
                item.LibyPrice = item.Price;
            }
        }
        var response = await _business.CreateAsync(model);
        return Ok(response);
    }
    [HttpGet("FilterItemByBarcode")]
    public async Task<Response<List<IxdaLor.ERP.Core.Models.ItemComponent.Item.MeasureUnitWQuntityModel>>> FilterItemByBarcode([FromQuery] string filterModel)
    {
        try
        {
            var response = await _business.GetItemByBarCodeAsync(filterModel);

            // An invalid business response is turned into an exception, so it and any thrown error
            // both leave as 400 carrying the message text.
            if (!response.IsValid) throw new Exception(response.Message);

            return Ok(response.Model);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

}
