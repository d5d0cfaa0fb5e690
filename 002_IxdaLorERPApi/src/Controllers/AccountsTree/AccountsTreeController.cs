/*
 * Manages the nodes of the accounts tree over HTTP, mapping list, fetch, create, update and delete
 * requests onto MediatR queries and commands and returning each Response in a 200 OK. Creation
 * always needs an existing parent id in the route, so a node cannot be added through this
 * controller without naming where it goes.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Create;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Update;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Queries.GetAccountsTree;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Queries.GetAccountsTrees;
using IxdaLor.ERP.Core.Shared;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace IxdaLor.ERP.Api.Controllers.AccountsTree;

[Route("api/[controller]")]
public class AccountsTreeController : ApiController
{
    private readonly IMediator _mediator;

    public AccountsTreeController(IMediator mediator)
    {
        _mediator = mediator;
    }

    [HttpGet]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> GetAll()
    {
        var result = await _mediator.Send(new GetAccountsTreesQuery());
        return Ok(result);
    }

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
    {
        var result = await _mediator.Send(new GetAccountsTreeQuery(id));
        return Ok(result);
    }

    /// <summary>
    /// The parent id comes from the "under/{parentId}" path segment and is sent with the body in
    /// one command; a non-GUID segment fails the route match.
    /// </summary>
    [HttpPost("under/{parentId:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Create(Guid parentId, [FromBody] InputModel input)
    {
        var result = await _mediator.Send(new CreateAccountsTreeCommand(parentId, input));
        return Ok(result);
    }

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var result = await _mediator.Send(new UpdateAccountsTreeCommand(id, input));
        return Ok(result);
    }

    /// <summary>
    /// Delete identifies the node only by the route id, and its result uses the non-generic
    /// Response with no data type.
    /// </summary>
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
    {
        var result = await _mediator.Send(new DeleteAccountsTreeCommand(id));
        return Ok(result);
    }
}
