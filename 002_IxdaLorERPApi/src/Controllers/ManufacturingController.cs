/*
 * Exposes manufacturing-process CRUD and a preload endpoint over HTTP. Each action wraps its input
 * in a MediatR request and returns the handler's result with 200 OK. The controller holds no logic
 * of its own, so filtering, validation and persistence happen in the handlers.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Requests.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;

namespace IxdaLor.ERP.Api.Controllers;

/// <summary>
/// RouteConstants.ClientVersionV1 already ends in [controller], so this template expands to
/// api/client/v1/Manufacturing/Manufacturing.
/// </summary>
[ApiController]
[Route(RouteConstants.ClientVersionV1 + "/[controller]")]
public class ManufacturingController : ApiController
{
    private readonly IMediator _mediator;
    public ManufacturingController(IMediator mediator)
    {
        _mediator = mediator;
    }

    [HttpGet("Preload")]
    public async Task<IActionResult> Preload()
    {
        var preloadData = await _mediator.Send(new PreloadManufacturingRequest());
        return Ok(preloadData);
    }

    [HttpGet]
    public async Task<IActionResult> Get(
        [FromQuery] FilterModel filter)
    {
        var manufacturings = await _mediator.Send(new GetManufacturingsRequest(filter));
        return Ok(manufacturings);
    }

    /// <summary>
    /// The id segment has no guid constraint, so a non-Guid value still matches this route and is
    /// then rejected by model binding with 400 under [ApiController].
    /// </summary>
    [HttpGet("{id}")]
    public async Task<IActionResult> GetById(Guid id)
    {
        var manufacturing = await _mediator.Send(new GetManufacturingRequest(id));
        return Ok(manufacturing);
    }

    [HttpPost]
    public async Task<IActionResult> Create([FromBody] InputModel model)
    {
        var keyValuePair = await _mediator.Send(new CreateManufacturingRequest(model));
        return Ok(keyValuePair);
    }

    [HttpPut("{id}")]
    public async Task<IActionResult> Update(Guid id, [FromBody] InputModel model)
    {
        var result = await _mediator.Send(new UpdateManufacturingRequest(id, model));
        return Ok(result);
    }

    [HttpDelete("{id}")]
    public async Task<IActionResult> Delete(Guid id)
    {
        var result = await _mediator.Send(new DeleteManufacturingRequest(id));
        return Ok(result);
    }
}
