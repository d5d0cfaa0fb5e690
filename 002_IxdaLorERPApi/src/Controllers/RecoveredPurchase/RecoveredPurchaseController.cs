/*
 * Exposes recovered purchases over HTTP: two list actions, preload data, a read shaped for
 * editing, creation and update. GetAll and Filter bind the same FilterModel from the query string
 * but send different queries. They answer at api/RecoveredPurchase and at
 * api/RecoveredPurchase/filter. Every action wraps the handler's Response in Ok and keeps no state
 * beyond the mediator.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Commands.Create;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Commands.Update;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.GetForEdit;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.GetRecoveredPurchases;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.Preload;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.RecoveredPurchase;

[Route("api/[controller]")]
public class RecoveredPurchaseController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;
    #region GetAll
    [HttpGet]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new GetRecoveredPurchasesQuery(filter));

        return Ok(response);
    }
    #endregion GetAll

    /// <summary>
    /// The same filter shape as GetAll goes to a separate FilterRecoveredPurchasesQuery, so the two
    /// endpoints can return different results.
    /// </summary>
    [HttpGet("filter")]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> Filter([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new FilterRecoveredPurchasesQuery(filter));

        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadRecoveredPurchaseQuery());

        return Ok(response);
    }

    /// <summary>
    /// A GET by id answers OutputEditModel, the edit shape, rather than the OutputModel used by the
    /// lists.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputEditModel>>> GetForEdit(Guid id)
    {
        var response = await _mediator.Send(new GetRecoveredPurchaseForEditQuery(id));

        return Ok(response);
    }

    /// <summary>
    /// Create answers the non-generic Response and carries no typed model.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateRecoveredPurchaseCommand(input));

        return Ok(response);
    }

    /// <summary>
    /// The return's id travels inside the EditModel, as the command takes it.
    /// </summary>
    [HttpPut]
    public async Task<ActionResult<Response<string>>> Update([FromBody] EditModel input)
    {
        // The route has no id segment, so this action only matches PUT api/RecoveredPurchase with
        // a body. The Response's model is a string.
        var response = await _mediator.Send(new UpdateRecoveredPurchaseCommand(input));

        return Ok(response);
    }
}
