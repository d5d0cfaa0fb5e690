/*
 * Routes voucher requests to MediatR queries and commands: listing, filtering, preload data by
 * voucher type, loading one voucher for edit, and creating, updating and cancelling vouchers. Most
 * actions return the handler's response unchanged inside 200 OK. Create instead reduces that
 * response to a plain success or failure body.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Handlers.Voucher.Commands.Cancel;
using IxdaLor.ERP.Application.Handlers.Voucher.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Voucher.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Voucher.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Voucher.Queries.GetForEdit;
using IxdaLor.ERP.Application.Handlers.Voucher.Queries.GetVouchers;
using IxdaLor.ERP.Application.Handlers.Voucher.Queries.Preload;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Voucher;

/// <summary>
/// This route skips the versioned RouteConstants prefix, so the controller answers at api/Voucher.
/// </summary>
[Route("api/[controller]")]
public class VoucherController : ApiController
{
    private readonly IMediator _mediator;

    public VoucherController(IMediator mediator)
    {
        _mediator = mediator;
    }

    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll([FromQuery] VoucherType type, [FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new GetVouchersQuery(type, filter));
        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreLoadModel>>> Preload([FromQuery] VoucherType type)
    {
        var response = await _mediator.Send(new PreloadVoucherQuery(type));
        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Response>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateVoucherCommand(input));

        // The HTTP status is 200 either way, so the outcome is only in the body. A failure carries
        // the handler's State and its Message, or an empty string when Message is null.
        return Ok(response.IsValid ? Core.Shared.Response.SuccessCreate() : Core.Shared.Response.Fail(response.State, response.Message ?? string.Empty));
    }

    /// <summary>
    /// Takes the same type and filter as GetAll but sends FilterVouchersQuery, which goes to a
    /// different handler.
    /// </summary>
    [HttpGet("filter")]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Filter([FromQuery] VoucherType type, [FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new FilterVouchersQuery(type, filter));
        return Ok(response);
    }

    /// <summary>
    /// The guid constraint makes a non-Guid id miss this route, so such a request gets 404 rather
    /// than a binding error.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> GetForEdit(Guid id)
    {
        var response = await _mediator.Send(new GetVoucherForEditQuery(id));
        return Ok(response);
    }

    /// <summary>
    /// The model is the new balance of the voucher's target account and the cash session it was recorded in.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<(decimal, Guid)>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response = await _mediator.Send(new UpdateVoucherCommand(id, input));
        return Ok(response);
    }

    /// <summary>
    /// The cash session the cancellation is recorded in comes from the query (none: a session of its own
    /// is opened); the user is the signed-in one. The model is that session's id.
    /// </summary>
    [HttpPost("{id:guid}/cancel")]
    public async Task<ActionResult<Response<Guid>>> Cancel(Guid id, [FromQuery] Guid sessionId, [FromServices] ICurrentUser currentUser)
    {
        // An absent sessionId query value binds as Guid.Empty. ICurrentUser is resolved per
        // request through [FromServices] rather than through the constructor.
        var response = await _mediator.Send(new CancelVoucherCommand(id, sessionId, currentUser.Id));
        return Ok(response);
    }
}
