/*
 * Exposes supplier records under api/Supplier: a filtered list, a single fetch, create, update,
 * delete, a preload endpoint and a per-supplier ledger report. Each action only wraps its
 * arguments in a MediatR query or command, awaits the handler and returns that handler's Response
 * inside a 200 result. The controller never inspects the result, so validation and failure states
 * reach the client in the response body rather than as HTTP status codes.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplier;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSuppliers;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplierLedger;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.Preload;
using IxdaLor.ERP.Core.Models.Supplier;
using SupplierLedgerResult = IxdaLor.ERP.Core.Models.Supplier.SupplierReport.SupplierLedgerResult;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Supplier;

[Route("api/[controller]")]
public class SupplierController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;


    /// <summary>
    /// The filter's properties are bound from the query string, so the list is narrowed by URL
    /// parameters and not by a request body.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<IndexModel>>> GetAll(
        [FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new GetSuppliersQuery(filter));
        return Ok(response);
    }

    /// <summary>
    /// Because of the guid constraint, a path segment that is not a GUID never reaches this action,
    /// so the literal preload route cannot be mistaken for an id.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var response = await _mediator.Send(new GetSupplierQuery(id));
        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateSupplierCommand(input));
        return Ok(response);
    }

    /// <summary>
    /// The record changed is the one named by the route id, which is sent next to the body model
    /// rather than read from it.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response = await _mediator.Send(new UpdateSupplierCommand(id, input));
        return Ok(response);
    }

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var response = await _mediator.Send(new DeleteSupplierCommand(id));
        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadSupplierQuery());
        return Ok(response);
    }

    /// <summary>
    /// The supplier comes from the path and the period from the query string; both dates are passed
    /// on exactly as bound, and the controller checks neither that they are present nor that
    /// startDate comes before endDate.
    /// </summary>
    [HttpGet("{supplierId:guid}/ledger")]
    public async Task<ActionResult<Response<SupplierLedgerResult>>> GetLedger(
        Guid supplierId,
        [FromQuery] DateTime startDate,
        [FromQuery] DateTime endDate)
    {
        var response = await _mediator.Send(new GetSupplierLedgerQuery(supplierId, startDate, endDate));
        return Ok(response);
    }
}
