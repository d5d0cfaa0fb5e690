/*
 * Exposes purchase invoices over HTTP. It covers a filtered list, a single read, preload data,
 * creation, deletion and completion. It also adds, changes and removes single detail lines under
 * an invoice. Invoice actions take the invoice id in the route. Detail actions nest under it as
 * {id}/details/{detailId}, so each detail command gets both ids. Every action builds one MediatR
 * request, awaits it and returns the handler's Response in Ok.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.AddDetail;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Complete;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Create;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.RemoveDetail;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.UpdateDetail;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.GetPurchaseInvoice;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.Preload;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;
using DetailInputModel = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.InputModel;

namespace IxdaLor.ERP.Api.Controllers.PurchaseInvoice;

[Route("api/[controller]")]
public class PurchaseInvoiceController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    #region Filter
    /// <summary>
    /// FilterModel properties bind from query keys, because this is a GET. The controller offers no
    /// unfiltered list action.
    /// </summary>
    [HttpGet("filter")]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> Filter([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new FilterPurchaseInvoicesQuery(filter));

        return Ok(response);
    }
    #endregion Filter

    #region Get
    /// <summary>
    /// Get answers ExtendOutputModel, a different type from the OutputModel items returned by
    /// Filter.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<ExtendOutputModel>>> Get(Guid id)
    {
        var response = await _mediator.Send(new GetPurchaseInvoiceQuery(id));

        return Ok(response);
    }
    #endregion Get

    #region Create
    /// <summary>
    /// Create answers the non-generic Response, unlike Get, which is typed with a model.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreatePurchaseInvoiceCommand(input));

        return Ok(response);
    }
    #endregion Create

    #region Preload
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadPurchaseInvoiceQuery());

        return Ok(response);
    }
    #endregion Preload

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var response = await _mediator.Send(new DeletePurchaseInvoiceCommand(id));

        return Ok(response);
    }

    /// <summary>
    /// Complete is a POST on a sub-path with no body; only the invoice id reaches the command.
    /// </summary>
    [HttpPost("{id:guid}/complete")]
    public async Task<ActionResult<Response>> Complete(Guid id)
    {
        var response = await _mediator.Send(new CompletePurchaseInvoiceCommand(id));

        return Ok(response);
    }

    /// <summary>
    /// Answers the new line's id in the Response's model.
    /// </summary>
    [HttpPost("{id:guid}/details")]
    public async Task<ActionResult<Response<Guid>>> AddDetail(Guid id, [FromBody] DetailInputModel detail)
    {
        // The body binds to the detail-line InputModel through the DetailInputModel alias. The
        // alias keeps it apart from the invoice InputModel that Create uses.
        var response = await _mediator.Send(new AddPurchaseInvoiceDetailCommand(id, detail));

        return Ok(response);
    }

    /// <summary>
    /// Both ids come from the route and the replacement line from the body, as in PUT
    /// api/PurchaseInvoice/{invoiceGuid}/details/{lineGuid}.
    /// </summary>
    [HttpPut("{id:guid}/details/{detailId:guid}")]
    public async Task<ActionResult<Response>> UpdateDetail(Guid id, Guid detailId, [FromBody] DetailInputModel detail)
    {
        var response = await _mediator.Send(new UpdatePurchaseInvoiceDetailCommand(id, detailId, detail));

        return Ok(response);
    }

    /// <summary>
    /// Removing a line needs both ids, and neither segment matches unless it parses as a GUID.
    /// </summary>
    [HttpDelete("{id:guid}/details/{detailId:guid}")]
    public async Task<ActionResult<Response>> RemoveDetail(Guid id, Guid detailId)
    {
        var response = await _mediator.Send(new RemovePurchaseInvoiceDetailCommand(id, detailId));

        return Ok(response);
    }
}
