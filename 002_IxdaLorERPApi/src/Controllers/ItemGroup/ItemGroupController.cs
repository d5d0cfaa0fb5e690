/*
 * Handles item groups under api/ItemGroup: each action builds one MediatR request from a route id,
 * a JSON body or nothing, sends it, and returns the resulting Response with 200 OK. Create and
 * Update bind the same InputModel, and Update pairs it with the guid from the URL. Listing takes
 * no filter input and returns the handler's list as it comes back.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Create;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Update;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Queries.GetItemGroup;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Queries.GetItemGroups;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.ItemGroup;

[Route("api/[controller]")]
public class ItemGroupController : ApiController
{
    #region Atributes

    private readonly IMediator _mediator;

    #endregion


    #region Constructor

    public ItemGroupController(IMediator mediator)
    {
        _mediator = mediator;
    }

    #endregion

    #region Methods

    [HttpGet]
    public async Task<ActionResult<Response<List<OutputModel>>>> GetAll()
    {
        var result = await _mediator.Send(new GetItemGroupsQuery());
        return Ok(result);
    }

    /// <summary>
    /// Declared before the id route, but "preload" is kept from being read as an id only because
    /// {id:guid} rejects text that is not a guid.
    /// </summary>
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        // The preload query is named by its full namespace because that namespace is not among the
        // imports above.
        var result = await _mediator.Send(new Application.Handlers.ItemGroup.Queries.Preload.PreloadItemGroupQuery());
        return Ok(result);
    }

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var result = await _mediator.Send(new GetItemGroupQuery(id));
        return Ok(result);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var result = await _mediator.Send(new CreateItemGroupCommand(input));
        return Ok(result);
    }

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var result = await _mediator.Send(new UpdateItemGroupCommand(id, input));
        return Ok(result);
    }

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var result = await _mediator.Send(new DeleteItemGroupCommand(id));
        return Ok(result);
    }

    #endregion
}
