/*
 * Exposes account transfer operations over HTTP. Each action turns its route, query or body values
 * into a MediatR query or command and returns the mediator's Response unchanged inside a 200 OK.
 * Besides the injected mediator the controller holds no state, so the actions are independent and
 * can be called in any order.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Cancel;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Create;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Update;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.GetAccountTransfers;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.GetForEdit;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Queries.Preload;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.AccountTransfer;

[Route("api/[controller]")]
public class AccountTransferController : ApiController
{
    private readonly IMediator _mediator;

    public AccountTransferController(IMediator mediator)
    {
        _mediator = mediator;
    }

    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll(
        [FromQuery] FilterModel filter)
    {
        // GetAll and Filter bind the same FilterModel from the query string but send different
        // query types, so the two routes may return different results for identical parameters.
        var result = await _mediator.Send(new GetAccountTransfersQuery(filter));
        return Ok(result);
    }

    [HttpGet("filter")]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Filter([FromQuery] FilterModel filter)
    {
        var result = await _mediator.Send(new FilterAccountTransfersQuery(filter));
        return Ok(result);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreLoadModel>>> Preload()
    {
        var result = await _mediator.Send(new PreloadAccountTransferQuery());
        return Ok(result);
    }

    /// <summary>
    /// The guid constraint means a segment that is not a GUID never matches this action, so the
    /// handler is not reached with an unparsable id.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> GetForEdit(Guid id)
    {
        var result = await _mediator.Send(new GetAccountTransferForEditQuery(id));
        return Ok(result);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var result = await _mediator.Send(new CreateAccountTransferCommand(input));
        return Ok(result);
    }

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        // The id comes from the route and the fields from the body, and both travel together in
        // the command.
        var result = await _mediator.Send(new UpdateAccountTransferCommand(id, input));
        return Ok(result);
    }

    [HttpPost("{id:guid}/cancel")]
    public async Task<ActionResult<Response>> Cancel(Guid id)
    {
        // Cancel is a POST to a sub-route rather than a DELETE, and its result uses the
        // non-generic Response with no data type.
        var result = await _mediator.Send(new CancelAccountTransferCommand(id));
        return Ok(result);
    }
}
