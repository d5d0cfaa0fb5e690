using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.ItemDamage.Commands.Create;
using IxdaLor.ERP.Application.Handlers.ItemDamage.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.ItemDamage.Queries.Preload;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.ItemDamage;

/// <summary>
/// Damaged stock written off at "api/ItemDamage"; each action sends one MediatR request and wraps its Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class ItemDamageController(IMediator mediator) : ApiController
{
    [HttpGet("filter")]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> Filter([FromQuery] FilterModel filter)
        => Ok(await mediator.Send(new FilterItemDamagesQuery(filter)));

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
        => Ok(await mediator.Send(new PreloadItemDamageQuery()));

    /// <summary>
    /// The model is the damage's total value at the batches' purchase prices.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response<decimal>>> Create([FromBody] InputModel input)
        => Ok(await mediator.Send(new CreateItemDamageCommand(input)));
}
