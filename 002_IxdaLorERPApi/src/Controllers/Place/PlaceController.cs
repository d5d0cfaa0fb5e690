/*
 * Serves places over HTTP. It covers a filtered list narrowed by place type, single reads, create,
 * update, delete, a preload lookup and the children of a given place. Each action maps its inputs
 * to one MediatR request and returns the handler's Response inside Ok. No state is held beyond the
 * injected mediator.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Place.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Place.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Place.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Place.Queries.GetChildren;
using IxdaLor.ERP.Application.Handlers.Place.Queries.GetPlace;
using IxdaLor.ERP.Application.Handlers.Place.Queries.GetPlaces;
using IxdaLor.ERP.Application.Handlers.Place.Queries.Preload;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Place;

[Route("api/[controller]")]
public class PlaceController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    #region GetAll
    /// <summary>
    /// Both parameters bind from the query string. FilterModel's properties are read as separate
    /// query keys, and type accepts either a PlaceType name or its numeric value.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll([FromQuery] FilterModel filter
        , [FromQuery] PlaceType type)
    {
        var response = await _mediator.Send(new GetPlacesQuery(filter, type));

        return Ok(response);
    }
    #endregion GetAll

    #region Get
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var response = await _mediator.Send(new GetPlaceQuery(id));

        return Ok(response);
    }
    #endregion Get

    #region Create
    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreatePlaceCommand(input));

        return Ok(response);
    }
    #endregion Create

    #region Update
    /// <summary>
    /// Unlike some sibling controllers, Update answers a full OutputModel. The id comes from the
    /// route and the values from the body.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response = await _mediator.Send(new UpdatePlaceCommand(id, input));

        return Ok(response);
    }
    #endregion Update

    #region Delete
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var response = await _mediator.Send(new DeletePlaceCommand(id));

        return Ok(response);
    }
    #endregion Delete

    #region GetChildren
    /// <summary>
    /// Children come back as KeyValuePair entries rather than full OutputModels. The route matches
    /// only when id is a GUID, as in api/Place/{guid}/children.
    /// </summary>
    [HttpGet("{id:guid}/children")]
    public async Task<ActionResult<Response<List<KeyValuePair>>>> GetChildren(Guid id)
    {
        var response = await _mediator.Send(new GetPlaceChildrenQuery(id));

        return Ok(response);
    }
    #endregion GetChildren

    #region Preload
    /// <summary>
    /// preload never collides with {id:guid}, because the word cannot parse as a GUID.
    /// </summary>
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadPlaceQuery());

        return Ok(response);
    }
    #endregion Preload
}
