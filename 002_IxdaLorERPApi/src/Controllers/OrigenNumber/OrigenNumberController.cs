/*
 * Exposes create, read, update and delete endpoints for origin numbers, plus a preload endpoint,
 * by turning each HTTP request into one MediatR query or command. Every action follows the same
 * path: bind route or body values, build the request object, await _mediator.Send, and wrap the
 * handler's Response in Ok. The actions themselves only ever return Ok, so the outcome reaches the
 * caller inside the Response body. No state is kept beyond the injected mediator, so the actions
 * can be called in any order.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Create;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Update;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.GetOrigenNumber;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.GetOrigenNumbers;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.Preload;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.OrigenNumber;

/// <summary>
/// The [controller] token becomes the class name without its Controller suffix, giving the base
/// path api/OrigenNumber.
/// </summary>
[Route("api/[controller]")]
public class OrigenNumberController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    #region GetAll
    [HttpGet]
    public async Task<ActionResult<Response<List<KeyValuePair>>>> GetAll()
    {
        var response = await _mediator.Send(new GetOrigenNumbersQuery());

        return Ok(response);
    }
    #endregion GetAll

    #region Preload
    /// <summary>
    /// The literal preload segment never clashes with the id routes, because {id:guid} only matches
    /// a segment that parses as a GUID.
    /// </summary>
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadOrigenNumberQuery());

        return Ok(response);
    }
    #endregion Preload

    #region Get
    /// <summary>
    /// A malformed id fails the route constraint, so routing answers 404 and this action is never
    /// entered.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var response = await _mediator.Send(new GetOrigenNumberQuery(id));

        return Ok(response);
    }
    #endregion Get

    #region Create
    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateOrigenNumberCommand(input));

        return Ok(response);
    }
    #endregion Create

    #region Update
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<KeyValuePair>>> Update(Guid id, [FromBody] InputModel input)
    {
        // The id comes from the route and the new values from the body; the command receives both
        // separately.
        var response = await _mediator.Send(new UpdateOrigenNumberCommand(id, input));

        return Ok(response);
    }
    #endregion Update

    #region Delete
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var response = await _mediator.Send(new DeleteOrigenNumberCommand(id));

        return Ok(response);
    }
    #endregion Delete
}
