/*
 * Exposes inventory records over HTTP under api/Inventory by turning each request into a MediatR
 * query or command and returning whatever Response the handler produces. Query-string filters,
 * route ids and JSON bodies are packed into request objects and sent through the one shared
 * mediator. Every action wraps the result in 200 OK, so failures show up only in the Response
 * content or as exceptions thrown by Send.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Inventory.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Inventory.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Inventory.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Inventory.Queries.GetInventories;
using IxdaLor.ERP.Application.Handlers.Inventory.Queries.GetInventory;
using IxdaLor.ERP.Application.Handlers.Inventory.Queries.GetInventoryDetails;
using IxdaLor.ERP.Application.Handlers.Inventory.Queries.Preload;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Inventory;

[Route("api/[controller]")]
public class InventoryController : ApiController
{
    #region Atributes

    /// <summary>
    /// Supplied by the constructor and used only to dispatch requests; the controller keeps no
    /// other state.
    /// </summary>
    private readonly IMediator _mediator;

    #endregion


    #region Constructor

    public InventoryController(IMediator mediator)
    {
        _mediator = mediator;
    }

    #endregion

    #region Methods

    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
    {
        var result = await _mediator.Send(new GetInventoriesQuery(filter));
        return Ok(result);
    }

    /// <summary>
    /// The guid constraint means a segment such as "details" or "preload" never binds here as an
    /// id, so those literal routes stay reachable.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var result = await _mediator.Send(new GetInventoryQuery(id));
        return Ok(result);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var result = await _mediator.Send(new CreateInventoryCommand(input));
        return Ok(result);
    }

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var result = await _mediator.Send(new UpdateInventoryCommand(id, input));
        return Ok(result);
    }

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var result = await _mediator.Send(new DeleteInventoryCommand(id));
        return Ok(result);
    }
    
    /// <summary>
    /// The details types are written with their full namespace so they resolve to the
    /// InventoryDetails models rather than the OutputModel and FilterModel the other actions use.
    /// </summary>
    [HttpGet("details")]
    public async Task<ActionResult<Response<IEnumerable<Core.Models.InventoryDetails.OutputModel>>>> GetDetails([FromQuery] Core.Models.InventoryDetails.FilterModel filter)
    {
        var result = await _mediator.Send(new GetInventoryDetailsQuery(filter));
        return Ok(result);
    }
    
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var result = await _mediator.Send(new PreloadInventoryQuery());
        return Ok(result);
    }
    #endregion
}
