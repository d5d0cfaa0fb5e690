using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Create;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Update;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Queries.GetDetails;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Queries.GetForEdit;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.ManualRecoveredSale;

/// <summary>
/// Routes resolve to "api/ManualRecoveredSale"; each action only forwards to MediatR and wraps the
/// handler's Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class ManualRecoveredSaleController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    [HttpGet("filter")]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Filter([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new FilterManualRecoveredSalesQuery(filter));

        return Ok(response);
    }

    /// <summary>
    /// Only a guid matches here, so the literal "filter" route is never taken as an id.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputEditModel>>> GetForEdit(Guid id)
    {
        var response = await _mediator.Send(new GetManualRecoveredSaleForEditQuery(id));

        return Ok(response);
    }

    /// <summary>
    /// The lines have their own route under the id, separate from the edit view.
    /// </summary>
    [HttpGet("{id:guid}/details")]
    public async Task<ActionResult<Response<IEnumerable<DetailOutputModel>>>> GetDetails(Guid id)
    {
        var response = await _mediator.Send(new GetManualRecoveredSaleDetailsQuery(id));

        return Ok(response);
    }

    /// <summary>
    /// A successful create yields a CreatedModel wrapped in a Response and sent with status 200,
    /// not 201.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response<CreatedModel>>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateManualRecoveredSaleCommand(input));

        return Ok(response);
    }

    /// <summary>
    /// The id comes from the route and is sent beside the body. The response model is only a
    /// string.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<string>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response = await _mediator.Send(new UpdateManualRecoveredSaleCommand(id, input));

        return Ok(response);
    }
}
