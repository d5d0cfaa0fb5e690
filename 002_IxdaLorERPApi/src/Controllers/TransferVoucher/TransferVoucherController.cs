/*
 * Handles transfer vouchers under api/TransferVoucher: a filtered listing and a preload, both
 * keyed by a voucher type from the query string, plus creation and cancellation. Most actions
 * return the handler's Response unchanged in a 200 result. Create instead reduces the handler's
 * result to a success or failure that carries no data. Cancel also records a cash session and the
 * signed-in user.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Handlers.TransferVoucher.Commands.Cancel;
using IxdaLor.ERP.Application.Handlers.TransferVoucher.Commands.Create;
using IxdaLor.ERP.Application.Handlers.TransferVoucher.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.TransferVoucher.Queries.Preload;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.TransferVoucher;

[Route("api/[controller]")]
public class TransferVoucherController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;


    /// <summary>
    /// The voucher type and the filter both come from the query string and are sent together, so
    /// one endpoint lists whichever kind of voucher the type names.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll(
        [FromQuery] VoucherType type, [FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new FilterTransferVouchersQuery(type, filter));
        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreLoadModel>>> Preload([FromQuery] VoucherType type)
    {
        var response = await _mediator.Send(new PreloadTransferVoucherQuery(type));
        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Response>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateTransferVoucherCommand(input));
        // The full name is needed because, inside a controller, Response alone refers to the
        // inherited HTTP response property. Any data the command returned is dropped here, and a
        // null message becomes an empty string in the failure.
        return Ok(response.IsValid
            ? Core.Shared.Response.SuccessCreate()
            : Core.Shared.Response.Fail(response.State, response.Message ?? string.Empty));
    }

    /// <summary>
    /// The cash session the cancellation is recorded in comes from the query (none: a session of its own
    /// is opened); the user is the signed-in one. The model is that session's id.
    /// </summary>
    [HttpPost("{id:guid}/cancel")]
    public async Task<ActionResult<Response<Guid>>> Cancel(Guid id, [FromQuery] Guid sessionId, [FromServices] ICurrentUser currentUser)
    {
        // currentUser is resolved from the container for this request only, so the user id sent is
        // the caller's own rather than a value the client supplies.
        var response = await _mediator.Send(new CancelTransferVoucherCommand(id, sessionId, currentUser.Id));
        return Ok(response);
    }
}
