/*
 * Manages users under api/User: a list, a preload endpoint, a single fetch, create, update and
 * delete. Each action turns its arguments into a MediatR query or command and returns the
 * handler's Response in a 200 result without inspecting it. Outcome checks therefore belong to the
 * handler and to the client that reads the response body.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.User.Commands.Create;
using IxdaLor.ERP.Application.Handlers.User.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.User.Commands.Update;
using IxdaLor.ERP.Application.Handlers.User.Queries.GetUser;
using IxdaLor.ERP.Application.Handlers.User.Queries.GetUsers;
using IxdaLor.ERP.Application.Handlers.User.Queries.Preload;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.User;

[Route("api/[controller]")]
public class UserController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;


    /// <summary>
    /// The list is typed as KeyValuePair entries, not the OutputModel that Get returns, so a client
    /// needs Get by id for a user's full details.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<List<KeyValuePair>>>> GetAll()
    {
        var response = await _mediator.Send(new GetUsersQuery());
        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadUserQuery());
        return Ok(response);
    }

    /// <summary>
    /// With the guid constraint, api/User/preload cannot match this route and goes to Preload
    /// instead.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var response = await _mediator.Send(new GetUserQuery(id));
        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateUserCommand(input));
        return Ok(response);
    }

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response = await _mediator.Send(new UpdateUserCommand(id, input));
        return Ok(response);
    }

    /// <summary>
    /// Delete returns the non-generic Response, so the client gets only the outcome state and
    /// message, with no record data.
    /// </summary>
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var response = await _mediator.Send(new DeleteUserCommand(id));
        return Ok(response);
    }
}
