/*
 * Serves commission listing and an exchange operation under api/CustomerCommission, passing each
 * request to its handler through the injected mediator.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.CustomerCommission.Commands.Exchange;
using IxdaLor.ERP.Application.Handlers.CustomerCommission.Queries.GetCommissions;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.CustomerCommission;

[Route("api/[controller]")]
public class CustomerCommissionController : ApiController
{
    private readonly IMediator _mediator;

    public CustomerCommissionController(IMediator mediator) { _mediator = mediator; }

    [HttpGet]
    public async Task<ActionResult<Response<PreLoadModel>>> GetAll()
        => Ok(await _mediator.Send(new GetCommissionsQuery()));

    [HttpPost("exchange")]
    public async Task<ActionResult<Response>> Exchange([FromBody] InputModel input)
    {
        // The exchange handler returns a result object rather than a Response, so this action maps
        // it itself. A valid result becomes SuccessCreate; any other becomes Fail with the
        // handler's State and Message, where a null Message is replaced by an empty string. The
        // HTTP status is 200 in both cases.
        var result = await _mediator.Send(new ExchangeCommissionsCommand(input));
        return Ok(result.IsValid
            ? IxdaLor.ERP.Core.Shared.Response.SuccessCreate()
            : IxdaLor.ERP.Core.Shared.Response.Fail(result.State, result.Message ?? string.Empty));
    }
}
