using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Create;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Update;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.GetByScreen;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.GetHelpVideo;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.HelpVideo;

/// <summary>
/// Help videos at "api/HelpVideo"; each action sends one MediatR request and wraps its Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class HelpVideoController(IMediator mediator) : ApiController
{
    /// <summary>
    /// Filter binds from the query string. A parameter left out leaves its FilterModel property at
    /// the default.
    /// </summary>
    [HttpGet("filter")]
    public async Task<ActionResult<Response<ICollection<GridRow>>>> Filter([FromQuery] FilterModel filter)
        => Ok(await mediator.Send(new FilterHelpVideoQuery(filter)));

    /// <summary>
    /// The videos of one screen, narrowed to the company's activity domain.
    /// </summary>
    [HttpGet("screen/{screenKey}")]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> GetByScreen(string screenKey)
        => Ok(await mediator.Send(new GetHelpVideosByScreenQuery(screenKey)));

    /// <summary>
    /// Only a guid matches here, so "filter" never reaches this action. Screen keys use their own
    /// two-segment route.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        => Ok(await mediator.Send(new GetHelpVideoQuery(id)));

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        => Ok(await mediator.Send(new CreateHelpVideoCommand(input)));

    /// <summary>
    /// The route id goes into the command separately from the body.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
        => Ok(await mediator.Send(new UpdateHelpVideoCommand(id, input)));

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await mediator.Send(new DeleteHelpVideoCommand(id)));
}
