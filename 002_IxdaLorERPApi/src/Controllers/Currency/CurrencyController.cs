/*
 * Exposes currency endpoints under api/Currency. Each action turns its route and body data into
 * one query or command, sends it through the injected mediator, and returns the handler's Response
 * inside a 200 result. No action inspects the handler's outcome, so success or failure travels
 * only in the response body.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Currency.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Currency.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Currency.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Currency.Queries.GetCurrency;
using IxdaLor.ERP.Application.Handlers.Currency.Queries.PreloadCurrencies;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Currency;

[Route("api/[controller]")]
public class CurrencyController : ApiController
{
    private readonly IMediator _mediator;

    public CurrencyController(IMediator mediator) { _mediator = mediator; }

    /// <summary>
    /// GET api/Currency/preload matches this literal route. The guid constraint on Get stops the
    /// text preload from being read as an id.
    /// </summary>
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
        => Ok(await _mediator.Send(new PreloadCurrenciesQuery()));

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        => Ok(await _mediator.Send(new GetCurrencyQuery(id)));

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        => Ok(await _mediator.Send(new CreateCurrencyCommand(input)));

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
        => Ok(await _mediator.Send(new UpdateCurrencyCommand(id, input)));

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await _mediator.Send(new DeleteCurrencyCommand(id)));
}
