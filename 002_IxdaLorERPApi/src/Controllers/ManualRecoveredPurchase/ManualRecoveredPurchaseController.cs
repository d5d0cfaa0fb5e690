using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Create;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Update;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.GetDetails;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.GetForEdit;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.ManualRecoveredPurchase;

/// <summary>
/// Routes resolve to "api/ManualRecoveredPurchase"; each action only forwards to MediatR and wraps the
/// handler's Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class ManualRecoveredPurchaseController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    [HttpGet("filter")]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Filter([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new FilterManualRecoveredPurchasesQuery(filter));

        return Ok(response);
    }

    /// <summary>
    /// The guid constraint keeps "filter" from being read as an id.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputEditModel>>> GetForEdit(Guid id)
    {
        var response = await _mediator.Send(new GetManualRecoveredPurchaseForEditQuery(id));

        return Ok(response);
    }

    /// <summary>
    /// Details are served apart from GetForEdit, so a client can load a return's lines without its
    /// header.
    /// </summary>
    [HttpGet("{id:guid}/details")]
    public async Task<ActionResult<Response<IEnumerable<DetailOutputModel>>>> GetDetails(Guid id)
    {
        var response = await _mediator.Send(new GetManualRecoveredPurchaseDetailsQuery(id));

        return Ok(response);
    }

    /// <summary>
    /// Create answers with a CreatedModel inside the Response, still with status 200 rather than
    /// 201.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response<CreatedModel>>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateManualRecoveredPurchaseCommand(input));

        return Ok(response);
    }

    /// <summary>
    /// Update returns only a string in the Response, so the client must reload to see the saved
    /// return.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<string>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response = await _mediator.Send(new UpdateManualRecoveredPurchaseCommand(id, input));

        return Ok(response);
    }
}
