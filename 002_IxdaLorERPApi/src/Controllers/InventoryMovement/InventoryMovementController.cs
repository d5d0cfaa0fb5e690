using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.InventoryMovements.Commands.Create;
using IxdaLor.ERP.Application.Handlers.InventoryMovements.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.InventoryMovements.Queries.Preload;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.InventoryMovement;

/// <summary>
/// Stock moved between warehouses at "api/InventoryMovement"; each action sends one MediatR request and wraps
/// its Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class InventoryMovementController(IMediator mediator) : ApiController
{
    /// <summary>
    /// Only filter, preload and create are exposed. This controller has no route to read, edit or
    /// delete a single movement.
    /// </summary>
    [HttpGet("filter")]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> Filter([FromQuery] FilterModel filter)
        => Ok(await mediator.Send(new FilterInventoryMovementsQuery(filter)));

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
        => Ok(await mediator.Send(new PreloadInventoryMovementQuery()));

    /// <summary>
    /// Create returns a bare Response with no model, so the caller gets no id back for the new
    /// movement.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response>> Create([FromBody] InputModel input)
        => Ok(await mediator.Send(new CreateInventoryMovementCommand(input)));
}
