/*
 * Handles Moamalat payment calls: creating an intent and reading a status go through MediatR,
 * while the notify callback answers at once without the mediator.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Payments.Commands.CreateIntent;
using IxdaLor.ERP.Application.Handlers.Payments.Queries.GetStatus;
using IxdaLor.ERP.Core.Models.Payments;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Payment;

/// <summary>
/// A fixed route is used instead of [controller], so the path stays api/payment/moamalat whatever
/// the class is named.
/// </summary>
[Route("api/payment/moamalat")]
public class MoamalatController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    #region CreateIntent
    [HttpPost("intent")]
    public async Task<ActionResult<Response<MoamalatIntentModel>>> CreateIntent([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateMoamalatIntentCommand(input));
        return Ok(response);
    }
    #endregion

    #region Status
    [HttpGet("status")]
    public async Task<ActionResult<Response<MoamalatStatusModel>>> Status([FromQuery] string merchantReference)
    {
        // merchantReference is read from the query string, so GET
        // api/payment/moamalat/status?merchantReference=ABC sends "ABC" to the query.
        var response = await _mediator.Send(new GetMoamalatStatusQuery(merchantReference));
        return Ok(response);
    }
    #endregion

    #region Notify
    /// <summary>
    /// AllowAnonymous lets callers reach this action without authentication. The action reads
    /// nothing from the request and always returns an object whose Success is true.
    /// </summary>
    [AllowAnonymous]
    [HttpPost("notify")]
    public IActionResult Notify()
    {
        return Ok(new { Success = true });
    }
    #endregion
}
