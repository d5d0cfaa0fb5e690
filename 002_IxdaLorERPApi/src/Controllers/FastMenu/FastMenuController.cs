using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Create;
using IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Update;
using IxdaLor.ERP.Application.Handlers.FastMenu.Queries.GetFastMenu;
using IxdaLor.ERP.Application.Handlers.FastMenu.Queries.GetFastMenus;
using IxdaLor.ERP.Application.Handlers.FastMenu.Queries.Preload;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.FastMenu;

/// <summary>
/// Quick-access menus at "api/FastMenu"; each action sends one MediatR request and wraps its Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class FastMenuController(IMediator mediator) : ApiController
{
    [HttpGet]
    public async Task<ActionResult<Response<List<OutputModel>>>> GetAll()
        => Ok(await mediator.Send(new GetFastMenusQuery()));

    /// <summary>
    /// The guid constraint on the id route is what keeps "preload" from being taken as an id.
    /// </summary>
    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
        => Ok(await mediator.Send(new PreloadFastMenuQuery()));

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        => Ok(await mediator.Send(new GetFastMenuQuery(id)));

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        => Ok(await mediator.Send(new CreateFastMenuCommand(input)));

    /// <summary>
    /// The command is given the id from the route, separately from the body, as the menu to update.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
        => Ok(await mediator.Send(new UpdateFastMenuCommand(id, input)));

    /// <summary>
    /// Delete returns a plain Response with no model, still wrapped in 200 OK.
    /// </summary>
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await mediator.Send(new DeleteFastMenuCommand(id)));
}
