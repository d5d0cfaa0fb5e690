/*
 * Serves item endpoints under api/Item, mapping each HTTP action onto one MediatR query or command
 * and returning the handler's Response inside 200 OK. Reads take a query-string filter or a guid
 * route id. Create and Update bind different body models, InputModel and EditModel, so the fields
 * accepted on update can differ from those on create. Besides the CRUD routes, index and preload
 * are parameterless reads sent to their own queries.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Item.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Item.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Item.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Item.Queries.GetItem;
using IxdaLor.ERP.Application.Handlers.Item.Queries.GetItems;
using IxdaLor.ERP.Application.Handlers.Item.Queries.Index;
using IxdaLor.ERP.Application.Handlers.Item.Queries.Preload;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Item;



[Route("api/[controller]")]
public class ItemController : ApiController
{
    #region Atributes

    /// <summary>
    /// The single dependency, set once in the constructor; every action dispatches through it.
    /// </summary>
    private readonly IMediator _mediator;

    #endregion


    #region Constructor

    public ItemController(IMediator mediator)
    {
        _mediator = mediator;
    }

    #endregion

    #region Methods

    [HttpGet]
    public async Task<ActionResult<Response<PreloadModel>>> GetAll([FromQuery] FilterModel filter)
    {
        var result = await _mediator.Send(new GetItemsQuery(filter));
        return Ok(result);
    }

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<ExtendOutputModel>>> Get(Guid id)
    {
        var result = await _mediator.Send(new GetItemQuery(id));
        return Ok(result);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var result = await _mediator.Send(new CreateItemCommand(input));
        return Ok(result);
    }

    /// <summary>
    /// Binds EditModel rather than the InputModel used by Create, and sends it to the command
    /// together with the route id.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<ExtendOutputModel>>> Update(Guid id, [FromBody] EditModel input)
    {
        var result = await _mediator.Send(new UpdateItemCommand(id, input));
        return Ok(result);
    }

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response<byte[]>>> Delete(Guid id)
    {
        var result = await _mediator.Send(new DeleteItemCommand(id));
        return Ok(result);
    }

    /// <summary>
    /// The literal "index" and "preload" segments cannot clash with the id routes, because those
    /// only match guid values.
    /// </summary>
    [HttpGet("index")]
    public async Task<ActionResult<Response<PreloadModel>>> Index()
    {
        var result = await _mediator.Send(new IndexItemQuery());
        return Ok(result);
    }
    
    [HttpGet("preload")]
    public async Task<ActionResult<Response<Preload>>> Preload()
    {
        var result = await _mediator.Send(new PreloadItemQuery());
        return Ok(result);
    }
    #endregion
}
